using UnityEngine;

/// <summary>
/// this script attach on model camera.
/// </summary>
public class HDRCamera : MonoBehaviour {
	public const string TAG = "HDRCamera";
	public Material hdrMat;
	public RenderTexture hdrTex;

	public Camera innerCamera;
	public RenderTexture innerTex;
	public HDRCameraResult hcr;

	public Material renderMat;

	void Start(){
		if (hdrMat == null) {
			hdrMat = new Material(Shader.Find("HDR/Diffuse"));
		}

		if (renderMat == null) {
			renderMat = new Material(Shader.Find("Custom/Clip"));
		}
	}

	/// <summary>
	/// Renders layer "Model" each frame by hand into innerTex; OnRenderImage then lays that over
	/// the main image.
	/// </summary>
	void Update(){
		//lazy init inner camera
		if (innerCamera == null) {
			GameObject go = new GameObject("Camera", new System.Type[]{typeof(Camera)});
			innerCamera = go.GetComponent<Camera>();
			innerCamera.CopyFrom(GetComponent<Camera>());
			innerCamera.clearFlags = CameraClearFlags.SolidColor;
			// Clears to transparent black so that only model pixels have alpha when the overlay is
			// blended.
			innerCamera.backgroundColor = new Color(0, 0, 0, 0);
			innerCamera.cullingMask = 1 << LayerMask.NameToLayer(Consts.LayerName_Model);
			innerCamera.transform.parent = transform;
			innerCamera.transform.localScale = Vector3.one;
			innerCamera.enabled = false;
			hcr = go.AddComponent<HDRCameraResult>();
		}

		hcr.mat = hdrMat;

		//lazy init inner texture.
		if (innerTex == null) {
			// innerTex is made once at the screen size at that moment and is not resized if the
			// screen changes later.
			innerTex = new RenderTexture(Screen.width, Screen.height, 32);
		}

		innerCamera.targetTexture = innerTex;
		innerCamera.Render();
	}

	/// <summary>
	/// for the second main camera.
	/// </summary>
	/// <param name="src">Source.</param>
	/// <param name="dest">Destination.</param>
	void OnRenderImage(RenderTexture src, RenderTexture dest){
		if (innerTex != null && renderMat != null) {
			// Copies the scene first, then blends the model layer over it with renderMat; when
			// either one is missing, dest is never written.
			Graphics.Blit (src, dest);
			Graphics.Blit (innerTex, dest, renderMat);
		}
	}

	/// <summary>
	/// for the inner camera(main camera attached to this camera).
	/// </summary>
	/// <param name="tex">Tex.</param>
	public void NotifyHDRTexture(RenderTexture tex){
		LogUtil.Log (TAG, "NotifyHDRTexture: "+tex);
		hdrTex = tex;
		// Stored as a static so every HDRCameraResult reads this texture.
		HDRCameraResult.light = tex;
	}
}
