/*
 * Lights a fuse while liquid touches the bomb and, once the fuse burns down, starts the "blowUp"
 * animation. The animation side then calls TriggerEvent, which runs Explode. Explode enables the
 * blast circle trigger for a few frames. During that window OnTriggerEnter2D pushes each body that
 * enters it away from the bomb. Explode then hides the bomb's solid collider object and vibrates
 * the device. Reset puts every piece of state back to idle for a replay.
 */
using System.Collections;
using UnityEngine;

public class BombExploder : LevelObject, IAnimationTriggerable
{
    /// <summary>
    /// Fuse length in seconds. Update refills the timer to this value on any frame with no liquid
    /// contact, so the fuse only completes during one unbroken stretch of contact.
    /// </summary>
    [SerializeField] private float m_ExplosionTime = 1.0f;
    [SerializeField] private float m_ExplosionForce = 500f;
    [SerializeField] private CircleCollider2D m_ExplosionRad;
    [SerializeField] private GameObject m_Collider;
    [SerializeField] AnimationCurve m_ForceFalloff;
    [SerializeField] Animator m_Anim;
    [SerializeField] AnimationEventTriggerer m_Triggerer;

    private float m_ExplosionTimer;
    /// <summary>
    /// Liquid colliders currently touching the bomb. OnCollisionEnter2D raises it,
    /// OnCollisionExit2D lowers it, and any value above zero burns the fuse.
    /// </summary>
    private int m_ContactPoints;

    /// <summary>
    /// Set once the fuse runs out. From then on Update neither counts down nor refills, so the
    /// blowUp trigger fires a single time until Reset clears it.
    /// </summary>
    private bool m_Exploding;

    private void Awake()
    {
        m_ExplosionRad.enabled = false;
        m_ExplosionTimer = m_ExplosionTime;
        m_ContactPoints = 0;

        // Gives the triggerer this bomb as its IAnimationTriggerable, the route by which
        // TriggerEvent is reached.
        m_Triggerer.Triggerable = this;
    }

    private void Update()
    {
        if (!m_Exploding)
        {
            if (m_ContactPoints > 0)
            {
                // bomb fuse lit play sound
                Singleton<AudioManager>.Instance.PlaySoundIfNotPlaying("fx_bomb_fuse");

                m_ExplosionTimer -= Time.deltaTime;
                if (m_ExplosionTimer <= 0.0f)
                {
                    Singleton<AudioManager>.Instance.StopSound("fx_bomb_fuse");
                    m_Anim.SetTrigger("blowUp");
                    m_Exploding = true;
                }
            }
            else
            {
                m_ExplosionTimer = m_ExplosionTime;
            }
        }
    }

    IEnumerator Explode()
    {
        m_ExplosionRad.enabled = true;
        // The blast circle stays enabled for four rendered frames. This is the only window in
        // which OnTriggerEnter2D can push anything.
        yield return null;
        yield return null;
        yield return null;
        yield return null;
        m_ExplosionRad.enabled = false;
        m_Collider.SetActive(false);

        VibrationHelper.Vibrate(MoreMountains.NiceVibrations.HapticTypes.HeavyImpact);
    }

    public void TriggerEvent()
    {
        // boom
        StartCoroutine(Explode());
    }

    void OnCollisionEnter2D(Collision2D other)
    {
        LiquidBase liquid = other.gameObject.GetComponent<LiquidBase>();

        if (liquid)
        {
            ++m_ContactPoints;
        }
    }
    void OnCollisionExit2D(Collision2D other)
    {
        LiquidBase liquid = other.gameObject.GetComponent<LiquidBase>();

        if (liquid)
        {
            --m_ContactPoints;
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        Vector2 playerPos = other.transform.position;
        // The blast circle's offset is added to the other collider's position, not to the bomb's.
        playerPos += m_ExplosionRad.offset;
        Vector2 explosionDir = playerPos - (Vector2)transform.position;

        Rigidbody2D rigidbody = other.attachedRigidbody;
        float explosionForce = m_ExplosionForce;
        if (m_ForceFalloff != null)
        {
            Vector2 origPoint = playerPos;
            origPoint.x += m_ExplosionRad.radius;
            origPoint.y += m_ExplosionRad.radius;
            // origPoint sits one radius away on both axes, so dist is radius × √2. With radius 2,
            // dist is about 2.83, and a body 1.41 away evaluates the curve at 0.5. A zero radius
            // skips the falloff entirely.
            float dist = (playerPos - origPoint).magnitude;

            if (dist > 0)
            {
                dist = explosionDir.magnitude / dist;
                explosionForce *= m_ForceFalloff.Evaluate(dist);
            }
        }

        // Static pieces have no body to push.
        if (rigidbody != null)
        {
            // explosionDir is not normalised, so the push also grows with the body's distance
            // before the falloff curve scales it.
            rigidbody.AddForce(explosionDir * explosionForce);
        }
    }

    public override void Reset()
    {
        // Re-shows the solid collider that Explode hid, so liquid can touch the bomb again.
        m_Collider.SetActive(true);

        m_ExplosionRad.enabled = false;

        m_Anim.SetTrigger("idle");

        m_ExplosionTimer = m_ExplosionTime;
        m_ContactPoints = 0;
        m_Exploding = false;

        base.Reset();
    }
}
