/*
 * A singleton camera driven by a state machine. Set enters a state and LateUpdate runs that
 * state's behaviour every frame, after applying any active shake. Initialize places the camera at
 * the start offset from the follow target, enters SCRIPTED and plays the intro animation;
 * IntroAction and IntroDone trigger and end it. FOLLOW, INTRO and DEATH all move the camera
 * through LerpCamera with different offsets, and that method also adds the shake offset.
 */
using System;
using UnityEngine;

/// <summary>
/// CAMERA STATES
/// </summary>
public enum CameraState
{
	INTRO, 
	FOLLOW,
	STAY,
	DEATH,
	SCRIPTED,
    /// <summary>
    /// This state has no enter method; Set assigns it directly and LateUpdate handles it inline.
    /// </summary>
    DEATH_AND_CATAPULT
}

public class CameraController : MonoBehaviour
{
	/// <summary>
	/// The first instance to run Awake is kept, and any later duplicate destroys its whole
	/// GameObject.
	/// </summary>
	private static CameraController _instance;

	// CAMERA STATE
	public CameraState _currentState;
    public float currentLerpSpeed;
    public Vector3 currentOffset;

	// CAMERA SHAKE PROPERTIES
	private bool shouldShake;
	public float currentShakeRadius;
	public float currentShakeDuration;
	public Vector3 currentShakeOffset;

	// FOLLOW TARGET OFFSET STARTING ROTATION
	private Vector3 _storedRotation = new Vector3(25f, 0f, 0f);

	// FOLLOW TARGET
	private Transform _followTarget;
	/// <summary>
	/// Set(DEATH) loads this from config, and DeathState counts it down before the camera starts
	/// moving.
	/// </summary>
	private float deathTimer;

    public Animator animator;

	#region SINGLETON PATTERN
	public static CameraController instance
	{
		get { return _instance; }
	}
	#endregion

	#region GETTERS / SETTERS
	/// <summary>
	/// This static getter dereferences _instance, so it throws a NullReferenceException until some
	/// instance has run Awake.
	/// </summary>
	public static CameraState currentState
	{
		get { return _instance._currentState; }
	}

    public Transform followTarget { get { return _followTarget; } }
	#endregion

	#region INITIALIZATION
	private void Awake ()
	{
		if (_instance == null) {
			_instance = this;
		} else if (_instance != this) {
			Destroy (gameObject);
		}

		if (animator == null) {
			animator = transform.GetComponent<Animator>();
		}
	}

	private void Start ()
	{
		Initialize ();
	}

	public static void Initialize ()
	{
		Camera.main.nearClipPlane = 0.3f;
		// A target already set through SetFollow before Start is kept.
		if (_instance._followTarget == null) {
			_instance._followTarget = PlayerController.instance.cameraTarget;
		}
        _instance.transform.position = GameManager.gameConfig.cameraStartOffsetPosition + _instance.followTarget.position;
		Set (CameraState.SCRIPTED);
        // The lerp speed is set after Set(SCRIPTED) because ScriptedEnter leaves it unchanged.
        _instance.currentLerpSpeed = GameManager.gameConfig.levelConfig.defaultCameraLerpSpeed;

        if (_instance.animator != null) {
            _instance.animator.enabled = true;
            _instance.animator.Play("CameraIntroIdle");
        }
	}

	#endregion

    public static void IntroAction()
    {
        _instance.animator.SetTrigger("Intro");
    }

    public static void IntroDone()
    {
        _instance.animator.enabled = false;
    }

	#region STATE METHODS

