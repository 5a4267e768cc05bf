// Stand-in for the Unity engine (UnityEngine): the rendering side the scripts touch - Camera
// (Camera.main, ScreenPointToRay), Renderer and MeshRenderer, Material, Sprite and Projector.
// Nothing is drawn; these keep the state the scripts set and read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        [SerializeField]
        private Color m_Color = Color.white;

        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public class Sprite : Object { }

    public class Renderer : Component
    {
        [SerializeField]
        private bool m_Enabled = true;
        [SerializeField]
        private Material m_Material;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public Material material { get { return m_Material; } set { m_Material = value; } }
    }

    public class MeshRenderer : Renderer { }

    public class Projector : Behaviour
    {
        [SerializeField]
        private float m_OrthographicSize = 10f;

        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
    }

    public class Camera : Behaviour
    {
        private static List<Camera> cameras = new List<Camera>();

        [SerializeField]
        private float m_FieldOfView = 60f;
        [SerializeField]
        private float m_NearClipPlane = 0.3f;

        /// <summary>The first enabled camera on an active scene object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in cameras)
                {
                    if (!c.destroyed && c.enabled && c.gameObject.activeInHierarchy && c.gameObject.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        /// <summary>Vertical field of view in degrees.</summary>
        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
        public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }

        /// <summary>A ray from the near plane through the screen point (pixels, origin bottom left).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float width = Math.Max(1, Screen.width);
            float height = Math.Max(1, Screen.height);
            float tanHalf = (float)Math.Tan(m_FieldOfView * Mathf.Deg2Rad * 0.5f);
            float nx = position.x / width * 2f - 1f;
            float ny = position.y / height * 2f - 1f;
            Vector3 local = new Vector3(nx * tanHalf * width / height, ny * tanHalf, 1f);
            Quaternion turn = transform.rotation;
            Vector3 origin = transform.position + turn * (local * m_NearClipPlane);
            return new Ray(origin, turn * local);
        }

        internal override void OnSceneRegister() => cameras.Add(this);

        internal override void OnSceneUnregister() => cameras.Remove(this);

        internal static void Reset() => cameras = new List<Camera>();
    }
}
