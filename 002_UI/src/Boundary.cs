/*
 * Passes every collider that enters this trigger to LiquidManager.DestroyLiquidParticle.
 */
using UnityEngine;

public class Boundary : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D other)
    {
        LiquidManager.DestroyLiquidParticle(other.gameObject, true);
    }
}
