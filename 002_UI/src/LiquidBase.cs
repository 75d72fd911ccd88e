using UnityEngine;

/// <summary>
/// Liquid Base.  Holds references to a liquid particle's ratio and rigid body.  Updates the particle's color and speed based on this information
/// </summary>
public class LiquidBase : MonoBehaviour
{
    /// <summary>
    /// Speed at which the green channel reaches 1; faster particles are clamped there.
    /// </summary>
    static readonly float FULL_SPEED = 10.0f;
    private SpriteRenderer m_SpriteRenderer = null;
    private Rigidbody2D m_RigidBody = null;
    private Transform m_Transform = null;
    private LiquidTrail m_Trail = null;
    private float m_ExtraMilk = 0;
    private bool m_IsQuitting = false;

    [SerializeField] private LiquidTrail.Properties m_TrailProperties = new LiquidTrail.Properties();

    /// <summary>
    /// A cache container for mixing individual liquid amounts previously collided with
    /// </summary>
    private LiquidPercents m_LiquidPcts = new LiquidPercents();

    /// <summary>
    /// A shortcut to access the particle's cached transform
    /// </summary>
    /// <returns>The trasnform.</returns>
    public Transform GetTrasnform()
    {
        return m_Transform;
    }

    /// <summary>
    /// Gives the particle some extra milk, used by magnets
    /// </summary>
    /// <param name="extra">An amount of extra milk to add [0,1]</param>
    public void AddExtraMilk(float extra)
    {
        // Replaces rather than adds, and UpdateLiquid resets it to 0, so a magnet must call this
        // every frame for the effect to last.
        m_ExtraMilk = extra;
    }


    /// <summary>
    /// Gets component references and scales and assigns the particle's starting position and scale
    /// </summary>
    void Awake()
    {
        m_Transform = transform;
        m_SpriteRenderer = GetComponentInChildren<SpriteRenderer>();
        m_RigidBody = GetComponentInChildren<Rigidbody2D>();

        // Awake runs once per instance, so the ±0.05 jitter is not compounded when a pooled
        // particle is reused.
        m_Transform.localScale = new Vector3(m_Transform.localScale.x + Random.Range(-0.05f, 0.05f), m_Transform.localScale.y + Random.Range(-0.05f, 0.05f), m_Transform.localScale.z);

        // Below Medium no trail is created and m_Trail stays null; every later trail call checks
        // for that.
        if (QualityManager.Setting < QualityManager.QualitySetting.Medium)
        {
            foreach (var particle in m_TrailProperties.particles)
            {
                particle.transform.gameObject.SetActive(false);
            }
        }
        else
        {
            m_Trail = new LiquidTrail();
            m_Trail.Setup(m_Transform, m_SpriteRenderer, m_TrailProperties);
        }
    }

    /// <summary>
    /// Sets the liquid type to the liquid percentage cache
    /// </summary>
    /// <param name="t">Liquid type</param>
    public void SetLiquidType(LiquidType.liquid_type t)
    {
        // Adds a full unit instead of setting, so this belongs right after OnEnable has cleared
        // the cache; a second call adds another unit.
        m_LiquidPcts.Add(t, 1);
    }

    /// <summary>
    /// Update the sprite color based on the liquid percentages, update color and size based on speed
    /// </summary>
    public void UpdateLiquid()
    {
        // Red carries the coffee share, blue the milk share and green the speed.
        Color newColor = new Color(m_LiquidPcts.GetPercent(LiquidType.liquid_type.COFFEE), 0, m_LiquidPcts.GetPercent(LiquidType.liquid_type.MILK));

        float speed = m_RigidBody.velocity.magnitude;
        newColor.g = Mathf.Clamp01(speed / FULL_SPEED);
        float coffeeToMilk = newColor.r;
        // 0 while coffee is at or below half, rising to 1 at pure coffee. Example: coffee 0.75 and
        // extra milk 0.4 give 0.5 × 0.4 = 0.2, moving red from 0.75 to 0.55 and adding 0.2 to
        // blue.
        float amount = Mathf.Clamp01((coffeeToMilk - 0.5f) / 0.5f); // only make more milk if we have mostly coffee
        float extraMilk = amount * Mathf.Min(m_ExtraMilk, coffeeToMilk);
        newColor.r -= extraMilk;
        newColor.b += extraMilk;
        // Consumed here so extra milk only affects the frame it was given in.
        m_ExtraMilk = 0;

        if (m_SpriteRenderer != null)
        {
            m_SpriteRenderer.color = newColor;
        }

        if (m_Trail != null)
        {
            // The trail is sampled and redrawn together, once per frame from
            // LiquidManager.LateUpdate, not on the physics step.
            m_Trail.FixedUpdate();
            m_Trail.Update(newColor);
        }
    }

