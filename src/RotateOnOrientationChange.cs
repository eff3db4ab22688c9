/*
 * Adds no members of its own, so all behaviour comes from OrientationListener.
 */
using UnityEngine;

public class RotateOnOrientationChange : OrientationListener {
}
