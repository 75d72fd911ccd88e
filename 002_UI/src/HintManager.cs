using System;
using System.Collections.Generic;
using Core;
using UnityEngine;

/// <summary>
/// The level's hint lines: LineRenderers under the objects tagged Tags.HINT, each with layer-19
/// colliders that SnapToHint raycasts. They stay hidden until a hint is shown: bought now
/// (ShowHints), or already in use for this level (a tutorial, or a hint that GameStateManager keeps
/// from an earlier play). Shown hints let LineDrawer snap a stroke onto them.
/// </summary>
[Serializable]
public class HintManager
{
    private UI.LineDrawer m_LineDrawer;
    private List<LineRenderer> m_HintLines = new List<LineRenderer>();
    private bool m_Showing;

    public void InitHints(UI.LineDrawer lineDrawer)
    {
        m_LineDrawer = lineDrawer;
        m_HintLines.Clear();
        // Hidden by their renderers, not their objects: tagged objects are found only while
        // active, and SnapToHint caches the lines at the first stroke, which may come before the
        // hint is shown.
        foreach (GameObject hint in GameObject.FindGameObjectsWithTag(Tags.HINT))
        {
            m_HintLines.AddRange(hint.GetComponentsInChildren<LineRenderer>(true));
        }

        m_Showing = false;
        SetLinesVisible(false);
        if (Singleton<GameStateManager>.Instance.IsTutorial() || Singleton<GameStateManager>.Instance.IsHintActive())
        {
            ShowLines();
        }
    }

    /// <summary>
    /// A hint used now. GameStateManager keeps it for the replays of this level.
    /// </summary>
    public void ShowHints()
    {
        Singleton<GameStateManager>.Instance.SetHintActive();
        ShowLines();
    }

    /// <summary>
    /// A stroke that followed a hint hid that line; a replay shows every line again while the hint
    /// is in use. LineDrawer's own Reset then drops SnapToHint's cache so the next stroke finds
    /// them.
    /// </summary>
    public void Reset()
    {
        foreach (LineRenderer line in m_HintLines)
        {
            line.gameObject.SetActive(true);
        }
        SetLinesVisible(m_Showing);
    }

    /// <summary>
    /// Shown hints stay up once the level runs, for the lines still to draw.
    /// </summary>
    public void StartFluids()
    {
    }

    /// <summary>
    /// Nothing changes per frame: lines are shown or hidden only by the calls above and by the
    /// stroke that follows one.
    /// </summary>
    public void Update()
    {
    }

    private void ShowLines()
    {
        m_Showing = true;
        m_LineDrawer.EnableSnapToHints();
        SetLinesVisible(true);
    }

    private void SetLinesVisible(bool visible)
    {
        foreach (LineRenderer line in m_HintLines)
        {
            line.enabled = visible;
        }
    }
}
