/*
 * Sprays liquid particles once StartEmission is called, spawning one every m_Frequency seconds.
 * With m_EmissionLimit at 0 or below, emission never stops, but at most 75 spawned particles are
 * tracked alive at once. Slots are freed when LiquidManager no longer finds the particle by
 * instance ID. A positive limit instead caps the total number ever spawned. Each particle starts
 * at a random point within m_EmissionRadius and is pushed along the object's right axis, spread
 * over m_EmissionArc.
 */
using System;
using UnityEngine;

public class TitleEmitter : MonoBehaviour
{
	static readonly int MAX_PARTICLES = 75;
	static readonly int INVALID_ID;

	[SerializeField]
	LiquidBase m_LiquidPrefab;
	[SerializeField]
	LiquidType.liquid_type m_LiquidType;

	[SerializeField]
	float m_MinForce = 150.0f;
	[SerializeField]
	float m_MaxForce = 250.0f;
	[SerializeField]
	float m_Frequency = 0.1f;
	[SerializeField]
	float m_EmissionArc = 30.0f;
	[SerializeField]
	float m_EmissionRadius = 1.0f;
	[SerializeField]
	int m_EmissionLimit = -1;

	/// <summary>
	/// Instance IDs of live particles; INVALID_ID marks a free slot.
	/// </summary>
	int[] m_Particles = new int[MAX_PARTICLES];
	int m_Count		  = 0;
	bool m_CanEmit	  = false;

	/// <summary>
	/// Starts below zero so the first Update after StartEmission spawns at once.
	/// </summary>
	float m_Timer = -1.0f;

	void Awake()
	{
		for (int i = 0; i < m_Particles.Length; ++i)
		{
			m_Particles[i] = INVALID_ID;
		}
	}

	void Update()
	{
		if (m_CanEmit)
		{
			m_Timer -= Time.deltaTime;

			if (m_Timer < 0.0f)
			{
				if (m_EmissionLimit <= 0)
				{
					Emit();
				}
				else
				{
					EmitLimited();
				}

				// With the default 0.1 seconds this gives about ten spawn attempts per second.
				m_Timer = m_Frequency;
			}
		}
	}

	void Emit()
	{
		int curCount = 0;
		for (int i = 0; i < m_Particles.Length; ++i)
		{
			int key = m_Particles[i];
			if (key != INVALID_ID)
			{
				// Search for the particle, if it doesnt exist then we can update this slot
				var liq = LiquidManager.GetParticle(key);
				if (liq == null)
				{
					m_Particles[i] = INVALID_ID;
				}
				else
				{
					curCount++;
				}
			}
		}

		// When fewer than MAX_PARTICLES are alive, at least one slot is free after the sweep
		// above, so the loop below always records the new particle.
		if (curCount >= MAX_PARTICLES)
			return;


		LiquidBase liquid = Spawn();
		for (int i = 0; i < m_Particles.Length; ++i)
		{
			if (m_Particles[i] == INVALID_ID)
			{
				m_Particles[i] = liquid.gameObject.GetInstanceID();
				return;
			}
		}
	}

	void EmitLimited()
	{
		if (m_Count >= m_EmissionLimit)
			return;

		LiquidBase liquid = Spawn();
		m_Count++;
	}

	LiquidBase Spawn()
	{
		LiquidBase liquid = LiquidManager.SpawnLiquidParticle(m_LiquidPrefab.gameObject, transform);

		// A random direction in the XY plane, scaled by a random length of up to the radius.
		Vector3 randomDir = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360.0f), Vector3.forward) * Vector3.right;
		float length = UnityEngine.Random.Range(0.0f, m_EmissionRadius);
		liquid.GetTrasnform().position += length * randomDir;
		liquid.SetLiquidType(m_LiquidType);

		Vector2 baseRight = transform.right;
		// The spread is centered on the right axis. An arc of 30 gives angles from -15 to +15
		// degrees before the random force of 150 to 250 is applied.
		float angle = UnityEngine.Random.Range(-0.5f * m_EmissionArc, 0.5f * m_EmissionArc);
		baseRight = Core.Util.Rotate2D(baseRight, Mathf.Deg2Rad * angle);
		float mag = UnityEngine.Random.Range(m_MinForce, m_MaxForce);
		liquid.AddForce(mag * baseRight.normalized);

		return liquid;
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		Gizmos.DrawWireSphere(transform.position, m_EmissionRadius);
	}

	public void StartEmission()
	{
		m_CanEmit = true;
	}
}
