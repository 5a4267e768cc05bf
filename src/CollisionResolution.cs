/*
 * Wraps a single Type value that names how a collision is resolved, chosen from outcomes such as
 * IGNORE, COLLECT, STUN, BUMP_ME and KILL_ME.
 */
using System;

public class CollisionResolution
{
    public CollisionResolution.Type type;

    public enum Type
    {
        NONE,
        IGNORE,
        COLLECT,
        DESTROY,
        STUN,
        STOP,
        KILL_ME,
        KILL_ME_OR_ROLL,
        KILL_ME_BILLBOARD,
        BUMP_ME,
        EDGE_BUMP_ME,
        TRIGGER,
        OBJECT_AVOIDED,
        OBJECT_JUMPED,
        OBJECT_ROLLED,
        MAGNET,
        WALK,
        BOUNCE_ME,
        INFLATE,
        WALK_ON_ME_OR_ROLL,
        KILL_ME_OX
    }
}