	/// <summary>
	/// Every case except DEATH_AND_CATAPULT assigns _currentState through its enter method, and any
	/// undefined value throws.
	/// </summary>
	public static void Set (CameraState state)
	{
        
		switch (state) {
			case CameraState.INTRO:
				_instance.IntroEnter ();
				break;
			case CameraState.FOLLOW:
				_instance.FollowEnter ();
				break;
			case CameraState.STAY:
				_instance.StayEnter ();
				break;
			case CameraState.DEATH:
				_instance.deathTimer = GameManager.gameConfig.levelConfig.cameraDeathWaitTime;
				_instance.DeathEnter ();
				break;
            case CameraState.SCRIPTED:
				_instance.ScriptedEnter ();
				break;
            case CameraState.DEATH_AND_CATAPULT:
                _instance._currentState = CameraState.DEATH_AND_CATAPULT;
                break;
			default:
				throw new ArgumentOutOfRangeException ();
		}
	}

	/// <summary>
	/// Entering FOLLOW also resets the pitch and the lerp speed, as set out in FollowEnter.
	/// </summary>
	public static void SetFollow (Transform target)
	{
		_instance._followTarget = target;
		Set (CameraState.FOLLOW);
	}

	#endregion

	private void LateUpdate ()
	{
		// The shake runs before the state update so that LerpCamera uses this frame's offset.
		if (shouldShake)
			ShakeState ();

		switch (_currentState) {
			case CameraState.INTRO:
				IntroState ();
				break;
			case CameraState.FOLLOW:
				FollowState ();
				break;
			case CameraState.STAY:
				StayState ();
				break;
			case CameraState.DEATH:
				DeathState ();
				break;
			case CameraState.SCRIPTED:
				ScriptedState ();
				break;
            case CameraState.DEATH_AND_CATAPULT:
                // Here x and y stay where they are while z moves to 1.3 units behind the player.
                // The camera closes a fixed 10% of the gap each frame, whatever the frame time.
                LerpToTarget(new Vector3(transform.position.x, transform.position.y, PlayerController.instance.playerCharacter.transform.position.z - 1.3f), 0.1f);
                break;
			default:
				throw new ArgumentOutOfRangeException ();
		}
	}

	#region SHAKE METHODS

	/// <summary>
	/// Gets the shake offset.
	/// Source: http://answers.unity3d.com/questions/762430/smooth-camera-shake.html
	/// </summary>
	/// <returns>The shake offset.</returns>
	public static Vector3 GetShakeOffset ()
	{
		var offset = new Vector3 ();
		// Perlin output lies roughly in [0,1]; swapping the arguments makes x and y sample
		// different noise lines.
		offset.x = Mathf.PerlinNoise (Time.time, 1f);
		offset.y = Mathf.PerlinNoise (1f, Time.time);
		offset.z = 0f;	// 0 because camera is facing at the player's Z direction
		return offset;
	}

	public static void ShakeEnter ()
	{
		ShakeEnter (GameManager.gameConfig.levelConfig.defaultCameraShakeRadius, GameManager.gameConfig.levelConfig.defaultCameraShakeDuration);
	}

	/// <summary>
	/// A new call overwrites any shake still running, without adding to it.
	/// </summary>
	public static void ShakeEnter (float customShakeRadius, float customShakeDuration)
	{
		_instance.currentShakeDuration = customShakeDuration;
		_instance.currentShakeRadius = customShakeRadius;
		_instance.shouldShake = true;
	}

