/*
 * Turns touch swipes and keyboard presses into player commands each frame while inputsEnabled is
 * set. A touch records its start time and position on Began. On a Moved event, if the touch is
 * under 0.7 seconds old and has travelled over 25 pixels, the larger axis of the movement picks
 * left, right, jump or roll, and the command is queued on PlayerController. Keyboard buttons queue
 * the same commands, while Q and R send the flight commands straight to PlayerController.Command
 * instead of the queue.
 */
using UnityEngine;

public class PlayerInput : MonoBehaviour
{
    public bool inputsEnabled;

    private Vector2 fingerStartPos = Vector2.zero;
    private float fingerStartTime;

    private bool isSwipe;
    private float minSwipeDist = 25.0f;
    private float maxSwipeTime = 0.7f;

    void Awake()
    {
        GameManager.gameManager._playerInput = this;
        // With multi-touch off only the first touch is reported, so a second finger cannot
        // overwrite the single shared start position and time.
        Input.multiTouchEnabled = false;
    }

	// Use this for initialization
	void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {	

        if (inputsEnabled)
        {   
            Inputs();
        }
    }

    void Inputs()
    {
        if (Input.touchCount > 0)
        {
            foreach (Touch t in Input.touches)
            {
                switch (t.phase)
                {
                    // isSwipe is armed on each Began and cleared once a command is sent, so one
                    // drag yields one command until a new touch begins.
                    case TouchPhase.Began: isSwipe = true;
                        fingerStartTime = Time.time;
                        fingerStartPos = t.position;
                        break; 
                    case TouchPhase.Canceled: isSwipe = false;
                        break; 
                    // Ended and Stationary phases are ignored; a swipe fires only while the finger
                    // is still moving.
                    case TouchPhase.Moved:

                        float gestureTime = Time.time - fingerStartTime;
                        float gestureDist = (t.position - fingerStartPos).magnitude;

                        if (isSwipe && gestureTime < maxSwipeTime && gestureDist > minSwipeDist)
                        { 

                            Vector2 direction = t.position - fingerStartPos;
                            Vector2 swipeType = Vector2.zero;

                            // Horizontal wins only when strictly larger, so a movement of (30, 30)
                            // counts as vertical; a movement of (40, -10) within 0.2 seconds
                            // queues RIGHT.
                            if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
                            {
                                swipeType = Vector2.right * Mathf.Sign(direction.x);
                            }
                            else
                            {
                                swipeType = Vector2.up * Mathf.Sign(direction.y);
                            }

                            if (swipeType.x != 0.0f)
                            {
                                if (swipeType.x > 0.0f)
                                {
                                    PlayerController.AddToCommandStack(PlayerCommand.RIGHT);
                                    isSwipe = false;
                                }
                                else
                                {
                                    PlayerController.AddToCommandStack(PlayerCommand.LEFT);
                                    isSwipe = false;
                                }
                            }

                            if (swipeType.y != 0.0f)
                            {
                                if (swipeType.y > 0.0f)
                                {
                                    PlayerController.AddToCommandStack(PlayerCommand.JUMP);
                                    isSwipe = false;
                                }
                                else
                                {
                                    PlayerController.AddToCommandStack(PlayerCommand.ROLL);
                                    isSwipe = false;
                                }
                            }
                        }
                        break; //TouchPhase.Moved
                }

            }
        }


        if (Input.GetButtonDown("Jump"))           { PlayerController.AddToCommandStack(PlayerCommand.JUMP); }
        if (Input.GetButtonDown("Roll"))           { PlayerController.AddToCommandStack(PlayerCommand.ROLL); }

        if (Input.GetKeyDown(KeyCode.A))           { PlayerController.AddToCommandStack(PlayerCommand.LEFT); }
        if (Input.GetKeyDown(KeyCode.D))           { PlayerController.AddToCommandStack(PlayerCommand.RIGHT); }
        if (Input.GetKeyDown(KeyCode.Q))           { PlayerController.Command(PlayerCommand.FLY_START); }
        if (Input.GetKeyDown(KeyCode.R))           { PlayerController.Command(PlayerCommand.FLY_END); }

    }
}
