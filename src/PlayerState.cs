/// <summary>
/// The same bit set as PlayerStates under its older names.
/// </summary>
public static class PlayerState
{
    public const int GROUNDED = PlayerStates.GROUND;
    public const int LEFT     = PlayerStates.STEP_LEFT;
    public const int RIGHT    = PlayerStates.STEP_RIGHT;
    public const int RUSH     = PlayerStates.RUSH;
    public const int SLIDE    = PlayerStates.ROLL;
    public const int FINISHED = 512;
}
