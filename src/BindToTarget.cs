/*
 * Copies chosen axes of scale, position and rotation from target transforms onto this object every
 * LateUpdate, in that order. Each of the three parts uses its own target when set and falls back
 * to bindTarget; it skips itself when both are null. An axis is copied when its own flag, the
 * part's whole flag or bindAsParent is set. The new value is written only when a copied axis
 * differs from the current one by more than Mathf.Approximately allows.
 */
using UnityEngine;

public class BindToTarget : MonoBehaviour {
	public const string TAG = "BindToTarget";
	public Transform bindTarget;
	
	public Transform bindScaleTarget;
	public bool bindToLocalScale;
	public bool bindXScale;
	public bool bindYScale;
	public bool bindZScale;
	public bool bindScale;
	/// <summary>
	/// Per-axis multiplier applied to the scale target's world scale.
	/// </summary>
	public Vector3 scaleRadio = Vector3.one;

	public enum BindValueTo{NONE,X,Y,Z};
	public BindValueTo bindScaleValueTo = BindValueTo.NONE;

	/// <summary>
	/// The target's world scale at which positionOffset applies unscaled. Each component is divided
	/// by, so it must be non-zero.
	/// </summary>
	public Vector3 targetInitLossyScale = Vector3.one;

	public Transform bindPositionTarget;
	public bool bindXPosition;
	public bool bindYPosition;
	public bool bindZPosition;
	public bool bindPosition;
	public Vector3 positionOffset = Vector3.zero;

	public Transform bindRotationTarget;
	public bool bindXRotation;
	public bool bindYRotation;
	public bool bindZRotation;
	public bool bindRotation;
	public Vector3 rotateOffset = Vector3.zero;

	/// <summary>
	/// Turns on every scale, position and rotation axis at once.
	/// </summary>
	public bool bindAsParent = false;

	void Start () {
	}

