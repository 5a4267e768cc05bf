/// <summary>
/// Bit flags of PlayerController's state. 256 and 512 are left to ObstacleObject's hitting-on-top
/// test and to PlayerState.FINISHED.
/// </summary>
public static class PlayerStates
{
    public const int RUN        = 1;
    public const int GROUND     = 2;
    public const int JUMP       = 4;
    public const int FALL       = 8;
    public const int ROLL       = 16;
    public const int STEP_LEFT  = 32;
    public const int STEP_RIGHT = 64;
    public const int RUSH       = 128;
    public const int FLY        = 1024;
    public const int CLIPPING   = 2048;
}
