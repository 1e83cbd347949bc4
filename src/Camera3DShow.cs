/*
 * Orbits this camera around target from touch or mouse drags, once Start3DShow has placed it.
 * Start3DShow sets the start position from cameraPositionOffsetFromTarget and stores the distance
 * plus the starting yaw and pitch. On each drag, Update rebuilds the camera from those two angles
 * at that fixed distance. With no drag, the target itself may spin instead.
 */
using UnityEngine;

public class Camera3DShow : MonoBehaviour {
	public Transform target;

	public Vector3 cameraPositionOffsetFromTarget = new Vector3 (0, 1, -1);

	public float xRotateSpeed = 10;
	public float yRotateSpeed = 10;

	public bool targetAutoRotate = true;
	public float autoRotateSpeed = 5;

	public bool xRotateLimited = false;
	public float xMinLimit = -90;
	public float xMaxLimit = 90;

	public bool yRotateLimited = true;
	public float yMinLimit = -20;
	public float yMaxLimit = 80;

	private bool showStarted = false;

	
	/// <summary>
	/// Log tags
	/// </summary>
	public string LogTag{
		get{
			return this.GetType().Name;
		}
	}

	public void Start3DShow() {
		if (target == null) {
			return;
		}

		LogUtil.Log (LogTag, "Start3DShow...");

		showStarted = true;
		
		this.transform.position = target.position + cameraPositionOffsetFromTarget;
		this.transform.LookAt (target);

		// 设置相机和目的物体的距离
		distance = Vector3.Distance (this.transform.position, target.position);
		
		// 初始化旋转角度
		Vector2 angle = this.transform.eulerAngles;
		// Yaw comes from the Euler y and pitch from the Euler x, both as Unity reports them in
		// 0–360 degrees.
		xRotated = angle.y;
		yRotated = angle.x;
	}
		
	private float distance = 0;
	
	private float xRotated = 0;
	private float yRotated = 0;

	void Update () {
		if (target == null || !showStarted)
			return;

		// rotate by touch 
		if (Input.touchCount == 1) {
			// This branch returns afterwards, so neither the mouse nor auto-rotate runs that
			// frame. Two or more touches fall through to auto-rotate, because the mouse path needs
			// zero touches.
			Touch touch = Input.GetTouch (0);
			switch (touch.phase) {
			// Only moves rotate. Touch deltas are halved compared with the mouse path, and other
			// phases change nothing.
			case TouchPhase.Moved:
				// 根据触摸点的移动来计算旋转的角度
				xRotated += touch.deltaPosition.x * this.xRotateSpeed * 0.5f;
				yRotated -= touch.deltaPosition.y * this.yRotateSpeed * 0.5f;

				if(this.xRotateLimited){
					xRotated = ClampAngle (xRotated, xMinLimit, xMaxLimit);
				}

				if(this.yRotateLimited){
					yRotated = ClampAngle (yRotated, yMinLimit, yMaxLimit);
				}
				
				// 计算旋转的角度的四元数
				// 用欧拉角来转化为四元数，这样比较方便修改xRotated和yRotated
				Quaternion rotation = Quaternion.Euler (yRotated, xRotated, 0);
				
				// 根据旋转的角度来计算在目标的Z轴上距离distance的点的坐标
				Vector3 newTransPos = rotation * new Vector3 (0.0f, 0.0f, -distance) + target.position;
				
				this.transform.rotation = rotation;
				this.transform.position = newTransPos;

				break;
			default:
				break;
			}

			return;
		}


		// rotate by mouse
		if (Input.touchCount == 0 && Input.GetMouseButton (0)) {
			// 获取鼠标移动
			float x = Input.GetAxis ("Mouse X");
			float y = Input.GetAxis ("Mouse Y");
			
			xRotated += x * this.xRotateSpeed;
			yRotated -= y * this.yRotateSpeed;

			if(this.xRotateLimited){
				xRotated = ClampAngle (xRotated, xMinLimit, xMaxLimit);
			}

			if(this.yRotateLimited){
				yRotated = ClampAngle (yRotated, yMinLimit, yMaxLimit);
			}
			
			Quaternion rotation = Quaternion.Euler (yRotated, xRotated, 0);
			// The camera sits distance units along the rotated -Z axis from the target, so it
			// keeps facing the target.
			Vector3 newTransPos = rotation * new Vector3 (0.0f, 0.0f, -distance) + target.position;
			
			this.transform.rotation = rotation;
			this.transform.position = newTransPos;
			
			return;
		}

		if (targetAutoRotate) {
			// Runs once a frame, with the touch it read, so autoRotateSpeed is degrees per second.
			target.Rotate (Vector3.up, autoRotateSpeed * Time.deltaTime);
		}
    }

	void LateUpdate () {

	}

	/// <summary>
	/// Shifts by 360 once when the angle is beyond ±360, then clamps. Example: 370 with limits
	/// -20..80 becomes 10.
	/// </summary>
	float ClampAngle (float angle, float min, float max) {
		if (angle < -360)
			angle += 360;
		if (angle > 360)
			angle -= 360;
		return Mathf.Clamp (angle, min, max);
	}
}
