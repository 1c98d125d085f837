/*
 * Enumerates fourteen map locations as enum values, numbered from zero in declared order.
 */
using UnityEngine;

public enum MapClass { Home, Classroom, Restaurant, Factory, GasStation, Cafe, Park, Mosque, FF, EF, MF, Tent,  Bureau, BackStreet }
