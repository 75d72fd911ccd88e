using UnityEngine;

/// <summary>
/// Magnet is a static object in the scene.  Different from magnets (big effects) and in that they use a trigger gate
/// </summary>
public class Magnet : MonoBehaviour
{
	void OnCollisionEnter2D(Collision2D other)
	{
		// false keeps non-liquid objects alive; liquid is returned to the pool, not destroyed.
		LiquidManager.DestroyLiquidParticle(other.gameObject, false);
    }
}
