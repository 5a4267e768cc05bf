// Stand-in for the Unity engine (UnityEngine.UI, UnityEngine.Events): the UI components the
// scripts use - Graphic, Text, Image, Button with its onClick event - and UIVertex. Nothing is
// drawn; the components keep what the scripts set so the host can show it.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>An event listeners are added to at run time; Invoke calls them in order.</summary>
    [Serializable]
    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void RemoveListener(UnityAction call) => listeners.Remove(call);

        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }
}

namespace UnityEngine.UI
{
    public struct UIVertex
    {
        public Vector3 position;
    }

    public class Graphic : MonoBehaviour
    {
        [SerializeField]
        private Color m_Color = Color.white;

        public Color color { get { return m_Color; } set { m_Color = value; } }

        /// <summary>Whether a pointer at the screen point hits this graphic: here, while it is shown.</summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera) => enabled && gameObject.activeInHierarchy;

        /// <summary>Fills the vertices to draw; nothing is drawn here, so nothing calls it.</summary>
        protected virtual void OnFillVBO(List<UIVertex> vbo) { }
    }

    public class Text : Graphic
    {
        [SerializeField]
        private string m_Text = "";

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class Image : Graphic
    {
        [SerializeField]
        private Sprite m_Sprite;
        [SerializeField]
        private float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

        /// <summary>Kept within 0..1, like Unity's.</summary>
        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }

    public class Button : MonoBehaviour
    {
        [Serializable]
        public class ButtonClickedEvent : Events.UnityEvent { }

        [SerializeField]
        private bool m_Interactable = true;
        [SerializeField]
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        /// <summary>The Image on the button's object.</summary>
        public Image image => GetComponent<Image>();
    }
}