	void LateUpdate () {
		// bind scale
		Transform scaleTarget = bindScaleTarget;
		if (scaleTarget == null) {
			scaleTarget = bindTarget;
		}

		if (scaleTarget != null) {
			// do Scale binding
			float toScaleX;
			float toScaleY;
			float toScaleZ;
			// Unbound axes keep this starting value. With bindToLocalScale they carry the local
			// values, which are then written as world scale because the write below happens with
			// no parent.
			if(!bindToLocalScale) {
				toScaleX = this.transform.lossyScale.x;
				toScaleY = this.transform.lossyScale.y;
				toScaleZ = this.transform.lossyScale.z;
			} else {
				toScaleX = this.transform.localScale.x;
				toScaleY = this.transform.localScale.y;
				toScaleZ = this.transform.localScale.z;
			}

			// Example with Y: a start of (1,2,3) becomes (2,2,2) before any bound axes are
			// replaced.
			switch(bindScaleValueTo) {
			case BindValueTo.X:
				toScaleY = toScaleX;
				toScaleZ = toScaleX;
				break;
			case BindValueTo.Y:
				toScaleX = toScaleY;
				toScaleZ = toScaleY;
				break;
			case BindValueTo.Z:
				toScaleX = toScaleZ;
				toScaleY = toScaleZ;
				break;
			}
			
			bool scaleChanged = false;
			
			if (bindXScale || bindScale || bindAsParent) {
				float fromScaleX = scaleTarget.lossyScale.x * scaleRadio.x;
				if (!Mathf.Approximately (toScaleX, fromScaleX)) {
					toScaleX = fromScaleX;
					scaleChanged = true;
				}
			}

			if (bindYScale || bindScale || bindAsParent) {
				float fromScaleY = scaleTarget.lossyScale.y * scaleRadio.y;
				if (!Mathf.Approximately (toScaleY, fromScaleY)) {
					toScaleY = fromScaleY;
					scaleChanged = true;
				}
			}
			
			if (bindZScale || bindScale || bindAsParent) {
				float fromScaleZ = scaleTarget.lossyScale.z * scaleRadio.z;
				if (!Mathf.Approximately (toScaleZ, fromScaleZ)) {
					toScaleZ = fromScaleZ;
					scaleChanged = true;
				}
			}

			// With the parent detached, localScale equals world scale, so the computed values land
			// as lossy scale. Reassigning parent keeps that world scale and adjusts localScale to
			// suit.
			if (scaleChanged) {
				Transform parentTransform = this.transform.parent;
				this.transform.parent = null;
				this.transform.localScale = new Vector3 (toScaleX, toScaleY, toScaleZ);
				this.transform.parent = parentTransform;
			}
		}

		// bind position
		Transform positionTarget = bindPositionTarget;
		if (positionTarget == null) {
			positionTarget = bindTarget;
		}

		if (positionTarget != null) {
			// Axes that are not bound keep this object's own world coordinates.
			float toPositionX = this.transform.position.x;
			float toPositionY = this.transform.position.y;
			float toPositionZ = this.transform.position.z;
			
			bool positionChanged = false;

			if (bindXPosition || bindPosition || bindAsParent) {
				// The offset grows with the target: offset x 2, target lossy x 3 and initial 1.5
				// give 2 × 3 / 1.5 = 4 units from the target.
				float fromPositionX = positionTarget.transform.position.x + positionOffset.x * positionTarget.lossyScale.x / targetInitLossyScale.x;
				if (!Mathf.Approximately (toPositionX, fromPositionX)) {
					toPositionX = fromPositionX;
					positionChanged = true;
				}
			}
			
			if (bindYPosition || bindPosition || bindAsParent) {
				float fromPositionY = positionTarget.transform.position.y + positionOffset.y * positionTarget.lossyScale.y / targetInitLossyScale.y;
				if (!Mathf.Approximately (toPositionY, fromPositionY)) {
					toPositionY = fromPositionY;
					positionChanged = true;
				}
			}
			
			if (bindZPosition || bindPosition || bindAsParent) {
				float fromPositionZ = positionTarget.transform.position.z + positionOffset.z * positionTarget.lossyScale.z / targetInitLossyScale.z;
				if (!Mathf.Approximately (toPositionZ, fromPositionZ)) {
					toPositionZ = fromPositionZ;
					positionChanged = true;
				}
			}

			if (positionChanged) {
				this.transform.position = new Vector3 (toPositionX, toPositionY, toPositionZ);
			}
		}
 

		// bind rotate
		Transform rotationTarget = bindRotationTarget;
		if (rotationTarget == null) {
			rotationTarget = bindTarget;
		}

		if (rotationTarget != null) {
			// Unbound axes keep this object's current Euler angles, which Unity reports in the
			// 0–360 range.
			float toRotationX = this.transform.rotation.eulerAngles.x;
			float toRotationY = this.transform.rotation.eulerAngles.y;
			float toRotationZ = this.transform.rotation.eulerAngles.z;

			bool rotationChanged = false;

			if (bindXRotation || bindRotation || bindAsParent) {
				// No wrapping is applied, so an offset can push the sum past 360; Quaternion.Euler
				// accepts such angles.
				float fromRotationX = rotationTarget.transform.eulerAngles.x + rotateOffset.x;
				if (!Mathf.Approximately (toRotationX, fromRotationX)) {
					toRotationX = fromRotationX;
					rotationChanged = true;
				}
			}
			
			if (bindYRotation || bindRotation || bindAsParent) {
				float fromRotationY = rotationTarget.transform.eulerAngles.y + rotateOffset.y;
				if (!Mathf.Approximately (toRotationY, fromRotationY)) {
					toRotationY = fromRotationY;
					rotationChanged = true;
				}
			}
			
			if (bindZRotation || bindRotation || bindAsParent) {
				float fromRotationZ = rotationTarget.transform.eulerAngles.z + rotateOffset.z;
				if (!Mathf.Approximately (toRotationZ, fromRotationZ)) {
					toRotationZ = fromRotationZ;
					rotationChanged = true;
				}
			}

			if (rotationChanged) {
				// All three angles, bound and unbound, are rebuilt into one rotation through
				// Quaternion.Euler.
				this.transform.rotation = Quaternion.Euler (toRotationX, toRotationY, toRotationZ);
			}
		}
	}

	/// <summary>
	/// Returns every field to its declared default and clears all targets, so LateUpdate does
	/// nothing until new targets are assigned.
	/// </summary>
	public void Reset(){
		bindTarget = null;
		
		bindScaleTarget = null;
		
		bindToLocalScale = false;
		bindXScale = false;
		bindYScale = false;
		bindZScale = false;
		bindScale = false;
		scaleRadio = Vector3.one;
		
		bindScaleValueTo = BindValueTo.NONE;
		
		bindPositionTarget = null;

		targetInitLossyScale = Vector3.one;

		bindXPosition = false;
		bindYPosition = false;
		bindZPosition = false;
		bindPosition = false;
		positionOffset = Vector3.zero;
		
		bindRotationTarget = null;
		
		bindXRotation = false;
		bindYRotation = false;
		bindZRotation = false;
		bindRotation = false;
		rotateOffset = Vector3.zero;
		
		bindAsParent = false;
	}
}
