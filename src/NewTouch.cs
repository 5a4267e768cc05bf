/*
 * Turns the first touch into player commands. The start position is recorded when the touch
 * begins; when it ends, the vertical and horizontal distances are tested separately against their
 * minimums. Upward travel queues JUMP and downward travel queues ROLL; rightward travel queues
 * RIGHT and leftward travel queues LEFT. Because both axes are checked, one diagonal swipe can
 * queue two commands: from (100, 100) to (160, 90) with zero minimums, it queues ROLL and then
 * RIGHT.
 */
using UnityEngine;

public class NewTouch : MonoBehaviour
{
    // distance for a swipe to be considered successful along the y axis
    public float minSwipeDistY = 0f;
    // distance for a swipe to be considered successful along the x axis
    public float minSwipeDistX = 0f;

    private Vector2 startPos;

    public bool inputsEnabled = false;

    void Awake()
    {
    }

    void Update()
    {
        if (Input.touchCount > 0)
        {
            // Only the first touch is read; other fingers are ignored.
            var t = Input.touches[0];

            switch (t.phase)
            {
                case TouchPhase.Began:
                    startPos = t.position;
                    break;
                
                case TouchPhase.Ended:
                    {
                        // A vector with only y set makes this the absolute y difference, so the
                        // direction is taken separately from the sign below.
                        var deltaY = (new Vector3(0, t.position.y, 0) - new Vector3(0, startPos.y, 0))
                                      .magnitude;

                        if (deltaY > minSwipeDistY) // a swipe
                        {
                            var swipeSignY = Mathf.Sign(t.position.y - startPos.y);

                            if (swipeSignY > 0)
                            {
                                PlayerController.AddToCommandStack(PlayerCommand.JUMP);
                            }
                            else if (swipeSignY < 0)
                            {
                                PlayerController.AddToCommandStack(PlayerCommand.ROLL);
                            }
                        }

                        var deltaX = (new Vector3(t.position.x, 0, 0) - new Vector3(startPos.x, 0, 0))
                                      .magnitude;

                        if (deltaX > minSwipeDistX) // a swipe
                        {
                            var swipeSignX = Mathf.Sign(t.position.x - startPos.x);

                            if (swipeSignX > 0)
                            {
                                PlayerController.AddToCommandStack(PlayerCommand.RIGHT);
                            }
                            else if (swipeSignX < 0)
                            {
                                PlayerController.AddToCommandStack(PlayerCommand.LEFT);
                            }
                        }
                        break;
                    }
            }
        }

    }
}
