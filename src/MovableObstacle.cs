/*
 * Moves an obstacle, or only its mesh child, along one local axis once it has been triggered.
 * TriggeredEnter fixes the speed and, when stopAtPlayersLane is set, takes the player's lane as a
 * world-space target point. TriggeredState then runs each frame: it reads the chosen transform's
 * local position, steps it by speed times delta time and writes it back, and it calls
 * TriggeredExit once the moved transform is close enough to the target. Speed and target are
 * captured only at trigger time, so later changes to the player's speed or lane do not affect a
 * move already in progress.
 */
using System;
using DarkTonic.MasterAudio;
using UnityEngine;

public enum ObstacleMovementType
{
    FORWARD,
    BACKWARD,
    UP,
    DOWN,
    LEFT,
    RIGHT,
}

public enum ObstacleMovementGroup
{
    MOVE_OBSTACLE,
    MOVE_MESH,
}

public class MovableObstacle : TriggerableObstacle
{
    public ObstacleMovementType moveDirection;
    public ObstacleMovementGroup moveGroup;

    public bool usePlayerSpeed;
    private float currentSpeed;
    public float rotateBy;

    private TrackLane targetLane;
    private Vector3 targetPosition;
    public bool stopAtPlayersLane;

    public override void TriggeredEnter()
    {
        base.TriggeredEnter();

        if (stopAtPlayersLane)
        {
            // Target x is the lane width per lane index, so LANE_RIGHT gives x = 0.45. Y and z
            // are kept from the current world position.
            targetLane = PlayerController.instance.currentLane;
            targetPosition = transform.position;
            targetPosition.x = WayPointGrid.laneWidth*(int)targetLane;
        }

        if (usePlayerSpeed)
            currentSpeed = GameRuntimeData.GetFinalCurrentSpeed(true);
        else
            currentSpeed = customSpeed;
    }

    public override void TriggeredState()
    {
        // Returning before base.TriggeredState freezes both the base per-frame work and the
        // movement while the interface reports a pause.
        if (GameManager.userInterface.isGamePased)
            return;

        base.TriggeredState();

        var position = Vector3.zero;
        // Example: a speed of 6 at 0.02 s per frame gives a step of 0.12.
        var increment = currentSpeed*Time.deltaTime;

        switch (moveGroup)
        {
            case ObstacleMovementGroup.MOVE_OBSTACLE:
                position = transform.localPosition;
                break;
            case ObstacleMovementGroup.MOVE_MESH:
                position = mesh.localPosition;
                break;
        }
        
        // Indexes 0, 1 and 2 are the x, y and z of the local position, so FORWARD moves along +z
        // and LEFT along -x. An undefined enum value throws.
        switch (moveDirection)
        {
            case ObstacleMovementType.FORWARD:
                position[2] += increment;
                break;
            case ObstacleMovementType.BACKWARD:
                position[2] -= increment;
                break;
            case ObstacleMovementType.UP:
                position[1] += increment;
                break;
            case ObstacleMovementType.DOWN:
                position[1] -= increment;
                break;
            case ObstacleMovementType.LEFT:
                position[0] -= increment;
                break;
            case ObstacleMovementType.RIGHT:
                position[0] += increment;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        
        switch (moveGroup)
        {
            case ObstacleMovementGroup.MOVE_OBSTACLE:
                transform.localPosition = position;
                break;
            case ObstacleMovementGroup.MOVE_MESH:
                mesh.localPosition = position;
                break;
        }

        if (stopAtPlayersLane)
        {
            // The distance is measured between world positions, while the step above was applied
            // in local space.
            float distance = 0;
            switch (moveGroup)
            {
                case ObstacleMovementGroup.MOVE_OBSTACLE:
                    distance = (transform.position - targetPosition).sqrMagnitude;
                    break;
                case ObstacleMovementGroup.MOVE_MESH:
                    distance = (mesh.position - targetPosition).sqrMagnitude;
                    break;
            }

            // Squared distance; 0.001 is about 0.032 units of real distance. A step longer than
            // that window stops within half a step of the target instead, as one step always
            // lands there.
            if (distance < 0.001f || distance <= increment * increment * 0.25f)
            {
                TriggeredExit();
            }
        }
    }
}
