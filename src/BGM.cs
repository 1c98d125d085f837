/*
 * Names four background music tracks as enum values, numbered from zero.
 */
using UnityEngine;

public enum BGM { Cafe, Default, Sad, BackStreet }