	/// <summary>
	/// STOP leaves duration and radius at 0: the next ShakeState sees duration &lt;= 0 and exits,
	/// and the scaled offset is zero. The kill types double the radius; for example, a default of
	/// 0.2 becomes 0.4.
	/// </summary>
	public static void ShakeEnter (CollisionResolution.Type collisionType)
	{
		float duration = 0f;
		float radius = 0f;

		switch (collisionType) {
			case CollisionResolution.Type.STUN:
				duration = GameManager.gameConfig.levelConfig.defaultCameraShakeDuration;
				radius = GameManager.gameConfig.levelConfig.defaultCameraShakeRadius;
				break;
			case CollisionResolution.Type.STOP:
				// NO SHAKE BECAUSE OF THE WAIT ANIMATION
				break;
			case CollisionResolution.Type.KILL_ME:
				duration = GameManager.gameConfig.levelConfig.defaultCameraShakeDuration;
				radius = GameManager.gameConfig.levelConfig.defaultCameraShakeRadius * 2;
				break;
            case CollisionResolution.Type.KILL_ME_OR_ROLL:
                duration = GameManager.gameConfig.levelConfig.defaultCameraShakeDuration;
                radius = GameManager.gameConfig.levelConfig.defaultCameraShakeRadius * 2;
                break;
			case CollisionResolution.Type.KILL_ME_BILLBOARD:
				duration = GameManager.gameConfig.levelConfig.defaultCameraShakeDuration;
				radius = GameManager.gameConfig.levelConfig.defaultCameraShakeRadius*2;
				break;
			case CollisionResolution.Type.BUMP_ME:
				duration = GameManager.gameConfig.levelConfig.defaultCameraShakeDuration;
				radius = GameManager.gameConfig.levelConfig.defaultCameraShakeRadius;
				break;

			case CollisionResolution.Type.EDGE_BUMP_ME:
				duration = GameManager.gameConfig.levelConfig.defaultCameraShakeDuration;
				radius = GameManager.gameConfig.levelConfig.defaultCameraShakeRadius;
				break;
			case CollisionResolution.Type.KILL_ME_OX:
				duration = GameManager.gameConfig.levelConfig.defaultCameraShakeDuration;
				radius = GameManager.gameConfig.levelConfig.defaultCameraShakeRadius;
				break;
			default:
				duration = GameManager.gameConfig.levelConfig.defaultCameraShakeDuration;
				radius = GameManager.gameConfig.levelConfig.defaultCameraShakeRadius;
				break;
		}
		ShakeEnter (radius, duration);
	}

	private void ShakeState ()
	{
		currentShakeDuration -= Time.deltaTime;
		currentShakeOffset = GetShakeOffset ();
		// The noise is moved to [-0.5,0.5] and then scaled. For example, a noise value of 0.8 with
		// radius 0.4 gives 0.3 × 0.4 = 0.12.
		currentShakeOffset = (currentShakeOffset - new Vector3 (0.5f, 0.5f, 0f)) * currentShakeRadius;
		// The shake ends on the first frame the duration reaches zero, and the offset returns to
		// zero.
		if (currentShakeDuration <= 0f)
			ShakeExit ();
	}

	private void ShakeExit ()
	{
		currentShakeOffset = Vector3.zero;
		shouldShake = false;
	}

	#endregion

	#region INTRO CAMERA

	private void IntroEnter ()
	{
		_currentState = CameraState.INTRO;
	}

	private void IntroState ()
	{
		// WAIT UNTIL PLAYER STARTS MOVING (WE DON'T WANT TO FOCUS ON SOME MOVING OBJECT)
		// THEN WE CAN TRANSITION MORE SMOOTHLY
		if (GameRuntimeData.instance.currentSpeed == 0) {
			LerpCamera (GameManager.gameConfig.cameraStartOffsetPosition);
		} else {
			IntroExit ();
		}
	}

	private void IntroExit ()
	{
		FollowEnter ();
	}
	#endregion

	#region FOLLOW CAMERA
	private void FollowEnter ()
	{
		_currentState = CameraState.FOLLOW;
		// This restores the fixed 25° pitch, undoing the LookAt applied during DEATH.
		transform.localEulerAngles = _storedRotation;
		// reset arbitrary speed
		currentLerpSpeed = GameManager.gameConfig.levelConfig.defaultCameraLerpSpeed;
	}

	private void FollowState ()
	{
        LerpCamera(GameManager.gameConfig.cameraFollowOffsetPosition);
	}

	private void FollowExit ()
	{
	}
	#endregion

	#region STAY CAMERA
	private void StayEnter ()
	{
		_currentState = CameraState.STAY;
	}

	private void StayState ()
	{
	}

