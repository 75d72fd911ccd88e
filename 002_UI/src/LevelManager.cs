/*
 * Runs one level from load to result. Start finds the level data, gathers every LevelObject into
 * working lists and gives the LineDrawer its ink limits. One frame later it opens the HUD, whose
 * buttons call the powerup, reset and quit handlers. When the LineDrawer reports a drawn line,
 * StartFluids sets sources flowing and releases frozen bodies. Mugs and sources report back
 * through callbacks that shrink m_UnfilledMugs and m_UnemptySources. Update watches those two
 * lists to start a victory or fail sequence, then waits on a second timer before showing results
 * or reloading.
 */
using System.Collections.Generic;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UI;

public class LevelManager : MonoBehaviour
{
    /// <summary>
    /// Static, so it outlives the scene reload that TriggerDefeat requests. Start sets it to -1
    /// when a different level index loads and then increments it. The first play of a level
    /// therefore counts as 0, and each later Start or Reset adds one.
    /// </summary>
    private static int m_PlayCount;
    private static int m_PrevLevel;
    /// <summary>
    /// Holds the running level's index from Start onward. OnDestroy sets it to -1.
    /// </summary>
    public static int m_CurrentLevel;
    private const int MACHINE_RENDER_OUTER_INDEX = 0;

    /// <summary>
    /// These inspector values are used only when there is no level data or in editor test mode.
    /// SetupLineDrawer otherwise overwrites them from m_Data.
    /// </summary>
    [Header("Temp Till Data")]
    [FormerlySerializedAs("startingInk")]
    public float m_StartingInk = 5.0f;
    [Range(0.1f, 1.0f)]
    public float m_3StarInk = 0.7f;
    [Range(0.05f, 1.0f)]
    public float m_2StarInk = 0.5f;

    [SerializeField] private HintManager m_HintManager = new HintManager();

    private List<FluidSource> m_FluidSources; // flowing faucets
    private List<Mug> m_Mugs;      // cups, ashtrays etc.
    private List<DelayPhysics> m_Delayers;
    private List<Mug> m_UnfilledMugs;   // Mugs not yet full, changes based on if there is enough liquid to fill a mug | ignores widgets
    private List<FluidSource> m_UnemptySources;// Sources that are still filled
    private List<LevelStateAnimation> m_AnimObjects;
    private LineDrawer m_LineDrawer;

    [SerializeField] private GameObject m_TestMachine;

    /// <summary>
    /// Grows across the slow-motion ramp. Only Reset zeroes it, together with m_TimeScaled, which
    /// otherwise blocks a second slow-motion.
    /// </summary>
    private float m_TimeLerpTimer = 0.0f;
    private bool m_TimeScaled = false;

    // End of level logic
    private bool m_ShouldUpdateLevel = true;
    private bool m_LevelEnding = false;
    private bool m_Success;
    private bool m_GotBonusItem;
    private bool m_ReqBonusItem;
    private MenuHud m_LevelUI;
    private LevelData m_Data;

    [SerializeField] private UnityEngine.SpriteRenderer m_BGRenderer;
    [SerializeField] private Transform m_MachineLocator;

    private float m_FailTime;
    private float m_FailTimerShow;
    /// <summary>
    /// Serves three countdowns in turn: the fail countdown while every source is empty, then the
    /// victory delay or the fail delay before the result is shown.
    /// </summary>
    private float m_LevelEndTimer;
    private LevelResults m_Results;

    private bool m_Test = false;

