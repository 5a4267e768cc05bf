/*
 * Holds inspector-tuned jump, bounce, fall, roll, lane-switch and flight values for the player,
 * and registers itself on GameManager in Awake so other code can read them.
 */
using UnityEngine;

public class PlayerConfig : MonoBehaviour
{
    public float defaultJumpHeight;
    public float defaultJumpDuration;

	public float rushJumpHeight;
	public float rushJumpDuration;

    public float shortBounceHeight;
    public float shortBounceDuration;

    public float pigBounceHeight;
    public float pigBounceDuration;

    public float mushroomBounceHeight;
    public float mushroomBounceDuration;

    public float watermillBounceHeight;
    public float watermillBounceDuration;

    public float jackInTheBoxBounceHeight;
    public float jackInTheBoxBounceDuration;

    public float defaultFallSpeed;
    public float defaultFallAcceleration;

    public float jumpToFallSpeed;
    public float jumpToFallAcceleration;

    public float switchLaneToFallSpeed;
    public float switchLaneToFallAcceleration;

    public float flyToFallSpeed;
    public float flyToFallAcceleration;

    public float maxRotationAngle;
    public float rotationSpeed;

    public float rollingTime;
    public float jumpToRollSpeed;
    public float jumpToRollAcceleration;

    public float laneSwitchSpeed;

    /// <summary>
    /// Range keeps these two inspector values between 0 and 1.
    /// </summary>
    [Range(0.0f, 1.0f)]
    public float slideToFallDistance;

    [Range(0.0f, 1.0f)]
    public float jumpToStepTime = 0.3f;

    public float flyHeight;
    public float takeOffSpeed;

    void Awake()
    {
        // Registration happens in Awake, so readers should fetch it from GameManager no earlier
        // than Start.
        GameManager.gameManager._playerConfig = this;
    }
}
