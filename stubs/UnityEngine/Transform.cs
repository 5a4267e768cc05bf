// Stand-in for the Unity engine (UnityEngine): Transform, the parent/children tree with local and
// world position, rotation and scale composed like Unity's TRS matrices.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each transform's local position, rotation and scale with its parent and child lists,
    /// and derives world values by multiplying TRS matrices (Affine) up the parent chain, as Unity
    /// does.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        [SerializeField]
        private Vector3 m_LocalPosition = Vector3.zero;
        [SerializeField]
        private Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField]
        private Vector3 m_LocalScale = Vector3.one;

        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform(GameObject owner) => this.owner = owner;

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value.Normalized(); }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set { m_LocalRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get
            {
                if (ReferenceEquals(parentTransform, null))
                {
                    return m_LocalPosition;
                }
                return parentTransform.LocalToWorld().MultiplyPoint(m_LocalPosition);
            }
            set
            {
                if (ReferenceEquals(parentTransform, null))
                {
                    m_LocalPosition = value;
                }
                else
                {
                    m_LocalPosition = parentTransform.LocalToWorld().Inverse().MultiplyPoint(value);
                }
            }
        }

        public Quaternion rotation
        {
            get
            {
                if (ReferenceEquals(parentTransform, null))
                {
                    return m_LocalRotation;
                }
                return parentTransform.rotation * m_LocalRotation;
            }
            set
            {
                if (ReferenceEquals(parentTransform, null))
                {
                    localRotation = value;
                }
                else
                {
                    localRotation = Quaternion.Inverse(parentTransform.rotation) * value;
                }
            }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        /// <summary>World scale, approximated like Unity's as the product of the local scales.</summary>
        public Vector3 lossyScale
        {
            get
            {
                if (ReferenceEquals(parentTransform, null))
                {
                    return m_LocalScale;
                }
                return Vector3.Scale(parentTransform.lossyScale, m_LocalScale);
            }
        }

        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 right => rotation * Vector3.right;

        public Vector3 up => rotation * Vector3.up;

        /// <summary>Setting the parent keeps the world pose, like SetParent(p).</summary>
        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public int childCount => children.Count;

        /// <summary>
        /// An index out of range throws ArgumentOutOfRangeException from the list in this stub,
        /// where Unity throws its own "Transform child out of bounds" exception.
        /// </summary>
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, parentTransform))
            {
                return;
            }
            for (Transform t = parent; !ReferenceEquals(t, null); t = t.parentTransform)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("SetParent: cannot make " + name + " a child of itself or of its own child");
                    return;
                }
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = owner.activeInHierarchy;

            if (!ReferenceEquals(parentTransform, null))
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = parent;
            if (!ReferenceEquals(parent, null))
            {
                parent.children.Add(this);
            }

            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                if (ReferenceEquals(parent, null))
                {
                    m_LocalScale = worldScale;
                }
                else
                {
                    Vector3 p = parent.lossyScale;
                    m_LocalScale = new Vector3(Divide(worldScale.x, p.x), Divide(worldScale.y, p.y), Divide(worldScale.z, p.z));
                }
            }

            if (wasActive != owner.activeInHierarchy)
            {
                Engine.HierarchyActiveChanged(owner, !wasActive);
            }
        }

        private static float Divide(float a, float b) => b == 0f ? a : a / b;

        /// <summary>The direct child with this name; a path "a/b" walks down through children.</summary>
        public Transform FindChild(string name)
        {
            Transform current = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (ReferenceEquals(next, null))
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public Vector3 TransformPoint(Vector3 position) => LocalToWorld().MultiplyPoint(position);

        public Vector3 InverseTransformPoint(Vector3 position) => LocalToWorld().Inverse().MultiplyPoint(position);

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 direction = worldPosition - position;
            if (direction.sqrMagnitude < 1e-10f)
            {
                return;
            }
            rotation = Quaternion.LookRotation(direction, Vector3.up);
        }

        /// <summary>Rotates by Euler angles in local space.</summary>
        public void Rotate(Vector3 eulerAngles) => localRotation = m_LocalRotation * Quaternion.Euler(eulerAngles);

        /// <summary>Walks the children by index like Unity, so removing the current child skips the next.</summary>
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++)
            {
                yield return children[i];
            }
        }

        internal Transform RootTransform()
        {
            Transform t = this;
            while (!ReferenceEquals(t.parentTransform, null))
            {
                t = t.parentTransform;
            }
            return t;
        }

        internal Affine LocalToWorld()
        {
            Affine local = Affine.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
            if (ReferenceEquals(parentTransform, null))
            {
                return local;
            }
            return parentTransform.LocalToWorld().Multiply(local);
        }
    }

    /// <summary>A 3x4 affine matrix: the world matrix of a transform.</summary>
    internal struct Affine
    {
        public float m00, m01, m02, m03;
        public float m10, m11, m12, m13;
        public float m20, m21, m22, m23;

        public static Affine TRS(Vector3 t, Quaternion q, Vector3 s)
        {
            float x = q.x, y = q.y, z = q.z, w = q.w;
            Affine m;
            m.m00 = (1f - 2f * (y * y + z * z)) * s.x;
            m.m01 = (2f * (x * y - w * z)) * s.y;
            m.m02 = (2f * (x * z + w * y)) * s.z;
            m.m10 = (2f * (x * y + w * z)) * s.x;
            m.m11 = (1f - 2f * (x * x + z * z)) * s.y;
            m.m12 = (2f * (y * z - w * x)) * s.z;
            m.m20 = (2f * (x * z - w * y)) * s.x;
            m.m21 = (2f * (y * z + w * x)) * s.y;
            m.m22 = (1f - 2f * (x * x + y * y)) * s.z;
            m.m03 = t.x;
            m.m13 = t.y;
            m.m23 = t.z;
            return m;
        }

        public Vector3 MultiplyPoint(Vector3 p)
        {
            return new Vector3(
                m00 * p.x + m01 * p.y + m02 * p.z + m03,
                m10 * p.x + m11 * p.y + m12 * p.z + m13,
                m20 * p.x + m21 * p.y + m22 * p.z + m23);
        }

        public Vector3 MultiplyVector(Vector3 v)
        {
            return new Vector3(
                m00 * v.x + m01 * v.y + m02 * v.z,
                m10 * v.x + m11 * v.y + m12 * v.z,
                m20 * v.x + m21 * v.y + m22 * v.z);
        }

        public Affine Multiply(Affine b)
        {
            Affine r;
            r.m00 = m00 * b.m00 + m01 * b.m10 + m02 * b.m20;
            r.m01 = m00 * b.m01 + m01 * b.m11 + m02 * b.m21;
            r.m02 = m00 * b.m02 + m01 * b.m12 + m02 * b.m22;
            r.m03 = m00 * b.m03 + m01 * b.m13 + m02 * b.m23 + m03;
            r.m10 = m10 * b.m00 + m11 * b.m10 + m12 * b.m20;
            r.m11 = m10 * b.m01 + m11 * b.m11 + m12 * b.m21;
            r.m12 = m10 * b.m02 + m11 * b.m12 + m12 * b.m22;
            r.m13 = m10 * b.m03 + m11 * b.m13 + m12 * b.m23 + m13;
            r.m20 = m20 * b.m00 + m21 * b.m10 + m22 * b.m20;
            r.m21 = m20 * b.m01 + m21 * b.m11 + m22 * b.m21;
            r.m22 = m20 * b.m02 + m21 * b.m12 + m22 * b.m22;
            r.m23 = m20 * b.m03 + m21 * b.m13 + m22 * b.m23 + m23;
            return r;
        }

        /// <summary>Inverse of the affine map; a singular matrix (zero scale) gives the identity part zero.</summary>
        public Affine Inverse()
        {
            float c00 = m11 * m22 - m12 * m21;
            float c01 = m02 * m21 - m01 * m22;
            float c02 = m01 * m12 - m02 * m11;
            float c10 = m12 * m20 - m10 * m22;
            float c11 = m00 * m22 - m02 * m20;
            float c12 = m02 * m10 - m00 * m12;
            float c20 = m10 * m21 - m11 * m20;
            float c21 = m01 * m20 - m00 * m21;
            float c22 = m00 * m11 - m01 * m10;
            float det = m00 * c00 + m01 * c10 + m02 * c20;
            float inv = det == 0f ? 0f : 1f / det;
            Affine r;
            r.m00 = c00 * inv; r.m01 = c01 * inv; r.m02 = c02 * inv;
            r.m10 = c10 * inv; r.m11 = c11 * inv; r.m12 = c12 * inv;
            r.m20 = c20 * inv; r.m21 = c21 * inv; r.m22 = c22 * inv;
            r.m03 = -(r.m00 * m03 + r.m01 * m13 + r.m02 * m23);
            r.m13 = -(r.m10 * m03 + r.m11 * m13 + r.m12 * m23);
            r.m23 = -(r.m20 * m03 + r.m21 * m13 + r.m22 * m23);
            return r;
        }
    }
}