    private System.Collections.IEnumerator Start()
    {
        m_TestMachine.SetActive(false);

        m_ShouldUpdateLevel = true;

        s_MaxTimeScale = 1.0f;

        Singleton<AudioManager>.Instance.SetGameState(AudioManager.GameState.GAMESTATE_GAMEPLAY_START);

        m_Data = Singleton<GameStateManager>.Instance.CurrentLevelData;

        // In the editor, the first loaded scene whose name matches a LevelDataDB entry supplies
        // the data. The two breaks stop both loops at that first match.
        if (m_Data == null)
        {
            if (Application.isEditor)
            {
                m_Test = true;

                int sceneCount = SceneManager.sceneCount;
                for (int i = 0; i < sceneCount; ++i)
                {
                    Scene scene = SceneManager.GetSceneAt(i);

                    foreach (LevelData data in LevelDataDB.GetValues())
                    {
                        if (Core.Str.Equals(data.SceneName, scene.name))
                        {
                            m_Data = data;

                            Singleton<GameStateManager>.Instance.SetCurrentLevel(data.LevelIndex);
                            break;
                        }
                    }

                    if (m_Data != null)
                    {
                        break;
                    }
                }
            }
            else
            {
                Debug.LogError("LevelManager.Start() Level data is null");
            }
        }

        m_FailTime = FloatPropertyDB.GetFloat("FailTime");
        m_LevelEndTimer = m_FailTime;
        m_FailTimerShow = FloatPropertyDB.GetFloat("ShowFailTime");

        InitLevelObjects();
        SetupLineDrawer();
        // BindUI, and with it m_LevelUI, only runs after one frame has passed.
        yield return null;
        BindUI();

        if (m_Results == null)
        {
            m_Results = new LevelResults();
        }

        if(m_Data != null)
        {
            // Switching to another level restarts the attempt count. The increment below brings it
            // back to 0.
            if(m_Data.LevelIndex != m_PrevLevel)
            {
                m_PlayCount = -1;
            }

            Player.CurrentUser.m_LastLevel = m_Data.LevelIndex;
            m_CurrentLevel = m_Data.LevelIndex;
            m_PrevLevel = m_Data.LevelIndex;

            SetDifficulty();

            if (!string.IsNullOrEmpty(m_Data.PropIntroImage))
            {
                // The intro menu opens only while the player's wallet has no key named after the
                // intro image.
                if(!Player.UserWallet.HasKey(m_Data.PropIntroImage))
                {
                    PropIntroData data = new PropIntroData();
                    data.m_Image = m_Data.PropIntroImage;
                    data.m_Title = m_Data.PropIntroTitle;
                    data.m_Description = m_Data.PropIntroDescription;

                    StaticManager<MenuManager>.Instance.OpenMenu<MenuPropIntro, PropIntroData>(data);
                }
            }

            Singleton<AnalyticsManager>.Instance.SendLevelStartEvent(m_Data.LevelIndex);

            ++m_PlayCount;
            m_Results.m_playCount = m_PlayCount;
            m_Results.m_InkUsed = 0;
            m_Results.m_Duration = 0;
            m_Results.m_UsedFluidPow = false;
            // 2 marks a hint that was already active when the level started; 1 marks a hint
            // pressed during play.
            m_Results.m_usedHintPow = Singleton<GameStateManager>.Instance.IsHintActive()? 2 : 0;
            m_Results.m_UsedInkPow = false;

            // With SuggestHintCount 3, the suggestion first appears when m_PlayCount reaches 3,
            // the fourth attempt. It is skipped if any hint is used or the level already has 4
            // stars.
            if(m_PlayCount >= FloatPropertyDB.GetFloat("SuggestHintCount") && m_Results.m_usedHintPow < 1 && Player.CurrentUser.GetStarsForLevel(m_Data.LevelIndex) < 4)
            {
                m_LevelUI.SuggestHint();
            }
            else
            {
                m_LevelUI.HideSuggestHint();
            }
        }
        
        // Because this runs after the yield, m_LevelUI exists when these callbacks are wired.
        m_LineDrawer.SetOnErrorStateChanged(new Action<bool, Vector3>(m_LevelUI.UpdateErrorMarker));

        m_HintManager.InitHints(m_LineDrawer);
        m_LineDrawer.SetOnStartDrawing(new Action(ResetSuggestHint));

        // Registers this manager so that ResetManager can call Reset on a replay.
        StaticManager<ResetManager>.Instance.LogResetables(this);
    }
    
