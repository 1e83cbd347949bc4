using UnityEngine;

/// <summary>
/// this script attach on model camera.
/// </summary>
public class HDRCameraResult : MonoBehaviour {
	public static RenderTexture light = null;

	public Material mat;

	void Start(){

	}

	/// <summary>
	/// When no light texture is set, nothing is blitted into dest.
	/// </summary>
	void OnRenderImage(RenderTexture src, RenderTexture dest){
		if (light != null) {
			mat.mainTexture = src;
			mat.SetTexture ("_HDR", light);
			Graphics.Blit (src, dest, mat);
		}
	}
}
