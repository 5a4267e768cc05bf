/*
 * Starts a triggerable obstacle when a collider on the Player layer enters this trigger. The
 * obstacle is enabled first, so its per-frame updates run, and then TriggeredEnter is called. For
 * the two bull obstacle types, the obstacle's locator is also added to the player's resetList.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class ObstacleTrigger : MonoBehaviour
{
    public TriggerableObstacle triggerableObstacle;

    protected virtual void OnTriggerEnter(Collider other)
    {
        // Colliders on other layers leave the obstacle untouched.
        if (other.gameObject.layer != LayerMask.NameToLayer("Player"))
            return;

        if (triggerableObstacle != null)
        {
            triggerableObstacle.enabled = true;
            triggerableObstacle.TriggeredEnter();
        }

        if (triggerableObstacle != null &&
            (triggerableObstacle.obstacleType == ObstacleType.OBSTACLE_BULL ||
            triggerableObstacle.obstacleType == ObstacleType.OBSTACLE_BULL_02))
        {
            PlayerController.instance.resetList.Add(triggerableObstacle.locator);
        }
    }
}