    public void Reset()
    {
        m_GotBonusItem = false;
        m_LevelUI.Reset();
        m_LevelEndTimer = m_FailTime;
        // The working lists are rebuilt as copies, so removing mugs or sources during play leaves
        // m_FluidSources and m_Mugs whole.
        m_UnemptySources = new List<FluidSource>(m_FluidSources);
        m_UnfilledMugs = new List<Mug>(m_Mugs);
        m_LevelUI.UpdateFailTimer(false, Mathf.Round(m_LevelEndTimer));
        m_LevelEnding = false;
        m_ShouldUpdateLevel = true;

        m_HintManager.Reset();

        m_Results = new LevelResults();
        // A replay counts as another attempt toward the hint suggestion, just as Start does.
        ++m_PlayCount;
        m_Results.m_playCount = m_PlayCount;

        // The replay starts at normal speed with slow motion ready again; StopAllCoroutines ends
        // a slow-motion ramp still running, the only coroutine left once Start has finished.
        StopAllCoroutines();
        m_TimeScaled = false;
        m_TimeLerpTimer = 0.0f;
        s_MaxTimeScale = Time.timeScale = 1;

        if (m_PlayCount >= FloatPropertyDB.GetFloat("SuggestHintCount") && m_Results.m_usedHintPow < 1 && Player.CurrentUser.GetStarsForLevel(m_Data.LevelIndex) < 4)
        {
            m_LevelUI.SuggestHint();
        }
        else
        {
            m_LevelUI.HideSuggestHint();
        }
    }


    /// <summary>
    /// Called when drawing starts, so the suggestion disappears as soon as the player draws. Once
    /// the threshold has been reached, the count drops to -1, and the next Reset brings it to 0,
    /// restarting the tally.
    /// </summary>
    private void ResetSuggestHint()
    {
        m_LevelUI.HideSuggestHint();

        if (m_PlayCount >= FloatPropertyDB.GetFloat("SuggestHintCount"))
        {
            m_PlayCount = -1;
        }

    }

    private void SetDifficulty()
    {
        WorldData worldData = WorldDataDB.Get(m_Data.WorldID);
        DifficultyData diffData = DifficultyDataDB.Get(m_Data.Difficulty);

        // The difficulty's background is used if it is set; an empty one falls back to the world
        // background.
        Sprite bg = Resources.Load<Sprite>(Core.Str.Build("Machine_Background/", string.IsNullOrEmpty(diffData.MachineBGMaterial)? worldData.WorldBG : diffData.MachineBGMaterial));

        m_BGRenderer.sprite = bg;

        GameObject obj = Resources.Load<GameObject>(Core.Str.Build("MachinePrefab/", diffData.MachineMaterial));
        // The machine prefab is placed at the locator's origin, and nothing is spawned when the
        // load finds no prefab.
        if(obj != null)
        {
            Transform tf = Instantiate(obj, m_MachineLocator).transform;
            tf.localPosition = Vector3.zero;
        }
    }

    private void BindUI()
    {
        MenuHudData data = new MenuHudData(new Action(TriggerCupPowerup), new Action(TriggerInkPowerup),
                                            new Action(TriggerSloMoPowerup), new Action(HintButtonPressed), 
                                            new Action(TriggerFluidPowerup), new Action(OnLevelReset), new Action(OnLevelQuit));

        data.m_HasSugar = m_ReqBonusItem;

        bool hasMilk = false;
        bool hasCoffee = false;

        if (m_Data != null)
        {
            // With level data, only the first entry of each requirement list decides whether the
            // HUD shows that liquid.
            hasMilk = m_Data.MilkReqs.Count > 0 && m_Data.MilkReqs[0] > 0;
            hasCoffee = m_Data.CoffeeReqs.Count > 0 && m_Data.CoffeeReqs[0] > 0;

            data.m_Level = m_Data.LevelIndex;
            data.m_LevelName = m_Data.LevelName;
        }
        else
        {
            // Without level data, the flags come from scanning the mugs' own requirements, and the
            // scan stops once both liquids are found.
            foreach (Mug mug in m_Mugs)
            {
                if (mug.Requirements != null)
                {
                    if (mug.Requirements.ContainsKey(LiquidType.liquid_type.MILK))
                    {
                        hasMilk = true;
                    }

                    if (mug.Requirements.ContainsKey(LiquidType.liquid_type.COFFEE))
                    {
                        hasCoffee = true;
                    }

                    if (hasCoffee && hasMilk)
                    {
                        break;
                    }
                }
            }
        }
        data.m_HasCoffee = hasCoffee;
        data.m_HasMilk = hasMilk;
        data.m_ink2Star = m_2StarInk;
        data.m_ink3Star = m_3StarInk;

        m_LevelUI = StaticManager<MenuManager>.Instance.OpenMenu<MenuHud, MenuHudData>(data);
    }

