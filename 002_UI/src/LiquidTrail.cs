/*
 * Draws a fading trail of sprite particles behind a moving transform. FixedUpdate keeps a ring of
 * History segments, stretching the newest to the current position and starting a new one every
 * 1/samplesPerSecond seconds. Update walks them from newest to oldest over the last m_Duration
 * seconds, sums their lengths, spaces the particles along that path and fades each by its distance
 * from the root. Setup must run before any other call.
 */
using System;
using UnityEngine;
using Core;

public class LiquidTrail
{
    [Serializable]
    public class Particle
    {
        public Transform transform;
        public SpriteRenderer renderer;
        public SpriteRenderer normalRenderer;
    }

    [Serializable]
    public class Properties
    {
        public int samplesPerSecond = 30;
        public float maxDistance = 20.0f;
        /// <summary>
        /// Each trail picks its window length at random between minDuration and maxDuration in
        /// Setup.
        /// </summary>
        public float minDuration = 0.1f;
        public float maxDuration = 0.12f;
        public float minSize = 0.15f;
        /// <summary>
        /// Alpha ramps from zero at minAlphaDistance from the root to full at maxAlphaDistance.
        /// </summary>
        public float maxAlphaDistance = 0.2f;
        public float minAlphaDistance = 0.1f;
        public Particle[] particles = Array.Empty<Particle>();
    }

    public struct History
    {
        public float startTime;
        public float endTime;
        private Vector3 startPoint;
        private Vector3 endPoint;
        private float distance;
        private float deltaTime;

        public float GetDistance(float minTime)
        {
            // Keeps only the share of the segment after minTime: with startTime 1.00, deltaTime
            // 0.04 and minTime 1.01 it returns 0.75 of the length, and a segment starting after
            // minTime returns all of it.
            float lifetimePercent = 1.0f - Mathf.Clamp01((minTime - startTime) / deltaTime);
            return lifetimePercent * distance;
        }

        public Vector3 GetPoint(float distance)
        {
            // Measured back from the newer end, so 0 gives endPoint and the full length gives
            // startPoint.
            return Vector3.Lerp(endPoint, startPoint, distance / this.distance);
        }

        public bool IsValid(float minTime)
        {
            return endTime > minTime;
        }

        public void Setup(float startTime, float endTime, Vector3 startPoint, Vector3 endPoint)
        {
            this.startTime = startTime;
            this.endTime = endTime;
            this.startPoint = startPoint;
            this.endPoint = endPoint;

            Calculate();
        }

        public void Update(float endTime, Vector3 endPoint)
        {
            this.endTime = endTime;
            this.endPoint = endPoint;

            Calculate();
        }

        private void Calculate()
        {
            Vector3 diff = endPoint - startPoint;
            if (Util.IsVectorZero(diff)) // no movement, ignore this point
            {
                distance = 0.0f;
            }
            else
            {
                distance = Util.Normalize(ref diff, false);
            }
            deltaTime = endTime - startTime;
        }
    }

    private Transform m_Root = null;
    private Properties m_Properties = null;
    private Particle[] m_Particles = null;
    private Vector3 m_LastPosition = Vector3.zero;
    private float m_Duration = 1f;
    private CircularList<History> m_History = null;
    private float m_LastTime = 0.0f;
    private float m_TimeUntilSample = 0.0f;

    public void Setup(Transform rootTransform, SpriteRenderer renderer, Properties properties)
    {
        m_Root = rootTransform;
        m_Properties = properties;
        m_Particles = m_Properties.particles;
        m_Duration = UnityEngine.Random.Range(m_Properties.minDuration, m_Properties.maxDuration);

        // Enough segments for the longest window plus two: maxDuration 0.12 at 30 samples gives
        // ceil(3.6) + 2 = 6.
        int historyCount = Mathf.CeilToInt(m_Properties.maxDuration * m_Properties.samplesPerSecond) + 2;
        m_History = new CircularList<History>(historyCount);

        float globalScale = renderer.transform.localScale.x;

        int pCount = m_Particles.Length;
        for (int i = 0; i < pCount; ++i)
        {
            Particle particle = m_Particles[i];
            // Sizes shrink along the trail from the renderer's x scale toward minSize; with four
            // particles the fractions are 0.25, 0.5, 0.75 and 1, so the last particle is exactly
            // minSize.
            float particleScale = Mathf.Lerp(globalScale, m_Properties.minSize, (i + 1) / (float)pCount);

            particle.transform.localScale = particleScale * Vector3.one;
        }

        Reset();
    }

