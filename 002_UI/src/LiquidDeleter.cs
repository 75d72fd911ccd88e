/*
 * Destroys liquid particles that stay in contact with this collider. With a positive m_DeleteTime,
 * each touching particle gets a deadline of its first contact time plus m_DeleteTime, Update
 * destroys the particles whose deadline has passed, and leaving contact cancels the deadline. With
 * zero or less, a particle is destroyed on its first contact and the tracking collections are
 * never created.
 */
using System.Collections.Generic;
using UnityEngine;

public class LiquidDeleter : MonoBehaviour
{
	[SerializeField] private float m_DeleteTime = 1;

	private Dictionary<LiquidBase, float> m_ObjectsContactTime; 
	private List<LiquidBase> m_ToDelete;

	void Start()
	{
		if (m_DeleteTime > 0)
		{
			m_ObjectsContactTime = new Dictionary<LiquidBase, float>();
			m_ToDelete = new List<LiquidBase>();
		}
	}

	void Update()
	{
		if (m_DeleteTime > 0)
		{
			foreach (var key in m_ObjectsContactTime.Keys)
			{
				if (key != null && m_ObjectsContactTime[key] <= Time.time)
				{
					m_ToDelete.Add(key);
				}
			}

			// Removal is a second pass because the dictionary cannot change while its keys are
			// being enumerated.
			for (int iDel = 0, iDelCount = m_ToDelete.Count; iDel < iDelCount; ++iDel)
			{
				m_ObjectsContactTime.Remove(m_ToDelete[iDel]);
				LiquidManager.DestroyLiquidParticle(m_ToDelete[iDel].gameObject, true);
			}

			m_ToDelete.Clear();
		}
	}

	void OnCollisionEnter2D(Collision2D other)
	{
		LiquidBase liquid = other.gameObject.GetComponent<LiquidBase>();
		if (liquid != null)
		{
			if (m_DeleteTime > 0)
			{	
				// A particle already waiting keeps its first deadline, so repeated contacts don't
				// extend it.
				if (!m_ObjectsContactTime.ContainsKey(liquid))
				{
					m_ObjectsContactTime.Add(liquid, Time.time + m_DeleteTime);
				}
			}
			else
			{
				LiquidManager.DestroyLiquidParticle(liquid.gameObject, true);
			}
		}
	}

	void OnCollisionExit2D(Collision2D other)
	{
		if (m_DeleteTime > 0)
		{
			LiquidBase liquid = other.gameObject.GetComponent<LiquidBase>();
			if (liquid != null)
			{	
				if (m_ObjectsContactTime.ContainsKey(liquid))
				{
					m_ObjectsContactTime.Remove(liquid);
				}
			}
		}
	}
}
