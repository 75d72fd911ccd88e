/*
 * Receives collision-enter events but its handler takes no action.
 */
using UnityEngine;

public class DestroyOnTouch : MonoBehaviour
{
    private void OnCollisionEnter(Collision other)
    {
    }
}
