/*
 * Each LateUpdate sizes uiWidget, and a BoxCollider on its object, to the on-screen size of
 * fitTarget's collider bounds. That size is optionally converted into uiWindow units and clamped.
 * fitTarget is set upright while the bounds are read and turned back afterwards.
 */
using UnityEngine;
using System;

/// <summary>
/// 根据目标物品的大小而自适应调整Widget的大小
/// 要求目标物品必须存在Collider
/// </summary>
public class FitDimension : MonoBehaviour {
	/// <summary>
	/// Log tag
	/// </summary>
	public const string LogTag = "FitDimension";

	public UIWidget uiWindow;
	public UIWidget uiWidget;

	/// <summary>
	/// 调整的目标物品
	/// </summary>
	public Transform fitTarget;

	/// <summary>
	/// main camera
	/// </summary>
	public Camera mainCamera;

	public bool fitLimit = true;
	public int minWidth = 300;
	public int minHeight = 300;
	public int maxWidth = 800;
	public int maxHeight = 800;

	void Start () {
		if (uiWidget == null) {
			uiWidget = this.GetComponent<UIWidget> ();
		}

		if (mainCamera == null) {
			mainCamera = Camera.main;
		}
	}
	
	void Update () {
	}

	void LateUpdate () {
		if (fitTarget == null || uiWidget == null) {
			return;
		}

		if (fitTarget.GetComponent<Collider> () == null) {
			return;
		}

		// A zeroed rotation makes the bounds match the object's unrotated extents.
		Quaternion saveRotate = fitTarget.rotation;
		fitTarget.rotation = Quaternion.Euler (Vector3.zero);
		
		Vector3 fitSize = fitTarget.GetComponent<Collider> ().bounds.size;
		// get the screen size by pixels
		fitSize = U3DUtils.WorldToScreenSize(mainCamera, fitSize);
		
		float targetWidth;
		float targetHeight;
		
		if (uiWindow == null) {
			targetWidth = fitSize.x;
			targetHeight = fitSize.y;
		} else {
			// convent window pixels to normalized pixels
			targetWidth = fitSize.x*uiWindow.width/Screen.width;
			// Example for the width: 540 screen pixels, window width 1280 and screen width 1920
			// give 360.
			targetHeight = fitSize.y*uiWindow.height/Screen.height;
		}
		
		if (fitLimit) {
			// The min bound is applied first and then the max, so if minWidth exceeds maxWidth the
			// max wins.
			targetWidth = Mathf.Max (minWidth, targetWidth);
			targetWidth = Mathf.Min (maxWidth, targetWidth);

			targetHeight = Mathf.Max (minHeight, targetHeight);
			targetHeight = Mathf.Min (maxHeight, targetHeight);
		}

		// Convert.ToInt32 rounds to the nearest integer, with halves going to even.
		uiWidget.width = System.Convert.ToInt32 (targetWidth);
		uiWidget.height = System.Convert.ToInt32 (targetHeight);
		
		BoxCollider boxCollider = uiWidget.gameObject.GetComponent<BoxCollider> ();
		if (boxCollider == null) {
			boxCollider = uiWidget.gameObject.AddComponent<BoxCollider> ();
		}

		boxCollider.center = Vector3.zero;

		// The collider takes the unrounded size.
		boxCollider.size = new Vector2(targetWidth, targetHeight);
		
		fitTarget.rotation = saveRotate;
	}
}