    /// <summary>
    /// FixedUpdate
    /// </summary>
    public void FixedUpdateLiquid()
    {

    }

    /// <summary>
    /// Gets the liquid percent cache
    /// </summary>
    /// <returns>The liquid pcts.</returns>
    public LiquidPercents GetLiquidPcts()
    {
        return m_LiquidPcts;
    }

    /// <summary>
    /// Add a force to the particle
    /// </summary>
    /// <param name="force">Force.</param>
    public void AddForce(Vector2 force)
    {
        m_RigidBody.AddForce(force);
    }

    /// <summary>
    /// Clear the liquid percentages and show the trail
    /// </summary>
    void OnEnable()
    {
        // Pooled particles are re-enabled on reuse; clearing drops the previous mix, so the type
        // must be set after enabling.
        m_LiquidPcts.Clear();

        if (m_Trail != null)
        {
            m_Trail.Show();
        }
    }

    void OnApplicationQuit()
    {
        // Lets OnDisable skip the trail during shutdown.
        m_IsQuitting = true;
    }

    /// <summary>
    /// Hide the trail
    /// </summary>
    void OnDisable()
    {
        if (!m_IsQuitting && m_Trail != null)
        {
            m_Trail.Hide();
        }
    }

    /// <summary>
    /// Track any collisions
    /// </summary>
    /// <param name="other">Other.</param>
    void OnCollisionEnter2D(Collision2D other)
    {
        // Particles are registered with LiquidManager by GameObject instance ID, so that is the
        // lookup key.
        int instanceID = other.gameObject.GetInstanceID();
        if (instanceID == gameObject.GetInstanceID())
        {
            return;
        }
        // Plays for every contact, walls included; only active particles go on to mixing.
        Singleton<AudioManager>.Instance.UpdateLiquidContact();

        LiquidBase otherLiquid = LiquidManager.GetParticle(instanceID);
        if (otherLiquid != null)
        {
            LiquidManager.RegisterCollision(this, otherLiquid);
        }
    }

    /// <summary>
    /// Handle the lifetime of the particle's collisions
    /// </summary>
    /// <param name="other">Other.</param>
    void OnCollisionExit2D(Collision2D other)
    {
        int instanceID = other.gameObject.GetInstanceID();
        if (instanceID == gameObject.GetInstanceID()) //if you're in there colliding with yourself something is very wrong
        {
            return;
        }

        LiquidBase otherLiquid = LiquidManager.GetParticle(instanceID);
        if (otherLiquid != null)
        {
            LiquidManager.DeRegisterCollision(this, otherLiquid);
        }
    }

    /// <summary>
    /// Teleports the liquid to a position with a velocity
    /// </summary>
    /// <param name="position">Position.</param>
    /// <param name="force">Force.</param>
    public void TeleportLiquid(Vector3 position, Vector2 force)
    {
        m_Transform.position = position;
        // Zeroed so the exit speed comes only from the given force, whatever the entry speed.
        m_RigidBody.velocity = Vector2.zero;
        m_RigidBody.AddForce(force);
        if (m_Trail != null)
        {
            // Without a reset the trail would stretch between the entry and exit points.
            m_Trail.Reset();
        }
    }
}