    private void SetupLineDrawer()
    {
        // In test mode the inspector ink values stay in force, even though data was found.
        if (m_Data != null && !m_Test)
        {
            m_StartingInk = m_Data.StartingInk;
            m_3StarInk = m_Data.Ink3Star;
            m_2StarInk = m_Data.Ink2Star;
        }

        m_LineDrawer = GetComponent<LineDrawer>();
        m_LineDrawer.SetInk(m_StartingInk, m_3StarInk, m_2StarInk);
        // StartFluids is run each time the LineDrawer reports a drawn line.
        m_LineDrawer.SetOnLineDrawn(new Action(StartFluids));
    }

    private void StartFluids()
    {
        foreach (FluidSource source in m_FluidSources)
        {
            source.StartFluid();
        }

        foreach (DelayPhysics delay in m_Delayers)
        {
            delay.setBody();
        }
        foreach (Clamp clamp in FindObjectsOfType<Clamp>()) { clamp.LevelStart(); }

        foreach (LevelStateAnimation lsa in m_AnimObjects)
        {
            if (lsa != null)
            {
                lsa.PlayFirstDrawAnim();
            }
        }

        m_HintManager.StartFluids();
    }

    private void InitLevelObjects()
    {
        m_FluidSources = new List<FluidSource>();
        m_Delayers = new List<DelayPhysics>();
        m_AnimObjects = new List<LevelStateAnimation>();

        // Each type check below is a separate if, so one object that is several of these types
        // lands in every matching list.
        LevelObject[] levelObjects = FindObjectsOfType<LevelObject>();

        m_Mugs = new List<Mug>();
        m_UnfilledMugs = new List<Mug>();
        m_UnemptySources = new List<FluidSource>();

        foreach (LevelObject levelObject in levelObjects)
        {
            levelObject.CacheTransform();

            if (levelObject is FluidSource)
            {
                FluidSource fluidSource = (FluidSource)levelObject;
                m_FluidSources.Add(fluidSource);
                m_UnemptySources.Add(fluidSource);

                if(m_Data != null)
                {
                    int index = fluidSource.Index;
                    bool isMilk = fluidSource.GetLiquidType() == LiquidType.liquid_type.MILK;

                    // The source's Index selects its entry. A milk source with Index 1 reads
                    // MilkDelays[1] and MilkAmounts[1], and any non-milk source reads the coffee
                    // arrays.
                    float delay = isMilk? m_Data.MilkDelays[index] : m_Data.CoffeeDelays[index];
                    int amount = isMilk ? m_Data.MilkAmounts[index] : m_Data.CoffeeAmounts[index];

                    fluidSource.UpdateDispensing(delay, amount, new Action<FluidSource>(FluidSourceEmpty), m_Test);
                }
            }

            if (levelObject is Mug)
            {
                Mug mug = (Mug)levelObject;
                m_Mugs.Add(mug);
                m_UnfilledMugs.Add(mug);

                mug.setActions(new Action<Mug>(MugFilled), new Action<bool>(CupContentsChanged), new Action<Vector3, bool>(BonusItemComplete));

                if (m_Data != null)
                {
                    // Mugs look up their coffee and milk requirements by their own Index in the
                    // same way.
                    mug.SetLiquidsRequired(LiquidType.liquid_type.COFFEE, m_Data.CoffeeReqs[mug.Index]);
                    mug.SetLiquidsRequired(LiquidType.liquid_type.MILK, m_Data.MilkReqs[mug.Index]);
                }
            }

            if (levelObject is DelayPhysics)
            {
                m_Delayers.Add((DelayPhysics)levelObject);
            }

            if (levelObject is BonusItem)
            {
                // Any BonusItem in the scene marks the level as having one. Nothing clears the
                // flag.
                m_ReqBonusItem = true;
            }

            if(levelObject is LevelStateAnimation)
            {
                m_AnimObjects.Add((LevelStateAnimation)levelObject);
            }
        }
    }

