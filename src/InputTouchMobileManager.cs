/*
 * Turns presses of mouse button 0 into tap and swipe events. A press starts tracking. If the press
 * is held longer than TimeoutForSwipe, it becomes a swipe: Start fires once, Active fires each
 * later held frame, and End fires on release. A release before that fires a single tap. Swipe
 * delta is that frame's pointer movement as a fraction of screen width, and duration is the time
 * held.
 */
using UnityEngine;

public enum InputPhaseEnum
{
    Start,
    Active,
    End
}

public enum InputTypeEnum
{
    Unknown,
    Tap,
    Swipe
}


public class InputTouchMobileManager : MonoBehaviour {

    #region "EVENTS"
    public delegate void TapTouch (Vector3 touchPos);
    public event TapTouch TapTouchEvent;

    public delegate void SwipeTouch (Vector3 touchPos, float delta, float dur, InputPhaseEnum phase);
    public event SwipeTouch SwipeTouchEvent;

    #endregion

    /// <summary>
    /// The first instance to wake; later ones destroy their own GameObject in Awake.
    /// </summary>
    public static InputTouchMobileManager Core;


    public bool InputStarted;
    public float TimeoutCounter;
    public Vector3 startInputPos;
    public Vector3 prevInputPos;
    public Vector3 currentInputPos;

    public InputTypeEnum InputType = InputTypeEnum.Unknown;

    public float TimeoutForSwipe = 0.1f;

    
    void Awake() {
        if (Core == null)
        {
            Core = this;
        }else {
            GameObject.Destroy(this.gameObject);
        }

    }

	// Use this for initialization
	void Start ()
    {

    }
	
	// Update is called once per frame
    //User swipes the device to change  player's actions
	void Update ()
    {
        if (Input.GetMouseButtonUp(0))
        {
            // InputType can only be Unknown or Swipe here, so this branch and the next never both
            // run.
            if(InputType != InputTypeEnum.Swipe)            //Then this is a tap! Do singular event
            {
                InputType = InputTypeEnum.Tap;
                TapTouchTrigger(this.currentInputPos);
            }
            if (InputType == InputTypeEnum.Swipe)       //This is a swipe
            {
                // Uses the previous and current positions from the last held frame, since tracking
                // stops on this release frame.
                this.SwipeTouchTrigger(this.currentInputPos, Mathf.Abs((currentInputPos - prevInputPos).magnitude / Screen.width), this.TimeoutCounter, InputPhaseEnum.End);
            }

            // Clearing InputStarted before the tracking block means no Active event fires on the
            // release frame.
            this.InputStarted = false;
            this.InputType = InputTypeEnum.Unknown;
            this.TimeoutCounter = 0f;
            


        }
        else if (Input.GetMouseButtonDown(0)) 
        {
            this.InputType = InputTypeEnum.Unknown;
            this.TimeoutCounter = 0f;
            this.InputStarted = true;
            this.startInputPos = Input.mousePosition;
            this.prevInputPos = Input.mousePosition;
            this.currentInputPos = Input.mousePosition;
        }

        // Also runs on the press frame, so the counter starts accumulating at once. At 60 frames
        // per second, a 0.1 timeout turns into a swipe after about six or seven held frames.
        if(this.InputStarted)
        {
            //Swipe = Player Movement, hold finger on the screen and moving fingers left or right to move player left or right.
            this.prevInputPos = this.currentInputPos;
            this.currentInputPos = Input.mousePosition;
            TimeoutCounter += Time.deltaTime;
            if(this.InputType != InputTypeEnum.Swipe && TimeoutCounter > TimeoutForSwipe)
            {

                InputType = InputTypeEnum.Swipe;
                // Example delta: 54 pixels moved on a 1080-wide screen gives 0.05.
                this.SwipeTouchTrigger(this.currentInputPos, Mathf.Abs((currentInputPos - prevInputPos).magnitude / Screen.width), this.TimeoutCounter, InputPhaseEnum.Start);
                // Returning skips Active, so Start and Active never fire in the same frame.
                return;
            }

            if (InputType == InputTypeEnum.Swipe)       //This is a swipe
            {
                this.SwipeTouchTrigger(this.currentInputPos, Mathf.Abs((currentInputPos - prevInputPos).magnitude / Screen.width), this.TimeoutCounter, InputPhaseEnum.Active);
            }

        }
      

    }

    public void TapTouchTrigger(Vector3 touchPos)
    {
        // Events with no subscribers are null, so the check lets input run with no listeners.
        if(TapTouchEvent != null)
        {
            TapTouchEvent(touchPos);
        }
    }

    public void SwipeTouchTrigger(Vector3 touchPos, float delta, float dur, InputPhaseEnum phase)
    {
        if(SwipeTouchEvent != null)
        {
            SwipeTouchEvent(touchPos, delta, dur, phase);
        }
    }
}
