// Stand-in for Unity's UnityEngine.Component and Behaviour (the engine is not on this machine).
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        GameObject m_GameObject;

        internal void Attach(GameObject go)
        {
            m_GameObject = go;
        }

        public GameObject gameObject
        {
            get { return m_GameObject; }
        }

        public Transform transform
        {
            get { return m_GameObject?.transform; }
        }

        public override string name
        {
            get { return m_GameObject != null ? m_GameObject.name : base.name; }
            set
            {
                if (m_GameObject != null)
                    m_GameObject.name = value;
                else
                    base.name = value;
            }
        }

        public string tag
        {
            get { return m_GameObject.tag; }
            set { m_GameObject.tag = value; }
        }

        public bool CompareTag(string t)
        {
            return m_GameObject.CompareTag(t);
        }

        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return m_GameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return m_GameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return m_GameObject.GetComponentInChildren<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return m_GameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return m_GameObject.GetComponentsInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return m_GameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return m_GameObject.GetComponentInParent<T>();
        }

        public T[] GetComponentsInParent<T>()
        {
            return m_GameObject.GetComponentsInParent<T>();
        }

        public void SendMessage(string methodName)
        {
            m_GameObject.SendMessage(methodName);
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed)
                return;
            // This stub treats destroying a Transform as destroying its whole GameObject; Unity
            // refuses to destroy a Transform and logs an error.
            if (this is Transform)
            {
                m_GameObject.DestroyNow();
                return;
            }
            if (this is MonoBehaviour mb && mb.m_Awoken)
            {
                if (mb.m_OnEnableSent)
                    Lifecycle.Disable(mb);
                Messages.Send(mb, "OnDestroy");
            }
            base.DestroyNow();
            m_GameObject.RemoveComponent(this);
        }
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && mb.m_Awoken && gameObject.activeInHierarchy)
                {
                    if (value)
                        Lifecycle.Enable(mb);
                    else
                        Lifecycle.Disable(mb);
                }
            }
        }

        internal void SetEnabledQuiet(bool value)
        {
            m_Enabled = value;
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && gameObject != null && gameObject.activeInHierarchy; }
        }
    }
}
