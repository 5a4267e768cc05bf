/*
 * Defines the obstacle kinds, the collision, death, bounce and rush enums, the effect set used by
 * interactions, and the pooled obstacle component. When the player rushes through,
 * RushThroughObject disables the collider and enables the component. Depending on rushResolution,
 * it then scores and deactivates the obstacle, starts a throw, fires an animator trigger or starts
 * a bounce. LateUpdate advances the throw, or otherwise the bounce, each frame until its Exit
 * method runs. SolveCollision turns the collider off and queues the locator for reset, and
 * ResetAdapter undoes throw and bounce state and disables the component until the next rush.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public enum ObstacleType
{
    OBSTACLE_EMPTY,
    OBSTACLE_CRATEBOX,
    OBSTACLE_BARREL,
    OBSTACLE_HURDLE,
    OBSTACLE_ROCK,
    OBSTACLE_ROCKS,
    OBSTACLE_WOODEN_BILLBOARD,
    OBSTACLE_PIG_01,
    OBSTACLE_PIG_02,
    OBSTACLE_PIG_03,
    OBSTACLE_MAYPOLE,
    OBSTACLE_MUSHROOM,
    OBSTACLE_STAND_BLUE,
    OBSTACLE_STAND_PINK,
    OBSTACLE_STAND_RED,
    OBSTACLE_LADDER,
    OBSTACLE_BULL,
    OBSTACLE_TRUNK,
    OBSTACLE_GOPHER,
    OBSTACLE_WOODEN_BILLBOARD_SOLID,
    OBSTACLE_WATERMILL,
    OBSTACLE_BEEHIVE,
    OBSTACLE_TREE_STUMP,
    OBSTACLE_GRANNY,
    OBSTACLE_LOG_RAMP_01,
    OBSTACLE_LOG_RAMP_02,
    OBSTACLE_LOG_RAMP_03,
    OBSTACLE_LOG_RAMP_04,
    OBSTACLE_OLD_VILLAGER,
    OBSTACLE_MUSHROOM_UNDERGROUND,
    OBSTACLE_FALING_TREE,
    OBSTACLE_BULL_02,
    OBSTACLE_EMPTY_TRIGGERABLE,
    OBSTACLE_TRUNK_ROLL,
    OBSTACLE_TRUNK_WIDE,

    // Ramp pieces: the stand and trunk ramp names of the obstacles above.
    STAND_BLUE = OBSTACLE_STAND_BLUE,
    STAND_PINK = OBSTACLE_STAND_PINK,
    STAND_RED = OBSTACLE_STAND_RED,
    RAMP_TRUNK_1 = OBSTACLE_LOG_RAMP_01,
    RAMP_TRUNK_2 = OBSTACLE_LOG_RAMP_02,
    RAMP_TRUNK_3 = OBSTACLE_LOG_RAMP_03,
    RAMP_TRUNK_4 = OBSTACLE_LOG_RAMP_04
}

public enum CollisionProperties
{
    HARD,
    SOFT,
    BOUNCE,
    FULL_HARD
}

/// <summary>
/// The value is the player animator's DeathIndex.
/// </summary>
public enum DeathAnimationType
{
    DEATH_HARD = 0,
    DEATH_HEAD = 1,
    DEATH_SCREEN = 2,
    DEATH_CAUGHT = 3
}

public enum BounceType
{
    BOUNCE_SHORT,
    BOUNCE_PIG,
    BOUNCE_REGULAR,
    BOUNCE_MUSHROOM,
    BOUNCE_JACK_IN_THE_BOX,
    BOUNCE_WATERMILL
}

public enum BounceAnimationType
{
    BAT_NONE,
    BAT_SCALE,
    BAT_ANIMATOR
}

public enum RushThroughResolution
{
    RUSH_DESTROY,
    RUSH_THROW,
    RUSH_ANIMATE,
    RUSH_BOUNCE
}

[System.Serializable]
public class InteractionEffectsSet
{
    //// Effects ////
    public string visualEffect;
    public Transform visualEffectPositionOverride;

    public string soundEffect;

    public string selfAnimationTrigger;
    public string playerAnimationTrigger;
}

public class ObstacleObject : PoolableAdapter, IInteractable 
{
    // Variables
    public bool shouldAlwaysReset = false;
    public RandomObstacleSpawnLocator locator;
    public ObstacleType obstacleType;
    public CollisionProperties collisionProperties;
    public bool rollable;
    public bool persistentCollider;
    /// <summary>
    /// Counts down in frames in Update; when it reaches zero, the collider is re-enabled.
    /// </summary>
    private int collisionDecayTimer = 0;
    /// <summary>
    /// Number of Update frames a persistent collider stays off after SolveCollision.
    /// </summary>
    private int collisionDecayDuration = 3;

    public Transform mesh;

    public Animator animator;
    public DeathAnimationType groundDeathAnimationType;
    public DeathAnimationType airDeathAnimationType;

    [Header("Interactions")]
    public InteractionEffectsSet hardInteraction = new InteractionEffectsSet();
    public InteractionEffectsSet softInteraction = new InteractionEffectsSet();
    public InteractionEffectsSet bumpInteraction = new InteractionEffectsSet();
    public InteractionEffectsSet bounceInteraction = new InteractionEffectsSet();
    public InteractionEffectsSet rushInteraction = new InteractionEffectsSet();

    public string groundDeathSFX;
    public string airDeathSFX;

    [Header("Throw State")]
    public AnimationCurve throwCurve;
    public float throwHeight = 1f;
    public float throwDuration = 1f;
    /// <summary>
    /// Holds a relative offset until ThrowEnter turns it into the world-space target point.
    /// ThrowExit resets it to Vector3.one, so after the first throw each throw starts from a unit
    /// vector rather than the inspector value.
    /// </summary>
    public Vector3 throwDirection = Vector3.one;
    public bool isThrown = false;
    /// <summary>
    /// Throw progress from 0 to 1: currentThrowTimer divided by throwDuration, clamped at 1.
    /// </summary>
    public float normalizedThrowTimer = 0;
    public float currentThrowTimer = 0;
    
    [Header("Bounce State")]
    public AnimationCurve squezzeCurve;
    public BounceType bounceType = BounceType.BOUNCE_MUSHROOM;
    public BounceAnimationType bounceAnimType;
    public bool isBounced = false;
    /// <summary>
    /// The mesh's y scale during a bounce is the squeeze curve's value multiplied by this amount.
    /// </summary>
    public float squezzeAmount = 0;
    public float squezzeDuration = 0;
    public float normalizedSquezzeTimer = 0;
    public float currentSquezzeTimer = 0;

    public RushThroughResolution rushResolution;

    // Functions
    protected virtual void Awake()
    {
        // With no mesh, bounce is turned off. This also makes ResetAdapter skip BounceExit and
        // makes RUSH_BOUNCE fall back to rushInteraction.
        if (mesh != null)
        {
            // This branch runs only when no animator was assigned; an assigned animator leaves
            // bounceAnimType as it was set.
            if (animator == null)
            {
                // Attempt to get animator from mesh if it's not set
                animator = mesh.GetComponent<Animator>();

                // If animator is null or bounce type is set to animator, make sure it uses scale instead
                if (bounceAnimType == BounceAnimationType.BAT_ANIMATOR ||
                    animator == null)
                {
                    bounceAnimType = BounceAnimationType.BAT_SCALE;
                }
            }
        }
        else
        {
            // Setting animation to none if the mesh is null and won't play at all
            bounceAnimType = BounceAnimationType.BAT_NONE;
        }
    }

    public virtual void PauseAnimation()
    {
        // A speed of 0 freezes the animator on its current frame and a speed of 1 restores normal
        // playback; both methods expect animator to be set.
        animator.speed = 0;
    }

    public virtual void ResumeAnimation()
    {
        animator.speed = 1;
    }

    public virtual void SetupGroups()
    {
        // The pool key is replaced by the locator's path for this obstacleType only at play time,
        // and only when a key is already set.
        if (poolKey != null && Application.isPlaying == true)
        {
            poolKey = RandomObstacleSpawnLocator.GetPath(obstacleType);
        }

        foreach (Transform child in transform)
        {
            // Any child named "Mesh" becomes mesh; if there are several, the last one wins.
            if (child.name == "Mesh")
            {
                mesh = child;
            }
        }

        // mesh must be set by this point, either from a "Mesh" child or from the inspector, since
        // GetComponent is called on it.
        if (animator == null)
        {
            animator = mesh.GetComponent<Animator>();
        }
    }

    public override void ResetAdapter()
    {
        base.ResetAdapter();

        if (mesh != null)
            mesh.gameObject.SetActive(true);

        if (collider != null)
            collider.enabled = true;

        // Making sure to reset the modified transforms of the 
        // per object movement
        if (rushResolution == RushThroughResolution.RUSH_THROW)
        {
            // ThrowExit clears the throw state and target but leaves the transform where the throw
            // ended.
            ThrowExit();
        }

        if (bounceAnimType != BounceAnimationType.BAT_NONE)
        {
            // BounceExit also restores the mesh's local scale to Vector3.one.
            BounceExit();
        }

        // Disabling stops Update and LateUpdate, so throw, bounce and the collider countdown pause
        // until RushThroughObject enables the component again.
        enabled = false;
    }

    /// <summary>
    /// Plays the set's sound and visual effect; the set's animation trigger fields are not read
    /// here.
    /// </summary>
    public void Interact(InteractionEffectsSet set)
    {
        if (set.soundEffect != string.Empty)
        {
            MasterAudio.PlaySound(set.soundEffect);
        }

        if (set.visualEffect != string.Empty)
        {
            // The first call with no override stores this transform in the set itself, so later
            // calls with the same set reuse it.
            set.visualEffectPositionOverride = (set.visualEffectPositionOverride == null) ? transform : set.visualEffectPositionOverride;
            EffectManager.effectManager.NewEffect(set.visualEffect, set.visualEffectPositionOverride);
        }
    }

    public virtual void RushThroughObject()
    {
        // Enable the script for per frame updates
        enabled = true;
        
        // Scoring
        var score = 0f;

        // This runs before any branch, so every resolution leaves the collider off until
        // ResetAdapter turns it back on.
        if (collider != null)
            collider.enabled = false;

        switch (rushResolution)
        {
            case RushThroughResolution.RUSH_DESTROY:
                // Give points for striking on top of the refined mushroom
                // 256f = STATE_HITTING_ONTOP
                if ((PlayerController.state & 256) == 256)
                {
                    score = 10;
                    // When the flag is not set, score stays 0 and nothing is added.
                    GameManager.gameStats.AddScore(score);
                }

                // Interacting
                Interact(rushInteraction);

                // Deactivating
                if (locator != null)
                {
                    // Without a locator, the object is left active after the effects play.
                    locator.Deactivate();
                }

                PlayerController.UpdateDirectionState();
                break;

            case RushThroughResolution.RUSH_THROW:
                // Collider is disabled so that it does not interrupt the throwing path of the mushroom

                // Thrown in the player's direction for a bit
                ThrowEnter();

                // Interacting
                Interact(rushInteraction);
                break;

            case RushThroughResolution.RUSH_ANIMATE:
                // This branch requires animator to be set.
                animator.SetTrigger("RushThrough");

                // Interacting
                Interact(rushInteraction);

                break;

            case RushThroughResolution.RUSH_BOUNCE:
                // With BAT_NONE, the object only plays rushInteraction, and neither the object nor
                // the player bounces.
                if (bounceAnimType != BounceAnimationType.BAT_NONE)
                {
                    // Interactions
                    Interact(bounceInteraction);

                    //Bounce
                    BounceEnter();

                    PlayerController.Bounce(bounceType);
                }
                else
                {
                    Interact(rushInteraction);
                }
                break;
        }
    }

    //
    // Thrown
    //
    public virtual void ThrowEnter()
    {
        // Define the throw direction with relaton to the player's speed and position.
        var randomDirection = Random.Range(0f, 1f);
        // A fair coin picks the sign of x, and a random factor from 1 to 2 scales its size.
        if (randomDirection < 0.5f)
        {
            throwDirection[0] = 1f * Random.Range(1f, 2f) * throwDirection[0];
        }
        else
        {
            throwDirection[0] = -1f * Random.Range(1f, 2f) * throwDirection[0];
        }

        throwDirection[2] = throwDirection[2] * GameRuntimeData.instance.currentSpeed * 2f;
        // Adding the position turns the offset into a world-space target. Example: throwDirection
        // (1, 1, 1), a positive factor of 1.5, currentSpeed 10 and position (0, 0, 50) give x =
        // 1.5 and z = 20, so the target is (1.5, 1, 70).
        throwDirection += transform.position;
        // Setting isThrown makes LateUpdate call ThrowState each frame.
        isThrown = true;
        currentThrowTimer = 0;
        normalizedThrowTimer = 0;
    }

    public virtual void ThrowState()
    {
        var position = transform.position;
        currentThrowTimer += Time.deltaTime;
        normalizedThrowTimer = currentThrowTimer / throwDuration;

        if (normalizedThrowTimer >= 1)
            normalizedThrowTimer = 1;
        
        // y is set outright rather than added to the starting height, so the object follows the
        // curve times throwHeight in world y.
        throwDirection[1] = throwCurve.Evaluate(normalizedThrowTimer) * throwHeight;

        // Lerp with a factor of delta time times speed closes a fixed share of the remaining gap
        // each frame. For example, 0.02 s at speed 10 covers 20 percent, so x and z approach the
        // target but may not reach it before the throw ends.
        position[0] = Mathf.Lerp(position[0],throwDirection[0],Time.deltaTime * GameRuntimeData.instance.currentSpeed);
        position[1] = throwDirection[1];
        position[2] = Mathf.Lerp(position[2], throwDirection[2], Time.deltaTime * GameRuntimeData.instance.currentSpeed);

        transform.position = position;
        // The rotation is a fixed step per frame.
        transform.Rotate(new Vector3(10f, 20f, 0f));
        
        // The throw ends after throwDuration seconds, and the object stays where it stopped.
        if (normalizedThrowTimer >= 1)
            ThrowExit();

    }

    public virtual void ThrowExit()
    {
        isThrown = false;
        normalizedThrowTimer = 0;
        currentThrowTimer = 0;
        throwDirection = Vector3.one;
    }

    //
    // Bounced
    //
    public void BounceEnter()
    {
        if (bounceAnimType == BounceAnimationType.BAT_ANIMATOR && animator != null)
        {
            animator.SetTrigger("Bounce");
        }

        // Both BAT_SCALE and BAT_ANIMATOR set isBounced, so the scale squeeze in BounceState also
        // runs for animator bounces. The timers are not reset here; they rely on BounceExit having
        // zeroed them.
        isBounced = (bounceAnimType != BounceAnimationType.BAT_NONE);
    }
     
    public void BounceState()
    {
        var localScale = mesh.transform.localScale;

        currentSquezzeTimer += Time.deltaTime;
        // A squezzeDuration of 0 makes this value infinite, which clamps to 1 and ends the bounce
        // in its first frame.
        normalizedSquezzeTimer = currentSquezzeTimer / squezzeDuration;
        
        if (normalizedSquezzeTimer >= 1)
            normalizedSquezzeTimer = 1;

        // Only the y scale changes; x and z keep their current values.
        localScale[1] = squezzeCurve.Evaluate(normalizedSquezzeTimer) * squezzeAmount;
        
        mesh.transform.localScale = localScale;

        if (normalizedSquezzeTimer >= 1)
            BounceExit();
    }

    public virtual void BounceExit()
    {
        isBounced = false;
        currentSquezzeTimer = 0;
        normalizedSquezzeTimer = 0;
        // All three axes return to 1, not to any scale the mesh had before the bounce.
        mesh.transform.localScale = Vector3.one;
    }


    // Functions
    void Update()
    {
        // This counts frames, not seconds: with a duration of 3, the collider comes back on the
        // third Update after SolveCollision.
        if (collisionDecayTimer > 0)
        {
            collisionDecayTimer--;

            if (collisionDecayTimer == 0)
            {
                collider.enabled = true;
            }
        }
    }

    void LateUpdate()
    {
        // A throw takes precedence, so a bounce started during a throw waits until the throw has
        // ended.
        if (isThrown)
        {
            ThrowState();
        }
        else if (isBounced)
        {
            BounceState();
        }
    }

    public virtual void SolveCollision()
    {
        // (Boneable) Setting this back on to make sure it's ready to be rushed through
        if (persistentCollider)
        {
            // The collider comes back after collisionDecayDuration Update frames; without
            // persistentCollider, it stays off until ResetAdapter.
            collisionDecayTimer = collisionDecayDuration;
        }

        collider.enabled = false;
        // Ramp obstacle adapters are not queued. Every other obstacle adds its locator to its
        // track segment's reset queue, so locator must be set.
        if (this as RampObstacleAdapter == null)
            locator.trackSegment.queuedForReset.Add(locator);
    }

}
