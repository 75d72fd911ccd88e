/*
 * Marker attribute placed on the reference fields of SORef and SOValueRef.
 */
using UnityEngine;

public class SOPickerAttribute : PropertyAttribute
{
}
