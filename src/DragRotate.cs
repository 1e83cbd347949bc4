/*
 * Turns a target transform while one finger drags: the finger that starts a drag is remembered,
 * and each update from that finger rotates the target by an angle that grows with the move's
 * length, about a local axis for horizontal moves and a world axis for vertical ones.
 */
using UnityEngine;
using UnityEngine.Events;
 
public class DragRotate : MonoBehaviour
{
	
	public Transform target;
	public Vector3 dragXAxis = Vector3.forward;
	public Vector3 dragYAxis = Vector3.left;
	
	private int mDragFingerIndex = -1;
	
	void Start (){
		if (target == null) {
			target = transform;
		}
	}
	
	void Update (){
		
	}
	void FixedUpdate (){
	}
	
	public void OnGestureDrag( DragGesture gesture ){
		
		FingerGestures.Finger finger = gesture.Fingers[0];
		
		if( gesture.Phase == ContinuousGesturePhase.Started ){
			mDragFingerIndex = finger.Index;
			
		}else if( finger.Index == mDragFingerIndex ){
			if( gesture.Phase == ContinuousGesturePhase.Updated ){
				
				if (gesture.DeltaMove == Vector2.zero){
					return;
				}
				
				FingerGestureEvent.Direction dir = FingerGestureEvent.ComputeMoveDirection (gesture.DeltaMove, false);
				
				float dis = Vector2.Distance (Vector2.zero, gesture.DeltaMove);
				int screenW = Mathf.Min (Screen.width, Screen.height);
				// A move across the shorter screen side is one full turn: on a 540x960 screen, a
				// 54-pixel move gives 54 / 540 * 360 = 36 degrees.
				float anglew = dis / screenW * 360;
				
				switch (dir) {
				case FingerGestureEvent.Direction.Left:
					target.Rotate (dragXAxis, -anglew, Space.Self);
					break;
				case FingerGestureEvent.Direction.Right:
					target.Rotate (dragXAxis, anglew, Space.Self);
					break;
				case FingerGestureEvent.Direction.Up:
					target.Rotate (dragYAxis, -anglew, Space.World);
					break;
				case FingerGestureEvent.Direction.Down:
					target.Rotate (dragYAxis, anglew, Space.World);
					break;
				}
				
			}
		}else{
			// Any other finger clears the tracked index, so later updates are ignored until a new
			// drag starts.
			mDragFingerIndex = -1;
		}
	}
}
