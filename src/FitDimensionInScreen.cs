/*
 * Once, at Start, stretches fitTarget (by default this object) so its collider bounds span the
 * camera's world-space view of the screen. x and y are scaled separately and z is left unchanged.
 */
using UnityEngine;

/// <summary>
/// 根据屏幕的大小而缩放目标物品，使其铺满屏幕
/// 要求目标物品必须存在Collider
/// </summary>
public class FitDimensionInScreen : MonoBehaviour {
	/// <summary>
	/// Log tag
	/// </summary>
	public const string LogTag = "FitDimension";
		
	/// <summary>
	/// 调整的目标物品
	/// </summary>
	public Transform fitTarget;
	
	/// <summary>
	/// main camera
	/// </summary>
	public Camera mainCamera;
	
	void Start () {
		if (fitTarget == null) {
			fitTarget = this.transform;
		}
		
		if (mainCamera == null) {
			mainCamera = Camera.main;
		}
		
		if (fitTarget == null || mainCamera == null) {
			return;
		}
		
		if (fitTarget.GetComponent<Collider> () == null) {
			return;
		}
		
		Vector2 worldSize = U3DUtils.ScreenToWorldSize (mainCamera, new Vector2 (Screen.width, Screen.height), 0);
		Vector3 fitSize = fitTarget.GetComponent<Collider> ().bounds.size;

		float scale_x = worldSize.x/fitSize.x;
		float scale_y = worldSize.y/fitSize.y;
		
		Transform saveParent = fitTarget.parent;
		fitTarget.parent = null;
		// Detached from the parent so that localScale is world scale. Example: world width 10,
		// bounds 5 and lossy x 2 give 4.
		fitTarget.localScale = new Vector3 (fitTarget.lossyScale.x * scale_x, fitTarget.lossyScale.y * scale_y, fitTarget.lossyScale.z);
		fitTarget.parent = saveParent;
	}
	
	void Update () {
	}
	
	void LateUpdate () {

	}
}