    private void MugFilled(Mug m)
    {
        // A mug already removed, for example one reported filled twice, only logs an error.
        if (m_UnfilledMugs.Contains(m))
        {
            m_UnfilledMugs.Remove(m);
        }
        else
        {
            Debug.LogError("wtf");
        }
    }

    private void FluidSourceEmpty(FluidSource source)
    {
        // A source that is already gone from m_UnemptySources is ignored, so repeated reports do
        // no harm.
        if (m_UnemptySources.Contains(source))
        {
            m_UnemptySources.Remove(source);
        }
    }

    /// <summary>
    /// An entered report records the bonus for the star count. Any other report only runs the HUD's
    /// fourth-star effect at pos.
    /// </summary>
    private void BonusItemComplete(Vector3 pos, bool entered)
    {
        if (entered)
        {
            m_GotBonusItem = true;
        }
        else
        {
            m_LevelUI.GetFourthStar(pos);
        }
    }

    private void CupContentsChanged(bool filling)
    {

        // Once the end sequence has begun, cup changes neither stop the timer nor move the
        // counters.
        if (!m_LevelEnding)
        {
            if (filling)
            {
                ResetFailTimer();
            }
            CalcMugPercents();
        }
    }

    private void ResetFailTimer()
    {
        // With FailTime 5 and the timer at 2.4, each mug cancels its fail state before the timer
        // refills to 5.
        if (m_LevelEndTimer < 3.0f)
        {
            foreach (Mug mug in m_Mugs)
            {
                mug.CancelFail();
            }
        }

        m_LevelEndTimer = m_FailTime;
        m_LevelUI.UpdateFailTimer(false, Mathf.Round(m_LevelEndTimer));
    }

    /// <summary>
    /// Totals are summed over all mugs, so one overfilled mug can make up for another. With milk
    /// needs of 10 and 10 and contents of 8 and 15, the ratio is 23/20, shown as 1. A liquid nobody
    /// needs shows 0.
    /// </summary>
    private void CalcMugPercents()
    {
        int milkReqs = 0;
        int coffeeReqs = 0;
        float milkTotal = 0;
        float coffeeTotal = 0;

        foreach (Mug mug in m_Mugs)
        {
            if (mug.Requirements != null)
            {
                if (mug.Requirements.ContainsKey(LiquidType.liquid_type.MILK))
                {
                    milkReqs += mug.Requirements[LiquidType.liquid_type.MILK];
                }

                if (mug.Requirements.ContainsKey(LiquidType.liquid_type.COFFEE))
                {
                    coffeeReqs += mug.Requirements[LiquidType.liquid_type.COFFEE];
                }
            }
        }

        foreach (Mug mug in m_Mugs)
        {
            if (mug.Requirements != null)
            {
                if (mug.CurrentTypesInMug.ContainsKey(LiquidType.liquid_type.MILK))
                {
                    milkTotal += mug.CurrentTypesInMug[LiquidType.liquid_type.MILK];
                }

                if (mug.CurrentTypesInMug.ContainsKey(LiquidType.liquid_type.COFFEE))
                {
                    coffeeTotal += mug.CurrentTypesInMug[LiquidType.liquid_type.COFFEE];
                }
            }
        }

        float milkPct = 0.0f;
        float coffeePct = 0.0f;

        if (milkReqs > 0)
        {
            milkPct = ((float)milkTotal) / ((float)milkReqs);
        }

        if (coffeeReqs > 0)
        {
            coffeePct = ((float)coffeeTotal) / ((float)coffeeReqs);
        }        

        m_LevelUI.UpdateCounters(Mathf.Min(1.0f, coffeePct), Mathf.Min(1.0f, milkPct));
    }