    public void Reset()
    {
        m_LastPosition = m_Root.position;
        m_LastTime = Time.time;
        m_TimeUntilSample = (1f / (m_Properties.samplesPerSecond));

        m_History.Clear();
        History history = new History();
        // A zero-length seed segment gives FixedUpdate a newest entry to extend.
        history.Setup(m_LastTime, m_LastTime, m_LastPosition, m_LastPosition);
        m_History.Add(history);

        foreach (Particle particle in m_Particles)
        {
            particle.transform.position = m_Root.position;
        }
    }
    
    public void Show()
    {
        Reset();

        foreach (Particle particle in m_Particles)
        {
            particle.transform.gameObject.SetActive(true);
        }
    }

    public void Hide()
    {
        foreach (Particle particle in m_Particles)
        {
            particle.transform.gameObject.SetActive(false);
        }
    }

    public void FixedUpdate()
    {
        float curTime = Time.time;
        Vector3 curPos = m_Root.position;
        
        // update the actual movement piece
        History history = m_History[m_History.Count - 1];
        // History is a struct, so the changed copy has to be written back into the list.
        history.Update(curTime, curPos);
        m_History[m_History.Count - 1] = history;
        
        // update the sampling
        m_TimeUntilSample -= Time.deltaTime;
        if (m_TimeUntilSample < 0.0f) // make a new one
        {
            history.Setup(curTime, curTime, curPos, curPos);
            m_History.Add(history);
            m_TimeUntilSample = (1f / (m_Properties.samplesPerSecond));
        }

        m_LastPosition = curPos;
        m_LastTime = curTime;
    }

    public void Update(Color color)
    {
        float minTime = Time.time - m_Duration;
        int historyCount = m_History.Count;

        float maxRadius = 0.0f;
        for (int i = historyCount - 1; i >= 0; --i)
        {
            History history = m_History[i];
            if (history.IsValid(minTime) == false)
            {
                // Entries further back are older still, so the first expired one ends the walk.
                break;
            }

            maxRadius += history.GetDistance(minTime);
        }
        // Caps the trail length, e.g. at 20 units by default.
        maxRadius = Mathf.Min(maxRadius, m_Properties.maxDistance);
        
        // move all of the particles to the root if there's no radius
        if (maxRadius < Util.EPSILON)
        {
            // With no measurable trail every particle sits on the root with its renderers off.
            foreach (Particle particle in m_Particles)
            {
                particle.transform.position = m_Root.position;
                particle.renderer.enabled = false;
                particle.normalRenderer.enabled = false;
            }

            return;
        }

        // distribute the particles across the radius
        int particlesCount = m_Particles.Length;
        // Particles are spaced evenly: a length of 0.6 with three particles puts targets at 0.2,
        // 0.4 and 0.6 from the root.
        float particleInterval = maxRadius / particlesCount;
        float targetDist = particleInterval;
        int curParticle = 0;
        for (int j = historyCount - 1; j >= 0; --j)
        {
            History history = m_History[j];
            if (history.IsValid(minTime) == false)
            {
                break;
            }

            float maxHistoryDistance = history.GetDistance(minTime);
            if (maxHistoryDistance < targetDist) // this history isn't far enough to reach the target
            {
                // The target lies past this segment, so its length is used up and the search moves
                // to the next older one.
                targetDist -= maxHistoryDistance;
            }
            else
            {
                Vector3 nextPoint = history.GetPoint(targetDist);

                Particle particle = m_Particles[curParticle];
                particle.transform.position = nextPoint;

                ++curParticle;
                if (curParticle >= particlesCount)
                {
                    break;
                }

                // The next target is measured within this same segment, and ++j cancels the loop's
                // decrement so several particles can land on one long segment; subtracting
                // Util.EPSILON keeps rounding from pushing the last target past the summed length.
                targetDist = particleInterval + targetDist - Util.EPSILON;
                ++j;
            }
        }

        // calculate the alpha and enable them if it's not 0
        foreach (Particle particle in m_Particles)
        {
            Color particleColor = color;
            float dist = Vector3.Distance(particle.transform.position, m_Root.position);
            // With minAlphaDistance 0.1 and maxAlphaDistance 0.2, a particle within 0.1 of the
            // root gets alpha 0, one at 0.15 gets 1 - 0.5³ = 0.875, and one at 0.2 or beyond is
            // opaque.
            float normalizedDist = 1.0f - Mathf.Clamp01((dist - m_Properties.minAlphaDistance) / (m_Properties.maxAlphaDistance - m_Properties.minAlphaDistance));
            particleColor.a = 1.0f - normalizedDist * normalizedDist * normalizedDist;

            particle.renderer.color = particleColor;
            particle.normalRenderer.color = particleColor;

            // Renderers are switched off for fully transparent particles, such as those still at
            // the root.
            bool isEnabled = Util.Approximately(particleColor.a, 0.0f) == false;

            particle.renderer.enabled = isEnabled;
            particle.normalRenderer.enabled = isEnabled;
        }
    }
}
