using System.Collections.Generic;
using UnityEngine;
using Core;

/// <summary>
/// Liquid manager.  Using a mixing algorithm and collisions.  Gets the liquid types of two or more particles and smooths them out based on their 
/// previous collisions
/// </summary>
public class LiquidManager : MonoBehaviour
{
	/// <summary>
	/// Each touching pair is stored once, in the set of whichever particle registered first.
	/// </summary>
	private class CollisionStatus
	{
		public HashSet<LiquidBase> m_Collidees = new HashSet<LiquidBase>();
	}
	private struct Particle
	{
		public FXInstance m_FXInstance;
		public LiquidBase m_LiquidBase;
	}

	/// <summary>
	/// Caps the pool through FXManager and presizes the dictionaries.
	/// </summary>
	static readonly int MAX_PARTICLES = 1000;
	static readonly float X_BOUNDS = 5;
	static readonly float Y_BOUNDS = 5;

	private static int s_UniqueID = 0;
	private static LiquidManager s_Singleton = null;

	/// <summary>
	/// All three dictionaries are keyed by GameObject instance ID; m_AllParticles holds every
	/// object ever spawned, each in at most one of active or inactive.
	/// </summary>
	private Dictionary<int, LiquidBase> m_ActiveParticles = new Dictionary<int, LiquidBase>(MAX_PARTICLES);
	private Dictionary<int, LiquidBase> m_InActiveParticles = new Dictionary<int, LiquidBase>(MAX_PARTICLES);
	private Dictionary<int, FXInstance> m_AllParticles = new Dictionary<int, FXInstance>(MAX_PARTICLES);
	private Dictionary<LiquidBase, CollisionStatus> m_CollidingParticles = new Dictionary<LiquidBase, CollisionStatus>(MAX_PARTICLES);

	/// <summary>
	/// A cache for mixing liquids
	/// </summary>
	private LiquidPercents m_AverageLiquidValues = new LiquidPercents();

	/// <summary>
	/// Gets a value indicating whether this <see cref="LiquidManager"/> exists.
	/// </summary>
	/// <value><c>true</c> if exists; otherwise, <c>false</c>.</value>
	public static bool Exists
	{
		get { return s_Singleton != null; }
	}

	/// <summary>
	/// Gets the instance. Create it if it doesn't exist
	/// </summary>
	/// <value>The instance.</value>
	public static  LiquidManager Instance
	{
		get
		{
			if (s_Singleton == null)
			{
				// Created on first use, including from GetParticle and the collision calls.
				s_Singleton = (new GameObject("LiquidManager")).AddComponent<LiquidManager>();
			}
			return s_Singleton;
		}
	}

	/// <summary>
	/// Destroy the liquid manager.
	/// </summary>
	void OnDestroy()
	{
		// Only the registered instance clears the reference, so destroying a duplicate does not
		// drop the live one.
		if (s_Singleton != null	&& s_Singleton.GetInstanceID() == GetInstanceID())
		{
			s_Singleton = null;
		}
	}

	/// <summary>
	/// Gives access to Spawn a liquid particle
	/// </summary>
	/// <param name="prefab">Prefab.</param>
	public static LiquidBase SpawnLiquidParticle(GameObject prefab, Transform locator)
	{
		FXManager.SetMaxOverride(prefab, MAX_PARTICLES);
		FXInstance particle = FXManager.Spawn(prefab, locator, false, false);
		LiquidBase liquidBase = particle.GetGameObject().GetComponent<LiquidBase>();
		int instanceID = particle.GetGameObject().GetInstanceID();

		LiquidManager instance = Instance;
		// A pooled object keeps its instance ID, so it is recorded and renamed only on its first
		// spawn.
		if (!instance.m_AllParticles.ContainsKey(instanceID))
		{
			instance.m_AllParticles.Add(instanceID, particle);
			//assign unique ID
			if (Application.isEditor)
			{
				s_UniqueID++;
				particle.GetGameObject().name = Str.Build(prefab.name, s_UniqueID.ToString());
			}
		}

		if (instance.m_InActiveParticles.ContainsKey(instanceID))
		{
            instance.m_InActiveParticles.Remove(instanceID);
		}

		// Dictionary.Add throws on a duplicate key, so the pool must never return an object that
		// is still active.
		instance.m_ActiveParticles.Add(instanceID, liquidBase);

		return liquidBase;
	}

