/*
 * Lets the user paint into a texture shown on this object's mesh. Start builds a hidden camera
 * that sees only a brush sphere on its own layer and renders into targetTexture, which the mesh
 * materials sample, then scales the object to fill the screen. Each Update brings the brush size,
 * layers and materials in line with state. While a touch or the left mouse button is held, it
 * moves the brush under the pointer and renders again without clearing, so strokes build up in the
 * texture.
 */
using UnityEngine;

public class ErasureController : MonoBehaviour 
{
	public const string TAG = "Erasure";

	public const float MinBrushSize = 0.01f;

	public const float MaxBrushSize = 0.1f;

	public Camera touchCamera;

	public int brushLayer;

	public string CameraLayerName;

	private Camera erasureCamera;

	private GameObject brush;

	public GameObject brushEditorImage;

	public GameObject brushRemoveImage;

	public RenderTexture targetTexture;

	private MeshRenderer meshRenderer;

    public enum State
    {
        NORMAL,
        EDITOR,
        REMOVE
    }

    public float brushSize = 0.05f;

	public Material editorMat;

	public Material normalMat;

	public Material brushMat;

    private Color EditorColor = Color.green;
	
	/// <summary>
	/// Written into normalMat.renderQueue every frame, so a change in the Inspector takes effect at
	/// once.
	/// </summary>
	public int renderQueue = 3100;
	
	public Material[] normalMats = new Material[1];
	
	public Material[] editorMats = new Material[2];
	
	public State state;
	// Use this for initialization
	void Start () {
		if (touchCamera == null) 
		{
			touchCamera = Camera.main;
		}

		// Needs a layer named "Erasure"; the camera's culling mask and the brush both use this
		// index.
		brushLayer = LayerMask.NameToLayer(TAG);

		meshRenderer = GetComponent<MeshRenderer>();

		GameObject go = new GameObject("ErasureCamera");

		erasureCamera = go.AddComponent<Camera>();

		erasureCamera.CopyFrom(touchCamera);

		erasureCamera.transform.parent = transform;

		erasureCamera.transform.localPosition = Vector3.zero;

		// Turns the camera to face along this object's local down axis.
		erasureCamera.transform.localRotation = Quaternion.Euler(new Vector3(90,180,0));

		erasureCamera.cullingMask = 1 << brushLayer;

		erasureCamera.clearFlags = CameraClearFlags.SolidColor;

		// Transparent black, so unpainted texels keep alpha zero after the first clear.
		erasureCamera.backgroundColor = new Color(0,0,0,0);

		if (null == targetTexture) 
		{
			targetTexture = new RenderTexture(512,512,24);
		}

		erasureCamera.targetTexture = targetTexture;

		// Disabled so it draws only when Render is called by hand in Update, once per input frame.
		erasureCamera.enabled = false;

		brush = GameObject.CreatePrimitive(PrimitiveType.Sphere);

		brush.transform.localScale = new Vector3(brushSize,brushSize,brushSize);

		// Parks the brush far off so it stays out of view until the first input moves it.
		brush.transform.position = new Vector3(1000,1000,0);

		DontDestroyOnLoad (brush);

		if (brushEditorImage != null) 
		{
			brushEditorImage.transform.localScale = brush.transform.localScale;
			
			brushEditorImage.transform.position = Vector3.zero;
		}

		if (brushRemoveImage != null) 
		{
			brushRemoveImage.transform.localScale = brush.transform.localScale;
			
			brushRemoveImage.transform.position = Vector3.zero;
		}

		brushMat = new Material (Shader.Find ("Pan"));

		brushMat.color = Color.blue;

		brush.layer = brushLayer;

		brush.GetComponent<Renderer> ().material = brushMat;

		meshRenderer.material.mainTexture = targetTexture;

		editorMat = new Material (Shader.Find ("Particles/Additive"));

		editorMat.color = EditorColor;

		editorMat.mainTexture = targetTexture;

		normalMat = new Material (Shader.Find ("Mark"));

		normalMat.mainTexture = targetTexture;

		// EDITOR and REMOVE give the mesh both materials; NORMAL uses only normalMat.
		editorMats [0] = editorMat;

		editorMats [1] = normalMat;

		normalMats [0] = normalMat;

		Vector2 size = U3DUtils.ScreenToWorldSize (Camera.main, new Vector2 (Screen.width, Screen.height),0);

		// Ratio of the screen's world size to the collider's bounds; e.g. a 10×6 screen over 5×3
		// bounds gives 2 and 2.
		float newScaleX = size.x / GetComponent<Collider>().bounds.size.x;
		float newScaleZ = size.y / GetComponent<Collider>().bounds.size.y;

		Transform parent = transform.parent;

		// Detached, localScale acts as a world scale; reassigning the parent keeps that world
		// scale.
		transform.parent = null;

		transform.localScale = new Vector3 (transform.lossyScale.x * newScaleX, transform.lossyScale.y, transform.lossyScale.z * newScaleZ);

		transform.parent = parent;

		LogUtil.Log (TAG, "all ok");
	}

