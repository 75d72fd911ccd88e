/*
 * Marker attribute placed on the reference field of SOValueRefNonNull.
 */
using UnityEngine;

public class SOPickerNonNullAttribute : PropertyAttribute
{
}
