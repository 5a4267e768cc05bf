/*
 * Pooled item bound to a track segment and lane; subclasses must implement Deactivate.
 */
using UnityEngine;

public abstract class PoolableSegmentItem : PoolableAdapter
{

    public TrackSegment trackSegment;
    public TrackLane lane;

    public override void ResetAdapter()
    {
        poolCycles++;
    }

    public abstract void Deactivate();

}
