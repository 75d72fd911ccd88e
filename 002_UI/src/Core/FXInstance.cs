using UnityEngine;

namespace Core
{
    /// <summary>
    /// An effect handed out by FXManager. Stop returns it to its pool inactive, keeping the same
    /// GameObject for the next Spawn, or destroys it when its pool was full.
    /// </summary>
    public class FXInstance : MonoBehaviour
    {
        /// <summary>
        /// Seconds an effect plays before an automatic or non-immediate stop returns it.
        /// </summary>
        [SerializeField] private float m_Lifetime = 2f;

        private bool m_InUse;
        private bool m_AutoStop;
        private float m_StopTime;

        internal bool InUse
        {
            get { return m_InUse; }
        }

        internal bool Pooled { get; set; }

        public GameObject GetGameObject()
        {
            return gameObject;
        }

        internal void Spawn(Transform locator, bool play, bool autoStop)
        {
            m_InUse = true;
            m_AutoStop = autoStop;
            m_StopTime = Time.time + m_Lifetime;
            // Placed before it is enabled, so OnEnable sees the new position.
            transform.position = locator.position;
            transform.rotation = locator.rotation;
            // A reused body starts at rest, as a new one does.
            foreach (Rigidbody2D body in GetComponentsInChildren<Rigidbody2D>(true))
            {
                body.velocity = Vector2.zero;
                body.angularVelocity = 0f;
            }
            gameObject.SetActive(true);
            if (play)
            {
                foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
                {
                    system.Play();
                }
            }
        }

        /// <summary>
        /// immediate returns the effect now; otherwise it plays out its lifetime first.
        /// </summary>
        public void Stop(bool immediate)
        {
            if (!immediate)
            {
                m_AutoStop = true;
                return;
            }
            m_InUse = false;
            if (Pooled)
            {
                gameObject.SetActive(false);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        void Update()
        {
            if (m_AutoStop && m_InUse && Time.time >= m_StopTime)
            {
                Stop(true);
            }
        }
    }
}
