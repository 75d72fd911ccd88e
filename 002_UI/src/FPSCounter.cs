/*
 * Overlay that works only while its canvas is active. It measures real frame time and shows the
 * average FPS over a window of up to five seconds, plus the lowest and highest per-frame FPS seen
 * since the min/max window last reset. The text refreshes every other frame and is colored by the
 * average. A second label shows resolution, quality setting and the game state manager's
 * slow-loading flag.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class FPSCounter : MonoBehaviour
{
    private static readonly string DISPLAY_STRING = "f0";

    public Canvas m_Canvas;
    public Text m_FPSText;
    public Text m_OtherText;

    private float m_Time;
    private float m_Time2;
    private float m_TimeLastFrame;
    private int m_Frames;
    private float m_Frequency = 5.0f;
    private float m_MinMaxFrequency = 5.0f;
    private float m_Low = 0.01f;
    private float m_High = 0.1f;
    private int m_TimeSlice = -1;

    //============================================================================================ PUBLIC
    public void Show(bool alive) {
        m_Canvas.gameObject.SetActive(alive);
    }

    //============================================================================================ PUBLIC
    public bool IsShowing() {
        return m_Canvas.gameObject.activeInHierarchy;
    }

    //============================================================================================ PUBLIC
    private void Awake() {
        DontDestroyOnLoad(this.gameObject);
    }

    //============================================================================================ PUBLIC
    private void Update() {
        if (!this.IsShowing())
            return;

        // realtimeSinceStartup ignores time scale. While hidden, m_TimeLastFrame is not updated,
        // so the first shown frame's dt spans the whole hidden gap.
        float dt = Time.realtimeSinceStartup - m_TimeLastFrame;
        // m_High keeps the shortest frame time and m_Low the longest, so 1/m_High is the highest
        // FPS and 1/m_Low the lowest; e.g. frames of 0.01 s and 0.05 s display as (20,100).
        if (dt < m_High) {
            m_High = dt;
        }

        if (dt > m_Low) {
            m_Low = dt;
        }

        m_Time += dt;
        m_Frames++;

        if (m_Time > m_Frequency) {
            // The window restarts from the current frame rather than from zero, so the average
            // still includes this frame.
            m_Time = dt;
            m_Frames = 1;
        }

        m_Time2 += dt;
        if (m_Time2 > m_MinMaxFrequency) {
            m_Time2 = dt;
            m_Low = dt;
            m_High = dt;
        }

        m_TimeLastFrame = Time.realtimeSinceStartup;

        // Starting at -1, the first shown frame updates the text. After the reset to 3, the
        // counter returns at 2 and updates at 1, so the text refreshes every second frame.
        m_TimeSlice--;
        if (m_TimeSlice > 1)
            return;

        m_TimeSlice = 3;

        float fps = (float)m_Frames / m_Time;
        // E.g. 20 FPS is yellow: above 24 is green, above 14 yellow, otherwise red.
        m_FPSText.color = (fps > 24) ? Color.green : ((fps > 14) ? Color.yellow : Color.red);
        float low = 1.0f / m_Low;
        float high = 1.0f / m_High;

        m_FPSText.text = new StringBuilder().Append(fps.ToString(DISPLAY_STRING))
                                            .Append(" FPS (")
                                            .Append(low.ToString(DISPLAY_STRING))
                                            .Append(",")
                                            .Append(high.ToString(DISPLAY_STRING))
                                            .Append(")")
                                            .ToString();

        m_OtherText.text = Core.Str.Build(Screen.width.ToString(), "x", Screen.height.ToString(), 
                                          "\n", QualityManager.Setting.ToString(), 
                                          " ", Singleton<GameStateManager>.Instance.SlowLoading.ToString());
    }
}
