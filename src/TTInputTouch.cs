/*
 * Detects quick swipes from touches and only logs their direction. Start time, start position and
 * the swipe flag are shared by all touches, so a second finger overwrites the first finger's
 * start.
 */
using UnityEngine;

public class TTInputTouch : MonoBehaviour {

	private Vector2 fingerStartPos = Vector2.zero;
	
	private bool isSwipe = false;
	private float fingerStartTime = 0f;
	private float minSwipeDist = 10.0f;
	private float maxSwipeTime = .2f;
	
	void Update () 
	{
		if (Input.touchCount > 0) {
			foreach (Touch touch in Input.touches) {
				switch (touch.phase) {
				case TouchPhase.Began:
				 
					isSwipe = true;
					fingerStartTime = Time.time;
					fingerStartPos = touch.position;
					break;
				    
				case TouchPhase.Canceled:
				   
					isSwipe = false;
				    break;
				    
				case TouchPhase.Ended:
				   
					float gestureTime = Time.time - fingerStartTime;
				    float gestureDist = (touch.position - fingerStartPos).magnitude;

				    // A swipe must end within .2 seconds and travel more than 10 pixels. A cancel
				    // in between clears isSwipe.
				    if (isSwipe && gestureTime < maxSwipeTime && gestureDist > minSwipeDist) {
				        Vector2 direction = touch.position - fingerStartPos;
				        Vector2 swipeType = Vector2.zero;
				        
				        // The larger axis wins. For example, a move of (30,-12) counts as a
				        // positive-x swipe and logs only that direction's word.
				        if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y)) 
						{
				            swipeType = Vector2.right * Mathf.Sign(direction.x);
						} 
						else 
						{
				            swipeType = Vector2.up * Mathf.Sign(direction.y);
						}
				 
				        if (swipeType.x != 0.0f) {
				            if (swipeType.x > 0.0f) {
				                Debug.Log("Desno");
				            } else {
				                Debug.Log("Levo");
				          	}
				        }
				 
				        if (swipeType.y != 0.0f) {
				            if (swipeType.y > 0.0f) {
				                Debug.Log("Gore");
				            } else {
				                Debug.Log("Dole");
				            }
				        }
				    }
				    break;
				}
			}
		}

	}
}
