// Stand-in for the Unity engine (UnityEngine): the base of every engine object, with Unity's
// null rule (a destroyed object compares equal to null), Instantiate, Destroy and DontDestroyOnLoad.

namespace UnityEngine
{
    public class Object
    {
        private static int nextId = 1;

        internal int id = nextId++;
        internal bool destroyed;
        private string objectName = "";

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        internal bool IsAlive => !destroyed;

        public override string ToString() => name + " (" + GetType().FullName + ")";

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
            {
                return false;
            }
            return Same(this, other as Object);
        }

        public override int GetHashCode() => id;

        public static bool operator ==(Object x, Object y) => Same(x, y);

        public static bool operator !=(Object x, Object y) => !Same(x, y);

        public static implicit operator bool(Object exists) => !ReferenceEquals(exists, null) && exists.IsAlive;

        private static bool Same(Object x, Object y)
        {
            bool xNull = ReferenceEquals(x, null);
            bool yNull = ReferenceEquals(y, null);
            if (xNull && yNull)
            {
                return true;
            }
            if (yNull)
            {
                return !x.IsAlive;
            }
            if (xNull)
            {
                return !y.IsAlive;
            }
            return ReferenceEquals(x, y);
        }

        public static Object Instantiate(Object original) => Cloner.Instantiate(original, false, Vector3.zero, Quaternion.identity);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
            => Cloner.Instantiate(original, true, position, rotation);

        public static T Instantiate<T>(T original) where T : Object
            => (T)Cloner.Instantiate(original, false, Vector3.zero, Quaternion.identity);

        /// <summary>Destroys the object at the end of the current frame, or t seconds of game time later.</summary>
        public static void Destroy(Object obj, float t = 0f) => Engine.QueueDestroy(obj, t);

        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        /// <summary>Keeps the root of the object's hierarchy alive across scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (ReferenceEquals(go, null) && target is Component)
            {
                go = ((Component)target).gameObject;
            }
            if (ReferenceEquals(go, null))
            {
                return;
            }
            go.transform.RootTransform().gameObject.keepOnLoad = true;
        }

        /// <summary>Used when instantiating an object that is neither a GameObject nor a Component.</summary>
        internal Object ShallowClone()
        {
            Object copy = (Object)MemberwiseClone();
            copy.id = nextId++;
            return copy;
        }
    }
}
