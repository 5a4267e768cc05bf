// Stand-in for the Unity engine (UnityEngine): Component (with the Unity 4 shortcuts collider,
// rigidbody and animation), Behaviour (enabled) and MonoBehaviour (Invoke, coroutines, print).
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject => owner;

        public Transform transform => owner.transform;

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        public string tag
        {
            get { return owner.tag; }
            set { owner.tag = value; }
        }

        public Collider collider => owner.GetComponent<Collider>();

        public Rigidbody rigidbody => owner.GetComponent<Rigidbody>();

        public Animation animation => owner.GetComponent<Animation>();

        public bool CompareTag(string tag) => owner.CompareTag(tag);

        public T GetComponent<T>() => owner.GetComponent<T>();

        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();

        public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => owner.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();

        /// <summary>Called when the component joins the running scene (colliders and cameras list themselves).</summary>
        internal virtual void OnSceneRegister() { }

        /// <summary>Called when the component leaves the running scene.</summary>
        internal virtual void OnSceneUnregister() { }
    }

    public class Behaviour : Component
    {
        [SerializeField]
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (!ReferenceEquals(mb, null))
                {
                    Engine.EnabledChanged(mb);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        /// <summary>OnEnable was sent and OnDisable not yet.</summary>
        internal bool enabledSent;
        internal MessageTable messages;

        public static void print(object message) => Debug.Log(message);

        /// <summary>Calls the method of that name (any visibility, inherited too) after time seconds of game time.</summary>
        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);

        public void CancelInvoke() => Engine.CancelInvokes(this, null);

        public void CancelInvoke(string methodName) => Engine.CancelInvokes(this, methodName);

        /// <summary>
        /// Only StartCoroutine(IEnumerator) and StopCoroutine(Coroutine) exist in this stub.
        /// Unity's MonoBehaviour also has overloads that start or stop a coroutine by method name,
        /// and a StopCoroutine that takes the IEnumerator.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("StartCoroutine: routine is null");
            }
            if (!Engine.IsLive(owner) || !owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.Stop();
            }
        }

        public void StopAllCoroutines() => Coroutines.StopAll(this);
    }
}