    void TriggerDefeat()
    {
        // Clearing this flag stops Update, so defeat or victory is triggered only once.
        m_ShouldUpdateLevel = false;

        UpdateResults();
        Singleton<AnalyticsManager>.Instance.SendLevelEndEvent("Failure", m_Data, m_Results);

        Singleton<GameStateManager>.Instance.ReloadLevel();
    }

    void TriggerVictory()
    {
        m_ShouldUpdateLevel = false;

        UpdateResults();
        Singleton<AnalyticsManager>.Instance.SendLevelEndEvent("Victory", m_Data, m_Results);

        int levelIndex = 0;
        bool firstTime = false;
        if (m_Data != null)
        {
            levelIndex = m_Data.LevelIndex;
            // The star count is read before MarkLevelComplete is handed this result.
            firstTime = Player.CurrentUser.GetStarsForLevel(levelIndex) <= 0;
            Player.CurrentUser.MarkLevelComplete(levelIndex, m_Results);
        }

        LevelEndMenuData data = new LevelEndMenuData();
        data.m_Victory = true;
        data.m_Level = levelIndex;
        data.m_Stars = m_Results.m_Stars;
        data.m_Bonus = m_GotBonusItem;
        data.m_BonusInLevel = m_ReqBonusItem;
        data.m_FirstTime = firstTime;

        StaticManager<MenuManager>.Instance.OpenMenu<MenuLevelEnd, LevelEndMenuData>(data);
    }

    private void EndLevel(bool success)
    {
        m_LevelEnding = true;
        m_Success = success;

        // Normal speed is restored at once. s_MaxTimeScale is left as it was until Reset or
        // OnDestroy.
        Time.timeScale = 1;

        foreach (LevelStateAnimation lsa in m_AnimObjects)
        {
            if (lsa != null)
            {
                if (m_Success)
                {
                    lsa.PlayVictoryAnim();
                }
                else
                {
                    lsa.PlayLossAnim();
                }
            }
        }

        if (!m_Success)
        {
            foreach (Mug m in m_Mugs)
            {
                m.TriggerFail();
            }
        }
    }

    void Update()
    {
        if(!m_ShouldUpdateLevel)
        {
            return;
        }

        m_HintManager.Update();

        if (m_LineDrawer != null && m_LineDrawer.UpdateInk)
        {
            m_LevelUI.UpdateInk(m_LineDrawer.InkPct, m_LineDrawer.Star2, m_LineDrawer.Star3);
        }

        if (m_LevelEnding)
        {
            // delaying ending of level
            m_LevelEndTimer -= Time.deltaTime;

            if (m_LevelEndTimer <= 0.0f)
            {
                if(m_Success)
                {
                    TriggerVictory();
                }
                else
                {
                    TriggerDefeat();
                }
            }
        }
        else
        {
            // Victory is checked first. It sets m_LevelEnding, which skips the fail countdown
            // below in that same frame.
            if (m_UnfilledMugs.Count <= 0) // victory!
            {
                EndLevel(true);
                m_LevelEndTimer = FloatPropertyDB.GetFloat("LevelEndTimeVictory");
                m_LevelUI.UpdateFailTimer(false, Mathf.Round(m_LevelEndTimer));
            }

            if (m_UnemptySources.Count <= 0 && !m_LevelEnding)
            {
                m_LevelEndTimer -= Time.deltaTime;
                // With FailTime 10 and ShowFailTime 3, the countdown runs silently until 3 seconds
                // remain, then shows the rounded seconds.
                m_LevelUI.UpdateFailTimer(m_LevelEndTimer <= m_FailTimerShow, Mathf.Round(m_LevelEndTimer));
                if (m_LevelEndTimer <= 0.0f)
                {
                    EndLevel(false);
                    m_LevelEndTimer = FloatPropertyDB.GetFloat("LevelEndTimeFail");
                }
            }
        }
    }