	void OnDestroy()
	{
		// The brush survives scene loads, so it has to be destroyed together with this controller.
		GameObject.Destroy (brush);
	}

	/// <summary>
	/// Cleared by the first Render in Update, which uses the SolidColor clear set in Start.
	/// </summary>
	bool firstRender = true;
	// Update is called once per frame
	void Update () {
		if (touchCamera == null) 
		{
			touchCamera = Camera.main;
		}

		if (touchCamera == null) 
		{
			return;
		}

		normalMat.renderQueue = renderQueue;

		if (!string.IsNullOrEmpty(CameraLayerName))
			U3DUtils.SetLayerRecursively (transform, CameraLayerName);

		brush.transform.localScale = new Vector3 (brushSize, brushSize, brushSize);
	

		if (brushEditorImage != null) 
		{
			U3DUtils.SetLayerRecursively(brushEditorImage.transform,Consts.LayerName_UI);

			brushEditorImage.transform.localScale = brush.transform.localScale;
		}

		if (brushRemoveImage != null) 
		{

			U3DUtils.SetLayerRecursively(brushRemoveImage.transform,Consts.LayerName_UI);

			brushRemoveImage.transform.localScale = brush.transform.localScale;
		}

		brush.layer = brushLayer;

		// Orthographic size follows the parent's x scale, so this object must have a parent here.
		erasureCamera.orthographicSize = transform.parent.localScale.x;

		// The brush color sets what a stroke writes: EditorColor while editing, black in REMOVE
		// drawn over earlier strokes.
		switch (state) {
		case State.NORMAL:
				meshRenderer.materials = normalMats;
				GetComponent<Collider> ().enabled = false;
 			brush.SetActive(false);

				if (brushEditorImage != null) 
					brushEditorImage.SetActive (false);

				if (brushRemoveImage != null) 
					brushRemoveImage.SetActive (false);
				break;
			case State.EDITOR:
				meshRenderer.materials = editorMats;
				brushMat.color = EditorColor;
				GetComponent<Collider> ().enabled = true;
				brush.SetActive(true);
				if (brushEditorImage != null) 
					brushEditorImage.SetActive (true);

				if (brushRemoveImage != null) 
					brushRemoveImage.SetActive (false);
				break;
			case State.REMOVE:
				meshRenderer.materials = editorMats;
				brushMat.color = Color.black;
				GetComponent<Collider> ().enabled = true;
				brush.SetActive(true);
				if (brushEditorImage != null) 
					brushEditorImage.SetActive (false);

				if (brushRemoveImage != null) 
					brushRemoveImage.SetActive (true);
				break;
		}

		float cameraAspect = touchCamera.aspect;

		// Keeps the erasure camera's projection matching the touch camera, so the brush maps to
		// the region under the pointer.
		if (cameraAspect != erasureCamera.aspect) 
		{
			erasureCamera.aspect = cameraAspect;
		}

		if (firstRender) 
		{
			erasureCamera.Render();
			firstRender = false;
		}

		if (state == State.NORMAL) 
		{
			return;
		}

		// A single touch is handled first; otherwise the held left mouse button drives the brush.
		if (Input.touchCount == 1 )
        {
            Touch cTouch = Input.GetTouch(0);
			
			Vector3 worldPos = touchCamera.ScreenToWorldPoint(cTouch.position);

			Vector3 pos = new Vector3(worldPos.x, worldPos.y + 0.2f, worldPos.z);

			brush.transform.position = pos;

			if (brushEditorImage != null) 
			{
				brushEditorImage.transform.position = pos;
			}

			if (brushRemoveImage != null) 
			{
				brushRemoveImage.transform.position = pos;
			}
            
			if (firstRender) 
			{
				erasureCamera.clearFlags = CameraClearFlags.SolidColor;
				firstRender = false;
			}else
			{
				// Not clearing keeps every earlier stroke in targetTexture, so each Render adds
				// the brush at its new spot.
				erasureCamera.clearFlags = CameraClearFlags.Nothing;
			}

			erasureCamera.Render();
		}else if (Input.GetMouseButton (0)) {
			
			Vector3 worldPos = touchCamera.ScreenToWorldPoint(Input.mousePosition);

			Vector3 pos = new Vector3(worldPos.x, worldPos.y + 0.2f, worldPos.z);
			
			brush.transform.position = pos;

			if (brushEditorImage != null) 
			{
				brushEditorImage.transform.position = pos;
			}

			if (brushRemoveImage != null) 
			{
				brushRemoveImage.transform.position = pos;
			}

			if (firstRender) 
			{
				erasureCamera.clearFlags = CameraClearFlags.Skybox;

				firstRender = false;
			}else
			{
				erasureCamera.clearFlags = CameraClearFlags.Nothing;
			}
			
			// Same build-up as the touch branch, at the mouse position.
			erasureCamera.Render();
		}
	
	}
}
