// Stand-in for Unity's UnityEngine.Transform and RectTransform (the engine is not on this machine):
// the hierarchy with local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> Children = new List<Transform>();
        Transform m_Parent;

        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        internal void CopyFrom(Transform other)
        {
            localPosition = other.localPosition;
            localRotation = other.localRotation;
            localScale = other.localScale;
            m_Parent = other.m_Parent;
            Children.AddRange(other.Children);
            foreach (Transform c in Children)
                c.m_Parent = this;
            if (m_Parent != null)
                m_Parent.Children[m_Parent.Children.IndexOf(other)] = this;
        }

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get { return m_Parent == null ? this : m_Parent.root; }
        }

        public int childCount
        {
            get { return Children.Count; }
        }

        public Transform GetChild(int index)
        {
            return Children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return Children.ToArray().GetEnumerator();
        }

        internal IEnumerable<Transform> AllDescendants()
        {
            foreach (Transform c in Children)
            {
                yield return c;
                foreach (Transform d in c.AllDescendants())
                    yield return d;
            }
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_Parent)
                return;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            UnityEngine.SceneManagement.Scene scene = gameObject.scene;
            if (m_Parent != null)
                m_Parent.Children.Remove(this);
            m_Parent = p;
            if (p != null)
                p.Children.Add(this);
            else
                gameObject.MoveToScene(scene);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool isActive = gameObject.activeInHierarchy;
            if (!wasActive && isActive)
                Lifecycle.Activate(gameObject);
            else if (wasActive && !isActive)
                Lifecycle.Deactivate(gameObject);
        }

        static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        public Vector3 lossyScale
        {
            get
            {
                // The local scales are multiplied up the chain axis by axis, with rotation
                // ignored. Unity's lossyScale differs from this where a non-uniform scale meets a
                // rotation.
                Vector3 ps = m_Parent != null ? m_Parent.lossyScale : Vector3.one;
                return new Vector3(localScale.x * ps.x, localScale.y * ps.y, localScale.z * ps.z);
            }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? localRotation : m_Parent.rotation * localRotation; }
            set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 position
        {
            get { return m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition); }
            set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            return rotation * new Vector3(p.x * s.x, p.y * s.y, p.z * s.z) + position;
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
        }

        public void Translate(Vector3 translation)
        {
            position = position + rotation * translation;
        }

        public void Rotate(Vector3 axis, float angle)
        {
            localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
        }

        public void Rotate(Vector3 eulers)
        {
            localRotation = localRotation * Quaternion.Euler(eulers);
        }

        public void Rotate(float x, float y, float z)
        {
            Rotate(new Vector3(x, y, z));
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.Children.Find(c => c.name == part);
                if (t == null)
                    return null;
            }
            return t;
        }

        public int GetSiblingIndex()
        {
            // A root always gives 0 in this stub, unlike Unity, which gives its index among the
            // scene's roots. SetSiblingIndex below likewise leaves roots unordered.
            return m_Parent == null ? 0 : m_Parent.Children.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            if (m_Parent == null)
                return;
            m_Parent.Children.Remove(this);
            m_Parent.Children.Insert(Mathf.Clamp(index, 0, m_Parent.Children.Count), this);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t.m_Parent)
            {
                if (t == p)
                    return true;
            }
            return false;
        }
    }

    public sealed class RectTransform : Transform
    {
        /// <summary>
        /// In this stub this is a separate field from localPosition, so setting one does not move
        /// the other. In Unity both describe the same placement.
        /// </summary>
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta = new Vector2(100f, 100f);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set
            {
                Vector2 max = offsetMax;
                sizeDelta = max - value;
                anchoredPosition = value + Vector2.Scale(sizeDelta, pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set
            {
                Vector2 min = offsetMin;
                sizeDelta = value - min;
                anchoredPosition = min + Vector2.Scale(sizeDelta, pivot);
            }
        }

        public Rect rect
        {
            // The size is sizeDelta alone and the anchors are ignored, so this matches Unity only
            // when anchorMin equals anchorMax. For example, with anchors 0 and 1 the size of
            // 100×100 comes out unchanged here instead of stretching with the parent.
            get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); }
        }
    }
}
