/*
 * Keeps two end transforms joined through BottomTransform as a two-segment chain in the XY plane.
 * Reset, also run from Start, records each segment's vector and length and aims both ends at the
 * bottom. LateUpdate notices which end moved and pulls it back within reach. It then uses the law
 * of cosines to turn both ends and place the bottom.
 */
using UnityEngine;

public class Necklace2DIK : MonoBehaviour {
	public Transform LeftTransform;
	public Transform RightTransform;
	public Transform BottomTransform;

	private Vector3 leftLeg;
	private Vector3 rightLeg;

	private float leftLength;
	private float rightLength;
	private float maxLength;

	private Vector3 leftPosition;
	private Vector3 rightPosition;
	
	private float leftAngle;
	private float rightAngle;

	private Vector3 toTargetW;
	private float toTargetAngle;
	
	void Start () {
		Reset ();
	}

	public void Reset() {
		if (LeftTransform == null
			|| RightTransform == null
			|| BottomTransform == null) {
			return;
		}
		
		// Segment vectors point from each end to the bottom; their lengths stay fixed afterwards.
		leftLeg = BottomTransform.position - LeftTransform.position;
		rightLeg = BottomTransform.position - RightTransform.position;
		
		var leftAngleLocal =  Mathf.Atan2 (leftLeg.y, leftLeg.x) * Mathf.Rad2Deg;
		var rightAngleLocal = Mathf.Atan2 (rightLeg.y, rightLeg.x) * Mathf.Rad2Deg;
		
		LeftTransform.rotation = Quaternion.Euler (0, 0, leftAngleLocal);
		RightTransform.rotation = Quaternion.Euler (0, 0, rightAngleLocal);

		leftLength = leftLeg.magnitude;
		rightLength = rightLeg.magnitude;
		maxLength = leftLength + rightLength;
		
		leftPosition = LeftTransform.position;
		rightPosition = RightTransform.position;
	}

	void LateUpdate() {
		if (LeftTransform == null
			|| RightTransform == null
			|| BottomTransform == null) {
			return;
		}
		
		var leftTargetPosition = LeftTransform.position;
		var rightTargetPosition = RightTransform.position;
		var bottomTargetPosition = BottomTransform.position;
		
		bool attachTransform = false;
		
		// Only one end is handled per frame, left first. The stored positions are refreshed so the
		// next frame compares against this one.
		if (leftPosition != leftTargetPosition) {
			leftPosition = leftTargetPosition;
			rightPosition = rightTargetPosition;
			
			toTargetW = leftTargetPosition - rightTargetPosition;
			// Ends farther apart than both segments together are pulled straight back to full
			// reach.
			if (toTargetW.magnitude > maxLength) {
				toTargetW = toTargetW.normalized * maxLength;
				LeftTransform.position = rightTargetPosition + toTargetW;
			}
			
			toTargetAngle =  Mathf.Atan2 (toTargetW.y, toTargetW.x) * Mathf.Rad2Deg;
			
			attachTransform = true;
		} else if (rightPosition != rightTargetPosition) {
			leftPosition = leftTargetPosition;
			rightPosition = rightTargetPosition;
			
			toTargetW = rightTargetPosition - leftTargetPosition;
			if (toTargetW.magnitude > maxLength) {
				toTargetW = toTargetW.normalized * maxLength;
				RightTransform.position = leftTargetPosition + toTargetW;
			}
			
			// The direction is always measured right-to-left, so toTargetAngle means the same
			// thing in both branches; it is taken from the right end where it now stands.
			toTargetW = leftTargetPosition - RightTransform.position;
			
			toTargetAngle =  Mathf.Atan2 (toTargetW.y, toTargetW.x) * Mathf.Rad2Deg;
			
			attachTransform = true;
		}
		
		if (attachTransform) {
			// Example with both segments 1 long, left at the origin and right at (1,0):
			// toTargetAngle is 180 and acosValue is -0.5. That gives leftAngle = 180 - 120 = 60,
			// and the bottom lands at (0.5, 0.866).
			var upValue = (rightLeg.sqrMagnitude - toTargetW.sqrMagnitude - leftLeg.sqrMagnitude);
			var downValue = 2 * toTargetW.magnitude * leftLength;
			var acosValue = upValue / downValue;
			
			leftAngle = -Mathf.Acos (acosValue) * Mathf.Rad2Deg + toTargetAngle;
			
			// Acos gives NaN when its argument leaves [-1, 1], or when the ends coincide and
			// downValue is zero. The left end and the bottom then keep their old pose.
			if (!float.IsNaN (leftAngle)) {
				LeftTransform.rotation = Quaternion.Euler (0, 0, leftAngle);
				
				float radian = leftAngle * Mathf.Deg2Rad;
				
				float x = leftLength * Mathf.Cos (radian);
				float y = leftLength * Mathf.Sin (radian);
				
				BottomTransform.position = LeftTransform.position + new Vector3 (x, y, 0);
			}
			
			// Same rule at the right end, but here acosValue is the cosine of the triangle's angle
			// at that end: 0.5 in the example, giving rightAngle 120.
			upValue = (toTargetW.sqrMagnitude + rightLeg.sqrMagnitude - leftLeg.sqrMagnitude);
			downValue = 2 * toTargetW.magnitude * rightLength;
			acosValue = upValue / downValue;
			
			rightAngle = -Mathf.Acos (acosValue) * Mathf.Rad2Deg + toTargetAngle;
			
			if (!float.IsNaN (rightAngle)) {
				RightTransform.rotation = Quaternion.Euler (0, 0, rightAngle);
			}
		}
	}
}
