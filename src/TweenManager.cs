using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Advances position tweens each frame through a single manager instance. StartTween records the
/// tween's current start position and adds it to the list. Update drops finished tweens and steps
/// the rest. Each Tween moves its transform from start to target along its curve, scaled by its own
/// time scale, and raises its callback on every step.
/// </summary>
public class TweenManager : MonoBehaviour
{

    public List<Tween> activeTweens = new List<Tween>();
    public static TweenManager Core;
    public AnimationCurve tweenCurve;
    // Use this for initialization
    void Awake()
    {
        // The first instance becomes Core, and any later instance destroys its GameObject.
        if (Core == null)
        {
            Core = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (activeTweens.Count == 0)
        {
            return;
        }
        else
        {
            // Walking backwards lets Remove run without skipping the next entry. A tween that
            // finishes this frame is removed on the next one.
            for (int i = activeTweens.Count - 1; i >= 0; i--)
            {
                if (activeTweens[i].isDone)
                {
                    activeTweens.Remove(activeTweens[i]);
                }
                else
                {
                    activeTweens[i].UpdateTween();
                }
            }
        }

    }

    public void StartTween(Tween whichTween)
    {
        activeTweens.Add(whichTween);
        // The start position is taken when the tween starts, not when it is constructed.
        whichTween.SetTween();
    }
}

[System.Serializable]
public class Tween {

    public delegate void UpdateCallback (Tween tw);
    public event UpdateCallback UpdateCallbackEvent;
    public void UpdateCallbackTrigger (Tween tw) {
        if(UpdateCallbackEvent == null)
            return;
        else
            UpdateCallbackEvent(tw);
    }

    public Transform ObjectToTween;
    public Vector3 TargetPoint;
    public float Duration;
    public AnimationCurve EaseTypeCurve;
    public float currentTime;
    public Vector3 startPos;
    public bool isDone;
    public float LocalTimeScale = 1.0f;

    public Tween() { }

    public Tween(Transform objectToTween, Vector3 targetPoint, float duration, AnimationCurve easeType,float localTimeScale = 1.0f)
    {
        this.ObjectToTween = objectToTween;
        this.TargetPoint = targetPoint;
        this.Duration = duration;
        this.EaseTypeCurve = easeType;
        this.LocalTimeScale = localTimeScale;
        this.currentTime = 0.0f;
        this.isDone = false;
        this.startPos = new Vector3();
    }

    public void SetTween()
    {
        currentTime = 0.0f;
        startPos = ObjectToTween.transform.position;
        isDone = false;
    }

    public void UpdateTween()
    {
        if (isDone)
            return;

        // The callback fires before the position moves, so it sees the previous frame's position.
        UpdateCallbackTrigger(this);

        currentTime += Time.deltaTime * LocalTimeScale;

        // For example, with Duration 2 and time scale 1, the curve is read at 0.5 after one
        // second. On the last step the input can slightly exceed 1.
        ObjectToTween.position = Vector3.Lerp(startPos, TargetPoint, EaseTypeCurve.Evaluate(currentTime / Duration));

        if (currentTime >= Duration)
        {
            isDone = true;
        }

    }

    public void Destroy()
    {
        // Only marks the tween as done. The manager removes it on its next Update.
        isDone = true;
    }
  

}
