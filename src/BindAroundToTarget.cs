/*
 * Makes this object orbit bindTarget in one chosen plane, by however far the target has turned
 * since Reset stored its rotation. Each LateUpdate it clears its own rotation and moves to the
 * target's position plus positionOffset in that plane, keeping its third coordinate. It then
 * swings around the target about the plane's normal.
 */
using UnityEngine;

public class BindAroundToTarget : MonoBehaviour {
	public const string LogTag = "BindAroundToTarget";

	public Transform bindTarget;

	public Vector3 bindTargetInitRotation = Vector3.zero;

	public Vector2 positionOffset = Vector2.zero;

	public bool bindAround = false;
	public float aroundAngle = 0;
	public bool followRotate = false;

	public enum Plane2D{XY,XZ,YZ};
	public Plane2D plane2D;

	public bool reverse = false;

	void Start () {
	}

	/// <summary>
	/// Stores the zero point for the rotation delta in LateUpdate; without a bindTarget the old
	/// value stays.
	/// </summary>
	public void Reset () {
		// get the init rotation
		if (bindTarget != null) {
			bindTargetInitRotation = bindTarget.rotation.eulerAngles;
		}
	}
	
	void Update () {
	}

	void LateUpdate () {
		if (bindTarget == null) {
			return;
		}

		if (!bindAround) {
			return;
		}
		
		// This is a per-axis Euler delta in degrees, and only the axis normal to plane2D is used.
		// Example in XY without reverse, with positionOffset (1,0): a 90° z turn since Reset
		// leaves this object at the target plus (0,1).
		Vector3 targetRotation = bindTarget.rotation.eulerAngles - bindTargetInitRotation;
		this.transform.rotation = Quaternion.Euler (Vector3.zero);

		//Plane2D
		switch (plane2D) {
		case Plane2D.XY:
			this.transform.position = new Vector3 (bindTarget.position.x + positionOffset.x, bindTarget.position.y + positionOffset.y, this.transform.position.z);
			// reverse flips the orbit direction, and only in the XY plane.
			if(!reverse)
				this.transform.RotateAround(bindTarget.position, Vector3.forward, targetRotation.z);
			else
				this.transform.RotateAround(bindTarget.position, Vector3.back, targetRotation.z);
			break;
		case Plane2D.XZ:
			this.transform.position = new Vector3 (bindTarget.position.x + positionOffset.x, this.transform.position.y, bindTarget.position.z + positionOffset.y);
			this.transform.RotateAround (bindTarget.position, Vector3.up, targetRotation.y);
			break;
		case Plane2D.YZ:
			this.transform.position = new Vector3 (this.transform.position.x, bindTarget.position.y + positionOffset.x, bindTarget.position.z + positionOffset.y);
			this.transform.RotateAround (bindTarget.position, Vector3.right, targetRotation.x);
			break;
		}

		// RotateAround also turned this object, so this undoes that turn unless followRotate is
		// set.
		if (!followRotate) {
			this.transform.rotation = Quaternion.Euler (Vector3.zero);
		}
	}
}
