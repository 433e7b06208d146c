/*
 * Names the two animation layers, ambient and transition, as a plain enum.
 */
using UnityEngine;

public enum AnimLayer { Ambient, Transition }
