using System.Collections.Generic;
using UnityEngine;

namespace Core
{
    /// <summary>
    /// A pool of effect instances per prefab. Spawn reuses an instance that was stopped. A prefab
    /// keeps at most its maximum of instances; past it, extra ones are made and destroyed when
    /// stopped, so Spawn never hands out an instance that is still in use.
    /// </summary>
    public static class FXManager
    {
        /// <summary>
        /// Instances kept per prefab when SetMaxOverride has named no other number.
        /// </summary>
        public const int DEFAULT_MAX = 10;

        private static Dictionary<GameObject, int> s_MaxOverrides = new Dictionary<GameObject, int>();
        private static Dictionary<GameObject, List<FXInstance>> s_Pools = new Dictionary<GameObject, List<FXInstance>>();

        public static void SetMaxOverride(GameObject prefab, int max)
        {
            s_MaxOverrides[prefab] = max;
        }

        /// <summary>
        /// Places an instance at the locator without parenting it, so hiding the locator does not
        /// hide the effect. play starts its particle systems. autoStop returns it to the pool when
        /// its lifetime ends; otherwise the caller returns it with Stop.
        /// </summary>
        public static FXInstance Spawn(GameObject prefab, Transform locator, bool play = true, bool autoStop = true)
        {
            List<FXInstance> pool;
            if (!s_Pools.TryGetValue(prefab, out pool))
            {
                pool = new List<FXInstance>();
                s_Pools.Add(prefab, pool);
            }
            // Instances destroyed with their scene leave the pool.
            pool.RemoveAll(i => i == null);

            FXInstance instance = pool.Find(i => !i.InUse);
            if (instance == null)
            {
                GameObject go = Object.Instantiate(prefab, locator.position, locator.rotation);
                instance = go.GetComponent<FXInstance>();
                if (instance == null)
                {
                    instance = go.AddComponent<FXInstance>();
                }

                int max;
                if (!s_MaxOverrides.TryGetValue(prefab, out max))
                {
                    max = DEFAULT_MAX;
                }
                instance.Pooled = pool.Count < max;
                if (instance.Pooled)
                {
                    pool.Add(instance);
                }
            }
            instance.Spawn(locator, play, autoStop);
            return instance;
        }
    }
}
