/*
 * Dispenses liquid particles. UpdateDispensing sets the delay, the amount and the empty callback,
 * and StartFluid runs a coroutine that counts the delay down on the timer text and then turns
 * emitting on. FixedUpdate then spawns one particle per flow step until the dispensed count
 * reaches the amount. A refill (RefillLiquid, then AddFluid from the power-up animation's event)
 * queues extra fluid, which FixedUpdate feeds into the amount while the empty report waits. The
 * liquid mesh is scaled along curves by how much of the maximum has been used, and Reset restores
 * the cached delay and amount.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Serialization;
using UnityEngine;
using UnityEngine.UI;
using Core;
using UI;
using Random = UnityEngine.Random;

public class FluidSource : LevelObject
{
    [SerializeField] private float m_Delay;
    [SerializeField, FormerlySerializedAs("liquid_base")] private LiquidBase m_LiquidPrefab;
    [SerializeField] private LiquidType.liquid_type m_LiquidType;
    [SerializeField, FormerlySerializedAs("spawn_location")] private Transform m_SpawnLocation;
    [SerializeField] private Vector2 m_Force;
    [SerializeField] private GameObject m_Timer;
    [SerializeField] private Text m_TimerText;
    [SerializeField] private UIScaleAnimation m_AnimSequence;
    [SerializeField] private Transform m_LiquidTransform;
    [SerializeField] private UIBaseAnimationHandler m_PowerUpAnimation;

    /// <summary>
    /// Invoked with this source when everything has been dispensed and no refill is pending.
    /// UpdateDispensing sets it, so it must run before FixedUpdate reaches the end check.
    /// </summary>
    private Action<FluidSource> m_EmptyAction;
    /// <summary>
    /// Flips on each spawned particle, so consecutive particles land alternately right and left of
    /// the spawn point by m_SpawnDeviation.
    /// </summary>
    private bool m_Deviation;
    private int m_DispensedFluid;
    private bool m_StartedEmitting;
    private bool m_FinishedEmitting;
    private float m_LastFuildTime;
    private int m_MaxFluid;
    /// <summary>
    /// Refill fluid still waiting to be moved into m_AmountOfFluid, at most two units per flow
    /// step.
    /// </summary>
    private int m_ExtraFluid;
    private float m_CachedDelay;
    private Coroutine m_StartCoroutine;
    /// <summary>
    /// Held while a refill animation plays, so the dispenser is not reported empty before AddFluid
    /// has added the extra fluid.
    /// </summary>
    private bool m_EmptyLock;
    private int m_CachedAmount;

    /* prototype deflector prefab */
    [SerializeField] private GameObject m_TriDeflectorPrefab;

    [SerializeField] private float m_FlowRate = 50; // liquid/sec
    [SerializeField] private int m_AmountOfFluid = 100;

    [SerializeField] private float m_SpawnDeviation = 0.1f;

    void Awake()
    {
        // The event registered under -1 on the power-up animation calls AddFluid, which is where a
        // refill started by RefillLiquid actually adds fluid.
        m_PowerUpAnimation.AddAnimationEvent(-1, AddFluid);
    }

    public void UpdateDispensing(float delay, int amount, Action<FluidSource> action, bool ignoreVals = false)
    {
        if (!ignoreVals)
        {
            // With ignoreVals the serialized delay and amount are kept, but both are still cached
            // so Reset can restore them.
            m_CachedDelay = m_Delay = delay;
            m_AmountOfFluid = amount;
        }
        else m_CachedDelay = m_Delay;
        m_CachedAmount = m_AmountOfFluid;
        m_Timer.SetActive(m_Delay > 0);
        m_TimerText.text = Mathf.Round(m_Delay).ToString();
        m_EmptyAction = action;

        // max fluid check
        var extra = FloatPropertyDB.GetFloat("ExtraFluid");
        extra *= m_AmountOfFluid;
        m_MaxFluid = m_AmountOfFluid + (int)extra;

        // initial animation
        UpdateDispensorAnims();
    }

    public override void Reset()
    {
        if (m_StartCoroutine != null)
        {
            StopCoroutine(m_StartCoroutine);
            m_StartCoroutine = null;
        }
        m_LastFuildTime = 0;
        m_StartedEmitting = false;
        m_DispensedFluid = 0;
        // A refill used in the last play is taken back.
        m_AmountOfFluid = m_CachedAmount;
        m_ExtraFluid = 0;
        m_EmptyLock = false;
        m_Delay = m_CachedDelay;
        m_Timer.SetActive(m_Delay > 0);
        m_TimerText.text = Mathf.Round(m_Delay).ToString();
        m_FinishedEmitting = false;
    }

    public void StartFluid()
    {
        m_StartCoroutine = StartCoroutine(GameStarted());
    }

    public void LevelLoaded() // prototyping function
    {
    }

    void FixedUpdate()
    {
        // Seconds between flow steps: 50 per second gives 0.02. FixedUpdate can spawn only one
        // particle per physics step, so the physics step also caps the rate. A flow rate of zero
        // makes this infinite, and then no step runs.
        var min = 1f / m_FlowRate;
        if (Time.fixedTime > m_LastFuildTime + min)
        {
            m_LastFuildTime = Time.fixedTime;
            // Refill fluid is fed in even before emitting starts, raising the amount to dispense
            // by up to two per step. For example, 50 extra units are absorbed over 25 steps.
            if (m_ExtraFluid > 0)
            {
                var threshold = 2;
                var extra = Mathf.Min(m_ExtraFluid, threshold);
                m_ExtraFluid -= extra;
                m_AmountOfFluid += extra;
            }
            if (m_StartedEmitting && m_DispensedFluid < m_AmountOfFluid)
            {
                m_DispensedFluid++;

                // position
                var xPos = 0f;
                m_Deviation = !m_Deviation;

                xPos = m_Deviation ?  m_SpawnLocation.position.x + m_SpawnDeviation : m_SpawnLocation.position.x - m_SpawnDeviation;
                // instantiate and position
                var cfl = LiquidManager.SpawnLiquidParticle(m_LiquidPrefab.gameObject, transform);
                cfl.transform.position = new Vector3(xPos, m_SpawnLocation.position.y, 0);
                SetLiquidColour(cfl);
                cfl.AddForce(m_Force);
            }
        }

        // dispensor animation
        if(!m_FinishedEmitting)
            UpdateDispensorAnims();

        // end check
        if (!m_FinishedEmitting && m_DispensedFluid >= m_AmountOfFluid && m_ExtraFluid == 0 && !m_EmptyLock)
        {
            m_FinishedEmitting = true;
            m_EmptyAction.Invoke(this);
        }
    }

    void UpdateDispensorAnims()
    {
        // When the maximum is not positive, as before UpdateDispensing has run, it is rebuilt from
        // the current amount and this call leaves the scale unchanged. This also keeps the
        // division below from using zero.
        if (m_MaxFluid <= 0)
        {
            m_MaxFluid = m_AmountOfFluid + (int)(m_AmountOfFluid * FloatPropertyDB.GetFloat("ExtraFluid"));
            return;
        }
        
        // Example: amount 100, dispensed 40 and maximum 150 give 1 - 60/150 = 0.6. A refill raises
        // the amount and so lowers the value again.
        float perc = m_AmountOfFluid - m_DispensedFluid;
        perc /= m_MaxFluid;
        perc = 1 - perc;
        var x = m_AnimSequence.m_XScaleCurve.Evaluate(perc);
        var y = m_AnimSequence.m_YScaleCurve.Evaluate(perc);
        var z = m_AnimSequence.m_ZScaleCurve.Evaluate(perc);
        m_LiquidTransform.localScale = new Vector3(x, y, z);
    }

    public System.Collections.IEnumerator GameStarted()
    {
        m_StartedEmitting = false;
        m_DispensedFluid = 0;
        m_LastFuildTime = 0;

        // m_Delay is counted down in place, so starting again after a finished countdown skips
        // straight to emitting unless Reset has first restored m_CachedDelay.
        while(m_Delay > 0)
        {
            m_TimerText.text = Mathf.Round(m_Delay).ToString();
            yield return null;
            m_Delay -= Time.deltaTime;
        }

        m_Timer.SetActive(false);
        m_StartedEmitting = true;
        // The sound is picked by comparing the liquid type with 0; any other type gets the second
        // sound.
        Singleton<AudioManager>.Instance.PlaySound(m_LiquidType == 0 ? "fx_coffee_pour" : "fx_cream_pour");
    }

    public void RefillLiquid()
    {
        m_EmptyLock = true;
        m_PowerUpAnimation.PlayAnimation(true);
    }

    void AddFluid()
    {
        var extraFluidPer = FloatPropertyDB.GetFloat("ExtraFluid");
        // The refill is the ExtraFluid share of the current amount, truncated: 0.5 of 100 adds 50.
        // Because absorbed refills raise the amount, later refills are based on the larger amount.
        m_ExtraFluid += (int)(m_AmountOfFluid * extraFluidPer);
        m_FinishedEmitting = false;
        m_EmptyLock = false;
    }

    /* sets the colour of the liquid based on the liquid type of the fluid base */
    public void SetLiquidColour(LiquidBase go)
    {
        go.SetLiquidType(m_LiquidType);
    }

    public LiquidType.liquid_type GetLiquidType()
    {
        return m_LiquidType;
    }

    [ContextMenu ("CreateDeflector")]
    private void CreateDeflector()
    {
        // Editor-menu helper. It reuses a child found by the clone name or instantiates a new
        // deflector. It then moves that deflector to the point hit by a downward 2D raycast that
        // starts half a unit below this source, reaches 100 units, uses layer mask 1 << 11 and
        // covers depths -10 to 10.
        var deflector = transform.Find("Prop_TriDeflector(Clone)");
        if(deflector == null)
        {
            deflector = Instantiate(m_TriDeflectorPrefab).transform;
            deflector.SetParent(transform);
        }
        var hit = Physics2D.Raycast(transform.position + (Vector3.down * 0.5f), Vector2.down, 100, 1 << 11, -10f, 10f);
        if (hit)
        {
            Vector3 p = hit.point;
            // set z to deflector z
            p.z = hit.collider.transform.position.z;
            Debug.DrawLine(transform.position, p, Color.red, 5);
            deflector.transform.position = p;
        }
    }
}
