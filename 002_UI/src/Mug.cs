/*
 * Tracks how much of each required liquid is inside a cup by watching liquid particles enter and
 * leave its trigger. It reports progress to callbacks, fill indicators, audio and a face animator.
 * Start builds the requirement table from the serialized coffee and milk counts unless
 * SetLiquidsRequired filled it first, then spawns the customized face and applies the cup
 * material. Every trigger enter or exit updates the per-type totals, after which
 * check_requirements recomputes fill fractions, toggles the missing-liquid indicators and, once
 * every requirement is reached, latches m_ReqsMet and fires the full callback. The full and bonus
 * callbacks are invoked without null checks, so setActions has to run before liquids or sugar
 * cubes arrive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Core;

public class Mug : LevelObject
{
    /// <summary>
    /// Amount of milk required, summed from particle fractions; zero or less means Start adds no
    /// milk requirement.
    /// </summary>
    [SerializeField] private int m_MilkCount;
    [SerializeField] private MissingLiquid m_MissingMilk;
    /// <summary>
    /// Amount of coffee required; the default of 10 means ten particles of pure coffee, and zero or
    /// less means no coffee requirement.
    /// </summary>
    [SerializeField] private int m_CoffeeCount = 10;
    [SerializeField] private MissingLiquid m_MissingCoffee;
    [SerializeField] private GameObject m_LiquidCompletePrefab;
    [SerializeField] private GameObject m_StarAnim;
    [SerializeField] private Transform m_StarLocator;
    [SerializeField] private Transform m_FaceAnchor;
    [SerializeField] private List<MeshRenderer> m_CupRenderers = new List<MeshRenderer>();

    /// <summary>
    /// When true, touching a collider with no rigidbody stops the Enlarge coroutine.
    /// </summary>
    [SerializeField] private bool m_StopIncreaseOnCollide;
    [SerializeField] private Transform m_StarPosObj;

    Transform m_Transform;
    Rigidbody2D m_Rigid;

    /// <summary>
    /// Particles currently inside the trigger; used to ignore repeated enters and handed to the
    /// whitener every frame.
    /// </summary>
    private List<LiquidBase> m_CurrentLiquids;
    /// <summary>
    /// Running sum, per type, of each contained particle's percentage of that type; an entry is
    /// removed once it falls below Util.EPSILON.
    /// </summary>
    private Dictionary<LiquidType.liquid_type, float> m_CurrentTypesInMug;
    private Dictionary<LiquidType.liquid_type, int> m_Requirements;
    /// <summary>
    /// Amount divided by requirement per type, written only by check_requirements, so it reflects
    /// the last check rather than the live totals.
    /// </summary>
    private Dictionary<LiquidType.liquid_type, float> m_CurrentPercents;
    /// <summary>
    /// Latched by check_requirements once all requirements are met; stays true until Reset.
    /// </summary>
    private bool m_ReqsMet =false;
    private System.Action<Mug> m_FullAction;
    private System.Action<bool> m_LiquidAddedAction;
    private System.Action<Vector3, bool> m_BonusItemAddedAction;
    private Animator m_FaceAnim;
    private Vector3 m_FinalSize = Vector3.one;
    private bool m_CupEnlarged = false;
    private float m_GrowTimer = 0f;
    private bool m_Enlarge = false;
    /// <summary>
    /// Last face trigger chosen by check_requirements, replayed by CancelFail.
    /// </summary>
    private string m_LastAnim = string.Empty;
    private CoffeeWhitener m_Whitener;
    private Coroutine m_SugarcubeCoroutine;
    private void Start()
    {
        m_Transform = transform;
        m_Rigid = GetComponent<Rigidbody2D>();

        // BigCupScale is the uniform x and y target for Enlarge; z stays 1.
        var temp = FloatPropertyDB.GetFloat("BigCupScale");
        m_FinalSize = new Vector3(temp, temp, 1);


        m_CurrentLiquids = new List<LiquidBase>();
        m_CurrentPercents = new Dictionary<LiquidType.liquid_type, float>();
        m_Whitener = GetComponentInChildren<CoffeeWhitener>();
        // A table already filled by SetLiquidsRequired is kept, and its types get percent entries
        // later from check_requirements. Example: coffee 10 and milk 0 yields only a COFFEE key,
        // so milk is never required.
        if (m_Requirements == null || m_Requirements.Count <= 0)
        {
            m_Requirements = new Dictionary<LiquidType.liquid_type, int>();
            if (m_CoffeeCount > 0)
            {
                m_Requirements.Add(LiquidType.liquid_type.COFFEE, m_CoffeeCount);
                m_CurrentPercents.Add(LiquidType.liquid_type.COFFEE, 0f);
            }
            if (m_MilkCount > 0)
            {
                m_Requirements.Add(LiquidType.liquid_type.MILK, m_MilkCount);
                m_CurrentPercents.Add(LiquidType.liquid_type.MILK, 0f);
            }
        }


        m_CurrentTypesInMug = new Dictionary<LiquidType.liquid_type, float>();

        if (m_MissingMilk != null)
            m_MissingMilk.gameObject.SetActive(false);
        if (m_MissingCoffee != null)
            m_MissingCoffee.gameObject.SetActive(false);


        // Removes any face already under the anchor so only the customized one remains; Destroy is
        // deferred to the end of the frame, so childCount stays stable during the loop.
        if (m_FaceAnchor.childCount > 0)
        {
            for (int i = 0; i < m_FaceAnchor.childCount; i++)
            {
                Destroy(m_FaceAnchor.GetChild(i).gameObject);
            }
        }
        var cupFacePrefab = CustomizationManager.Instance.GetCustomizationAsset<GameObject>(CustomizationManager.CustomizationType.CupFace);

        m_FaceAnim = Instantiate(cupFacePrefab).GetComponent<Animator>();
        // worldPositionStays false makes the face take the anchor's local layout.
        m_FaceAnim.transform.SetParent(m_FaceAnchor, false);
        m_FaceAnim.SetTrigger("sleepy");

        var material = CustomizationManager.Instance.GetCustomizationAsset<Material>(CustomizationManager.CustomizationType.Cup);

        foreach (var renderer in m_CupRenderers)
        {
            renderer.material = material;
        }

        
    }
    private void Update()
    {
        // Above 0.5 units per second the scared trigger is set again on every frame.
        if (m_Rigid.velocity.magnitude > 0.5f && m_FaceAnim != null)
        {
            m_FaceAnim.SetTrigger("scared");
        }
        m_Whitener.UpdateLiquids(m_CurrentLiquids);
    }
    public System.Collections.Generic.Dictionary<LiquidType.liquid_type, float> CurrentTypesInMug
    {
        get { return m_CurrentTypesInMug; }
    }

    public System.Collections.Generic.Dictionary<LiquidType.liquid_type, int> Requirements
    {
        get { return m_Requirements; }
    }

    /// <summary>
    /// Adds or overwrites one requirement; when called before Start, Start keeps this table instead
    /// of building one from the serialized counts.
    /// </summary>
    public void SetLiquidsRequired(LiquidType.liquid_type type, int val)
    {
        if (m_Requirements == null)
        {
            m_Requirements = new Dictionary<LiquidType.liquid_type, int>();
        }
        m_Requirements[type] = val;
    }

    public System.Collections.Generic.Dictionary<LiquidType.liquid_type, float> CurrentFillPercents
    {
        get { return m_CurrentPercents; }
    }

    /// <summary>
    /// Recomputed on every read from the live totals, unlike CurrentFillPercents. Types absent from
    /// the mug are left out rather than reported as zero; 7.5 coffee against 10 gives 0.75.
    /// </summary>
    public Dictionary<LiquidType.liquid_type, float> CurrentRealFillPercents
    {
        get
        {
            Dictionary<LiquidType.liquid_type, float> percents = new Dictionary<LiquidType.liquid_type, float>();

            foreach (LiquidType.liquid_type type in m_Requirements.Keys)
            {
                if (m_CurrentTypesInMug.ContainsKey(type) && m_Requirements.ContainsKey(type))
                {
                    percents.Add(type, m_CurrentTypesInMug[type] / m_Requirements[type]);
                }
            }
            return percents;
        }
    }


    /// <summary>
    /// Signals the bonus start at the star locator, waits SugarCubeDelay seconds, shows the star
    /// where the cube is and hides the cube, then after 1.1 seconds hides the star and signals the
    /// end.
    /// </summary>
    private IEnumerator DelaySugarCube(GameObject cube)
    {
        m_BonusItemAddedAction.Invoke(m_StarLocator.position, true);
        yield return new WaitForSeconds(FloatPropertyDB.GetFloat("SugarCubeDelay"));
        
        if (m_StarAnim != null)
        {
            AudioManager.Instance.PlaySound("fx_cup_star");

            m_StarAnim.SetActive(true);
            VibrationHelper.Vibrate(MoreMountains.NiceVibrations.HapticTypes.Success);

            m_StarAnim.transform.rotation = Quaternion.identity;
            m_StarAnim.transform.position = cube.transform.position;
            // Unparenting keeps the star in place while the cup moves.
            m_StarAnim.transform.parent = null;
            cube.SetActive(false);
        }

        yield return new WaitForSeconds(1.1f);
       
        if (m_StarAnim != null)
        {
            m_StarAnim.SetActive(false);
        }



        m_BonusItemAddedAction.Invoke(m_StarLocator.position, false);
    }

    /// <summary>
    /// Colliders without LiquidBase are only checked for a bonus item. A repeated enter from a
    /// particle already in the list returns early, so its fractions are never counted twice.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        var liquid = other.GetComponent<LiquidBase>();

        if (liquid == null)
        {
            var bonusItem = other.GetComponent<BonusItem>();
            if (bonusItem != null)
            {
                AudioManager.Instance.PlaySound("fx_sugar_cup");
                m_SugarcubeCoroutine = StartCoroutine(DelaySugarCube(other.gameObject));
                
            }
            return;
        }
        if (m_CurrentLiquids.Contains(liquid))
            return;
        // Totals are updated before check_requirements runs, so the check sees this particle.
        addLiquidTypeToMug(liquid);
        m_CurrentLiquids.Add(liquid);
        if (m_LiquidAddedAction != null)
        {
            m_LiquidAddedAction.Invoke(true);
        }
        if (!m_ReqsMet)
        {
            check_requirements();
        }

        if(m_ReqsMet)
        {
        }
    }

    /// <summary>
    /// Casts 0 and 1 to liquid types, so only the first two enum values are tallied. A particle
    /// that is half coffee and half milk adds 0.5 to each.
    /// </summary>
    private void addLiquidTypeToMug(LiquidBase l)
    {
        for (int i = 0; i < 2; ++i)
        {
            LiquidType.liquid_type type = (LiquidType.liquid_type)i;
            if (!m_CurrentTypesInMug.ContainsKey(type))
            {
                m_CurrentTypesInMug[type] = l.GetLiquidPcts().GetPercent(type);
            }
            else
            {
                m_CurrentTypesInMug[type] += l.GetLiquidPcts().GetPercent(type);
            }
        }
    }

    /// <summary>
    /// Dropping entries below epsilon makes check_requirements treat the type as absent instead of
    /// leaving a float residue near zero.
    /// </summary>
    private void removeLiquidTypeFromMug(LiquidBase l)
    {
        for (int i = 0; i < 2; ++i)
        {
            LiquidType.liquid_type type = (LiquidType.liquid_type)i;
            if (m_CurrentTypesInMug.ContainsKey(type))
            {
                m_CurrentTypesInMug[type] -= l.GetLiquidPcts().GetPercent(type);
                if (m_CurrentTypesInMug[type] < Util.EPSILON)
                {
                    m_CurrentTypesInMug.Remove(type);
                }
            }
        }
    }

    /// <summary>
    /// Only particles that were counted are subtracted, but the requirement check runs on every
    /// exit, including exits by non-liquids.
    /// </summary>
    private void OnTriggerExit2D(Collider2D other)
    { 
        LiquidBase liquid = other.GetComponent<LiquidBase>();
        if (m_CurrentLiquids.Contains(liquid))
        {
            removeLiquidTypeFromMug(liquid);
            m_CurrentLiquids.Remove(liquid);
            if (m_LiquidAddedAction != null)
            {
                m_LiquidAddedAction.Invoke(false);
            }
        }

        if (!m_ReqsMet)
        {
            check_requirements();
        }

    }

    public void setActions(System.Action<Mug> a, System.Action<bool> b, System.Action<UnityEngine.Vector3, bool> c)
    {
        m_FullAction = a;
        m_LiquidAddedAction = b;
        m_BonusItemAddedAction = c;
    }

    /// <summary>
    /// Returns at once after the latch. Otherwise it resets the face to idle, recomputes each
    /// required type's ratio, and collects the unmet types. Completed indicators are hidden, the
    /// full callback fires when nothing is unmet, and the average fill is sent to audio.
    /// </summary>
    private void check_requirements()
    {
        if (m_ReqsMet)
            return;

        bool all_reqs_met = true;
        bool some_reqs_met = false;
        List<LiquidType.liquid_type> unmet = new List<LiquidType.liquid_type>();


        if (m_FaceAnim != null)
        {
            m_LastAnim = "idle";
            m_FaceAnim.SetTrigger("idle");
        }


        // Set once any required type is present in the mug at all.
        var test = false;
        foreach (LiquidType.liquid_type type in m_Requirements.Keys)
        {
            if (!m_CurrentTypesInMug.ContainsKey(type))
            {
                all_reqs_met = false;
                unmet.Add(type);
                Debug.Log("continue " + type);
                continue;
            }
            test = true;
            // Example: 4 coffee against a requirement of 10 stores 0.4.
            m_CurrentPercents[type] = m_CurrentTypesInMug[type] / m_Requirements[type];
            if (m_CurrentTypesInMug[type] < m_Requirements[type])
            {
                all_reqs_met = false;
                if (!unmet.Contains(type))
                {
                    unmet.Add(type);

                }
            }
            else
            {
                some_reqs_met = true;
            }
        }
        // Once coffee is no longer unmet, the indicator is hidden; if it was visible, the full
        // sounds play and the completion effect spawns at the indicator.
        if (m_Requirements.ContainsKey(LiquidType.liquid_type.COFFEE) && !unmet.Contains(LiquidType.liquid_type.COFFEE) && m_MissingCoffee != null)
        {
            if (m_MissingCoffee.gameObject.activeInHierarchy)
            {
                AudioManager.Instance.PlaySound("ui_fillindicator_full");
                AudioManager.Instance.PlaySound("ui_heart_pop");
                FXManager.Spawn(m_LiquidCompletePrefab, m_MissingCoffee.transform);
            }
            m_MissingCoffee.gameObject.SetActive(false);
        }
        if (m_Requirements.ContainsKey(LiquidType.liquid_type.MILK) && !unmet.Contains(LiquidType.liquid_type.MILK) && m_MissingMilk != null)
        {
            if (m_MissingMilk.gameObject.activeInHierarchy)
            {
                AudioManager.Instance.PlaySound("ui_fillindicator_full");
                AudioManager.Instance.PlaySound("ui_heart_pop");
                FXManager.Spawn(m_LiquidCompletePrefab, m_MissingMilk.transform);
            }
            m_MissingMilk.gameObject.SetActive(false);
        }
        // Latches before calling back, so a re-entrant check returns immediately.
        if (all_reqs_met)
        {
            m_ReqsMet = true;
            m_FullAction(this);
            if (m_FaceAnim != null)
            {
                m_FaceAnim.SetTrigger("happy");
                m_LastAnim = "happy";
            }


        }
        else
        {
            // Partial progress: each indicator is visible only while its ratio is strictly between
            // 0 and 1. Milk at 0.6 shows a 0.6 fill; at 0 it is hidden.
            if (some_reqs_met || test)
            {

                float completion_pct = 0f;
                if (m_MissingMilk != null && m_CurrentPercents.ContainsKey(LiquidType.liquid_type.MILK) && m_Requirements[LiquidType.liquid_type.MILK] > 0)
                {
                    completion_pct = m_CurrentPercents[LiquidType.liquid_type.MILK];
                    if (completion_pct >= 1f && m_MissingMilk.gameObject.activeInHierarchy)
                    {
                        AudioManager.Instance.PlaySound("ui_fillindicator_full");
                    }
                    m_MissingMilk.gameObject.SetActive(completion_pct < 1f && completion_pct > 0d);
                    m_MissingMilk.UpdateFill(completion_pct);
                }
                if (m_MissingCoffee != null && m_CurrentPercents.ContainsKey(LiquidType.liquid_type.COFFEE) && m_Requirements[LiquidType.liquid_type.COFFEE] > 0)
                {
                    completion_pct = m_CurrentPercents[LiquidType.liquid_type.COFFEE];
                    if (completion_pct >= 1f && m_MissingCoffee.gameObject.activeInHierarchy)
                    {
                        AudioManager.Instance.PlaySound("ui_fillindicator_full");
                    }
                    m_MissingCoffee.gameObject.SetActive(completion_pct < 1f && completion_pct > 0d);
                    m_MissingCoffee.UpdateFill(completion_pct);
                }
            }
        }

        // Averages the ratios that are not NaN; coffee 0.4 and milk 0.8 send 0.6, and with no
        // entries 0 is sent.
        int count = 0;
        float totalPcts = 0;
        foreach(var keyValuePair in m_CurrentPercents)
        {
            if(!float.IsNaN(keyValuePair.Value))
            {
                count++;
                totalPcts += keyValuePair.Value;
            }
        }
        if (count > 0)
        {
            totalPcts /= count;
        }
        AudioManager.Instance.UpdateCupFillState(totalPcts);
    }

    /// <summary>
    /// Runs at most once per cup. Reset does not re-arm it, though it restores the start scale.
    /// </summary>
    public void TriggerEnlarge()
    {
        if(!m_CupEnlarged)
        {
            m_CupEnlarged = true;
            m_Enlarge = true;
            StartCoroutine(Enlarge());
        }
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        // A collider with no rigidbody clears m_Enlarge, which ends the Enlarge loop on its next
        // check.
        if (other.rigidbody == null && m_StopIncreaseOnCollide)
            m_Enlarge = false;
        
        // The impact sound plays only on StaticProp or Line layers and only above a relative speed
        // of 1.
        var isEdge = other.gameObject.layer == LayerMask.NameToLayer("StaticProp") || other.gameObject.layer == LayerMask.NameToLayer("Line");

        if ( isEdge)
        {
            if( other.relativeVelocity.magnitude > 1f)
            {
                AudioManager.Instance.PlaySound("fx_cup_impact");
            }
        }
    }

    /// <summary>
    /// The lerp factor is the accumulated time, so growth speeds up and, because Lerp clamps t, the
    /// scale equals the target once about one second has passed. The loop also stops when m_Enlarge
    /// is cleared.
    /// </summary>
    IEnumerator Enlarge()
    {
        m_GrowTimer = 0;
        while(transform.localScale != m_FinalSize && m_Enlarge)
        {
            m_GrowTimer += Time.deltaTime;
            transform.localScale = Vector3.Lerp(transform.localScale, m_FinalSize, m_GrowTimer);
            yield return null;
        }
    }

    public void TriggerFail()
    {
        if( m_FaceAnim != null )
        {
            m_FaceAnim.SetTrigger("crying");
        }
    }

    /// <summary>
    /// Sets idle, then replays the last state chosen by check_requirements.
    /// </summary>
    public void CancelFail()
    {
        if ( m_FaceAnim != null )
        {
            m_FaceAnim.SetTrigger("idle");
            m_FaceAnim.SetTrigger(m_LastAnim);
        }
    }

    /// <summary>
    /// Clears the tallies and the latch but keeps m_Requirements. It hides the indicators and star,
    /// returns the face to sleepy, and stops a pending sugar-cube coroutine before the base reset.
    /// </summary>
    public override void Reset()
    {
        m_CurrentTypesInMug.Clear();
        m_CurrentPercents.Clear();
        m_CurrentLiquids.Clear();
        m_ReqsMet = false;
        if (m_MissingMilk != null)
            m_MissingMilk.gameObject.SetActive(false);
        if (m_MissingCoffee != null)
            m_MissingCoffee.gameObject.SetActive(false);
        m_FaceAnim.ResetTrigger("idle");
        m_FaceAnim.ResetTrigger("crying");
        m_FaceAnim.ResetTrigger("happy");
        m_FaceAnim.SetTrigger("sleepy");
        if(m_SugarcubeCoroutine != null)
        {
            StopCoroutine(m_SugarcubeCoroutine);
        }
        m_StarAnim.SetActive(false);

        base.Reset();
    }
}
