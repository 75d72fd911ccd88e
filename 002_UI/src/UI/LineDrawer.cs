/*
 * Lets the player draw ink lines with the mouse that become physics bodies. While the button is
 * held, Update starts a stroke at the surface point under the cursor and adds points as the cursor
 * moves. On release, StopDrawing turns the points into a LineRenderer with a Rigidbody2D and one
 * capsule collider per segment. Each stroke's length is taken from the ink total and from an
 * over-fill counter, and the ink left compared with the starting ink decides the star rating. A
 * pen model follows the stroke with a wiggle, hint snapping can guide the points, and Reset
 * destroys the drawn lines and refills the ink.
 */
namespace UI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Collections;
    using Core;
    using Core.UI;
    using UnityEngine;
    using UnityEngine.Serialization;

    public class LineDrawer : LevelObject
    {
        /* new */
        public bool m_DrawHints = false;

        private List<Vector3> m_CurrentDrawingPoints = new List<Vector3>();
        private bool m_Started;
		/// <summary>
		/// Ink is measured in world units of line length; SetInk can replace these defaults for a
		/// level.
		/// </summary>
		private float m_StartingInk = 5.0f;
        private float m_TotalInk = 5.0f;
        private const float m_MaxInk = 50;
        /// <summary>
        /// Counts down from m_MaxInk as strokes are drawn. AddPointToLine stops adding points once
        /// it drops below zero, which caps total line length at about 50 units, separately from
        /// m_TotalInk.
        /// </summary>
        private float m_MaxInkCounter;
        /// <summary>
        /// Star thresholds are fractions of the starting ink that must still remain. With 0.7 and
        /// 0.5, ending with 3.5 of 5 ink earns three stars.
        /// </summary>
        private float m_3StarInk = 0.7f;
        private float m_2StarInk = 0.5f;
        /// <summary>
        /// On release, strokes shorter than this are removed and their ink returned; Start replaces
        /// the default with the MinLineLen property.
        /// </summary>
        private float m_MinLen = 0.4f; // min len to add to ink counter

        private float m_LineLen;
        private bool m_IsCurrentlyDrawing;
        private bool m_DrawingAllowed = true;
        /// <summary>
        /// Set whenever the ink changes and cleared by reading UpdateInk, so a reader sees each
        /// change once.
        /// </summary>
        private bool m_ShouldUpdateInk;

        /* settings */
        [SerializeField]
        private float m_PenRotation = 10;
        [SerializeField]
        private float m_WiggleMultiplier = 0.3f;

        /* objects */
        public Material m_ErrorMaterial;
        public PhysicsMaterial2D m_LineMaterial;
        [SerializeField] private PhysicsMaterial2D m_LinePhysics;
        private LineRenderer m_LineRenderer;
        private LineRenderer m_ErrorLine;
        private GameObject m_Line;
        private GameObject m_InEffect;
        private GameObject m_OutEffect;
        private GameObject m_DrawingInstrument;
        private DrawingPen m_DrawingInstrumentController;

        private Action m_OnStartDrawing;
        private Action m_OnLineDrawn;
        private Action<bool, Vector3> m_OnErrorStateChanged;

        /// <summary>
        /// While no hint is attached, this body is moved towards the cursor with MovePosition, and
        /// each point is read back from its position rather than taken straight from the cursor.
        /// </summary>
        [SerializeField] private Rigidbody2D m_PenPositioner;
        [SerializeField] private CircleCollider2D m_PenPositionerCollider;
        private SnapToHint m_SnapToHint = new SnapToHint();
        private List<GameObject> m_DrawnLines = new List<GameObject>();

        private Vector3 m_EndRot;
        private Vector3 m_StartRot;
        private float m_CurRotateProgress = 0.0f;
        private bool m_Increasing = false;

        /// <summary>
        /// The pending first-point coroutine, kept so that a new stroke or StopDrawing can stop it.
        /// </summary>
        IEnumerator StartDrawingCorutine;

        /// <summary>
        /// One-slot buffer for OverlapPointNonAlloc; only whether anything overlaps matters.
        /// </summary>
        private Collider2D[] StartColliders = new Collider2D[1];
        /// <summary>
        /// Mask of layers 11, 14, 15, 17 and 23; a stroke may not start on a point overlapping any
        /// of them. Segment colliders are put on layer 17, so a new stroke cannot start on an
        /// existing line.
        /// </summary>
        public static readonly int NO_LINE_LAYER_MASK = (1 << 11)|(1<<14)|(1<<15)|(1<<17)|(1<<23);
        /// <summary>
        /// Points closer than this to the last point are skipped. The checks compare squared
        /// distances, 0.0009.
        /// </summary>
        public static readonly float MIN_DRAW_DISTANCE = 0.03f;

        void Start()
        {
            m_MinLen = FloatPropertyDB.GetFloat("MinLineLen");
            m_DrawHints = false;

            /* a line to show red when the player does not draw near the same height */
            m_ErrorLine = new GameObject("error_line").AddComponent<LineRenderer>();
            m_ErrorLine.startWidth = 0.08f;
            m_ErrorLine.endWidth = 0.08f;
            HideErrorLine();

            m_TotalInk = m_StartingInk;
            m_MaxInkCounter = m_MaxInk;
            // Keeps the two-star threshold from being above the three-star one by dropping it to
            // 0.05.
            if (m_2StarInk > m_3StarInk)
            {
                m_2StarInk = 0.05f;
            }

            var penFXInAsset = Singleton<CustomizationManager>.Instance.GetCustomizationAsset<GameObject>(CustomizationManager.CustomizationType.PenFxIn);
            m_InEffect = Instantiate(penFXInAsset);
            m_InEffect.SetActive(false);
            var penFxOutAsset = Singleton<CustomizationManager>.Instance.GetCustomizationAsset<GameObject>(CustomizationManager.CustomizationType.PenFxOut);
            m_OutEffect = Instantiate(penFxOutAsset);
            m_OutEffect.SetActive(false);

            var penAsset = Singleton<CustomizationManager>.Instance.GetCustomizationAsset<GameObject>(CustomizationManager.CustomizationType.PenModel);
            m_DrawingInstrument = Instantiate(penAsset);
            m_DrawingInstrumentController = m_DrawingInstrument.GetComponent<DrawingPen>();
            m_DrawingInstrument.SetActive(false);

            // The pen wiggles between its initial rotation and m_PenRotation degrees more around
            // z.
            m_StartRot = m_DrawingInstrument.transform.eulerAngles;
			
			
            m_EndRot = m_StartRot;
            m_EndRot.z += m_PenRotation;

            m_Line = Singleton<CustomizationManager>.Instance.GetCustomizationAsset<GameObject>(CustomizationManager.CustomizationType.Ink);
            // The positioner's radius is half the line width times PenColliderScale, so at a scale
            // of 1 its diameter equals the drawn line's width.
            m_PenPositionerCollider.radius = FloatPropertyDB.GetFloat("DrawingLineWidth") * FloatPropertyDB.GetFloat("PenColliderScale") * 0.5f;
        }

        public void SetInk(float start, float star3, float star2)
        {
            m_StartingInk = start;
            m_3StarInk = star3;
            m_2StarInk = star2;
            // Only the remaining ink is reset here; the over-fill counter keeps its value.
            m_TotalInk = m_StartingInk;
        }

        public void EnableSnapToHints()
        {
            m_SnapToHint.SetActive();
        }

        void Update()
        {
            // On release the pen is hidden and the error state cleared even when no stroke was in
            // progress, for example after a refused start.
            if (Input.GetMouseButtonUp(0))
            {
                m_DrawingInstrument.SetActive(false);
                ErrorStateChanged(false, Vector3.zero);
                if (m_IsCurrentlyDrawing)
                {
                    StopDrawing();
                }
            }

            /* Check if the player is allowed to start drawing a line */
            if (Input.GetMouseButton(0) && !m_IsCurrentlyDrawing && m_DrawingAllowed)
            {
                StartDrawing();
            }

            /* Check if the player is allowed to already drawing a line */
            if (m_IsCurrentlyDrawing)
            {
                AddPointToLine();
            }
        }

        public void SetOnLineDrawn(Action action)
        {
            m_OnLineDrawn = action;
        }

        public void SetOnErrorStateChanged(Action<bool, Vector3> errorAction)
        {
            m_OnErrorStateChanged = errorAction;
        }

        public void SetOnStartDrawing(Action startDrawing)
        {
            m_OnStartDrawing = startDrawing;
        }

        public bool Drawing { get { return m_IsCurrentlyDrawing; } }
        /// <summary>
        /// Reading this clears the flag, so only the first caller after a change gets true.
        /// </summary>
        public bool UpdateInk { 
            get { 
                bool ink = m_ShouldUpdateInk; 
                m_ShouldUpdateInk = false; 
                return ink; 
            } 
        }
        /// <summary>
        /// Remaining ink as a fraction of the starting ink. It is above 1 after an ink power-up and
        /// can fall below 0, because drawing is limited only by the over-fill counter.
        /// </summary>
        public float InkPct { get { return (m_TotalInk) / m_StartingInk; } }
        public bool HasOverFill { get { return InkPct > 1; } }
        public bool Star2 { get { return InkPct >= m_2StarInk; } }
        public bool Star3 { get { return InkPct >= m_3StarInk; } }

        private void StartDrawing()
        {
            Vector3 start;
            // No stroke starts if the camera ray misses the drawing surface or
            // InterceptInputBehaviour says to ignore this screen point.
            if (!GetWorldPosition(out start) || InterceptInputBehaviour.IgnoreInput(Input.mousePosition))
                return;

            // Invoked before the overlap check, so it fires for refused starts as well.
            if (m_OnStartDrawing != null)
                m_OnStartDrawing();

            //If we oveerlap with an object the ddrawing is not enabled
            if (Physics2D.OverlapPointNonAlloc(start, StartColliders, NO_LINE_LAYER_MASK) > 0)
            {
                m_DrawingInstrument.SetActive(true);
                m_DrawingInstrument.transform.position = start;
                ErrorStateChanged(true, m_DrawingInstrumentController.m_ErrorPositioner.transform.position);
                return;
            }

            /* Begin drawing the line */
            m_IsCurrentlyDrawing = true;
            // Each stroke gets its own instance of the ink prefab; kept strokes are tracked in
            // m_DrawnLines.
            m_LineRenderer = Instantiate(m_Line).GetComponent<LineRenderer>();
            m_LineRenderer.startWidth = FloatPropertyDB.GetFloat("DrawingLineWidth");
            m_LineRenderer.endWidth = FloatPropertyDB.GetFloat("DrawingLineWidth");
            m_LineLen = 0;
            m_PenPositioner.transform.position = start;
            m_PenPositioner.gameObject.SetActive(true);

            Vector3 startPoint = Vector3.zero;
            // If the snapper attaches to a hint, the snapped start becomes the first point at
            // once. Otherwise StartDrawingLogic records the positioner's position one frame later,
            // and until then AddPointToLine returns at its empty-list check.
            m_SnapToHint.StartDrawing(out startPoint);

            m_CurrentDrawingPoints.Clear();
            if (m_SnapToHint.IsAttachedToHint())
            {
                start = startPoint;
                m_CurrentDrawingPoints.Add(start);
            }
            else
            {
                if(StartDrawingCorutine != null)
                    StopCoroutine(StartDrawingCorutine);
                StartDrawingCorutine = StartDrawingLogic();
                StartCoroutine(StartDrawingCorutine);
            }
            m_InEffect.SetActive(false);
            m_InEffect.transform.position = start;
            m_InEffect.SetActive(true);
            m_DrawingInstrument.SetActive(true);
            m_DrawingInstrument.transform.position = start;

            Singleton<AudioManager>.Instance.PlaySound("ui_marker_on");
        }

        private IEnumerator StartDrawingLogic()
        {
            yield return null;
            m_CurrentDrawingPoints.Add(m_PenPositioner.transform.position);
        }

        private void StopDrawing()
        {
            // Stopping the first-point coroutine keeps it from adding a point after the stroke has
            // ended.
            if (StartDrawingCorutine != null)
            {
                StopCoroutine(StartDrawingCorutine);
                StartDrawingCorutine = null;
            }
            m_PenPositioner.gameObject.SetActive(false);
            m_DrawingInstrument.SetActive(false);

            HideErrorLine();
            m_IsCurrentlyDrawing = false;
            // Set even for strokes removed below, because their ink is returned.
            m_ShouldUpdateInk = true;

            /* delete the line if it is too small */
            if (m_LineLen < m_MinLen)
            {
                // Example: with MinLineLen 0.4, a 0.3-long stroke is destroyed and 0.3 goes back
                // to both counters.
                m_MaxInkCounter += m_LineLen; // ink back!
                m_TotalInk += m_LineLen; 
                Destroy(m_LineRenderer.gameObject);
                m_LineRenderer = null;
                return; // exit
            }

            Rigidbody2D rig = m_LineRenderer.gameObject.AddComponent<Rigidbody2D>();
            Vector3 point = Vector3.one;
            // The line object is moved to the centre of its renderer's bounds, and the positions
            // are stored relative to that centre.
            Vector3 pivotPoint = m_LineRenderer.bounds.center;
            m_LineRenderer.transform.position = pivotPoint;
            List<Vector3> points = new List<Vector3>();
            Vector2 dim = Vector2.down;
            Vector3 lineNormal = Vector3.back;
            Vector3 lastPoint = Vector3.forward;
            // For each point after the first, a capsule child sits at the midpoint of the segment
            // from the previous point and is rotated to the segment's angle. Its length is the
            // segment length plus the line width and its height is the line width, so neighbouring
            // capsules overlap at the joints. Example: points (0,0) and (1,0) with width 0.1 give
            // a capsule of size (1.1, 0.1) centred at (0.5, 0).
            for (int i = 0; i < m_CurrentDrawingPoints.Count; i++)
            {
                lastPoint = m_CurrentDrawingPoints[i];
                lineNormal = lastPoint - pivotPoint;
                points.Add(lineNormal);

                /* Collider: add couple of capsule colliders */
                if (i > 0)
                {
                    GameObject newLineColliderGameObject = new GameObject();
                    newLineColliderGameObject.name = "LineCollider";
                    newLineColliderGameObject.layer = 17;
                    newLineColliderGameObject.transform.SetParent(m_LineRenderer.transform, false);
                    CapsuleCollider2D capsuleCollider = newLineColliderGameObject.AddComponent<CapsuleCollider2D>();

                    var dist = Vector3.Distance(point, lastPoint);
                    point.x = (point.x + lastPoint.x) / 2f;
                    point.y = (point.y + lastPoint.y) / 2f;

                    newLineColliderGameObject.transform.position = point;
                    capsuleCollider.offset = Vector2.zero;
                    float angle = Mathf.Atan2(lastPoint.y - point.y, lastPoint.x - point.x);

                    // NOTE hardcoded for now
                    dim.x = dist +  m_LineRenderer.startWidth;
                    dim.y = m_LineRenderer.startWidth;

                    capsuleCollider.direction = CapsuleDirection2D.Horizontal;
                    capsuleCollider.size = dim;
                    newLineColliderGameObject.transform.Rotate(Vector3.forward, Mathf.Rad2Deg * angle);
                }
                point = lastPoint;
            }
            // Every stored position is put at depth -0.1 before it is given to the renderer.
            for(int i = 0; i < points.Count; i++)
            {
                Vector3 v = points[i];
                v = new Vector3(v.x, v.y, -0.1f);
                points[i] = v;
            }
            m_LineRenderer.SetPositions(points.ToArray());
            // Kept so that Reset can destroy the line.
            m_DrawnLines.Add(m_LineRenderer.gameObject);

            /* new hint save */
            if (m_DrawHints)
            {
                DrawHints();
            }

            /* Physics setup */
            rig.mass = 100;
            rig.gravityScale = 0.33f;
            rig.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
            rig.sharedMaterial = m_LinePhysics;
            GetPivotPoint();

            // Fires only for the first kept stroke until Reset clears m_Started; removed short
            // strokes do not count.
            if (m_OnLineDrawn != null && !m_Started)
            {
                m_OnLineDrawn();
                m_Started = true;
            }

            m_OutEffect.SetActive(false);
            // point holds the stroke's last point here, so the out effect plays where the stroke
            // ended.
            m_OutEffect.transform.position = point;
            m_OutEffect.SetActive(true);

            if(m_SnapToHint.IsAttachedToHint())
            {
                m_SnapToHint.HideLine();
            }

            Singleton<AudioManager>.Instance.PlaySound("ui_marker_off");
        }

        /* destroy old hints */
        private void DeleteHints()
        {
            // The parent is found by its name; only its children are destroyed.
            var hintParent = GameObject.Find("hint_parent");
            if (hintParent == null)
                return;
            foreach (Transform t in hintParent.transform)
                Destroy(t.gameObject);
        }

        /* saves the line drawn as a hint */
        private void DrawHints()
        {
            // Each saved hint is a plain LineRenderer holding the stroke's world points under
            // hint_parent. The parent is created, with the tag hint, if it is missing.
            var hintParent = GameObject.Find("hint_parent");
            if (hintParent == null)
            {
                hintParent = new GameObject("hint_parent");
                hintParent.tag = "hint"; // json tag
            }

            var go = new GameObject("hint");
            var lr = go.AddComponent<LineRenderer>();
            lr.startWidth = m_LineRenderer.startWidth;
            lr.endWidth = m_LineRenderer.endWidth;
            lr.positionCount = m_CurrentDrawingPoints.Count;
            lr.SetPositions(m_CurrentDrawingPoints.ToArray());
            lr.transform.SetParent(hintParent.transform);
        }

        private void GetPivotPoint()
        {
            float d = 0;
            List<float> dists = new List<float>();
            Vector3 wPoint = Vector3.zero;
            List<Vector3> midPoints = new List<Vector3>();
            for (int i = 0; i < m_CurrentDrawingPoints.Count; i++)
            {
                if (i == 0) continue;
                float dist = Vector3.Distance(m_CurrentDrawingPoints[i], m_CurrentDrawingPoints[i - 1]);
                Vector3 midPoint = (m_CurrentDrawingPoints[i] - m_CurrentDrawingPoints[i - 1]) * 0.5f + m_CurrentDrawingPoints[i];
                midPoints.Add(midPoint);
                dists.Add(dist);
                d += dist;
                wPoint += midPoint * dist;
            }

            wPoint /= d;
        }

        public void SetLineObject(GameObject line)
        {
            m_Line = line;
        }

        public void AllowDrawing(bool isDrawingAllowed)
        {
            m_DrawingAllowed = isDrawingAllowed;
        }

        private void DrawErrorLine(Vector3 lastPoint, Vector3 pos)
        {
            m_ErrorLine.gameObject.SetActive(true);
            m_ErrorLine.sharedMaterial = m_ErrorMaterial;
            m_ErrorLine.SetPositions(new Vector3[] { lastPoint, pos });
        }

        private void HideErrorLine()
        {
            /* We use the gameObject to set active */
            m_ErrorLine.gameObject.SetActive(false);
        }

        private void AddPointToLine()
        {
            // Once the over-fill counter is below zero the stroke stops growing, but drawing mode
            // lasts until release.
            if (m_MaxInkCounter < 0)
            {
                return;
            }

            if (m_CurrentDrawingPoints.Count == 0)
            {
                return;
            }

            var distance = 0f;
            Vector3 currentPos = Vector3.zero;
           
            Vector3 lastPoint = m_CurrentDrawingPoints.Last();
            // When the ray misses the surface, the cursor is projected to the last point's depth,
            // the error state is raised and a line is drawn to the cursor. The projected point is
            // still used, and adding a point hides that line again, so it stays visible only while
            // no point is added.
            if (!GetWorldPosition(out currentPos))
            {
                Vector3 pos = Input.mousePosition;
                pos.z = Mathf.Abs(Camera.main.transform.position.z - lastPoint.z);
                pos = Camera.main.ScreenToWorldPoint(pos);
                ErrorStateChanged(true, m_DrawingInstrumentController.m_ErrorPositioner.transform.position);
                DrawErrorLine(lastPoint, pos);

                currentPos = pos;
            }
            else
            {
                ErrorStateChanged(false, Vector3.zero);
            }

            // Cursor movement under 0.03 units adds nothing and sets the marker sound to 0.
            if(Core.Util.SqrDistance2(lastPoint, currentPos) < MIN_DRAW_DISTANCE*MIN_DRAW_DISTANCE)
            {
                Singleton<AudioManager>.Instance.UpdateMarkerSound(0);
                return;
            }

            if (m_SnapToHint.IsAttachedToHint())
            {
                // With a hint attached, the snapper supplies the next position and receives the
                // point list by reference, and the positioner is switched off.
                currentPos = m_SnapToHint.GetHintProgress(currentPos, ref m_CurrentDrawingPoints, out distance);
                m_PenPositioner.gameObject.SetActive(false); //make sure the pen positioner is off
            }
            else
            {
                // The positioner is moved and its position taken. A second distance check at z
                // -0.1 skips the point if the body barely moved.
                m_PenPositioner.MovePosition(currentPos);
                currentPos = m_PenPositioner.transform.position;
                currentPos.z = lastPoint.z = -0.1f;
                if (Core.Util.SqrDistance2(lastPoint, currentPos) < MIN_DRAW_DISTANCE * MIN_DRAW_DISTANCE)
                {
                    Singleton<AudioManager>.Instance.UpdateMarkerSound(0);
                    return;
                }
            }

            /* update distances */
            currentPos.z = lastPoint.z = -0.1f;
            var normalLine = currentPos - lastPoint;
            // The result is used as the step length: it is subtracted from both ink counters,
            // added to the stroke length and passed to the marker sound.
            distance = Core.Util.Normalize(ref normalLine);
            Singleton<AudioManager>.Instance.UpdateMarkerSound(distance);

            m_TotalInk -= distance;
            m_MaxInkCounter -= distance; // overfill
            m_LineLen += distance;
            m_ShouldUpdateInk = true;
            /* Hide the error line */
            HideErrorLine();

            /* Add the point to the lines */
            m_CurrentDrawingPoints.Add(currentPos);
            m_DrawingInstrument.transform.position = currentPos;

            // Wiggle progress moves between about 0 and 1 by distance times m_WiggleMultiplier. At
            // 0.3 the pen makes one full turn over about 3.3 units of line, and Lerp clamps the
            // small overshoot.
            if (m_CurRotateProgress > 1)
            {
                m_Increasing = false;
            }
            else if (m_CurRotateProgress < 0)
            {
                m_Increasing = true;
            }

            m_CurRotateProgress += m_Increasing ? distance * m_WiggleMultiplier : distance * -1 * m_WiggleMultiplier;
            m_DrawingInstrument.transform.eulerAngles = Vector3.Lerp(m_StartRot, m_EndRot, m_CurRotateProgress);

            for(int i = 0; i < m_CurrentDrawingPoints.Count; i++)
            {
                Vector3 v = m_CurrentDrawingPoints[i];
                v = new Vector3(v.x, v.y, -0.1f);
                m_CurrentDrawingPoints[i] = v;
            }
            // The whole list is rewritten to the renderer on each added point.
            m_LineRenderer.positionCount = m_CurrentDrawingPoints.Count;
            m_LineRenderer.SetPositions(m_CurrentDrawingPoints.ToArray());
        }

        /* Moved my method for getting the line position into its own little function */
        private bool GetWorldPosition(out Vector3 pos)
        {
            // Uses a 3D physics raycast of up to 1000 units with layer mask 1024, then flattens
            // the hit to z 0.
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (!Physics.Raycast(ray, out hit, 1000, 1024))
            {
                Debug.Log("raycst didn't hit anything");
                pos = Vector3.zero;
                return false;
            }
            pos = hit.point;
            pos.z = 0.0f; // for 2D!!!
            return true;
        }

        /// <summary>
        /// One star, plus one for each threshold met. With thresholds 0.5 and 0.7, 3 of 5 ink left
        /// (0.6) gives 2.
        /// </summary>
        public int InkStars()
        {
            int stars = 1;
            if (InkPct >= m_2StarInk) stars++;
            if (InkPct >= m_3StarInk) stars++;
            return stars;
        }

        public void InkPowerupTriggered(float modifier)
        {
            // Adds a share of the starting ink: modifier 0.5 with 5 starting ink adds 2.5. The
            // over-fill counter is not changed.
            m_TotalInk += m_StartingInk * modifier;
        }

        /// <summary>
        /// The callback is optional; the pen's error state is always updated.
        /// </summary>
        private void ErrorStateChanged(bool error, Vector3 pos)
        {
            if (m_OnErrorStateChanged != null)
                m_OnErrorStateChanged(error, pos);
            
            m_DrawingInstrumentController.SetErrorState(error);
        }

        public override void Reset()
        {
            // The line in progress is finished first, so the loop below also destroys it and the
            // ink it gives back is replaced by the refill.
            if (m_IsCurrentlyDrawing)
            {
                StopDrawing();
            }
            m_Started = false;
            m_TotalInk = m_StartingInk;
            m_ShouldUpdateInk = true;
            // Both counters return to full. The hint snapper is reset, saved hints are deleted if
            // hint saving is on, and then the base restores the cached transform.
            m_MaxInkCounter = m_MaxInk;
            foreach(var l in m_DrawnLines)
                Destroy(l);
            m_DrawnLines.Clear();
            m_SnapToHint.Reset();
            if (m_DrawHints)
            {
                DeleteHints();
            }
            base.Reset();
        }
    }
}