	private void StayExit ()
	{
	}
	#endregion

	#region DEATH CAMERA

	private void DeathEnter ()
	{
        _currentState = CameraState.DEATH;
        currentLerpSpeed = GameManager.gameConfig.levelConfig.cameraDeathLerpSpeed;
	}

	private void DeathState ()
	{
		// After the wait runs out, the camera lerps toward the death offset and turns to face the
		// target every frame.
		if (deathTimer <= 0f) {
			LerpCamera (GameManager.gameConfig.cameraDeathOffsetPosition);
			transform.LookAt (_followTarget.position);
		} else {
			deathTimer -= Time.deltaTime;
		}
	}

	private void DeathExit ()
	{
	}
	#endregion

	#region SCRIPTED CAMERA

	private void ScriptedEnter ()
	{
		_currentState = CameraState.SCRIPTED;
	}

	private void ScriptedState ()
	{
	}

	private void ScriptedExit ()
	{
	}
	#endregion

	#region MISC METHODS

	/// <summary>
	/// Lerps the camera.
	/// </summary>
	private void LerpCamera (Vector3 offset)
	{
        var targetPosition = Vector3.zero;

		// The target's x is scaled by the follow rate, and offset.x is not added. When X following
		// is off, pos.x is set to offset.x directly.
		targetPosition.x = followTarget.position.x * GameManager.gameConfig.levelConfig.cameraXFollowRate + currentShakeOffset.x;
        targetPosition.y = followTarget.position.y + offset.y + currentShakeOffset.y;
        targetPosition.z = followTarget.position.z + offset.z;

        var pos = transform.position;
        // Mathf.Lerp clamps t to [0,1]. For example, dt 0.02 × laneSwitchSpeed 10 × lerp speed 2
        // gives t = 0.4, so the camera closes 40% of the x gap.
        pos.x = (GameManager.gameConfig.levelConfig.cameraFollowX) ? Mathf.Lerp(
			pos.x // FROM
			,targetPosition.x // TO
			, Time.deltaTime * GameManager.playerConfig.laneSwitchSpeed * currentLerpSpeed): offset.x;

        // The y rate is multiplied by the current jump height, so a height of 0 leaves y unmoved.
        pos.y = GameManager.gameConfig.levelConfig.cameraFollowY ? Mathf.Lerp(
			pos.y // FROM
			,targetPosition.y // TO
			,Time.deltaTime * currentLerpSpeed * PlayerController.instance.currentJumpHeight) : pos.y;

		if (GameManager.gameConfig.levelConfig.cameraFollowZ) {
            if (GameRuntimeData.GetFinalCurrentSpeed(true) > 0f) {
				// Beyond the threshold the camera catches up by lerping. Within it, the camera
				// advances by speed × dt so that it keeps pace with the movement.
				if (Mathf.Abs (transform.position.z - targetPosition.z) > GameManager.gameConfig.levelConfig.cameraFollowThreshold) {
                    pos.z = Mathf.Lerp(
						pos.z // FROM
						,targetPosition.z // TO
                        , Time.deltaTime * GameRuntimeData.GetFinalCurrentSpeed(true) * currentLerpSpeed);
				} else {
                    pos.z += Time.deltaTime * GameRuntimeData.GetFinalCurrentSpeed(true);
				}
			} else {
                // When the speed is not positive, z lerps using the lerp speed alone.
                pos.z = Mathf.Lerp(
					pos.z // FROM
					,targetPosition.z // TO
                    , Time.deltaTime * currentLerpSpeed);
			}
		} else {
            // With Z following off, z snaps straight to the target.
            pos.z = targetPosition.z;
		}

        transform.position = pos;
	}


    private void LerpToTarget(Vector3 target, float speed)
    {
        // This closes a fixed fraction of the gap each call, so the result depends on the frame
        // rate.
        transform.position = Vector3.Lerp(transform.position, target, speed);
    }

	#endregion

}
