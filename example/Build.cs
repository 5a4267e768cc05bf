using System;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Small helpers the scene and prefab code uses to put objects together as a scene or prefab
    /// file would hold them.
    /// </summary>
    public static class Build
    {
        public static GameObject Object(string name, Transform parent = null)
        {
            GameObject gameObject = new GameObject(name);
            if (parent != null)
            {
                gameObject.transform.SetParent(parent, false);
            }
            return gameObject;
        }

        public static GameObject Object(string name, Transform parent, Vector3 localPosition)
        {
            GameObject gameObject = Object(name, parent);
            gameObject.transform.localPosition = localPosition;
            return gameObject;
        }

        public static T Add<T>(string name, Transform parent = null) where T : Component
        {
            return Object(name, parent).AddComponent<T>();
        }

        public static BoxCollider Box(GameObject gameObject, Vector3 size, Vector3 center, bool trigger = true)
        {
            BoxCollider box = gameObject.AddComponent<BoxCollider>();
            box.size = size;
            box.center = center;
            box.isTrigger = trigger;
            return box;
        }

        public static Rigidbody Kinematic(GameObject gameObject)
        {
            Rigidbody body = gameObject.AddComponent<Rigidbody>();
            body.isKinematic = true;
            body.useGravity = false;
            return body;
        }

        /// <summary>A curve through (time, value) pairs.</summary>
        public static AnimationCurve Curve(params float[] timesAndValues)
        {
            Keyframe[] keys = new Keyframe[timesAndValues.Length / 2];
            for (int i = 0; i < keys.Length; i++)
            {
                keys[i] = new Keyframe(timesAndValues[2 * i], timesAndValues[2 * i + 1]);
            }
            return new AnimationCurve(keys);
        }

        /// <summary>Up from 0 to 1 at the middle and back to 0, as a jump or throw arc.</summary>
        public static AnimationCurve Arc()
        {
            return Curve(0f, 0f, 0.5f, 1f, 1f, 0f);
        }

        public static AnimationCurve Linear()
        {
            return Curve(0f, 0f, 1f, 1f);
        }

        public static Text Text(string name, Transform parent, string text = "")
        {
            Text label = Add<Text>(name, parent);
            label.text = text;
            return label;
        }

        /// <summary>A button that runs the action when pressed, as a scene wires its onClick.</summary>
        public static Button Button(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
        {
            GameObject gameObject = Object(name, parent);
            gameObject.AddComponent<Image>();
            Button button = gameObject.AddComponent<Button>();
            button.onClick.AddListener(onClick);
            return button;
        }
    }
}
