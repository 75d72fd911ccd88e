using UnityEngine;

/// <summary>
/// Liquid teleporter.  Use a collider trigger to move a liquid particle to a given transform
/// </summary>
public class LiquidTeleporter : MonoBehaviour
{
	[SerializeField] private Transform m_ExitPoint;
	[SerializeField] private float m_ExitForce = 10;
	
	/// <summary>
	/// When a particle enters the trigger pass along the exit point to the particle along with speed
	/// </summary>
	void OnTriggerEnter2D(Collider2D other)
	{
		// Only active pooled particles are found; other objects pass through untouched.
		LiquidBase liquid = LiquidManager.GetParticle(other.gameObject.GetInstanceID());
		if (liquid != null)
		{
			// Pushes along the exit point's local x axis, scaled by m_ExitForce.
			var nextForece = (Vector2)m_ExitPoint.right * m_ExitForce;
			liquid.TeleportLiquid(m_ExitPoint.position, nextForece);
		}
	}
}
