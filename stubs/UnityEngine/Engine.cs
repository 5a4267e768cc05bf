// Stand-in for the Unity engine (UnityEngine): the engine core behind the public types - the
// object registries, the message lifecycle (Awake, OnEnable, Start, Update, ..., OnDestroy),
// the player loop, Destroy requests, Invoke, scene loading and prefab building.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The messages a behaviour type declares, found by name once per type.</summary>
    internal sealed class MessageTable
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, MessageTable> tables = new Dictionary<Type, MessageTable>();

        private readonly Type type;
        private readonly Dictionary<string, MethodInfo> lookups = new Dictionary<string, MethodInfo>();
        public readonly Action<MonoBehaviour> Awake, Start, Update, LateUpdate, FixedUpdate, OnEnable, OnDisable, OnDestroy;

        private MessageTable(Type type)
        {
            this.type = type;
            Awake = Compile("Awake");
            Start = Compile("Start");
            Update = Compile("Update");
            LateUpdate = Compile("LateUpdate");
            FixedUpdate = Compile("FixedUpdate");
            OnEnable = Compile("OnEnable");
            OnDisable = Compile("OnDisable");
            OnDestroy = Compile("OnDestroy");
        }

        public static MessageTable For(Type type)
        {
            MessageTable table;
            if (!tables.TryGetValue(type, out table))
            {
                table = new MessageTable(type);
                tables[type] = table;
            }
            return table;
        }

        /// <summary>The most derived method of that name taking no parameter, or one parameter that accepts argType.</summary>
        public MethodInfo Find(string name, Type argType)
        {
            string key = argType == null ? name : name + "|" + argType.FullName;
            MethodInfo found;
            if (lookups.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Declared))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    ParameterInfo[] ps = m.GetParameters();
                    bool fits = argType == null
                        ? ps.Length == 0
                        : ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(argType);
                    if (fits)
                    {
                        found = m;
                        break;
                    }
                }
            }
            lookups[key] = found;
            return found;
        }

        private Action<MonoBehaviour> Compile(string name)
        {
            MethodInfo m = Find(name, null);
            if (m == null)
            {
                return null;
            }
            ParameterExpression p = Expression.Parameter(typeof(MonoBehaviour), "b");
            Expression call = Expression.Call(Expression.Convert(p, m.DeclaringType), m);
            // The lambda drops any return value. A Start that returns IEnumerator is called, but
            // its iterator is never stepped, so its body never runs. Unity runs such a Start as a
            // coroutine.
            return Expression.Lambda<Action<MonoBehaviour>>(call, p).Compile();
        }
    }

    internal static class Engine
    {
        private sealed class SceneEntry
        {
            public string name;
            public int index;
            public Action build;
        }

        private sealed class DestroyRequest
        {
            public Object target;
            public double due;
        }

        private sealed class InvokeRequest
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
        }

        // Modes: builders of prefabs run in edit mode; scene builders run in loading mode.
        internal static int editDepth;
        internal static int loadingDepth;
        internal static bool inFrame;
        private static bool loadingScene;

        // Time, advanced by the frames.
        internal static double time;
        internal static double unscaledTime;
        internal static float deltaTime;
        internal static float unscaledDeltaTime;
        internal static float timeScale = 1f;
        internal static int frameCount;

        internal static bool quitRequested;
        internal static int loadedLevel;
        internal static string loadedLevelName = "";

        private static List<GameObject> allObjects = new List<GameObject>();
        private static List<GameObject> sceneObjects = new List<GameObject>();
        private static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        private static List<Component> pendingWake = new List<Component>();
        private static List<DestroyRequest> destroyQueue = new List<DestroyRequest>();
        private static List<InvokeRequest> invokes = new List<InvokeRequest>();

        private static readonly List<SceneEntry> scenes = new List<SceneEntry>();
        private static SceneEntry pendingScene;
        private static readonly List<AsyncOperation> pendingOperations = new List<AsyncOperation>();

        private static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        private static readonly Dictionary<string, GameObject> prefabCache = new Dictionary<string, GameObject>();
        private static readonly HashSet<string> prefabsBuilding = new HashSet<string>();

        internal static bool InEditMode => editDepth > 0;

        internal static bool IsLive(GameObject go) => !ReferenceEquals(go, null) && !go.destroyed && !go.isAsset;

        // ---------------------------------------------------------------- objects and components

        internal static void RegisterGameObject(GameObject go)
        {
            allObjects.Add(go);
            if (!go.isAsset)
            {
                sceneObjects.Add(go);
            }
        }

        internal static IEnumerable<GameObject> LiveSceneObjects()
        {
            foreach (GameObject go in sceneObjects.ToArray())
            {
                if (!go.destroyed)
                {
                    yield return go;
                }
            }
        }

        internal static Component CreateComponent(GameObject go, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.owner = go;
            go.components.Add(c);
            return c;
        }

        internal static void RegisterComponent(Component c)
        {
            if (c.owner.isAsset)
            {
                return;
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if (!ReferenceEquals(mb, null))
            {
                mb.messages = MessageTable.For(mb.GetType());
                behaviours.Add(mb);
            }
            c.OnSceneRegister();
        }

        /// <summary>Wakes new scene components now, or after the scene build when a scene is loading.</summary>
        internal static void WakeNew(List<Component> created)
        {
            foreach (Component c in created)
            {
                if (c.owner.isAsset)
                {
                    continue;
                }
                if (loadingDepth > 0)
                {
                    pendingWake.Add(c);
                }
                else
                {
                    Wake(c);
                }
            }
        }

        private static void Wake(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (ReferenceEquals(mb, null) || mb.destroyed || mb.awoken || mb.owner.isAsset || !mb.owner.activeInHierarchy)
            {
                return;
            }
            mb.awoken = true;
            pendingStart.Add(mb);
            Call(mb, mb.messages.Awake);
            SendEnable(mb);
        }

        private static void SendEnable(MonoBehaviour mb)
        {
            if (!mb.destroyed && mb.enabled && !mb.enabledSent && mb.owner.activeInHierarchy)
            {
                mb.enabledSent = true;
                Call(mb, mb.messages.OnEnable);
            }
        }

        private static void SendDisable(MonoBehaviour mb)
        {
            if (mb.enabledSent)
            {
                mb.enabledSent = false;
                Call(mb, mb.messages.OnDisable);
            }
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.destroyed || mb.owner.isAsset || !mb.awoken || !mb.owner.activeInHierarchy)
            {
                return;
            }
            if (mb.enabled)
            {
                SendEnable(mb);
            }
            else
            {
                SendDisable(mb);
            }
        }

        /// <summary>Sends Awake/OnEnable or OnDisable through a subtree whose active-in-hierarchy state flipped.</summary>
        internal static void HierarchyActiveChanged(GameObject go, bool nowActive)
        {
            if (go.isAsset || go.destroyed)
            {
                return;
            }
            List<GameObject> nodes = new List<GameObject>();
            CollectActiveSubtree(go.transform, nodes);
            foreach (GameObject node in nodes)
            {
                foreach (Component c in node.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (ReferenceEquals(mb, null) || mb.destroyed)
                    {
                        continue;
                    }
                    if (nowActive)
                    {
                        if (!node.activeInHierarchy)
                        {
                            continue;
                        }
                        if (!mb.awoken)
                        {
                            if (loadingDepth > 0)
                            {
                                pendingWake.Add(mb);
                            }
                            else
                            {
                                Wake(mb);
                            }
                        }
                        else
                        {
                            SendEnable(mb);
                        }
                    }
                    else
                    {
                        SendDisable(mb);
                        Coroutines.StopAll(mb);
                    }
                }
            }
        }

        private static void CollectActiveSubtree(Transform t, List<GameObject> nodes)
        {
            nodes.Add(t.gameObject);
            foreach (Transform child in t.children)
            {
                if (child.gameObject.activeSelfFlag)
                {
                    CollectActiveSubtree(child, nodes);
                }
            }
        }

        private static void CollectSubtree(Transform t, List<GameObject> nodes)
        {
            nodes.Add(t.gameObject);
            foreach (Transform child in t.children)
            {
                CollectSubtree(child, nodes);
            }
        }

        // ---------------------------------------------------------------- messages

        internal static void Call(MonoBehaviour mb, Action<MonoBehaviour> message)
        {
            if (message == null)
            {
                return;
            }
            try
            {
                message(mb);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>Sends a message by name with one argument (or to a parameterless method of that name).</summary>
        internal static void SendMessage(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = mb.messages.Find(name, arg.GetType()) ?? mb.messages.Find(name, null);
            if (m == null)
            {
                return;
            }
            Invoke(mb, m, m.GetParameters().Length == 1 ? new[] { arg } : null);
        }

        private static void Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        /// <summary>Sends the message to every awake behaviour on active scene objects.</summary>
        internal static void Broadcast(string name, object arg)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.destroyed && mb.awoken && mb.owner.activeInHierarchy)
                {
                    SendMessage(mb, name, arg);
                }
            }
        }

        /// <summary>Trigger messages go to every behaviour of the object, enabled or not, while it is active.</summary>
        internal static void SendToObject(GameObject go, string name, object arg)
        {
            if (!IsLive(go) || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (!ReferenceEquals(mb, null) && !mb.destroyed && mb.awoken)
                {
                    SendMessage(mb, name, arg);
                }
            }
        }

        private static void RunStarts()
        {
            if (pendingStart.Count == 0)
            {
                return;
            }
            List<MonoBehaviour> batch = pendingStart;
            pendingStart = new List<MonoBehaviour>();
            foreach (MonoBehaviour mb in batch)
            {
                if (mb.destroyed || mb.started)
                {
                    continue;
                }
                if (mb.enabled && mb.owner.activeInHierarchy)
                {
                    mb.started = true;
                    Call(mb, mb.messages.Start);
                }
                else
                {
                    pendingStart.Add(mb);
                }
            }
        }

        private static void RunPhase(Func<MessageTable, Action<MonoBehaviour>> pick)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.destroyed || !mb.started || !mb.enabled)
                {
                    continue;
                }
                Action<MonoBehaviour> message = pick(mb.messages);
                if (message != null && mb.owner.activeInHierarchy)
                {
                    Call(mb, message);
                }
            }
        }

        // ---------------------------------------------------------------- destroy

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
            {
                return;
            }
            if (InEditMode)
            {
                Debug.LogError("Destroy may not be called from edit mode! Use DestroyImmediate instead.");
                return;
            }
            GameObject go = obj as GameObject;
            if (ReferenceEquals(go, null) && obj is Component)
            {
                go = ((Component)obj).owner;
            }
            if (!ReferenceEquals(go, null) && go.isAsset)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            destroyQueue.Add(new DestroyRequest { target = obj, due = time + delay });
        }

        private static void ProcessDestroyQueue()
        {
            if (destroyQueue.Count == 0)
            {
                return;
            }
            List<DestroyRequest> batch = destroyQueue;
            destroyQueue = new List<DestroyRequest>();
            foreach (DestroyRequest r in batch)
            {
                if (r.due <= time + 1e-9)
                {
                    DestroyNow(r.target);
                }
                else
                {
                    destroyQueue.Add(r);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
            {
                return;
            }
            if (obj is GameObject)
            {
                DestroyGameObject((GameObject)obj);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
            }
            else if (obj is Component)
            {
                DestroyComponent((Component)obj);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            List<GameObject> nodes = new List<GameObject>();
            CollectSubtree(go.transform, nodes);
            if (!go.isAsset)
            {
                foreach (GameObject node in nodes)
                {
                    foreach (Component c in node.components.ToArray())
                    {
                        if (c is MonoBehaviour && !c.destroyed)
                        {
                            SendDisable((MonoBehaviour)c);
                        }
                    }
                }
                foreach (GameObject node in nodes)
                {
                    foreach (Component c in node.components.ToArray())
                    {
                        MonoBehaviour mb = c as MonoBehaviour;
                        if (!ReferenceEquals(mb, null) && !mb.destroyed && mb.awoken)
                        {
                            Call(mb, mb.messages.OnDestroy);
                        }
                    }
                }
            }
            if (go.destroyed)
            {
                return;
            }
            Transform parent = go.transform.parentTransform;
            if (!ReferenceEquals(parent, null))
            {
                parent.children.Remove(go.transform);
                go.transform.parentTransform = null;
            }
            nodes.Clear();
            CollectSubtree(go.transform, nodes);
            foreach (GameObject node in nodes)
            {
                node.destroyed = true;
                foreach (Component c in node.components)
                {
                    c.destroyed = true;
                    Unregister(c);
                }
            }
        }

        private static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (!ReferenceEquals(mb, null) && !c.owner.isAsset)
            {
                SendDisable(mb);
                if (mb.awoken)
                {
                    Call(mb, mb.messages.OnDestroy);
                }
            }
            if (c.destroyed)
            {
                return;
            }
            c.owner.components.Remove(c);
            c.destroyed = true;
            Unregister(c);
        }

        private static void Unregister(Component c)
        {
            if (c.owner.isAsset)
            {
                return;
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if (!ReferenceEquals(mb, null))
            {
                Coroutines.StopAll(mb);
                CancelInvokes(mb, null);
            }
            c.OnSceneUnregister();
        }

        private static void Compact()
        {
            behaviours.RemoveAll(b => b.destroyed);
            sceneObjects.RemoveAll(g => g.destroyed);
            allObjects.RemoveAll(g => g.destroyed);
        }

        // ---------------------------------------------------------------- Invoke

        internal static void AddInvoke(MonoBehaviour mb, string methodName, float delay)
        {
            if (mb.owner.isAsset || mb.destroyed)
            {
                return;
            }
            invokes.Add(new InvokeRequest { owner = mb, method = methodName, due = time + delay });
        }

        internal static void CancelInvokes(MonoBehaviour mb, string methodName)
            => invokes.RemoveAll(r => ReferenceEquals(r.owner, mb) && (methodName == null || r.method == methodName));

        private static void FireInvokes()
        {
            List<InvokeRequest> due = new List<InvokeRequest>();
            foreach (InvokeRequest r in invokes)
            {
                if (r.due <= time + 1e-9)
                {
                    due.Add(r);
                }
            }
            if (due.Count == 0)
            {
                return;
            }
            invokes.RemoveAll(r => due.Contains(r));
            // Earlier due times first; equal ones in the order they were asked (OrderBy is stable).
            List<InvokeRequest> ordered = due.OrderBy(r => r.due).ToList();
            foreach (InvokeRequest r in ordered)
            {
                if (r.owner.destroyed)
                {
                    continue;
                }
                MethodInfo m = r.owner.messages.Find(r.method, null);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + r.owner.GetType().Name + "." + r.method + " couldn't be called.");
                    continue;
                }
                Invoke(r.owner, m, null);
            }
        }

        // ---------------------------------------------------------------- frame

        internal static void RunFrame(float step)
        {
            if (inFrame)
            {
                throw new InvalidOperationException("EngineHost.Frame was called from inside a frame.");
            }
            inFrame = true;
            try
            {
                Input.BeginFrame();
                unscaledDeltaTime = step;
                deltaTime = step * timeScale;
                time += deltaTime;
                unscaledTime += step;
                frameCount++;

                RunStarts();
                if (timeScale > 0f)
                {
                    // In this stub, FixedUpdate runs at most once per frame, tied to the frame
                    // step. Unity runs it on its own fixed timestep, so it can run zero, one or
                    // several times in a single frame.
                    RunPhase(t => t.FixedUpdate);
                }
                Physics.Step();
                RunStarts();
                RunPhase(t => t.Update);
                Coroutines.Resume(false);
                FireInvokes();
                RunPhase(t => t.LateUpdate);
                Coroutines.Resume(true);
                ProcessDestroyQueue();
                Compact();
            }
            finally
            {
                inFrame = false;
            }
            LoadPending();
            Input.EndFrame();
        }

        // ---------------------------------------------------------------- scenes

        internal static void RegisterScene(string name, int buildIndex, Action build)
        {
            scenes.RemoveAll(s => s.name == name || s.index == buildIndex);
            scenes.Add(new SceneEntry { name = name, index = buildIndex, build = build });
        }

        /// <summary>Loads at the end of the current frame, or at once between frames.</summary>
        internal static AsyncOperation RequestLoad(string name, int index)
        {
            SceneEntry entry = scenes.Find(s => name != null ? s.name == name : s.index == index);
            if (entry == null)
            {
                Debug.LogError("Level '" + (name ?? index.ToString()) + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            AsyncOperation operation = new AsyncOperation();
            pendingOperations.Add(operation);
            pendingScene = entry;
            if (!inFrame && !loadingScene)
            {
                LoadPending();
            }
            return operation;
        }

        private static void LoadPending()
        {
            while (pendingScene != null)
            {
                SceneEntry entry = pendingScene;
                pendingScene = null;
                LoadScene(entry);
            }
        }

        private static void LoadScene(SceneEntry entry)
        {
            loadingScene = true;
            try
            {
                ProcessDestroyQueue();
                foreach (GameObject go in sceneObjects.ToArray())
                {
                    if (!go.destroyed && ReferenceEquals(go.transform.parentTransform, null) && !go.keepOnLoad)
                    {
                        DestroyNow(go);
                    }
                }
                Compact();
                loadedLevel = entry.index;
                loadedLevelName = entry.name;

                loadingDepth++;
                try
                {
                    entry.build();
                }
                finally
                {
                    loadingDepth--;
                }

                List<Component> created = pendingWake;
                pendingWake = new List<Component>();
                foreach (Component c in created)
                {
                    if (!c.destroyed)
                    {
                        Serializer.FillDefaults(c);
                    }
                }
                foreach (Component c in created)
                {
                    Wake(c);
                }
                Broadcast("OnLevelWasLoaded", entry.index);
            }
            finally
            {
                loadingScene = false;
            }
            foreach (AsyncOperation operation in pendingOperations)
            {
                operation.done = true;
            }
            pendingOperations.Clear();
        }

        // ---------------------------------------------------------------- prefabs

        internal static string NormalizePath(string path) => (path ?? "").Replace('\\', '/').Trim('/');

        internal static void RegisterPrefab(string path, Func<GameObject> build)
        {
            path = NormalizePath(path);
            prefabBuilders[path] = build;
            prefabCache.Remove(path);
        }

        /// <summary>The prefab registered at that path, built in edit mode the first time; null if unknown.</summary>
        internal static GameObject LoadPrefab(string path)
        {
            path = NormalizePath(path);
            GameObject go;
            if (prefabCache.TryGetValue(path, out go) && !go.destroyed)
            {
                return go;
            }
            Func<GameObject> build;
            if (!prefabBuilders.TryGetValue(path, out build))
            {
                return null;
            }
            if (!prefabsBuilding.Add(path))
            {
                Debug.LogError("The prefab builder for '" + path + "' loads its own prefab.");
                return null;
            }
            editDepth++;
            try
            {
                go = build();
            }
            finally
            {
                editDepth--;
                prefabsBuilding.Remove(path);
            }
            if (ReferenceEquals(go, null))
            {
                return null;
            }
            if (string.IsNullOrEmpty(go.name) || go.name == "New Game Object")
            {
                int slash = path.LastIndexOf('/');
                go.name = slash < 0 ? path : path.Substring(slash + 1);
            }
            foreach (Component c in go.GetComponentsInChildren<Component>(true))
            {
                Serializer.FillDefaults(c);
            }
            prefabCache[path] = go;
            return go;
        }

        /// <summary>Registered prefab paths inside the folder (and its subfolders), in path order.</summary>
        internal static List<string> PrefabPathsUnder(string folder)
        {
            folder = NormalizePath(folder);
            string prefix = folder.Length == 0 ? "" : folder + "/";
            List<string> paths = new List<string>();
            foreach (string path in prefabBuilders.Keys)
            {
                if (path.StartsWith(prefix, StringComparison.Ordinal))
                {
                    paths.Add(path);
                }
            }
            paths.Sort(StringComparer.Ordinal);
            return paths;
        }

        // ---------------------------------------------------------------- host

        internal static void SendApplicationMessage(string name, bool value) => Broadcast(name, value);

        internal static List<GameObject> SceneObjectsSnapshot()
        {
            List<GameObject> live = new List<GameObject>();
            foreach (GameObject go in sceneObjects)
            {
                if (!go.destroyed)
                {
                    live.Add(go);
                }
            }
            return live;
        }

        internal static void Reset()
        {
            foreach (GameObject go in allObjects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
            allObjects = new List<GameObject>();
            sceneObjects = new List<GameObject>();
            behaviours = new List<MonoBehaviour>();
            pendingStart = new List<MonoBehaviour>();
            pendingWake = new List<Component>();
            destroyQueue = new List<DestroyRequest>();
            invokes = new List<InvokeRequest>();
            scenes.Clear();
            pendingScene = null;
            pendingOperations.Clear();
            prefabBuilders.Clear();
            prefabCache.Clear();
            prefabsBuilding.Clear();
            Coroutines.Reset();
            Physics.Reset();
            Camera.Reset();
            Input.Reset();
            Random.InitState(0);

            editDepth = 0;
            loadingDepth = 0;
            inFrame = false;
            loadingScene = false;
            time = 0;
            unscaledTime = 0;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
            quitRequested = false;
            loadedLevel = 0;
            loadedLevelName = "";
        }
    }
}
