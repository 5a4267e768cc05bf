/*
 * Scene component holding the injected level config, camera offsets, global ramp interaction
 * effects, runtime toggles and the pause countdown length. It registers itself with GameManager in
 * Awake, so other code reads it through GameManager.gameConfig.
 */
using TabTale;
using UnityEngine;

public class GameConfig : GameView
{
    /// <summary>
    /// Injected. DeathManager reads defaultReviveCount and runOverDuration from this object.
    /// </summary>
    [Inject]
    public LevelConfigModel levelConfig { get; set; }
    
    public Vector3 cameraStartOffsetPosition;
    public Vector3 cameraDeathOffsetPosition;
    public Vector3 cameraFollowOffsetPosition;
    public Vector3 cameraDeathScreenOffsetPosition;
    public Vector3 cameraTargetRollOffsetPosition;

    [Header("Global Effects")]
    public InteractionEffectsSet rampHard = new InteractionEffectsSet();
    public InteractionEffectsSet rampSoft = new InteractionEffectsSet();
    public InteractionEffectsSet rampBump = new InteractionEffectsSet();
    public InteractionEffectsSet rampRush = new InteractionEffectsSet();


    [Header("Runtime Settings")]
    public bool shouldGameSpeedUp = true;
    public bool shouldZoneChange = true;
    public bool shouldIncreaseDifficultyLevel = true;

    [Header("User Interface")]
    public float pauseCountDownDuration = 3f;

    protected override void Awake()
    {
        base.Awake();

        GameManager.gameManager._gameConfig = this;
    }
    
}
