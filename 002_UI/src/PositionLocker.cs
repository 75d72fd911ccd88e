/*
 * Pins the object to its parent's origin by resetting its local position every frame.
 */
using UnityEngine;

public class PositionLocker : MonoBehaviour
{
    void Update()
    {
        transform.localPosition = Vector3.zero;
    }
}
