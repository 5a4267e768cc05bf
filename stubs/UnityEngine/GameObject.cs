// Stand-in for the Unity engine (UnityEngine): GameObject, the holder of a Transform and components,
// with active state, tag, layer, component lookup and the scene-wide Find functions.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Every FindGameObjectWithTag is answered here, returning null when no live active object has
    /// the tag, whereas Unity throws for a tag that is not defined in its tag list.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal string tagName = "Untagged";
        internal int layerIndex;
        /// <summary>Prefab-side object: built in edit mode, never part of the running scene.</summary>
        internal bool isAsset;
        /// <summary>Set on a root by DontDestroyOnLoad.</summary>
        internal bool keepOnLoad;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            isAsset = Engine.InEditMode;
            components.Add(new Transform(this));
            Engine.RegisterGameObject(this);
        }

        public Transform transform => (Transform)components[0];

        /// <summary>The object itself, as for components.</summary>
        public GameObject gameObject => this;

        public bool activeSelf => activeSelfFlag;

        public bool activeInHierarchy
        {
            get
            {
                Transform t = transform;
                while (!ReferenceEquals(t, null))
                {
                    if (!t.gameObject.activeSelfFlag)
                    {
                        return false;
                    }
                    t = t.parentTransform;
                }
                return true;
            }
        }

        public string tag
        {
            get { return tagName; }
            // Any string is accepted here, and null becomes "Untagged", while Unity throws when
            // the tag is not defined in its tag list.
            set { tagName = value ?? "Untagged"; }
        }

        public int layer
        {
            get { return layerIndex; }
            // No range check is made here, whereas Unity refuses layers outside 0..31 and logs an
            // error instead of storing them.
            set { layerIndex = value; }
        }

        public bool CompareTag(string tag) => tagName == tag;

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            activeSelfFlag = value;
            if (wasActive != activeInHierarchy)
            {
                Engine.HierarchyActiveChanged(this, !wasActive);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform) || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent: cannot add a component of type " + componentType.Name);
                return null;
            }
            Component c = Engine.CreateComponent(this, componentType);
            Serializer.FillDefaults(c);
            Engine.RegisterComponent(c);
            Engine.WakeNew(new List<Component> { c });
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T)
                {
                    found.Add((T)(object)c);
                }
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        /// <summary>Depth first, this object first; inactive objects are skipped unless includeInactive.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            CollectInChildren(transform, includeInactive, found);
            return found.ToArray();
        }

        private static void CollectInChildren<T>(Transform t, bool includeInactive, List<T> found)
        {
            GameObject go = t.gameObject;
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components)
            {
                if (c is T)
                {
                    found.Add((T)(object)c);
                }
            }
            foreach (Transform child in t.children)
            {
                CollectInChildren(child, includeInactive, found);
            }
        }

        /// <summary>This object or the nearest ancestor holding a T; inactive objects are skipped.</summary>
        public T GetComponentInParent<T>()
        {
            Transform t = transform;
            while (!ReferenceEquals(t, null))
            {
                if (t.gameObject.activeInHierarchy)
                {
                    T c = t.gameObject.GetComponent<T>();
                    if (c != null)
                    {
                        return c;
                    }
                }
                t = t.parentTransform;
            }
            return default(T);
        }

        /// <summary>The first active scene object with this name (prefabs are not searched).</summary>
        public static GameObject Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            foreach (GameObject go in Engine.LiveSceneObjects())
            {
                if (go.activeInHierarchy && go.name == name)
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.LiveSceneObjects())
            {
                if (go.tagName == tag && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }
    }
}
