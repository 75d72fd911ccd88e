/*
 * Lets a drag follow a predrawn hint line. StartDrawing caches each tagged LineRenderer's points
 * as segments in both directions. If SetActive was called, it then raycasts from the pointer to
 * pick a hint and whichever end is nearer. GetHintProgress projects each new position onto the
 * segments from the last reached one onward, so progress only moves forward, and reports the
 * polyline covered so far and the distance gained. SnapPosition and HideLine act on the hint
 * chosen by the last StartDrawing, and Reset drops the cache so the next StartDrawing rebuilds it.
 */
using System.Collections.Generic;
using Core;
using UnityEngine;

using Extensions;


public class SnapToHint
{
    /// <summary>
    /// One hint segment: its start, the direction to the next point and its length; GetHintProgress
    /// treats dir as a unit direction and dist as the segment length.
    /// </summary>
    public struct Point
    {
        public Vector3 pos;
        public Vector3 dir;
        public float dist;
    };

    /// <summary>
    /// Maximum distance for the pointer raycast.
    /// </summary>
    private const float LIMIT = 1000f;

    private LineRenderer m_HintRenderer;
    private bool m_IsShowingHint = false;
    private bool m_IsAttachedToHint;
    /// <summary>
    /// Segment arrays keyed by LineRenderer instance ID, one walked first-to-last and the other
    /// last-to-first; entries are added to both together.
    /// </summary>
    private Dictionary<int, Point[]> m_PointLists = null;
    private Dictionary<int, Point[]> m_ReversePointLists = null;
    private Point[] m_Points;
    /// <summary>
    /// Segment index and offset reached so far; GetHintProgress never searches before them, so
    /// progress cannot move backwards.
    /// </summary>
    private int m_CurrentIndex;
    private float m_CurrentOffset;
    /// <summary>
    /// Path length covered so far, used to compute each call's gain.
    /// </summary>
    private float m_CurrentDistance;
    /// <summary>
    /// True when the pointer started nearer the first point, so the forward list is used.
    /// </summary>
    private bool m_TipToTail = true;
    /// <summary>
    /// Scratch list reused on each call; its contents are copied into the caller's list.
    /// </summary>
    private List<Vector3> m_Progress = new List<Vector3>();

    /// <summary>
    /// Enables attaching on later StartDrawing calls; no member here clears the flag.
    /// </summary>
    public void SetActive()
    {
        m_IsShowingHint = true;
    }

    public bool IsAttachedToHint()
    {
        return m_IsAttachedToHint;
    }

    public void StartDrawing(out Vector3 hintPos)
    {
        // The cache is built only when missing, so hint lines added or changed afterwards are not
        // seen until Reset.
        if (m_PointLists == null || m_ReversePointLists == null)
        {
			var hintObjects = GameObject.FindGameObjectsWithTag(Tags.HINT);
			
            m_PointLists = new Dictionary<int, Point[]>(hintObjects.Length);
            m_ReversePointLists = new Dictionary<int, Point[]>(hintObjects.Length);
			
			foreach (var hintObject in hintObjects)
            {
                var hints = hintObject.GetComponentsInChildren<LineRenderer>();
                foreach (var hint in hints)
                {
                    var numPoints = hint.positionCount;
                    // Two points are needed to form a segment; shorter lines are skipped and can
                    // never be attached to.
                    if (numPoints < 2)
                    {
                        continue;
                    }

                    var points = new Vector3[numPoints];
                    hint.GetPositions(points);
                    var tempPoints = new Point[points.Length];
                    for (int i = 0; i < numPoints - 1; ++i)
                    {
                        var point = new Point();
                        point.pos = points[i];
                        point.dir = points[i + 1] - point.pos;
                        point.dist = point.dir.Normalize(false);
                        tempPoints[i] = point;
                    }
                    // Closing entry at the last point reuses the previous direction with a length
                    // of 0.001, so the final point itself can be reached; for example, points A,
                    // B, C give A→B, B→C, then C along B→C.
                    var lastPoint = new Point();
                    lastPoint.pos = points[numPoints - 1];
                    lastPoint.dir = tempPoints[numPoints - 2].dir;
                    lastPoint.dist = 0.001f;
                    tempPoints[numPoints - 1] = lastPoint;
                    m_PointLists.Add(hint.GetInstanceID(), tempPoints);

                    // Same segments walked backwards: for A, B, C this gives C→B, B→A, then A
                    // along B→A.
                    var reversePoints = new Point[points.Length];
                    for (int i = 0; i < numPoints - 1; ++i)
                    {
                        var point = new Point();
                        point.pos = points[numPoints - i - 1];
                        point.dir = points[numPoints - i - 2] - point.pos;
                        point.dist = point.dir.Normalize(false);
                        reversePoints[i] = point;
                    }
                    lastPoint = new Point();
                    lastPoint.pos = points[0];
                    lastPoint.dir = reversePoints[numPoints - 2].dir;
                    lastPoint.dist = 0.001f;
                    reversePoints[reversePoints.Length - 1] = lastPoint;
                    m_ReversePointLists.Add(hint.GetInstanceID(), reversePoints);
                }                
            }
        }

        // Each stroke starts at the beginning of the line with zero progress; hintPos stays zero
        // unless a hint is hit.
        m_IsAttachedToHint = false;
        m_CurrentIndex = 0;
        m_CurrentOffset = 0f;
        m_CurrentDistance = 0f;

        m_HintRenderer = null;

        hintPos = Vector3.zero;

        if (m_IsShowingHint)
        {
            m_IsAttachedToHint = IsIntersectingHint(out hintPos);
        }
    }

