/*
 * Lists three value kinds, number, boolean and null, as an enum.
 */
using UnityEngine;

public enum EType {Number, Boolean, Null }
