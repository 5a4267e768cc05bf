/*
 * Moves the player forward along a graph of waypoints and runs its movement states: running, lane
 * steps, jumps, rolls, falls, flying, rush and clipping. Input arrives as PlayerCommand values in
 * commandStack. Each Update sorts that stack, runs only the lowest command through Command, and
 * then PlayerStateUpdate calls the per-frame method of every state whose bit is set in
 * _playerState. Enter and Exit methods set and clear those bits and call one another, so the order
 * inside them matters. SetWayPoints swaps the current/target waypoint pair, which shifts the track
 * and can start falls. Animation triggers queued during the frame are played lowest-first in
 * LateUpdate.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Player input commands. Declaration order is priority: when several arrive in one frame the
/// command stack is sorted and the lowest value runs.
/// </summary>
public enum PlayerCommand
{
    RUN_START,
    RUN_STOP,
    JUMP,
    ROLL,
    LEFT,
    RIGHT,
    RUSH_START,
    RUSH_END,
    FLY_START,
    FLY_END,
    /// <summary>
    /// KILL and REVIVE sort after every other command, so if another command lands in the same
    /// frame, that one runs and these are dropped when the stack is cleared.
    /// </summary>
    KILL,
    REVIVE
}

/// <summary>
/// Animator triggers queued during a frame; the lowest value plays. Stagger wins over a step at
/// the lane edge, and roll and fly-to-land win over the landing queued with them.
/// </summary>
public enum PlayerAnimationTriggers
{
    ANIM_INTRO_IDLE,
    ANIM_INTRO_ACTION,
    ANIM_IDLE,
    ANIM_DEATH,
    ANIM_STAGGER,
    ANIM_FLY,
    ANIM_FLY_TO_LAND,
    ANIM_ROLL,
    ANIM_JUMP,
    ANIM_LAND,
    ANIM_STEP,
    /// <summary>
    /// ANIM_RUN has the highest value, so it plays only in frames where no other trigger was
    /// queued.
    /// </summary>
    ANIM_RUN
}

/// <summary>
/// Kind of segment between currentWP and targetWP, computed by GetDirectionState from both
/// waypoints' transition types; NONE covers pairs that match no case.
/// </summary>
public enum WaypointDirectionState
{
    NONE,
    COMMON_TO_COMMON,
    COMMON_TO_RAMP,
    RAMP_TO_COMMON,
    RAMP_TO_RAMP,
    /// <summary>
    /// Chosen when a COMMON or RAMP waypoint leads to a BRIDGE one; BRIDGE_TO_ANY is chosen
    /// whenever the current waypoint is a BRIDGE, whatever the target.
    /// </summary>
    ANY_TO_BRIDGE,
    BRIDGE_TO_ANY
}

/// <summary>
/// Scene singleton. The static members all go through _instance, so Awake must have run before any
/// of them is called.
/// </summary>
public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Serves two purposes: a threshold for squared distances (reaching a waypoint, finishing a
    /// lane step) and a tolerance for height differences against the lane surface.
    /// </summary>
    public const float Epsilon = 0.001f;

    [HideInInspector] public GameObject playerMesh;
    public PlayerCharacter playerCharacter;

    /// <summary>
    /// Set by the first Awake. Later copies destroy their own GameObject.
    /// </summary>
    private static PlayerController _instance = null;

    public AttachmentNodeTree AttachmentPoints;

    public Transform ChickenSFX;
    public Animator ChickenSFXAnimator;

    public Transform            cameraTarget;
    /// <summary>
    /// Parameters of the active jump. JumpEnter sets them from defaults, bounce values or rush
    /// values, and JumpState reads them each frame.
    /// </summary>
    [HideInInspector] public AnimationCurve currentJumpCurve;
    [HideInInspector] public float          currentJumpDuration;
    [HideInInspector] public float          currentJumpHeight;

    public AnimationCurve jumpCurve;
    public Vector3        jumpTargetRotation = new Vector3(0f, 90f, 0f);

    public AnimationCurve rushJumpCurve;

    [Range(0, 1f)] public float jumpToLandTime;

    /// <summary>
    /// currentJumpTime is the jump progress from 0 to 1 (jumpTime / currentJumpDuration). jumpTime
    /// counts seconds since JumpEnter.
    /// </summary>
    [HideInInspector] public float currentJumpTime;
    [HideInInspector] public float jumpTime;
    [HideInInspector] public float currentJumpY;
    /// <summary>
    /// During a fall this is the downward speed. During a jump it is the previous frame's local Y
    /// minus this frame's, so it is positive while descending. JumpEnter uses it to decide whether
    /// a jump should be buffered.
    /// </summary>
    [HideInInspector] public float currentFallSpeed;
    [HideInInspector] public float currentFallAcceleration;
    [HideInInspector] public float currentRollTime;
    [HideInInspector] public float rollColHeight       = 1f;
    [HideInInspector] public Vector3 rollColCenter;
    [HideInInspector] public float runColHeight        = 2f;
    [HideInInspector] public Vector3 runColCenter;
    /// <summary>
    /// The player moves along the segment from currentWP to targetWP. SetWayPoints is the only
    /// place in this class that assigns both together.
    /// </summary>
    public WayPoint         currentWP;
    public WayPoint targetWP;

    public bool interpolateRotation;
    /// <summary>
    /// Scales the squared segment length in CheckTargetProximity. With 0.01 the player counts as
    /// near when within sqrt(0.01) = 10% of the segment length of the target.
    /// </summary>
    public float distanceCoefficient = 0.01f;
    [HideInInspector] public float speedFactor = 1f;

    public bool lookAtTarget;
    /// <summary>
    /// slideWidth is set by StepSet. currentSlideDistance is the part of it that StepState uses up
    /// before it checks whether to fall.
    /// </summary>
    [HideInInspector] public float slideWidth;

    [HideInInspector] public float currentSlideDistance;
    /// <summary>
    /// Seconds between rolls of the random run-variant animations in RunState.
    /// </summary>
    private                  float switchRunAnimationTimer = 5f;
    /// <summary>
    /// Cleared by Kill so that no later trigger can replace the death animation; Revive and
    /// Initialize set it again.
    /// </summary>
    private                  bool  updateAnimation         = true;

    /// <summary>
    /// Remaining flight time, counted down by FlyState. flyEndPoint is a Z position that also ends
    /// flight once reached.
    /// </summary>
    public  float flyPowerUpTimer;
    public SoftCurrencySkyLine skyLine;
    public float flyEndPoint;

    [HideInInspector] public float distanceBetweenWayPoints;
    /// <summary>
    /// -1 for a left step, +1 for a right one, from StepEnter's direction. StepState multiplies the
    /// sideways speed by it.
    /// </summary>
    [HideInInspector] public float moveDirection;
    public TrackLane currentLane;
    [SerializeField] private TrackSegment _currentTrackSegment;

    /// <summary>
    /// Bits from PlayerStates, several of which can be set at once. Some Enter methods add a bit
    /// with + and rely on first checking that it is clear, because adding an already set bit would
    /// carry into a different flag.
    /// </summary>
    private int _playerState = 0; //for checking if a state is active by bitwise comparison

    /// <summary>
    /// commandStack collects this frame's commands. The two queues each hold at most one buffered
    /// command, since every add is preceded by Clear. Vertical ones are replayed by GroundedState
    /// and horizontal ones by StepExit.
    /// </summary>
    [HeaderAttribute("Command Stack")]
    public  List<PlayerCommand>         commandStack              = new List<PlayerCommand>();
    public  List<PlayerCommand>         queuedVerticalCommands    = new List<PlayerCommand>();
    public  List<PlayerCommand>         queuedHorizontalCommands  = new List<PlayerCommand>();

    [SerializeField] private DeathAnimationType                  deathAnimType;
    /// <summary>
    /// Triggers queued during the frame. LateUpdate plays the lowest and discards the rest.
    /// </summary>
    [SerializeField] private List<PlayerAnimationTriggers>      animationTriggerStack     = new List<PlayerAnimationTriggers>();

    public WaypointDirectionState directionState;
    [HideInInspector] public bool                  onPlatform;
    /// <summary>
    /// Frames left of timed clipping, counted down by ClippingState; ignored while
    /// permanentClipping is set.
    /// </summary>
    [HideInInspector] public int                   currentClippingFrameCount;
    public                   bool                  permanentClipping;
    private                  PoolableAdapter         rushStateEffect;
    private PoolableAdapter exitRushEffect;

    public AnimationCurve rotationCurve;
    /// <summary>
    /// Sign used by SetJumpRotation to tilt the mesh. StepSet copies moveDirection into it, and
    /// JumpEnter and JumpExit reset it to 0.
    /// </summary>
    public float          jumpDirection;

    private float currentSwitchAnimTime = 0f;

    /// <summary>
    /// Makes sure the random rush jump sound plays at most once per jump.
    /// </summary>
    private bool playedStupidRushJumpSound = false;

    public Projector shadowBlob;

    /// <summary>
    /// Cleared when SetWayPoints shifts the track and by Initialize.
    /// </summary>
    public List<PoolableSegmentItem> resetList;
    private PoolableAdapter          reviveParticle;
    private PoolableAdapter          sfxFlyingChick;

    /// <summary>
    /// Throws NullReferenceException for callers that dereference it before any Awake has run.
    /// </summary>
    public static PlayerController instance
    {
        get { return _instance; }
    }

    public static TrackSegment currentTrackSegment
    {
        get { return _instance._currentTrackSegment; }
    }

    /// <summary>
    /// Raw _playerState bits for other code that tests flags.
    /// </summary>
    public static int state
    {
        get { return _instance._playerState; }
    }

    /// <summary>
    /// Keeps the first instance and destroys later duplicates. SetupSceneConnections still runs on
    /// a duplicate, because Destroy only takes effect at the end of the frame.
    /// </summary>
    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else if (_instance != this)
        {
            Destroy(gameObject);
        }

        SetupSceneConnections();
    }

    // Use this for initialization
    void Start()
    {
        PresetChickenSFX();

    }

    public void PresetChickenSFX()
    {

        // Replaces any inspector value with the component on playerMesh, so playerMesh must be
        // assigned before Start.
        AttachmentPoints = playerMesh.GetComponent<AttachmentNodeTree>();

        ChickenSFXAnimator = ChickenSFX.gameObject.GetComponent<Animator>();

    }
    
    /// <summary>
    /// Falls back to child components when the inspector fields are empty. shadowBlob must exist
    /// after this, or the SetActive call throws.
    /// </summary>
    private void SetupSceneConnections()
    {
        if (playerCharacter == null)
        {
            playerCharacter = this.GetComponentInChildren<PlayerCharacter>();
        }

        if (shadowBlob == null)
        {
            shadowBlob = this.GetComponentInChildren<Projector>();
        }

        // The shadow stays hidden until RunEnter shows it.
        shadowBlob.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns the player to the start of a run: clears every state bit, timer, queue and trigger
    /// stack, resets rush and fly visuals, and puts the player on the first waypoint of the middle
    /// lane of the first active segment. Only GROUND is set at the end; running starts later with a
    /// RUN_START command.
    /// </summary>
    public static void Initialize()
    {
        _instance._currentTrackSegment = null;
        _instance.currentWP = null;
        _instance.targetWP  = null;

        _instance.updateAnimation = true;

        _instance.playerCharacter.ResetColliders();

        if (_instance.reviveParticle != null)
        {
            HRPool.Free(_instance.reviveParticle);
        }

        _instance.playerCharacter.bearFlying = false;
        _instance.playerCharacter.downCollider.gameObject.SetActive(false);

        // Clearing the bits before RushReset and FlyReset means no state method sees leftover rush
        // or fly flags.
        _instance._playerState = 0;
        _instance.RushReset();
        _instance.FlyReset();

        _instance.currentJumpHeight   = GameManager.playerConfig.defaultJumpHeight;
        _instance.currentJumpDuration = GameManager.playerConfig.defaultJumpDuration;

        _instance.queuedVerticalCommands.Clear();
        _instance.queuedHorizontalCommands.Clear();
        _instance.commandStack.Clear();
        _instance.animationTriggerStack.Clear();
        _instance.resetList.Clear();

        _instance.transform.position                 = Vector3.zero;
        _instance.playerCharacter.transform.position = Vector3.zero;
        _instance.playerMesh.transform.position = Vector3.zero;
        _instance.playerMesh.transform.position = Vector3.zero;


        _instance.cameraTarget.SetParent(_instance.transform);
        _instance.cameraTarget.transform.localPosition = Vector3.zero;


        // Played directly on the animator rather than through the trigger stack, so it shows this
        // frame no matter what is queued.
        _instance.playerCharacter.playerAnimator.Play("IntroIdle");

        var segment       = GameManager.worldManager.activeTrackSegments[0];
        var middleLane    = segment.waypointGrid.middleLane;
        var firstWP       = middleLane[0];
        var firstTargetWP   = firstWP.moveConn[WPDirection.FORWARD];

        // currentWP was set to null above, so this call does not shift the track.
        _instance.SetWayPoints(firstWP, firstTargetWP);
        _instance.playerCharacter.transform.rotation = _instance.currentWP.transform.rotation;
        _instance.transform.position                 = _instance.currentWP.transform.position;
        // Sets GROUND so that jumps are accepted and GroundedState runs.
        _instance._playerState                       = _instance._playerState | PlayerStates.GROUND;
    }

    /// <summary>
    /// Queued like any trigger, so a lower-valued trigger queued in the same frame would play
    /// instead.
    /// </summary>
    public static void IntroAction()
    {
        _instance.AddAnimationToStack(PlayerAnimationTriggers.ANIM_INTRO_ACTION);
    }

    /// <summary>
    /// Makes current→target the active segment. It updates the lane, the direction state and the
    /// squared segment length, then starts a fall when the new segment drops below the player.
    /// Every waypoint advance in the class goes through here, including StepEnter, StepExit,
    /// CheckLaneDirection and BumpBack.
    /// </summary>
    void SetWayPoints(WayPoint current, WayPoint target)
    {
        if (currentWP != null && _currentTrackSegment != null)
        {
            // The track shifts only when a previous waypoint and segment exist and the new
            // waypoint belongs to a different, non-null segment.
            if (current.trackSegment != _currentTrackSegment && current.trackSegment != null)
            {
                //shift track
                GameManager.worldManager.ShiftTrack();
                resetList.Clear();
            }
        }


        // Takes the new waypoint's segment even if it is null, which then blocks the shift test on
        // the next call.
        _currentTrackSegment      = current.trackSegment;
        currentWP = current;
        targetWP = target;
        currentLane = currentWP.lane;
        directionState = GetDirectionState();
        // Squared length, compared against squared distances in CheckTargetProximity.
        distanceBetweenWayPoints = (targetWP.transform.position - currentWP.transform.position).sqrMagnitude;
        switch (directionState)
        {
            case WaypointDirectionState.COMMON_TO_RAMP:
                // Entering a ramp whose next waypoint is below the player starts a fall, which
                // lets FallState take the player down to the ramp height.
                if (targetWP.transform.position[1] < transform.position[1])
                {
                    FallEnter();
                }
                break;
            //RAMP
            case WaypointDirectionState.RAMP_TO_COMMON:
                // A step or a jump ends in StepExit or JumpExit, which both start their own fall,
                // so only a plain run off a ramp end starts the fall here.
                var isStepping  = (_playerState & PlayerStates.STEP_LEFT) == PlayerStates.STEP_LEFT || PlayerStates.STEP_RIGHT == (_playerState & PlayerStates.STEP_RIGHT);
                var isJumping   = (PlayerStates.JUMP == (_playerState & PlayerStates.JUMP));
                if (!isStepping && !isJumping)
                {
                    FallEnter(GameManager.playerConfig.switchLaneToFallSpeed, GameManager.playerConfig.switchLaneToFallAcceleration);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Re-runs SetWayPoints on the same pair to recompute directionState and the fall checks. No
    /// track shift follows, because the segment has not changed.
    /// </summary>
    public static void UpdateDirectionState()
    {
        _instance.SetWayPoints(_instance.currentWP, _instance.targetWP);
    }

    /// <summary>
    /// Maps the two transition types to a segment kind. Example: current RAMP and target COMMON
    /// gives RAMP_TO_COMMON; a COMMON or RAMP current with a type not listed gives NONE.
    /// </summary>
    public WaypointDirectionState GetDirectionState(WayPoint current, WayPoint target)
    {
        if (current.transitionType == TransitionType.COMMON)
        {
            if (target.transitionType == TransitionType.COMMON)
            {
                return WaypointDirectionState.COMMON_TO_COMMON;
            }
            if (target.transitionType == TransitionType.RAMP)
            {
                return WaypointDirectionState.COMMON_TO_RAMP;
            }
            if (target.transitionType == TransitionType.BRIDGE)
            {
                return WaypointDirectionState.ANY_TO_BRIDGE;
            }

            return WaypointDirectionState.NONE;
        }

        if (current.transitionType == TransitionType.RAMP)
        {
            if (target.transitionType == TransitionType.COMMON)
            {
                return WaypointDirectionState.RAMP_TO_COMMON;
            }
            if (target.transitionType == TransitionType.RAMP)
            {
                return WaypointDirectionState.RAMP_TO_RAMP;
            }
            if (target.transitionType == TransitionType.BRIDGE)
            {
                return WaypointDirectionState.ANY_TO_BRIDGE;
            }

            return WaypointDirectionState.NONE;
        }

        // The target's type is not checked for a BRIDGE start.
        if (current.transitionType == TransitionType.BRIDGE)
        {
            return WaypointDirectionState.BRIDGE_TO_ANY;
        }

        return WaypointDirectionState.NONE;
    }

    WaypointDirectionState GetDirectionState()
    {
        return GetDirectionState(currentWP, targetWP);
    }

    /// <summary>
    /// True when the squared distance to the target is below squared segment length ×
    /// distanceCoefficient × speedFactor. Example: a 10-unit segment gives 100 × 0.01 × 1 = 1, so
    /// the player must be within 1 unit. StepEnter uses this to plan a step from the target rather
    /// than from the current waypoint.
    /// </summary>
    bool CheckTargetProximity()
    {
        var     proximity       = distanceBetweenWayPoints * distanceCoefficient * speedFactor;
        float   distanceToTarget = (transform.position - targetWP.transform.position).sqrMagnitude;

        return distanceToTarget < proximity;
    }

    /// <summary>
    /// Uses the character's position, not the root's, so any jump offset is included.
    /// </summary>
    public Vector3 GetLaneProjectionPoint()
    {
        return GetPointProjectionOnLine(playerCharacter.transform.position, currentWP.transform.position, targetWP.transform.position);
    }

    /// <summary>
    /// Run movement for one frame. It adds speed × deltaTime to world Z, follows ramp height when
    /// on a ramp, adds the distance to the movement score, and advances to the next forward
    /// waypoint once the target is reached or passed, except while a lane step is in progress.
    /// </summary>
    void CheckLaneDirection()
    {
        float finalSpeed = GameRuntimeData.GetFinalCurrentSpeed(true);
        float fixedMovement = finalSpeed * Time.deltaTime;

        GameManager.gameStats.MovementScore(fixedMovement);

        var proximityToTarget = targetWP.transform.position - transform.position;
        var isRamp          = false;
        var isDestCommon    = targetWP.transitionType == TransitionType.COMMON;
        var isJumping       = (PlayerStates.JUMP == (_playerState & PlayerStates.JUMP));
        var isFlying        = (PlayerStates.FLY == (_playerState & PlayerStates.FLY));
        var isCommonToRamp  = directionState == WaypointDirectionState.COMMON_TO_RAMP;
       
        // Vertical movement only happens on a same-lane RAMP_TO_RAMP segment while not jumping or
        // flying. Falls and GroundedState handle height in every other case.
        if (isDestCommon || isJumping || isCommonToRamp || isFlying || !IsRamp())
        {
            isRamp = false;
        }
        else
        {
            isRamp = true;
        }

        // Measured before this frame's move.
        var reachedTarget       = proximityToTarget.sqrMagnitude < Epsilon;
        var directionVector         = Vector3.zero;
        // Y speed comes from the Y part of the normalised direction to the target, scaled by the
        // same frame step as Z.
        directionVector[1]          = isRamp ? proximityToTarget.normalized[1] * fixedMovement : 0f;
        directionVector[2]          = fixedMovement;

        transform.position += directionVector;

        // True when STEP_LEFT and STEP_RIGHT are equal, in practice when neither is set. During a
        // step the waypoint advance is left to StepExit.
        bool WayPointProgression = ((_playerState & PlayerStates.STEP_LEFT) == PlayerStates.STEP_LEFT) == ((_playerState & PlayerStates.STEP_RIGHT) == PlayerStates.STEP_RIGHT);
        if (WayPointProgression)
        {
            Vector3 newTargetDirection = targetWP.transform.position - transform.position;
            // Catches overshoot. Example: target at z=10, player at 9.9 moving 0.3 to 10.2; the
            // squared distance grows from 0.01 to 0.04, so the target counts as reached.
            if (newTargetDirection.sqrMagnitude > proximityToTarget.sqrMagnitude)
            {
                reachedTarget = true;
            }

            if (reachedTarget)
            {
                SetWayPoints(targetWP, targetWP.moveConn[WPDirection.FORWARD]);
            }

        }
    }

    /// <summary>
    /// True only on a RAMP_TO_RAMP segment that stays in one lane. A mid-step segment that crosses
    /// lanes does not count.
    /// </summary>
    public bool IsRamp()
    {
        return (directionState == WaypointDirectionState.RAMP_TO_RAMP) && currentWP.lane == targetWP.lane;
    }

    #region FLY

      /// <summary>
      /// Starts flight unless rush or flight is already active. It drops ROLL and FALL bits, speeds
      /// the player up, turns on permanent clipping, places and resets the sky line at the player,
      /// and deactivates currency spawners from the third active segment onward. It also queues the
      /// fly animation, shows the chicken effect and readies the chaser.
      /// </summary>
      void FlyEnter()
        {
            if ((_playerState & PlayerStates.RUSH) != PlayerStates.RUSH && ((_playerState & PlayerStates.FLY) != PlayerStates.FLY))
            {
                if ((_playerState & PlayerStates.ROLL) == PlayerStates.ROLL)
                {
                   
                        // Subtraction is correct here only because the bit was just checked to be
                        // set.
                        _playerState = _playerState - PlayerStates.ROLL;
                    
                }

                if ((_playerState & PlayerStates.FALL) == PlayerStates.FALL)
                {
                    _playerState = _playerState - PlayerStates.FALL;
                }


            _playerState = _playerState + PlayerStates.FLY;



            GameRuntimeData.ModifySpeed(GameManager.gameConfig.levelConfig.flyPowerupSpeedMultiplier,
            GameManager.gameConfig.levelConfig.flyPowerupSpeedOffset);
            
            // Permanent, so ClippingState never times it out; FlyReset ends it through
            // ClippingExit.
            ClippingEnter(true);            

            if (skyLine == null)
            {
                skyLine = HRPool.ObtainAdapter(SoftCurrencySkyLine.ResourcePath) as SoftCurrencySkyLine;
            }

            skyLine.gameObject.SetActive(true);
            skyLine.transform.position = transform.position;
            skyLine.ResetAdapter();
           
                // Adds the sky line's spawnDistanceFromPlayer to the configured duration before
                // counting down in seconds.
                flyPowerUpTimer = GameManager.gameConfig.levelConfig.flyPowerupDuration +
                                  skyLine.spawnDistanceFromPlayer;
                flyEndPoint     = skyLine.flyEndPoint;

                // k starts at 2, so the first two active segments keep their currency spawners.
                for (int k = 2; k < GameManager.worldManager.activeTrackSegments.Count; k++)
                {
                    foreach (var item in GameManager.worldManager.activeTrackSegments[k].alwaysReset)
                    {
                        var currencyLocator = item as CurrencySpawnLocator;
                    if (currencyLocator != null)
                    {
                        item.Deactivate();
                    }
                    }
                }
                AddAnimationToStack(PlayerAnimationTriggers.ANIM_FLY);
                ChickenSFX.gameObject.SetActive(true);
                sfxFlyingChick = EffectManager.effectManager.NewEffect("ChickenFlying", transform);
                GameManager.npcBase.chaser.SetState(ChaserState.READY);
                MasterAudio.PlaySound("chicken-start");
            }
            

        }

        /// <summary>
        /// Rises at takeOffSpeed until flyHeight. MoveTowards stops exactly at that height without
        /// overshooting.
        /// </summary>
        void FlyState()
        {
              if (transform.position[1] < GameManager.playerConfig.flyHeight)
                    {
                        var heightPosition = transform.position;

                        heightPosition[1]   = Mathf.MoveTowards(heightPosition[1], GameManager.playerConfig.flyHeight,
                                                                Time.deltaTime * GameManager.playerConfig.takeOffSpeed);

                        transform.position  = heightPosition;
                    }

                    flyPowerUpTimer -= Time.deltaTime;

                    // Flight ends on whichever comes first, the timer or the Z end point.
                    if (flyPowerUpTimer <= 0f || transform.position.z >= flyEndPoint)
                    {
                        FlyExit();
                        return;
                    }
        }

        /// <summary>
        /// Clears FLY and its clipping, sounds and effects. It is also called by Initialize, so
        /// skyLine must already be set then.
        /// </summary>
        void FlyReset()
        {
            _playerState = _playerState & ~PlayerStates.FLY;
            ClippingExit();
            ChickenSFX.gameObject.SetActive(false);
            HRPool.Free(sfxFlyingChick);
            skyLine.Deactivate();

            
            MasterAudio.StopAllOfSound("chicken-flap");
            MasterAudio.StopAllOfSound("chicken-start");
        }

        /// <summary>
        /// Ends flight with a fall back to the track and the fly-to-land animation, and starts rush
        /// right away when the currency requirement is met.
        /// </summary>
        void FlyExit()
        {
            // FLY must be cleared before FallEnter, which otherwise only stores the speeds and
            // never sets FALL.
            FlyReset();
            GameRuntimeData.ResetSpeedModifications();
            FallEnter(GameManager.playerConfig.flyToFallSpeed, GameManager.playerConfig.flyToFallAcceleration);
            _instance.AddAnimationToStack(PlayerAnimationTriggers.ANIM_FLY_TO_LAND);

            // Called directly rather than through the command stack, so rush starts in this same
            // frame.
            if (GameManager.powerUps.CheckSoftCurrencyRequirements())
            {
                Command(PlayerCommand.RUSH_START);
            }
        }
    #endregion FLY



    #region RUSH

    /// <summary>
    /// Seconds left of rush, counted down by RushState and reset to the full duration by RushReset.
    /// </summary>
    public float rushPowerupTimer;
    /// <summary>
    /// Marks that the Rush_End effect has already been spawned for this rush.
    /// </summary>
    public bool rushEndEffectTrue;

    /// <summary>
    /// Starts rush unless flying. RUSH is not checked, so starting again during rush restarts the
    /// timer and replaces the rush effect. It sets the UI to the full rush bar, swaps the menu bear
    /// model, applies the speed change, spawns effects, enlarges the shadow, switches the collider
    /// and plays the start sound and music.
    /// </summary>
    void RushEnter()
        {
        if ((_playerState & PlayerStates.FLY) != PlayerStates.FLY)
        {
            _playerState = _playerState | PlayerStates.RUSH;

                    GameManager.userInterface.star.gameObject.SetActive(true);
                    GameManager.userInterface.star.transform.position = GameManager.userInterface.starStartPosition.transform.position;

                    GameManager.userInterface.honeyRushGlowingFillBar.fillAmount = 1;
                    
                        GameManager.userInterface.honeyRushGlowingFillBar.enabled = true;
                        GameManager.userInterface.honeyRushFillBar.enabled = false;
                    

                    GameManager.mainMenu.selectedBear.SetActive(false);
                    GameManager.mainMenu.selectedRushBear.SetActive(true);


                    GameRuntimeData.ModifySpeed(GameManager.gameConfig.levelConfig.rushPowerupSpeedMultiplier,
                    GameManager.gameConfig.levelConfig.rushPowerupSpeedOffset);
                    EffectManager.effectManager.NewEffect("BearHoneyRushMetamorfozis", instance.playerCharacter.transform);
                    // The old rush effect is freed before the new one is obtained, so repeated
                    // entry does not leave an extra effect behind.
                    HRPool.Free(rushStateEffect);
                    rushStateEffect = EffectManager.effectManager.NewEffect("BearHoneyRush", instance.playerCharacter.transform);
            
                    GameManager.npcBase.chaser.SetState(ChaserState.READY);

                    // RushReset puts it back to 0.075.
                    shadowBlob.orthographicSize = 0.2f;

                    playerCharacter.SetRushPowerupCollider(true);

                    MasterAudio.PlaySound("player", 1f, 1f, 0f, "rush-start");
                    MasterAudio.TriggerPlaylistClip("Music/Meda2");

                    rushPowerupTimer = GameManager.gameConfig.levelConfig.rushPowerupDuration;
        }
        }

        /// <summary>
        /// Counts down rush, drains the UI bar and moves the star, spawns the end effect once in
        /// the last 1.5 s, and exits at zero.
        /// </summary>
        void RushState()
        {
            rushPowerupTimer -= Time.deltaTime;

            // PlayerStateUpdate only calls this when not paused.
            if (!GameManager.userInterface.isGamePased)
            {
                // Drains 1 / duration per second, so the bar reaches 0 when the timer does.
                // Example: a duration of 8 s drains 0.125 per second.
                GameManager.userInterface.honeyRushGlowingFillBar.fillAmount += -(1f / GameManager.gameConfig.levelConfig.rushPowerupDuration) * Time.deltaTime;

                // Lowers the star by 3.2 / duration per second, 3.2 units over a full rush, while
                // it spins at 400 degrees per second.
                GameManager.userInterface.star.transform.position     =   new Vector3(GameManager.userInterface.star.transform.position.x,
                                                                          GameManager.userInterface.star.transform.position.y + ( -(1f / GameManager.gameConfig.levelConfig.rushPowerupDuration) * Time.deltaTime *3.2f), GameManager.userInterface.star.transform.position.z);
                GameManager.userInterface.star.transform.Rotate(Vector3.forward * Time.deltaTime * 400f);
            }

            if (rushPowerupTimer < 1.5f && !rushEndEffectTrue)
            {
                exitRushEffect = EffectManager.effectManager.NewEffect("Rush_End", instance.playerCharacter.transform);
                rushEndEffectTrue = true;
            }

            if (rushPowerupTimer <= 0)
            {
                RushExit();
            }
        }

        /// <summary>
        /// Puts the rush UI, effects, shadow size and collider back to their normal form and
        /// refills the timer. It does not clear RUSH; RushExit and Initialize do that.
        /// </summary>
        void RushReset()
        {
            rushPowerupTimer = GameManager.gameConfig.levelConfig.rushPowerupDuration;
            GameManager.powerUps.ResetFillBar();

            GameManager.userInterface.star.gameObject.SetActive(false);
            GameManager.userInterface.honeyRushGlowingFillBar.enabled = false;
            GameManager.userInterface.honeyRushFillBar.enabled = true;

            GameManager.mainMenu.selectedBear.SetActive(true);
            GameManager.mainMenu.selectedRushBear.SetActive(false);

            if (rushStateEffect != null)
            {
                HRPool.Free(rushStateEffect);
                rushStateEffect = null;
            }
            HRPool.Free(exitRushEffect);
            exitRushEffect = null;
            rushEndEffectTrue = false;

            shadowBlob.orthographicSize = 0.075f;

            playerCharacter.SetRushPowerupCollider(false);
        }

        /// <summary>
        /// Ends rush: resets the visuals and speed, clears RUSH, lets the current segment react,
        /// and falls back to the lane height.
        /// </summary>
        void RushExit()
        {
            RushReset();

            GameRuntimeData.ResetSpeedModifications();
            _playerState = _playerState & ~PlayerStates.RUSH;

            MasterAudio.TriggerPlaylistClip("Music/Meda1");

            _currentTrackSegment.RushThroughAll();

            // Comes after RUSH is cleared, so FallEnter queues the landing animation, which it
            // skips during rush.
            FallEnter();
        }
    #endregion RUSH

    #region CLIPPING

    /// <summary>
    /// Starts timed clipping only when not already clipping, so a second call does not extend the
    /// count.
    /// </summary>
    void ClippingEnter(int customFrameCount)
        {
            if ((_playerState & PlayerStates.CLIPPING) != PlayerStates.CLIPPING)
            {
                currentClippingFrameCount = customFrameCount;
                _playerState = _playerState + PlayerStates.CLIPPING;
                // Physics.IgnoreLayerCollision is global, so it turns off contacts between layers
                // 8 and 9 for every object on them, not just the player.
                Physics.IgnoreLayerCollision(8, 9, true);
            }
        }

        public void ClippingEnter()
        {
            ClippingEnter(GameManager.gameConfig.levelConfig.clippingFrameCount);
        }
        
        /// <summary>
        /// Sets permanentClipping even if clipping is already active, so a permanent request
        /// upgrades timed clipping.
        /// </summary>
        void ClippingEnter(bool permanent)
        {
            permanentClipping = permanent;
            ClippingEnter();
        }

        /// <summary>
        /// Counts the frame budget down. Example: a count of 3 gives values 3, 2, 1 and 0 on four
        /// frames, and the next call exits.
        /// </summary>
        void ClippingState()
        {
            if (currentClippingFrameCount <= 0 && !permanentClipping)
            {
                ClippingExit();
                return;
            }

            currentClippingFrameCount--;
        }

        /// <summary>
        /// Also clears permanentClipping and turns the layer collisions back on.
        /// </summary>
        public void ClippingExit()
        {
            _playerState = _playerState & ~PlayerStates.CLIPPING;
            permanentClipping = false;
            Physics.IgnoreLayerCollision(8, 9, false);
        }
        #endregion CLIPPING

    #region RUN

    /// <summary>
    /// Starts running unless RUN is already set. It snaps the root up to the lane and marks it
    /// grounded when needed, shows the shadow, resumes the runtime speed and queues the run
    /// animation.
    /// </summary>
    void RunEnter()
        {
            if ((_playerState & PlayerStates.RUN) != PlayerStates.RUN)
            {
                _playerState = _playerState + PlayerStates.RUN;
                
                var lanePoint =  GetPointProjectionOnLine(transform.position, currentWP.transform.position, targetWP.transform.position);
                
                // Runs only when the root is not above the lane point by more than Epsilon and the
                // character is below it. The root is then lifted onto the lane surface.
                if (transform.position[1] - lanePoint[1] < Epsilon)
                {
                    if (playerCharacter.transform.position[1] < lanePoint[1])
                    {
                        var snappedPosition = transform.position;
                        snappedPosition[1] = lanePoint[1];
                        transform.position = snappedPosition;
                    _playerState = _playerState | PlayerStates.GROUND;
                    }
                }

                
                // First shown here after SetupSceneConnections hid it; Kill hides it again.
                shadowBlob.gameObject.SetActive(true);
                GameRuntimeData.Continue();
                AddAnimationToStack(PlayerAnimationTriggers.ANIM_RUN);
            }
        }

        /// <summary>
        /// Runs after FallState and before StepState each frame. It moves the root along the lane,
        /// turns the character toward the target waypoint, and picks random run variants while
        /// grounded and not rushing.
        /// </summary>
        void RunState()
        {
            CheckLaneDirection();

            if (interpolateRotation)
            {
                playerCharacter.transform.rotation = Quaternion.RotateTowards(
                    playerCharacter.transform.rotation, targetWP.gameObject.transform.rotation,
                    Time.deltaTime * GameManager.playerConfig.rotationSpeed);
            }

            if ((PlayerStates.GROUND == (_playerState & PlayerStates.GROUND)) &&
                !((_playerState & PlayerStates.RUSH) == PlayerStates.RUSH))
            {
                if (currentSwitchAnimTime <= 0f)
                {
                    // Range(0, 10) returns 0 to 9. 0–2 plays Run2 and 9 plays RunLook; other
                    // values keep the current run. The timer starts at 0, so the first roll comes
                    // on the first grounded frame.
                    int giveRun = UnityEngine.Random.Range(0, 10);
                    if (giveRun < 3) //30%
                    {
                        playerCharacter.playerAnimator.SetTrigger("Run2");
                    }
                    else if (giveRun == 9) // 10%
                    {
                        playerCharacter.playerAnimator.SetTrigger("RunLook");
                    }

                    currentSwitchAnimTime = switchRunAnimationTimer;
                }
                else
                {
                    currentSwitchAnimTime -= Time.deltaTime;
                }
            }

            // Keeps the root from going below y=0 while running, and marks it grounded when it
            // clamps.
            if (transform.position[1] < 0f)
            {
               var temp = transform.position;
               temp[1]  = 0f;
               transform.position   = temp;
                _playerState        = _playerState | PlayerStates.GROUND;
            }
        }

        /// <summary>
        /// Stopping also halts the runtime speed through Stop. Kill calls this whether or not RUN
        /// is set.
        /// </summary>
        void RunExit()
        {
            _playerState = _playerState & ~PlayerStates.RUN;
            Stop();
        }

        void Stop()
        {
            GameRuntimeData.Stop();
        }
    #endregion RUN

    #region STEP
    /// <summary>
    /// Starts a lane change, or buffers it if one is already running. It cancels a roll, then
    /// redirects targetWP into the side lane, or bumps when there is no side lane. A rush run gets
    /// its roll animation flags.
    /// </summary>
    void StepEnter(float direction)
        {
             bool isStepping = (_playerState & PlayerStates.STEP_LEFT) == PlayerStates.STEP_LEFT
                       || PlayerStates.STEP_RIGHT == (_playerState & PlayerStates.STEP_RIGHT);

            // Only the newest step during a step is kept; StepExit replays it.
            if (isStepping)
            {
                queuedHorizontalCommands.Clear();

                var newCommand = (direction > 0f ? PlayerCommand.RIGHT : PlayerCommand.LEFT);
                
                queuedHorizontalCommands.Add(newCommand);
                
                return;
            }

            // A step cuts the roll short and also drops a buffered ROLL, so that roll does not
            // restart after the step.
            if ((_playerState & PlayerStates.ROLL) == PlayerStates.ROLL)
            {
                RollExit();

                if (queuedVerticalCommands.Count > 0 && queuedVerticalCommands[0] == PlayerCommand.ROLL)
                {
                    queuedVerticalCommands.Clear();
                }
        }
            
            if (direction > 0)
            {
                // FORWARD_RIGHT is the next waypoint of the lane on the right; a
                // missing side neighbour means the player is at the edge and bumps without a move
                // interrupt.
                if (currentWP.moveConn[WPDirection.FORWARD_RIGHT] != null)
                {
               //Intentional intersection solving trick - if "right proximity" - then choose the actual target intersection that x2 WP's after
               //"right" to select proper type off intersection connection interpolation 
                   if (CheckTargetProximity())
                   {
                       // Near the target, the step is planned from the target to the side
                       // neighbour ahead of it rather than from the current waypoint.
                       if (targetWP.moveConn[WPDirection.FORWARD_RIGHT] != null)
                       {
                            SetWayPoints(targetWP, targetWP.moveConn[WPDirection.FORWARD_RIGHT]); //Intersection #1-NONE- y2
                        }
                       else
                       {
                            // With no side neighbour at the target, the player keeps going forward
                            // and the step ends at once without setting a step flag.
                            SetWayPoints(targetWP, targetWP.moveConn[WPDirection.FORWARD]); //game crash workaround
                            Debug.LogError("NO TARGET [RIGHT] [FORWARD]");
                            StepExit();
                            return;
                       }
                   }
                   else
                   {
                       // Walks forward along the side lane until a waypoint lies ahead of the
                       // player. Example: player at z=12.3 and side waypoints at 10, 12 and 14
                       // gives 14. currentWP stays in the old lane.
                       WayPoint newWP = currentWP.moveConn[WPDirection.FORWARD_RIGHT];
                        while (newWP.transform.position[2] <= transform.position[2])
                        {
                                newWP = newWP.moveConn[WPDirection.FORWARD];
                            }
                        SetWayPoints(currentWP, newWP);
                   }


                    // During rush, a side-roll flag on the rush animator replaces the normal step
                    // animation.
                    if ((_playerState & PlayerStates.RUSH) == PlayerStates.RUSH)
                    {
                        playerCharacter.playerRushAnimator.SetBool("roll", false);
                        playerCharacter.playerRushAnimator.SetBool("rollRight", true);
                    }
               
                }
                else
                {
                    // moveInterrupt is false, so the waypoints stay as they are and only the bump
                    // reaction plays.
                    BumpBack(false);
                }
            }
            
            //STEP LEFT
            if (direction < 0f)
            {
                // Mirror of the right-hand branch using FORWARD_LEFT.
                if (currentWP.moveConn[WPDirection.FORWARD_LEFT] != null)
                {
                    if (CheckTargetProximity())
                    {
                        if (targetWP.moveConn[WPDirection.FORWARD_LEFT] != null)
                        {
                            SetWayPoints(targetWP, targetWP.moveConn[WPDirection.FORWARD_LEFT]); //Intersection #1-NONE-y2
                        }
                        else
                        {
                            SetWayPoints(targetWP, targetWP.moveConn[WPDirection.FORWARD]); //game crash workaround
                            Debug.LogError("NO TARGET [LEFT] [FORWARD]");
                            StepExit();
                            return;
                        }
                    }
                    else
                    {
                        WayPoint newWP = currentWP.moveConn[WPDirection.FORWARD_LEFT];
                        while (newWP.transform.position[2] <= transform.position[2])
                        {
                            newWP = newWP.moveConn[WPDirection.FORWARD];
                        }

                        SetWayPoints(currentWP, newWP);
                    }
                    if ((_playerState & PlayerStates.RUSH) == PlayerStates.RUSH)
                    {
                        playerCharacter.playerRushAnimator.SetBool("roll", false);
                        playerCharacter.playerRushAnimator.SetBool("rollLeft", true);
                    }

                }
                else
                {
                    BumpBack(false);
                }
            }

            // Reached after a lane switch and after an edge bump alike; only the two
            // missing-neighbour branches return before it.
            StepSet(direction);
        }

        /// <summary>
        /// Sets the step flag and the sideways distance budget, then queues the step animation when
        /// flying or grounded. A step in mid-air plays no step animation, though the lane-change
        /// sound still plays.
        /// </summary>
        void StepSet(float direction)
        {
            if (direction < 0f)
                _instance._playerState = _instance._playerState | PlayerStates.STEP_LEFT;

            else
                _instance._playerState = _instance._playerState | PlayerStates.STEP_RIGHT;

            var currentWPAtPlayerX = currentWP.transform.position;
            currentWPAtPlayerX[0] = transform.position[0];
            // The target's BACKWARD link is used as its backward reference; the slide width is the
            // distance from there to the current waypoint at the player's X.
            slideWidth      = Vector3.Magnitude(targetWP.moveConn[WPDirection.BACKWARD].transform.position - currentWPAtPlayerX);
            // Example: slideWidth 2 and slideToFallDistance 0.5 give 1 unit of sideways travel
            // before StepState checks for a fall.
            currentSlideDistance = slideWidth * GameManager.playerConfig.slideToFallDistance;
            moveDirection = direction;
            jumpDirection = moveDirection;

            // While flying, the chicken effect animator mirrors the step when it is active.
            if ((_playerState & PlayerStates.FLY) == PlayerStates.FLY)
            {
                AddAnimationToStack(PlayerAnimationTriggers.ANIM_STEP);
                if (ChickenSFX.gameObject.activeInHierarchy)
                {
                    ChickenSFXAnimator.SetFloat("PlayerX", moveDirection);
                    ChickenSFXAnimator.SetTrigger("Step");
                    GameManager.npcBase.chaser.GirlsRun();
                }
            }
            else if (((_playerState & PlayerStates.GROUND) == PlayerStates.GROUND))
            {
                AddAnimationToStack(PlayerAnimationTriggers.ANIM_STEP);
            }

            MasterAudio.PlaySound("player", 1f, 1f, 0f, "player-lane-change");


        }

        /// <summary>
        /// Moves the root sideways at laneSwitchSpeed toward targetWP's X. The step finishes when
        /// the squared X gap is below Epsilon before the move or grows after it, and X is then
        /// snapped to the target's X. Example: target x=2 and player x=1.9 moving 0.3 to 2.2; the
        /// gap grows from 0.01 to 0.04, so X snaps to 2.
        /// </summary>
        void StepState()
        {
            //Epsilon check
            
            float sqrDistanceX       = Mathf.Pow(targetWP.transform.position[0] - transform.position[0], 2);
            var isLaneDone    = (sqrDistanceX < Epsilon);
            var playerPosition = transform.position;

            // Moves by moveDirection, not toward the target, so the overshoot test below is what
            // stops the step.
            playerPosition[0] += GameManager.playerConfig.laneSwitchSpeed * Time.deltaTime * moveDirection;

            
            if ((_playerState & PlayerStates.RUSH) != PlayerStates.RUSH)
            {
                playerCharacter.playerAnimator.SetFloat("PlayerX", moveDirection);
                
            }

            transform.position = playerPosition;
            
            currentSlideDistance -= GameManager.playerConfig.laneSwitchSpeed * Time.deltaTime;
            
            // Once the budget is used up and the target lies lower, a fall starts. Each later
            // frame of the step calls FallEnter again, which resets the fall speed and
            // acceleration to the same values.
            if (currentSlideDistance <= 0f)
            {
                if (targetWP.transform.position.y < transform.position.y) FallEnter(GameManager.playerConfig.switchLaneToFallSpeed, GameManager.playerConfig.switchLaneToFallAcceleration);
            }

            float sqrDistanceXAfterMove = Mathf.Pow(targetWP.transform.position[0] - transform.position[0], 2f);
            if (sqrDistanceXAfterMove > sqrDistanceX)
            {
                isLaneDone = true;
            }

            if (isLaneDone)
            {
                playerPosition[0]        = targetWP.transform.position[0];
                transform.position       = playerPosition;
                StepExit();
            }
            
        }

        /// <summary>
        /// Clears both step flags and the rush side-roll flags, rebuilds the waypoint pair so both
        /// ends lie in the new lane, falls if the player is above the target when not jumping, and
        /// replays a step buffered during this one.
        /// </summary>
        void StepExit()
        {
            
            _playerState = _playerState & ~PlayerStates.STEP_RIGHT;
            _playerState = _playerState & ~PlayerStates.STEP_LEFT;

        if ((_playerState & PlayerStates.RUSH) == PlayerStates.RUSH)
        {
            playerCharacter.playerRushAnimator.SetBool("rollRight", false);
            playerCharacter.playerRushAnimator.SetBool("rollLeft", false);
            playerCharacter.playerRushAnimator.SetBool("roll", true);

        }
            
            // If the player has passed the target, it becomes current. Otherwise its BACKWARD
            // neighbour does, so currentWP leaves the old lane either way.
            if (transform.position[2] >= targetWP.transform.position[2])
            {
                SetWayPoints(targetWP, targetWP.moveConn[WPDirection.FORWARD]);
            }
            else
            {
             SetWayPoints(targetWP.moveConn[WPDirection.BACKWARD], targetWP);
            }

           
            // JumpExit starts its own fall, so a jump in progress is left alone.
            if ((_playerState & PlayerStates.JUMP) != PlayerStates.JUMP)
            {
                if (transform.position.y > targetWP.transform.position.y)
                {
                    FallEnter(GameManager.playerConfig.switchLaneToFallSpeed, GameManager.playerConfig.switchLaneToFallAcceleration);
                }
            }
            


            //Deal with interrupted inputs            
            ExecuteHorizontalQueue();
        }
        #endregion STEP


        #region JUMP


        /// <summary>
        /// Default jump from the config; rush values replace it in the full overload.
        /// </summary>
        void JumpEnter()
        {
            JumpEnter(GameManager.playerConfig.defaultJumpHeight, GameManager.playerConfig.defaultJumpDuration, "Jump", jumpCurve, false);
        }

        /// <summary>
        /// Launches a bounce from an object. FallExit runs first so the player counts as grounded
        /// even mid-fall, since JumpEnter only starts from the ground; flight still blocks it.
        /// rushOverride is true so bounce heights apply during rush too.
        /// </summary>
        public static void Bounce(BounceType bounceType)
        {
            _instance.FallExit();
            float jumpHeight, jumpDuration;
            string customJumpAnimation;
            switch (bounceType)
            {
                case BounceType.BOUNCE_SHORT:
                    jumpHeight = GameManager.playerConfig.shortBounceHeight;
                    jumpDuration = GameManager.playerConfig.shortBounceDuration;
                    customJumpAnimation = "Jump";
                    break;
                case BounceType.BOUNCE_PIG:
                    jumpHeight = GameManager.playerConfig.pigBounceHeight;
                    jumpDuration = GameManager.playerConfig.pigBounceDuration;
                    customJumpAnimation = "Jump";
                    EffectManager.effectManager.NewEffect("BearHighJump", _instance.playerCharacter.transform);
                    // The camera target follows the character for high bounces; JumpExit puts it
                    // back on the root.
                    _instance.cameraTarget.SetParent(_instance.playerCharacter.transform);


                    break;
                case BounceType.BOUNCE_REGULAR:
                    jumpHeight = GameManager.playerConfig.defaultJumpHeight;
                    jumpDuration = GameManager.playerConfig.defaultJumpDuration;
                    customJumpAnimation = "Jump";
                    break;
                case BounceType.BOUNCE_MUSHROOM:
                    jumpHeight = GameManager.playerConfig.mushroomBounceHeight;
                    jumpDuration = GameManager.playerConfig.mushroomBounceDuration;
                    customJumpAnimation = "Jump";
                    EffectManager.effectManager.NewEffect("BearHighJump", _instance.playerCharacter.transform);
                    _instance.cameraTarget.SetParent(_instance.playerCharacter.transform);
                    break;
                case BounceType.BOUNCE_JACK_IN_THE_BOX:
                    jumpHeight = GameManager.playerConfig.jackInTheBoxBounceHeight;
                    jumpDuration = GameManager.playerConfig.jackInTheBoxBounceDuration;
                    customJumpAnimation = "Jump";
                    EffectManager.effectManager.NewEffect("BearHighJump", _instance.playerCharacter.transform);
                    _instance.cameraTarget.SetParent(_instance.playerCharacter.transform);
                    break;
                case BounceType.BOUNCE_WATERMILL:
                    jumpHeight = GameManager.playerConfig.watermillBounceHeight;
                    jumpDuration = GameManager.playerConfig.watermillBounceDuration;
                    customJumpAnimation = "Jump";
                    EffectManager.effectManager.NewEffect("BearHighJump", _instance.playerCharacter.transform);
                    _instance.cameraTarget.SetParent(_instance.playerCharacter.transform);
                    break;
                default:
                    // Any BounceType not listed throws.
                    throw new System.ArgumentOutOfRangeException();
            }
            _instance.JumpEnter(jumpHeight, jumpDuration, customJumpAnimation, _instance.jumpCurve, true);
        }

        void JumpEnter(float customJumpHeight, float customJumpDuration)
        {
            JumpEnter(customJumpHeight, customJumpDuration, "Jump", jumpCurve, false);
        }

        /// <summary>
        /// Starts a jump when grounded and not flying. It ends a roll, swaps GROUND for JUMP,
        /// stores the height, duration and curve, and sets up the rush animator when rushing. If
        /// the player is instead in the air and descending, the jump is buffered for GroundedState
        /// to replay after landing.
        /// </summary>
        void JumpEnter(float customJumpHeight, float customJumpDuration, string customJumpAnimation, AnimationCurve customJumpAnimationCurve, bool rushOverride)
        {
            if ((_playerState & PlayerStates.GROUND) == PlayerStates.GROUND && ((_playerState & PlayerStates.FLY) != PlayerStates.FLY))
            {

                if ((_playerState & PlayerStates.ROLL) == PlayerStates.ROLL)
                {
                    RollExit();
                }

                playedStupidRushJumpSound = false;

                _playerState = _playerState | PlayerStates.JUMP;
                // XOR clears GROUND here because the condition above proved it set.
                _playerState = _playerState ^ PlayerStates.GROUND;

                AddAnimationToStack(PlayerAnimationTriggers.ANIM_JUMP);

                currentJumpHeight = customJumpHeight;
                currentJumpDuration = customJumpDuration;
                currentJumpCurve = customJumpAnimationCurve;

                if ((_playerState & PlayerStates.RUSH) == PlayerStates.RUSH)
                {
                    playerCharacter.playerRushAnimator.SetBool("roll", false);
                    // Range(0, 3) gives 0, 1 or 2.
                    playerCharacter.playerRushAnimator.SetFloat("RndJump", Random.Range(0, 3));
                    playerCharacter.playerRushAnimator.SetBool("JumpBool", true);
                    // A rush jump uses its own height, duration and curve unless a bounce asked to
                    // keep its values.
                    if (!rushOverride)
                    {
                        currentJumpHeight = GameManager.playerConfig.rushJumpHeight;
                        currentJumpDuration = GameManager.playerConfig.rushJumpDuration;
                        currentJumpCurve = rushJumpCurve;
                    }
                }
                
                // Puts the root and the character at the character's current world position, so
                // the jump arc starts from where the character is drawn.
                var newPosition = playerCharacter.transform.position;
                transform.position                 = newPosition;
                playerCharacter.transform.position = newPosition;

                jumpTime = 0f;
                currentJumpY = 0f;
                jumpDirection = 0f;

                

                MasterAudio.PlaySound("player-jump-start");



                // A jump that starts drops any other buffered vertical command.
                queuedVerticalCommands.Clear();
            }
            else if (currentFallSpeed > 0f && (_playerState & PlayerStates.FLY) != PlayerStates.FLY)
            {
                // Only a descending player buffers. Rising or standing off the ground drops the
                // press.
                queuedVerticalCommands.Clear();
                queuedVerticalCommands.Add(PlayerCommand.JUMP);
            }
        }
        
        /// <summary>
        /// Yaw = rotationCurve(t) × maxRotationAngle × jumpDirection. Example: curve 0.5, max 30°
        /// and direction 1 give 15°; direction 0 gives 0, which is how JumpExit straightens the
        /// mesh.
        /// </summary>
        private void SetJumpRotation()
        {
            var objectRotation = playerMesh.transform.localEulerAngles;
            objectRotation[1] = rotationCurve.Evaluate(currentJumpTime) * GameManager.playerConfig.maxRotationAngle * jumpDirection;
            playerMesh.transform.localEulerAngles = objectRotation;
        }
        


        /// <summary>
        /// Sets the character's local Y from the curve at progress t = jumpTime / duration.
        /// Example: duration 0.8 s and jumpTime 0.4 s give t 0.5; a curve value of 1 with height 2
        /// puts local Y at 2. The jump ends early on a ramp surface and otherwise at t ≥ 1.
        /// </summary>
        void JumpState()
        {
            //CALCULATE JUMP TIME
            currentJumpTime = jumpTime/currentJumpDuration;

            //GET Y DISTANCE IN CURVE
            currentJumpY = currentJumpCurve.Evaluate(currentJumpTime)* currentJumpHeight;
            
            // Time advances after the curve is read, so the first frame reads t = 0.
            jumpTime = jumpTime + Time.deltaTime;
            SetJumpRotation();
            // PositionY
            var localPosition = playerCharacter.transform.localPosition;
            localPosition[1] = currentJumpY;
            
            // Positive when this frame's Y is lower than the last, meaning the arc is coming down.
            currentFallSpeed = playerCharacter.transform.localPosition[1] - localPosition[1];
            playerCharacter.transform.localPosition = localPosition;
            
            //CHECK Y DISTANCE FOR FALLING
            
            if (currentFallSpeed > 0f)
            {
                playerCharacter.downCollider.gameObject.SetActive(true);
                // On a same-lane ramp the descent can meet the sloped surface before the curve
                // ends, so the jump lands there.
                if (IsRamp())
                {
                    if (playerCharacter.transform.position[1] - GetLaneProjectionPoint()[1] < Epsilon)
                    {
                        JumpExit();
                        return;
                    }
                }
            }



            // The exit happens on the first frame with t ≥ 1, which may be past the curve's end by
            // one frame.
            if (currentJumpTime >= 1f)
        {
            JumpExit();
            return;
        }
            // Range(0, 100) returns 0 to 99, and ≤ 66 accepts 67 of them, so the sound plays in
            // about 67% of rush jumps, once per jump after 40% of the arc.
            if ((_playerState & PlayerStates.RUSH) == PlayerStates.RUSH && !playedStupidRushJumpSound
            && currentJumpTime >= 0.4f && UnityEngine.Random.Range(0, 100) <= 66)
            {
                playedStupidRushJumpSound = true;
                MasterAudio.PlaySound("bear_ballon_jump");
            }
    }

    /// <summary>
    /// Ends a jump: clears the timers and tilt, moves the root to the character's height,
    /// reattaches the camera target to the root, and falls from there. If the player is already at
    /// or below the target height, FallState ends that fall on its next run.
    /// </summary>
    void JumpExit()
    {
        playedStupidRushJumpSound = false;
        currentJumpY = 0f;
        jumpTime = 0f;
        currentJumpTime = 0f;
            jumpDirection = 0f;
            SetJumpRotation();

        // XOR toggles JUMP. The shown callers only reach this with JUMP set.
        _playerState = _playerState ^ PlayerStates.JUMP;

        // Keeps the height the arc reached, so the fall that follows starts from there instead of
        // snapping down.
        var rootPosition = transform.position;
        rootPosition[1] = playerCharacter.transform.position[1];
        transform.position = rootPosition;
        cameraTarget.SetParent(transform);
        cameraTarget.localPosition = Vector3.zero;

            playerCharacter.transform.position = transform.position;
            
            if ((_playerState & PlayerStates.RUSH) == PlayerStates.RUSH)
            {
                playerCharacter.playerRushAnimator.SetBool("JumpBool", false);
                playerCharacter.playerRushAnimator.SetBool("roll", true);
            }

            currentFallAcceleration = GameManager.playerConfig.jumpToFallAcceleration;
            // RollEnter overwrites these speeds right after calling this.
            FallEnter(GameManager.playerConfig.jumpToFallSpeed, GameManager.playerConfig.jumpToFallAcceleration);
    }
    #endregion JUMP

    #region ROLL
    /// <summary>
    /// Starts a roll unless already rolling or flying. A jump is cut into a faster fall. Outside
    /// rush it plays the roll animation and effect, halves the collider height and lowers the
    /// camera target. Late in an existing roll, the press is buffered instead.
    /// </summary>
    void RollEnter()
        {
            
            if ((_playerState & PlayerStates.ROLL) != PlayerStates.ROLL && ((_playerState & PlayerStates.FLY) != PlayerStates.FLY))
            {
                if ((_playerState & PlayerStates.JUMP) == PlayerStates.JUMP)
                {
                    // JumpExit queues ANIM_LAND, but ANIM_ROLL queued next has the lower value and
                    // wins in LateUpdate.
                    JumpExit();
                    currentFallSpeed = GameManager.playerConfig.jumpToRollSpeed;
                    currentFallAcceleration = GameManager.playerConfig.jumpToRollAcceleration;
                }
                // Addition is correct because ROLL was checked to be clear.
                _playerState = _playerState + PlayerStates.ROLL;
                if ((_playerState & PlayerStates.RUSH) != PlayerStates.RUSH)
                {
               AddAnimationToStack(PlayerAnimationTriggers.ANIM_ROLL);
                EffectManager.effectManager.NewEffect("BearRolling", (playerCharacter.transform));
                    // A Y scale of 0.5 halves the collider height; RollExit restores Vector3.one.
                    playerCharacter.SetCollidersScale(new Vector3(1f, 0.5f, 1f));
                    cameraTarget.SetParent(transform);
                    cameraTarget.localPosition = GameManager.gameConfig.cameraTargetRollOffsetPosition;
                MasterAudio.PlaySound("player", 1f, 1f, 0f, "player-roll");
                }

                // Both queues are cleared so that no step or jump buffered before the roll fires
                // after it.
                queuedVerticalCommands.Clear();
                queuedHorizontalCommands.Clear();
            }
            else if (currentRollTime > (GameManager.playerConfig.rollingTime * 0.6f))
            {
                // Buffers only after 60% of rollingTime, e.g. after 0.6 s of a 1 s roll. While
                // grounded, GroundedState keeps moving it to the command stack and RollEnter keeps
                // re-buffering it until RollExit clears ROLL; the next replay then starts a new
                // roll.
                queuedVerticalCommands.Clear();
                queuedVerticalCommands.Add(PlayerCommand.ROLL);
            }
        }

        /// <summary>
        /// Ends the roll once rollingTime seconds have passed.
        /// </summary>
        void RollState()
        {
            currentRollTime += UnityEngine.Time.deltaTime;

            if (currentRollTime >= GameManager.playerConfig.rollingTime)
            {
                RollExit();
                return;
            }
        }

        /// <summary>
        /// Called on timeout, from a step and from a jump. It restores the colliders and the camera
        /// offset but leaves the camera target's parent unchanged.
        /// </summary>
        void RollExit()
        {
            currentRollTime                 = 0f;
            
            
            playerCharacter.SetCollidersScale(Vector3.one);

            _playerState = _playerState & ~PlayerStates.ROLL;

            cameraTarget.localPosition = Vector3.zero;
        }
        #endregion ROLL

        #region FALL
        void FallEnter()
        {
            FallEnter(GameManager.playerConfig.defaultFallSpeed, GameManager.playerConfig.defaultFallAcceleration);
        }

        /// <summary>
        /// Always stores the speed and acceleration, even while flying or already falling. It
        /// enters FALL only when neither flag is set, clears GROUND, queues the landing animation
        /// outside rush and roll, and turns on the down collider.
        /// </summary>
        void FallEnter(float customFallSpeed, float customFallAcceleration)
        {
            
            
            currentFallSpeed        = customFallSpeed;
            currentFallAcceleration = customFallAcceleration;
            if ((_playerState & PlayerStates.FLY) != PlayerStates.FLY)
            {
                if ((_playerState & PlayerStates.FALL) != PlayerStates.FALL)
                {

                    _playerState = _playerState + PlayerStates.FALL;
                    _playerState = _playerState & ~PlayerStates.GROUND;

                // Queued when the fall starts, not when the player touches down.
                if ((_playerState & PlayerStates.RUSH) != PlayerStates.RUSH)
                {
                    if ((_playerState & PlayerStates.ROLL) != PlayerStates.ROLL)
                    {
                        AddAnimationToStack(PlayerAnimationTriggers.ANIM_LAND);
                    }
                }
                playerCharacter.downCollider.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Moves the root straight down toward targetWP's height and ends the fall on reaching it.
        /// The height target changes as waypoints advance.
        /// </summary>
        void FallState()
        {
            var newPosition = transform.position;
            if (transform.position.y > targetWP.transform.position.y)
            {
                newPosition[1] = targetWP.transform.position.y;
                // Acceleration is added once per frame, not per second. Example: speed 2 and
                // acceleration 0.5 give 2.5, then 3.0, each multiplied by deltaTime when applied.
                currentFallSpeed = currentFallSpeed + currentFallAcceleration;
                transform.position = Vector3.MoveTowards(transform.position, newPosition, Time.deltaTime * currentFallSpeed);
            }

            else if (transform.position.y <= targetWP.transform.position.y)
            {
                // newPosition still equals the current position here, so the root keeps its height
                // and the fall simply ends.
                transform.position = newPosition;
                FallExit();
            }
            
            else
            {
                if (transform.position.y <= 0f)
                {
                    newPosition[1] = 0f;
                    transform.position = newPosition;
                    FallExit();
                }
                else
                {
                    FallExit();
                    return;
                }
            }
        }

        /// <summary>
        /// Lands the player: plays the effect and sound outside rush, swaps FALL for GROUND, and
        /// turns off the down collider.
        /// </summary>
        void FallExit()
        {

            if ((_playerState & PlayerStates.RUSH) != PlayerStates.RUSH)
            {
                EffectManager.effectManager.NewEffect("BearLanding",
playerCharacter.transform);
                MasterAudio.PlaySound("player", 1f, 1f, 0f, "player-jump-land");
            }
            
            _playerState = _playerState & ~PlayerStates.FALL;
            _playerState = _playerState | PlayerStates.GROUND;
            // A zero speed also stops JumpEnter from buffering presses until the next descent.
            currentFallSpeed = 0f;
            playerCharacter.downCollider.gameObject.SetActive(false);
        }

    #endregion FALL
    /// <summary>
    /// Runs after every Update. Only the trigger with the lowest enum value plays, and the rest of
    /// the frame's triggers are dropped.
    /// </summary>
    void LateUpdate()
    {
        if (animationTriggerStack.Count > 0)
        {
            animationTriggerStack.Sort();

            PlayAnimation(animationTriggerStack[0]);
            animationTriggerStack.Clear();
        }
        else  if (animationTriggerStack.Count > 0)
        {
                animationTriggerStack.Clear();
        }
    }


    /// <summary>
    /// Does nothing after Kill until Revive or Initialize sets updateAnimation again. Kill writes
    /// its death trigger to the list directly.
    /// </summary>
    void AddAnimationToStack(PlayerAnimationTriggers trigger)
        {
            if (updateAnimation)
            {
                animationTriggerStack.Add(trigger);
            }
        }

        /// <summary>
        /// Outside rush, turns a trigger into an animator trigger name, setting side parameters on
        /// the way. During rush nothing plays, because rush poses are driven by bools on
        /// playerRushAnimator instead.
        /// </summary>
        void PlayAnimation(PlayerAnimationTriggers trigger)
        {
            if ((_playerState & PlayerStates.RUSH) != PlayerStates.RUSH)
            {

                string animationStateTrigger = string.Empty;


                switch (trigger)
                {
                    case PlayerAnimationTriggers.ANIM_INTRO_IDLE:
                        animationStateTrigger = "IntroIdle";
                        break;

                    case PlayerAnimationTriggers.ANIM_INTRO_ACTION:
                        animationStateTrigger = "IntroAction";
                        break;

                    case PlayerAnimationTriggers.ANIM_IDLE:
                        animationStateTrigger = "Idle";
                        break;
                    case PlayerAnimationTriggers.ANIM_RUN:
                        animationStateTrigger = "Run";
                        playerCharacter.playerAnimator.SetFloat("PlayerX", 0f);
                        GameManager.npcBase.chaser.GirlsRun();
                        break;

                    case PlayerAnimationTriggers.ANIM_JUMP:
                        // Range(0, 5) gives 0 to 4, a blend value for the jump variants.
                        int giveJump = Random.Range(0, 5);
                        animationStateTrigger = "Jump";
                        playerCharacter.playerAnimator.SetFloat("PlayerX", 0f);
                        playerCharacter.playerAnimator.SetFloat("RandomJump", giveJump);
                        GameManager.npcBase.chaser.GirlsJump();
                        break;

                    case PlayerAnimationTriggers.ANIM_LAND:
                        animationStateTrigger = "Land";
                        playerCharacter.playerAnimator.SetFloat("PlayerX", 0f);
                        break;

                    case PlayerAnimationTriggers.ANIM_ROLL:
                        animationStateTrigger = "Roll";
                        playerCharacter.playerAnimator.SetFloat("PlayerX", 0f);
                        // Range(0, 2) gives 0 or 1.
                        int giveRoll = UnityEngine.Random.Range(0, 2);
                        playerCharacter.playerAnimator.SetFloat("RandomRoll", giveRoll);
                        break;

                    case PlayerAnimationTriggers.ANIM_STEP:
                        animationStateTrigger = "Step";
                        GameManager.npcBase.chaser.GirlsStep();

                        break;
                    case PlayerAnimationTriggers.ANIM_FLY:
                        animationStateTrigger = "Fly";
                        playerCharacter.playerAnimator.SetFloat("PlayerX", 0f);
                        break;
                    case PlayerAnimationTriggers.ANIM_FLY_TO_LAND:
                        animationStateTrigger = "FlyToLand";
                        playerCharacter.playerAnimator.SetFloat("PlayerX", 0f);
                        break;

                    case PlayerAnimationTriggers.ANIM_STAGGER:
                        animationStateTrigger = "Stagger";
                        playerCharacter.playerAnimator.SetFloat("PlayerX", 0f);
                        break;

                    case PlayerAnimationTriggers.ANIM_DEATH:
                        // Also moves the camera into its death state through ForceDeathAnimation.
                        animationStateTrigger = ForceDeathAnimation(deathAnimType);
                        break;

                    default:
                        throw new System.ArgumentOutOfRangeException();
                }

                // Every case fills the name, and unknown triggers have already thrown above.
                playerCharacter.playerAnimator.SetTrigger(animationStateTrigger);
            }
        }

    /// <summary>
    /// Sets DeathIndex and the death camera state for the given type and returns the trigger name,
    /// which is "Death" for every type.
    /// </summary>
    public string ForceDeathAnimation(DeathAnimationType deathType)
    {
            int deathInt = 0;
            //0 - HARD
            //1 - HEAD
            //3 - CAUGHT
            //2 - FAIL
            switch (deathType)
            {
                case DeathAnimationType.DEATH_HARD:
                    deathInt = 0;
                    CameraController.Set(CameraState.DEATH);
                    break;
                case DeathAnimationType.DEATH_CAUGHT:
                    deathInt = 3;
                    CameraController.Set(CameraState.DEATH);
                    break;
                case DeathAnimationType.DEATH_HEAD:
                    deathInt = 1;
                    CameraController.Set(CameraState.DEATH);
                    break;
                case DeathAnimationType.DEATH_SCREEN:
                    deathInt = 2;
                    CameraController.Set(CameraState.DEATH_AND_CATAPULT);
                    break;

                // Types not listed keep DeathIndex 0 and use the normal death camera.
                default:
                    CameraController.Set(CameraState.DEATH);
                    break;
            }

            playerCharacter.playerAnimator.SetFloat("DeathIndex", deathInt);
        return "Death";
    }
    
        /// <summary>
        /// Finds the point on the line through two waypoints that lies closest to a given point.
        /// Callers mostly use only its Y, as the lane surface height.
        /// </summary>
        public static Vector3 GetPointProjectionOnLine(Vector3 pointToProject, Vector3 linePoint1, Vector3 linePoint2)
        {
            Vector3 result;
            var lineVector  = linePoint2 - linePoint1;
            var aVector     = linePoint2 - pointToProject;

            // Example of a sloped line: p1 (0,0,0), p2 (0,1,1) and the point (0,0,1) give the
            // projection (0,0.5,0.5), so the height is 0.5. The projection is perpendicular to the
            // line, not a vertical drop.
            if (lineVector[1] != 0)
            {
                result = Vector3.Project(-aVector, lineVector) + linePoint2;

            }
            else
            {
                // For a flat line it returns p2's X and Z with p1's height, which is the height
                // callers need.
                result      = linePoint2;
                result[1]   = linePoint1[1];
            }
            
            return result;
        }


        /// <summary>
        /// Editor view: cyan marks currentWP and magenta marks targetWP.
        /// </summary>
        void OnDrawGizmos()
        {
            Gizmos.color = Color.cyan;

            if (currentWP != null)
                Gizmos.DrawWireSphere(currentWP.transform.position, 0.1f);

            Gizmos.color = Color.magenta;

            if (targetWP != null)
                Gizmos.DrawWireSphere(targetWP.transform.position, 0.1f);
        }
    /// <summary>
    /// Public entry for input. Commands added here wait for the next ExecuteCommandStack.
    /// </summary>
    public static void AddToCommandStack(PlayerCommand newCommand) { _instance.commandStack.Add(newCommand); }


    /// <summary>
    /// Sorts by enum value, runs only the first, and discards the rest. Example: JUMP (2) and LEFT
    /// (4) in one frame run JUMP and lose LEFT.
    /// </summary>
    void ExecuteCommandStack()
    {
        if (commandStack.Count > 0)
        {
            if (commandStack.Count > 1)
            {
                commandStack.Sort();
            }
            Command(commandStack[0]);
            commandStack.Clear();
        }
    }

    /// <summary>
    /// Moves the buffered vertical command into commandStack. It is called from GroundedState,
    /// after this frame's stack has already run, so it executes on the next Update.
    /// </summary>
    void ExecuteVerticalQueue()
    {
        if (queuedVerticalCommands.Count > 0)
        {
            commandStack.Add(queuedVerticalCommands[0]);
            queuedVerticalCommands.Clear();

        }
    }

    /// <summary>
    /// Called from StepExit. The replayed step runs on the next Update and still competes with that
    /// frame's other commands.
    /// </summary>
    void ExecuteHorizontalQueue()
    {
        if (queuedHorizontalCommands.Count > 0)
        {
            commandStack.Add(queuedHorizontalCommands[0]);
            queuedHorizontalCommands.Clear();
        }
    }

    /// <summary>
    /// Runs a command right away, without sorting. RUN_START and RUN_STOP only act when RUN is off
    /// or on respectively, and KILL always uses DEATH_CAUGHT.
    /// </summary>
    public static void Command(PlayerCommand newCommand)
    {
        switch (newCommand)
            {
            case PlayerCommand.RUN_START:
                    if ((_instance._playerState & (PlayerStates.RUN)) != (PlayerStates.RUN))
                        _instance.RunEnter();

                    break;

            case PlayerCommand.RUN_STOP:
                    if ((_instance._playerState & (PlayerStates.RUN)) == (PlayerStates.RUN))
                        _instance.RunExit();

                    break;

                case PlayerCommand.JUMP:
                    _instance.JumpEnter();
                    break;

                case PlayerCommand.ROLL:
                    _instance.RollEnter();
                break;

                case PlayerCommand.LEFT:
                    _instance.StepEnter(-1f);
                break;

                case PlayerCommand.RIGHT:
                    _instance.StepEnter(1f);
                break;

            case PlayerCommand.RUSH_START:
                _instance.RushEnter();
                break;

            case PlayerCommand.RUSH_END:
                _instance.RushExit();
                break;
                
            case PlayerCommand.FLY_START:
                _instance.FlyEnter();
                break;

            case PlayerCommand.FLY_END:
                _instance.FlyExit();
                break;


            case PlayerCommand.KILL:
                Kill(DeathAnimationType.DEATH_CAUGHT);
                break;

            case PlayerCommand.REVIVE:
                _instance.Revive();
                break;
        }

        
    }

    /// <summary>
    /// Bump with the waypoint reset.
    /// </summary>
    public static void BumpBack()
    {
        BumpBack(true);
    }

    /// <summary>
    /// Plays the bump reaction. Outside flight and rush it plays a stumble sound and the stagger,
    /// and moves the chaser closer; outside flight it also shakes the camera. During rush only the
    /// shake plays, and during flight nothing does.
    /// </summary>
    public static void BumpBack(bool moveInterrupt)
    {
        if (moveInterrupt)
        {
            // Sets the target back to currentWP's forward neighbour. If a step is running,
            // StepState keeps moving the old way, sees the X gap to this new target grow, and
            // snaps X to it on its next run.
            _instance.SetWayPoints(_instance.currentWP, _instance.currentWP.moveConn[WPDirection.FORWARD]);
        }

            if ((_instance._playerState & PlayerStates.FLY) != PlayerStates.FLY)
            {
                if ((_instance._playerState & PlayerStates.RUSH) != PlayerStates.RUSH)
                {
                    RandomStumble();
                    _instance.AddAnimationToStack(PlayerAnimationTriggers.ANIM_STAGGER);
                    GameManager.npcBase.chaser.MoveCloser();
                }

                CameraController.ShakeEnter();
            }
    }
    /// <summary>
    /// Index of the next stumble sound, cycling 0, 1, 2.
    /// </summary>
    private static int nextRS = 0;

    /// <summary>
    /// Plays the three stumble sounds in turn rather than by chance.
    /// </summary>
    public static void RandomStumble()
    {
        if (nextRS == 0)
        {
            MasterAudio.PlaySound("player-stumble1");
            nextRS = 1;
        }
        else if (nextRS == 1)
        {
            MasterAudio.PlaySound("player-stumble2");
            nextRS = 2;
        }
        else if (nextRS == 2)
        {
            MasterAudio.PlaySound("player-stumble3");
            nextRS = 0;
        }
    }

    /// <summary>
    /// Ends the run. It turns off input, shadow, running, roll and colliders, reacts per death type
    /// with effects and chaser offsets, tells the death manager, snaps the root onto the lane
    /// surface, and forces the death animation to be the last one played until Revive.
    /// </summary>
    public static void Kill(DeathAnimationType killType = DeathAnimationType.DEATH_CAUGHT)
    {
        GameManager.playerInputs.inputsEnabled = false;
        _instance.shadowBlob.gameObject.SetActive(false);
        _instance.deathAnimType = killType;
        // Clears RUN so that Revive's RunEnter passes its check.
        _instance.RunExit();
        if ((_instance._playerState & PlayerStates.ROLL) == PlayerStates.ROLL)
        {
            _instance.RollExit();
        }
        _instance.playerCharacter.DeactivateAllColliders();

        switch (killType)
        {
            // The mesh is offset and moved to the camera's X; Revive resets its local position.
            case DeathAnimationType.DEATH_SCREEN:
                EffectManager.effectManager.NewEffect("BearSmack", _instance.playerCharacter.transform);
                GameManager.npcBase.chaser.SetState(ChaserState.READY);
                
                Vector3 newPosition = new Vector3(0, 0.3f, -0.05f);
                _instance.playerMesh.transform.localPosition = newPosition;
                newPosition = _instance.playerMesh.transform.position;
                newPosition.x = Camera.main.transform.position.x;
                _instance.playerMesh.transform.position = newPosition;


                break;

            case DeathAnimationType.DEATH_HARD:
                GameManager.npcBase.chaser.CatchOffset = Vector3.forward * -0.2f;
                EffectManager.effectManager.NewEffect("BearDeath", _instance.playerCharacter.transform);
                GameManager.npcBase.chaser.SetState(ChaserState.CATCH);
                break;

            case DeathAnimationType.DEATH_HEAD:
                GameManager.npcBase.chaser.CatchOffset = Vector3.forward * -0.3f;

                EffectManager.effectManager.NewEffect("BearDeath", _instance.playerCharacter.transform);
                GameManager.npcBase.chaser.SetState(ChaserState.CATCH);
                break;

            default: // DeathAnimationType.DEATH_CAUGHT
                GameManager.npcBase.chaser.CatchOffset = Vector3.forward * 0.15f;

                EffectManager.effectManager.NewEffect("BearDeath", _instance.playerCharacter.transform);
                GameManager.npcBase.chaser.SetState(ChaserState.CATCH);
                break;
        }

        

            GameManager.deathManager.RunOver();
        
        // Uses the lane projection so a death in the air is shown on the track surface.
        var firstPos = _instance.transform.position;
        firstPos[1]      = GetPointProjectionOnLine(_instance.transform.position, _instance.currentWP.transform.position, _instance.targetWP.transform.position)[1];
        _instance.transform.position  = firstPos;
        _instance.playerCharacter.transform.localPosition   = Vector3.zero;
        // Replacing the stack and then blocking further triggers makes LateUpdate play DEATH even
        // over lower-valued triggers.
        _instance.animationTriggerStack.Clear();
        _instance.animationTriggerStack.Add(PlayerAnimationTriggers.ANIM_DEATH);
        _instance.updateAnimation                           = false;
    }

    /// <summary>
    /// Restarts play after Kill: input on, one "TurnOffByEvent" object freed, colliders and
    /// animation back, player on currentWP at y=0, segment cleared for revival, running started
    /// again, chaser reset and the revive effect spawned.
    /// </summary>
    public void Revive()
        {
        GameManager.playerInputs.inputsEnabled = true;
        // FindGameObjectWithTag returns a single object, so only one tagged object is freed per
        // revive.
        GameObject prefabPoolableObject = GameObject.FindGameObjectWithTag("TurnOffByEvent");
        if (prefabPoolableObject != null)
        {
            HRPool.Free(prefabPoolableObject);
        }
        playerCharacter.ResetColliders();
        updateAnimation                 = true;
        transform.position              = currentWP.transform.position;
        var firstPosition               = transform.position;
        // Forces ground level even when the current waypoint is higher.
        if (firstPosition[1] != 0f)
        {
            firstPosition[1] = 0f;
            transform.position = firstPosition;
        }
        playerCharacter.transform.localPosition  = Vector3.zero;
        playerMesh.transform.localPosition       = Vector3.zero;

        _currentTrackSegment.ReviveDeactivate();

        // Queues ANIM_RUN and shows the shadow again, now that updateAnimation is back on.
        RunEnter();
        GameRuntimeData.ContinueRevive();
        GameManager.npcBase.chaser.SetState(ChaserState.READY);

        // Kept so that Initialize can free it.
        reviveParticle = EffectManager.effectManager.NewEffect("Revive", playerCharacter.transform);

        MasterAudio.PlaySound("revive-activated");

        }
    #region UPDATE

    /// <summary>
    /// Commands run before state updates, so a state entered this frame also runs its per-frame
    /// method this frame.
    /// </summary>
    protected void Update()
    {

        ExecuteCommandStack();
        PlayerStateUpdate();
    }
 /// <summary>
 /// Does nothing while paused. The order is fixed: fly, rush, clipping, collision resolution, jump,
 /// roll, fall, run, step, then grounded. A bit set by an earlier method in the same frame can
 /// therefore activate a later one.
 /// </summary>
 private void PlayerStateUpdate()
 {
     if (!GameManager.userInterface.isGamePased)
     {
         if ((_playerState & PlayerStates.FLY) == PlayerStates.FLY)
         {
             FlyState();
         }

         if ((_playerState & PlayerStates.RUSH) == PlayerStates.RUSH)
         {
             RushState();
         }

         if ((_playerState & PlayerStates.CLIPPING) == PlayerStates.CLIPPING)
         {
             ClippingState();
         }

         // Runs after ClippingState, so the frame in which timed clipping expires already resolves
         // collisions.
         if (((_playerState & PlayerStates.CLIPPING) != PlayerStates.CLIPPING))
         {
             playerCharacter.SortCollisionStack();
             playerCharacter.ResolveFirstCollision();
         }

         // Jump comes before fall, so the fall started by JumpExit moves the player in the same
         // frame.
         if ((_playerState & PlayerStates.JUMP) == PlayerStates.JUMP)
         {
             JumpState();
         }

         if ((_playerState & PlayerStates.ROLL) == PlayerStates.ROLL)
         {
             RollState();
         }

         if ((_playerState & PlayerStates.FALL) == PlayerStates.FALL)
         {
             FallState();
         }

         if ((_playerState & PlayerStates.RUN) == PlayerStates.RUN)
         {
             RunState();
         }

         if ((_playerState & PlayerStates.STEP_LEFT) == PlayerStates.STEP_LEFT
             || (_playerState & PlayerStates.STEP_RIGHT) == PlayerStates.STEP_RIGHT)
         {
             StepState();
         }

         // Comes last, after all states had their say, so that a landing in this frame already
         // lets buffered input be queued.
         if ((_playerState & PlayerStates.GROUND) == PlayerStates.GROUND)
         {
             GroundedState();
         }
     }
 }

    /// <summary>
    /// While grounded, keeps the root on a same-lane ramp surface and replays a buffered jump or
    /// roll.
    /// </summary>
    private void GroundedState()
    {
        Vector3 lanePoint       = GetPointProjectionOnLine(transform.position, currentWP.transform.position, targetWP.transform.position);
        // The root is lifted or lowered to the lane height only when the character is not above it
        // by more than Epsilon. Any jump offset on the character is then reset.
        if ((playerCharacter.transform.position[1] - lanePoint[1]) < Epsilon && IsRamp())
        {
            var nextPosition = transform.position;
            nextPosition[1] = lanePoint[1];
            transform.position      = nextPosition;


            playerCharacter.transform.localPosition = Vector3.zero;

        }
        // Adds to commandStack for the next Update, so a buffered jump fires the frame after
        // landing.
        ExecuteVerticalQueue();
    }

    #endregion UPDATE
}