    /// <summary>
    /// A hit counts only if a LineRenderer on or above the hit collider is in the cache.
    /// </summary>
    private bool IsIntersectingHint(out Vector3 hintPos)
    {
        hintPos = Vector3.zero;

        // Converts the pointer to world space 34 units in front of the camera.
        var pos = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x,
                                                             Input.mousePosition.y,
                                                             34f));
        pos.z = Camera.main.transform.position.z;
        var hit = Physics2D.Raycast(pos, Camera.main.transform.forward, LIMIT, 524288);
        if (hit)
        {
            m_HintRenderer = hit.collider.GetComponentInParent<LineRenderer>();
            if (m_HintRenderer != null)
            {
                var id = m_HintRenderer.GetInstanceID();
                if (m_PointLists.ContainsKey(id) && m_ReversePointLists.ContainsKey(id))
                {
                    m_Points = m_PointLists[id];
                    // Uses whichever end the pointer is nearer to as the start, and returns that
                    // end as hintPos.
                    m_TipToTail = Util.SqrDistance2(m_Points[0].pos, pos) < Util.SqrDistance2(m_Points[m_Points.Length - 1].pos, pos);
                    if (!m_TipToTail)
                    {
                        m_Points = m_ReversePointLists[id];
                    }
                    hintPos = m_Points[0].pos;
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Uses the renderer from the last StartDrawing, which is null if no hint was hit.
    /// </summary>
    public Vector3 SnapPosition(Vector3 pos)
    {
        return LineUtils.ClosestPointOnLine(m_HintRenderer, pos);
    }

    /// <summary>
    /// Needs a prior successful attach, since m_Points is only set then. For example, with points
    /// (0,0,0), (10,0,0), (10,10,0), index 0 and the pointer at (12,4,0): segment 0 clamps to
    /// (10,0,0) at squared distance 20, while segment 1 projects to (10,4,0) at squared distance 4
    /// and wins with offset 4. The distance is then 10 + 4 = 14, linePoints becomes (0,0,0),
    /// (10,0,0), and (10,4,0) is returned.
    /// </summary>
    public Vector3 GetHintProgress(Vector3 pos, ref List<Vector3> linePoints, out float deltaDistance)
    {
        var bestPos = m_Points[0].pos;
        var bestSqrDist = float.MaxValue;
        var start = m_CurrentIndex;
        var startOffset = m_CurrentOffset;
        for (int i = start; i < m_Points.Length; ++i)
        {
            var point = m_Points[i];
            var line = pos - point.pos;
            var d = Vector3.Dot(line, point.dir);
            // On the starting segment, the lower bound is the saved offset, so the projection
            // cannot slide back along it.
            d = Mathf.Clamp(d, (i == start) ? startOffset : 0f, point.dist);
            var proj = point.pos + d * point.dir;
            var sqrDist = Util.SqrDistance(proj, pos);
            // The strict comparison keeps the earliest segment when two are tied.
            if (sqrDist < bestSqrDist)
            {
                bestSqrDist = sqrDist;
                bestPos = proj;
                m_CurrentIndex = i;
                m_CurrentOffset = d;
            }
        }

        var distance = 0f;

        m_Progress.Clear();
        m_Progress.Add(m_Points[0].pos);

        // Sums the full lengths of the segments before the current one and adds each passed point
        // to the drawn polyline.
        for (int i = 1; i <= m_CurrentIndex; ++i)
        {
            distance += m_Points[i - 1].dist;
            var point = m_Points[i];
            // The current segment's start is skipped when the offset is about zero, since it would
            // coincide with the returned position.
            if (i < m_CurrentIndex || !Util.Approximately(m_CurrentOffset, 0f))
            {
                m_Progress.Add(point.pos);
            }
        }
        distance += m_CurrentOffset;
        // Keeps the total from decreasing, so deltaDistance is never negative.
        distance = Mathf.Max(distance, m_CurrentDistance);

        deltaDistance = distance - m_CurrentDistance;

        m_CurrentDistance = distance;

        linePoints.Clear();
        linePoints.AddRange(m_Progress);

        return bestPos;
    }

    /// <summary>
    /// Deactivates the hint hit by the last StartDrawing, so a hint must have been hit.
    /// </summary>
    public void HideLine()
    {
        m_HintRenderer.gameObject.SetActive(false);
    }

    /// <summary>
    /// Drops only the segment cache; the next StartDrawing rescans tagged objects.
    /// </summary>
    public void Reset()
    {
        m_PointLists = null;
        m_ReversePointLists = null;
    }
}
