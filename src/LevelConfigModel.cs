/// <summary>
/// The level's tuning values: run speed and difficulty, power-ups, currency, revives, score, camera
/// and chasers. The framework's container fills each field from the "LevelConfigModel" object of
/// GameData.json and injects the one instance into GameConfig and GameStats.
/// </summary>
public class LevelConfigModel
{
    public string id;

    // Speed and difficulty
    public float startSpeed;
    public float reviveStartSpeed;
    public float maxSpeed;
    public float speedUpTime;
    public float speedIncrement;
    public float catchUpAccelerationMultiplier;
    public float levelUpTime;
    public int maxDifficultyLevel;
    public float zoneChangePeriodMin;
    public float zoneChangePeriodMax;

    // Track
    public bool overrideTrackSegmentInitialPoolSize;
    public int trackSegmentInitialPoolCount;
    public int clippingFrameCount;
    public float collisionBorderThreshold;

    // Power-ups
    public float powerUpCooldown;
    public float magnetPowerupDuration;
    public float doubleSoftCurrencyPowerupDuration;
    public float rushPowerupSoftCurrencyRequirements;
    public float rushPowerupDuration;
    public float rushPowerupSpeedMultiplier;
    public float rushPowerupSpeedOffset;
    public float flyPowerupDuration;
    public float flyPowerupSpeedMultiplier;
    public float flyPowerupSpeedOffset;
    public int flyPowerupInitialLineLength;
    public float flyPowerupSameLaneChance;

    // Currency
    public float softCurrencyPerUnit;
    public float hardCurrencySpawnChance;
    public int softCurrencyPoolSize;
    public int hardCurrencyPoolSize;

    // Revive
    public float runOverDuration;
    public int defaultReviveCount;
    public int startHardCurrencyRequirement;
    public int hardCurrencyReviveCostMuliplier;

    // Score
    public float unitsToMetars;
    public float scoreMultiplier;
    public float multiplierLevelIncrement;

    // Camera
    public float defaultCameraLerpSpeed;
    public float cameraDeathWaitTime;
    public float cameraDeathLerpSpeed;
    public float defaultCameraShakeRadius;
    public float defaultCameraShakeDuration;
    public float cameraXFollowRate;
    public bool cameraFollowX;
    public bool cameraFollowY;
    public bool cameraFollowZ;
    public float cameraFollowThreshold;

    // Chasers
    public float chaserChaseDuration;
    public bool enableChaserCloseIn;
}
