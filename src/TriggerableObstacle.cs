/*
 * An obstacle whose animator plays when a trigger fires. While triggered, it gets a PlayerDistance
 * value each frame. SetupGroups links each ObstacleTrigger under the Triggers child back to this
 * obstacle. TriggeredEnter starts the animation and applies the interaction effects, and
 * TriggeredExit or ResetAdapter sends the animator back to Reset.
 */
using UnityEngine;

public class TriggerableObstacle : ObstacleObject
{
    public Transform triggers;
    public bool isTriggered;

    [Header("Trigger State")]
    public InteractionEffectsSet triggerInteraction = new InteractionEffectsSet();

    public float interpolationDuration = 2.0f;
    public bool speedUpAnimation;
    public float customSpeed = 1.0f;

    public void Start()
    {
        if (animator != null)
            animator.SetTrigger("Reset");
    }

    public override void SetupGroups()
    {
        base.SetupGroups();

        triggers = transform.FindChild("Triggers");

        // When the container is missing, a new empty one is made, and there are no triggers to
        // link yet.
        if (triggers == null)
        {
            triggers = new GameObject("Triggers").transform;
            triggers.transform.position = transform.position;
            triggers.SetParent(transform);
        }
        else
        {
            foreach (Transform t in triggers)
            {
                ObstacleTrigger trig = t.GetComponent<ObstacleTrigger>();
                if (trig != null)
                {
                    trig.triggerableObstacle = this;
                }
            }
        }

        if (animator == null)
        {
            animator = mesh.GetComponent<Animator>();
        }
    }

    public virtual void TriggeredEnter()
    {
        isTriggered = true;

        if (animator != null)
        {
            animator.SetTrigger("Activate");
            // PlayerDistance starts at 1 until TriggeredState updates it on the following frames.
            animator.SetFloat("PlayerDistance", 1);
            if (speedUpAnimation)
            {
                // With speedUpAnimation, the animation speed follows the current game speed.
                // Otherwise customSpeed is used.
                animator.speed = GameRuntimeData.GetFinalCurrentSpeed(true);
            }
            else
            {
                animator.speed = customSpeed;
            }
            
        }

        Interact(triggerInteraction);
    }

    public virtual void TriggeredState()
    {
        if (Application.isPlaying && animator != null)
        {
            animator.SetFloat("PlayerDistance", GetPlayerDistance());
        }
    }

    public float GetPlayerDistance()
    {
        float dist = 0;

        // For example, speed 10 and duration 2 give 20. A player 5 units away on z then yields
        // 0.25. Distance ahead or behind counts the same, and the result is not clamped.
        float interpolationDistance = GameRuntimeData.GetFinalCurrentSpeed(true) * interpolationDuration;

        // At zero speed this skips the division and returns 0.
        if (interpolationDistance != 0)
        {
            float d = PlayerController.instance.transform.position.z - transform.position.z;
            dist = Mathf.Abs(d)/interpolationDistance;
        }
        
        return dist;
    }

    public void TriggeredExit()
    {
        isTriggered = false;
        if (animator != null)
            animator.SetTrigger("Reset");
    }

    protected virtual void Update()
    {
        if (isTriggered)
            TriggeredState();
    }

    public override void ResetAdapter()
    {
        base.ResetAdapter();
        // A reset always leaves the obstacle untriggered.
        TriggeredExit();
    }
}