    private void OnLevelReset()
    {
        UpdateResults();
        Singleton<AnalyticsManager>.Instance.SendLevelEndEvent("Replay", m_Data, m_Results);
    }

    private void OnLevelQuit()
    {
        UpdateResults();
        Singleton<AnalyticsManager>.Instance.SendLevelEndEvent("Exited", m_Data, m_Results);
    }

    private void UpdateResults()
    {
        // Stars are the ink stars plus one for the bonus item, so a bonus can add a fourth.
        int stars = m_LineDrawer.InkStars();
        if(m_GotBonusItem)
        {
            ++stars;
        }

        m_Results.m_Bonus = m_GotBonusItem;
        m_Results.m_Stars = stars;
        m_Results.m_InkUsed = m_LineDrawer.InkPct;
    }

    private void OnDestroy()
    {
        // Time.timeScale is global, so leaving the level must undo slow motion, also for the next
        // level's pause menu. -1 marks no level running.
        s_MaxTimeScale = Time.timeScale = 1;
        m_CurrentLevel = -1;
    }



    // handling powerups

    private void TriggerCupPowerup()
    {
        foreach (Mug mug in m_Mugs)
        {
            mug.TriggerEnlarge();
        }
    }
    private void TriggerFluidPowerup()
    {
        foreach (FluidSource source in m_FluidSources)
        {
            source.RefillLiquid();
            // Refilled sources rejoin the working list once each, which stops the empty-source
            // countdown. The fail timer is refilled as well, except during an end sequence.
            if (!m_UnemptySources.Contains(source))
            {
                m_UnemptySources.Add(source);
            }
        }

        if (!m_LevelEnding)
        {
            ResetFailTimer();
        }

        m_Results.m_UsedFluidPow = true;
    }

    private void HintButtonPressed()
    {
        m_HintManager.ShowHints();
        m_Results.m_usedHintPow = m_Results.m_usedHintPow > 0 ? m_Results.m_usedHintPow : 1; //1 is active hint, 2 is saved hint
    }
    private void TriggerInkPowerup()
    {
        m_LineDrawer.InkPowerupTriggered(FloatPropertyDB.GetFloat("ExtraInk"));
        this.m_LevelUI.UpdateInk(m_LineDrawer.InkPct, m_LineDrawer.Star2, m_LineDrawer.Star3);

        m_Results.m_UsedInkPow = true;
    }

    private void TriggerSloMoPowerup()
    {
        // Only one slow-motion can start per play; Reset re-arms it.
        if(!m_TimeScaled)
        {
            StartCoroutine(SlowTime());
        }
    }

    private IEnumerator SlowTime()
    {
        float timeScale = FloatPropertyDB.GetFloat("SlowTimeScale");
        s_MaxTimeScale = timeScale;
        m_TimeScaled = true;

        // The ramp ends with the level, whose end sequence runs at normal speed.
        while (Time.timeScale > timeScale && !m_LevelEnding)
        {
            m_TimeLerpTimer += 1.0f * Time.deltaTime;
            // With SlowTimeScale 0.25, the lerp timer at 0.5 gives a scale of 0.625.
            // Time.deltaTime itself shrinks as time slows, so the ramp lasts longer than one real
            // second. Lerp clamps once the timer reaches 1, so the loop ends exactly at the
            // target.
            Time.timeScale = Mathf.Lerp(1, timeScale, m_TimeLerpTimer);
            yield return null;
        }
    }

    /// <summary>
    /// Holds the slow-motion target from SlowTime onward, and 1 after Start, Reset and OnDestroy.
    /// </summary>
    public static float s_MaxTimeScale = 1.0f;
}