	/// <summary>
	/// Destroys a liquid particle we gave out.
	/// </summary>
	/// <param name="obj">Object to destroy</param>
	public static void DestroyLiquidParticle(GameObject obj, bool destroyIfNotLiquid = true)
	{
        // Avoids recreating the manager through Instance while the scene is being torn down.
        if(!Exists)
        {
            return;
        }

		LiquidManager inst = LiquidManager.Instance;
		int instanceID = obj.GetInstanceID();
		FXInstance ins;
		//make sure we created this object
		if (!inst.m_AllParticles.TryGetValue(instanceID, out ins))
		{
			// Magnet passes false so that non-liquid objects touching it survive.
			if (destroyIfNotLiquid)
			{
				Destroy(obj);
			}
			return;
		}

		LiquidBase liquidBase;
		// Already inactive: repeated calls for the same particle do nothing.
		if (!inst.m_ActiveParticles.TryGetValue(instanceID, out liquidBase))
		{
			return;
		}
			
		//step one, release or return to pool
		ins.Stop(true);
		inst.m_ActiveParticles.Remove(instanceID);
		inst.m_InActiveParticles.Add(instanceID, liquidBase);

		//step two, remove from collisions, if it was colliding, delete the collisions structure
		CollisionStatus coll;
		if(inst.m_CollidingParticles.TryGetValue(liquidBase, out coll))
		{
			// The entry is kept with an empty set, so LateUpdate still visits it and averages the
			// particle only with itself.
			coll.m_Collidees.Clear();
		}
		//actually delete if it is colliding with anything
		foreach (var remove in inst.m_CollidingParticles.Values)
		{
			// Only the inner sets change here, so enumerating the dictionary's values stays valid.
			if (remove.m_Collidees.Contains(liquidBase))
			{
				remove.m_Collidees.Remove(liquidBase);
			}
		}
	}

	/// <summary>
	/// Registers new collisions, does not register the same collision twice
	/// </summary>
	/// <param name="collidee">Collidee.</param>
	/// <param name="collided">Collided.</param>
	public static void RegisterCollision(LiquidBase collidee, LiquidBase collided)
	{
		LiquidManager inst = LiquidManager.Instance;

		//dont add the same collisions twice
		CollisionStatus collCheck;
		// Both directions are checked because a pair may have been stored under either particle.
		if ( inst.m_CollidingParticles.TryGetValue(collidee, out collCheck) )
		{
			if (collCheck.m_Collidees.Contains(collided))
			{
				return;
			}
		}

		//just make sure were not receiving duplicates before we move forward.
		CollisionStatus otherCheck;
		if( inst.m_CollidingParticles.TryGetValue(collided, out otherCheck) )
		{			
			if (otherCheck.m_Collidees.Contains(collidee))
			{
				return;
			}
		}

		//in case we have collided with it on the otherside, don't re-add it.
		if (collCheck != null)
		{
			// collCheck and otherCheck are null when TryGetValue fails, so a new entry is made
			// only when neither particle has one.
			collCheck.m_Collidees.Add(collided);
		}
		else if (otherCheck != null)
		{
			otherCheck.m_Collidees.Add(collidee);
		}
		else
		{
            //finally, add
			CollisionStatus coll = new CollisionStatus();
			coll.m_Collidees.Add(collided);
			inst.m_CollidingParticles.Add(collidee, coll);
		}
	}

