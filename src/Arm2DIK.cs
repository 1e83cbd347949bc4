using UnityEngine;

/// <summary>
/// 对手臂做2D反向动力学模拟会比较便捷，把角色操作简化为移动手的位置
/// 使用示例：
///      Arm2DIK arm = new Arm2DIK();
///      arm.EndTransform = tfHand;
///      arm.Lower = tfLowerArm;
///      arm.Upper = tfUpperArm;
///      arm.Target = targetAimIK;
///      targetAimIK.localPosition = new Vector3(0, 1, 0); //直接设置IK移动目标的坐标即可
///      arm.Reset(); //应调用一次Reset
/// </summary>
public class Arm2DIK : MonoBehaviour
{
	public Transform EndTransform; //末端end-effector(hand)
	public Transform Lower; //相当于forarm
	public Transform Upper; //相当于upper arms
	public Transform Target; //targeting object
	public bool BendCCW = false; //normally the arm bends clockwise
	public bool ClampTargetPosition; //if te target position is out of reach of the arm (outside of the circle size it can reach), clamp it to be just inside it. Otherwise the IK will not move at all.
	
	private Vector3 upperLeg;
	private Vector3 lowerLeg;
	private float upperlength;
	private float lowerlength;
	private float maxlen;
	
	private Vector3 targetPosition;

	void Start()
	{
		Reset();
	}
	
	public void Reset()
	{
		if( EndTransform == null )
		{
			EndTransform = transform;
		}
		if( EndTransform == null )
		{
			Debug.LogWarning( "2D IK Solver: EndTransform must be defined before Start" );
			return;
		}
		
		if( Lower == null )
		{
			Lower = EndTransform.parent;
		}
		
		if( Lower == null )
		{
			Debug.LogWarning( "2D IK Solver: Lower is null, please defined before Start" );
			return;
		}
		
		if( Upper == null )
		{
			Upper = Lower.parent;
		}
		if( Upper == null )
		{
			Debug.LogWarning( "2D IK Solver: Upper is null, please defined before Start" );
			return;
		}
		
		// Lengths are taken from the pose at Reset, so a changed bone layout needs Reset again.
		upperLeg = Lower.position - Upper.position;
		lowerLeg =  EndTransform.position - Lower.position;
		upperlength = upperLeg.magnitude;
		lowerlength = lowerLeg.magnitude;
		maxlen = upperlength + lowerlength;
		
		if( Target == null )
		{
			Debug.LogWarning( "2D IK Solver: No target defined, not moving" );
			return;
		}
	}
	
	void LateUpdate()
	{
		if( Upper == null ||
		   Lower == null ||
		   Target == null )
		{
			return;
		}
		
		Vector3 newTargetPosition = Target.position;
		// Skips solving when the target has not moved, so other code that rotates the bones is not
		// overwritten each frame.
		if( targetPosition == newTargetPosition )
		{
			return;
		}
		targetPosition = newTargetPosition;
		
		Vector3 position = Upper.position;
		
		// pos is relative to arms position
		Vector3 pos = newTargetPosition - position;
		// An out-of-reach target is pulled onto the reach circle so the arm straightens toward it.
		if( pos.magnitude > maxlen )
		{
			pos = pos.normalized * maxlen;
			
			if( ClampTargetPosition )
			{
				Target.position = position + pos;
			}
		}

		Vector3 a = pos;
		float x = a.x;
		float y = a.y;
		// Law of cosines for the elbow angle; a target closer than the difference of the lengths
		// gives a value below -1, Acos returns NaN, and the NaN checks below leave the bones as
		// they were.
		float cosInner = ( pos.sqrMagnitude - upperLeg.sqrMagnitude - lowerLeg.sqrMagnitude ) / ( 2 * lowerlength * upperlength );
		float inner = Mathf.Acos( cosInner );

		if (BendCCW)
		{
			inner *= -1;
		}

		// Rotates the target direction back by the elbow offset so the shoulder angle puts the
		// hand on the target.
		float A2 = x * ( upperlength + lowerlength * Mathf.Cos ( inner )) + y * ( lowerlength * Mathf.Sin( inner ));
		float B2 = y * ( upperlength + lowerlength * Mathf.Cos ( inner )) - x * ( lowerlength * Mathf.Sin( inner ));
		
		float dirU2 = Mathf.Atan2 (B2, A2);
		float angleU2 = dirU2 * Mathf.Rad2Deg;
		
		if( !float.IsNaN(angleU2) )
		{
			// Sets world rotation about Z only, so the bones are taken to lie along their local X
			// axis at zero rotation.
			Upper.rotation = Quaternion.Euler( new Vector3( 0, 0, angleU2 ) );
		}
		
		float angleL2 = ( inner + dirU2 ) * Mathf.Rad2Deg;
		
		if( !float.IsNaN(angleL2) )
		{
			Lower.rotation = Quaternion.Euler( new Vector3( 0, 0, angleL2 ) );
		}
	}

}
