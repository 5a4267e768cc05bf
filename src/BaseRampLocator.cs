/// <summary>
/// Non-generic base of RampLocator, so track code can hold any ramp.
/// </summary>
public abstract class BaseRampLocator : MergeableSegmentItem
{
    public abstract void RushThroughRamp();

    public abstract bool HasLadder();
}