	/// <summary>
	/// Remove Collisions.
	/// </summary>
	/// <param name="collidee">Collidee.</param>
	/// <param name="collided">Collided.</param>
	public static void DeRegisterCollision(LiquidBase collidee, LiquidBase collided)
	{
		LiquidManager inst = LiquidManager.Instance;

		CollisionStatus coll;
		// Both entries are searched, since RegisterCollision may have stored the pair under either
		// particle.
		if (inst.m_CollidingParticles.TryGetValue(collidee, out coll))
		{			
			if (coll.m_Collidees.Contains(collided))
			{
				coll.m_Collidees.Remove(collided);
			}
		}
		if(inst.m_CollidingParticles.TryGetValue(collided, out coll))
		{
			if (coll.m_Collidees.Contains(collidee))
			{
				coll.m_Collidees.Remove(collidee);
			}
		}
	}

	/// <summary>
	/// Accesses the liquid manager for a liquid particle.
	/// </summary>
	/// <returns>The particle.</returns>
	/// <param name="gameObjectInstanceID">Game object instance ID.</param>
	public static LiquidBase GetParticle(int gameObjectInstanceID)
	{
		LiquidBase ret = null;
		// Only active particles are returned, so contacts with pooled or unknown objects are
		// ignored.
		Instance.m_ActiveParticles.TryGetValue(gameObjectInstanceID, out ret);
		return ret;
	}

	/// <summary>
	/// Run a late update to avoid calculating things too early.  It is critical that all FixedUpdates are run prior to this pass
	/// </summary>
	void LateUpdate()
	{
		// Mixing runs before the per-particle update below, so colours reflect this frame's mix.
		foreach( var collide in m_CollidingParticles )
		{
			// A destroyed LiquidBase compares equal to null, so its entry is skipped.
			if(collide.Key == null)
			{
                Debug.LogError("LiquidManager.Update() Someone is destroying liquid");
                continue;
			}
			
			UpdateLiquid(collide.Key, collide.Value);
		}

		// DestroyLiquidParticle changes only the active and inactive dictionaries, so enumerating
		// m_AllParticles survives it.
		foreach (int instanceID in m_AllParticles.Keys)
		{
			LiquidBase liquidBase;
			if (m_ActiveParticles.TryGetValue(instanceID, out liquidBase))
			{
				Transform t = liquidBase.GetTrasnform();
				// Particles that drop below y = -0.5 are returned to the pool instead of updated.
				if (t.position.y < -0.5f)
				{
					//destroy the object, it's fallen our of bounds
					DestroyLiquidParticle(liquidBase.gameObject);
				}
                else
                {
                    liquidBase.UpdateLiquid();
                }
			}
		}
	}

	/// <summary>
	/// Every particle in the group ends up with the same normalized mix. Example: coffee [1,0]
	/// touching two milk [0,1] particles sums to [1,2], and all three become [0.33, 0.67].
	/// </summary>
	private void UpdateLiquid(LiquidBase liquid, CollisionStatus collisions)
	{
		m_AverageLiquidValues.Clear();

		//get all the liquid percentages together
		m_AverageLiquidValues.Add(liquid.GetLiquidPcts());

		foreach (LiquidBase l in collisions.m_Collidees)
		{
			if (l == null)
			{
                Debug.LogError("LiquidManager.UpdateLiquid() Someone is destroying liquid");
                continue;
			}

			m_AverageLiquidValues.Add(l.GetLiquidPcts());
		}

		//normalize and set all particles involved
		m_AverageLiquidValues.Normalize();

		liquid.GetLiquidPcts().Set(m_AverageLiquidValues);

		foreach (LiquidBase l in collisions.m_Collidees)
		{
			if (l != null)
			{
				l.GetLiquidPcts().Set(m_AverageLiquidValues);
			}
		}
	}

	/// <summary>
	/// Clears the liquid.
	/// </summary>
	public void ClearLiquid()
	{
        // Inactive particles return early in DestroyLiquidParticle, so only active ones are
        // stopped.
        foreach (var particle in m_AllParticles.Values)
		{
			DestroyLiquidParticle(particle.GetGameObject(), true);
		}
	}

}
