/*
 * Draws the ring over the main camera's image so that a fitted, invisible finger model hides the
 * parts of the ring behind it. Start scales a finger prefab so its border markers span the same
 * distance as the ring's, parents it to the ring, and creates a hidden ghost camera and render
 * textures. Each Update re-renders the occluded ring with that camera, for the screen and again
 * for a shadow plane. The main camera's CameraRenderObserver then calls onRenderImage, which blits
 * the result onto the output. OnDestroy releases these objects and unsubscribes.
 */
using UnityEngine;

public class RingRenderScript : MonoBehaviour{
	public const string LogTag = "RingRenderScript";
	public string defaultLayerName = Consts.LayerName_Default;
	public string fingerLayerName = Consts.LayerName_Invisible;
	public string ringLayerName = Consts.LayerName_Model;
	public GameObject ring;
	public GameObject finger;
	public Material additiveMaterial;
	public GameObject shadowPlane;
	
	public Camera mGhostCamera;
	public RenderTexture mRenderTexture1;
	public RenderTexture mRenderTexture2;
	public RenderTexture mShadowRender1;
	public RenderTexture mShadowRender2;
	
	void Start (){
		if (ring == null) {
			ring = gameObject;
		}
		
		Transform leftBorder = U3DUtils.FindChildRecursivelyEqualsName (ring.transform, "leftBorder");
		Transform rightBorder = U3DUtils.FindChildRecursivelyEqualsName (ring.transform, "rightBorder");
		
		float ringDistance = Vector3.Distance (leftBorder.position, rightBorder.position);
		
		finger = Instantiate (Resources.Load("Prefabs/finger")) as GameObject;
		
		U3DUtils.SetLayerRecursively (finger.transform, fingerLayerName);
		// Scale is reset to one so the measured border gap is the prefab's own size and the ratio
		// below applies directly.
		finger.transform.localScale = Vector3.one;
		
		leftBorder = U3DUtils.FindChildRecursivelyEqualsName (finger.transform, "leftBorder");
		rightBorder = U3DUtils.FindChildRecursivelyEqualsName (finger.transform, "rightBorder");
		
		float fingerDistance = Vector3.Distance (leftBorder.position, rightBorder.position);
		
		// A ring whose borders are 2 units apart and a finger measuring 4 give 0.5, shrinking the
		// finger to the ring's size.
		float fingerAndRingRatio = ringDistance / fingerDistance;
		
		finger.transform.localScale = Vector3.one * fingerAndRingRatio;
		
		// Assigning parent keeps the world scale just set; local position and rotation are then
		// zeroed so the finger sits at the ring's origin, aligned with it.
		finger.transform.parent = ring.transform;
		
		finger.transform.localPosition = Vector3.zero;
		finger.transform.localRotation = Quaternion.Euler (Vector3.zero);
		
		if (additiveMaterial == null) {
			additiveMaterial = Instantiate (Resources.Load ("Materials/AdditiveMaterial")) as Material;
		}
		
		GameObject gcObj = new GameObject ("GhostCamera", typeof(Camera));
		mGhostCamera = gcObj.GetComponent<Camera> ();
		mGhostCamera.hideFlags = HideFlags.HideAndDontSave;
		// Disabled so it draws only through the explicit Render calls in Update; the hide flags
		// keep it out of the hierarchy and scene saving.
		mGhostCamera.enabled = false;
		mGhostCamera.gameObject.AddComponent<FlareLayer> ();
		
		mRenderTexture1 = new RenderTexture (Screen.width, Screen.height, 32);
		mRenderTexture2 = new RenderTexture (Screen.width, Screen.height, 32);
		
		mShadowRender1 = new RenderTexture (512, 512, 32);
		mShadowRender2 = new RenderTexture (512, 512, 32);
		
		CameraRenderObserver camRenderObserver = Camera.main.GetComponent<CameraRenderObserver> ();
		if (camRenderObserver == null) {
			camRenderObserver = Camera.main.gameObject.AddComponent<CameraRenderObserver> ();
		}
		// OnDestroy removes this handler again through the same main camera lookup.
		camRenderObserver.onRenderImageEvent += onRenderImage;
		
		shadowPlane = Instantiate (Resources.Load ("Prefabs/shadowPlane")) as GameObject;
		
	}
	
	void OnDestroy (){
		Destroy (finger);
		finger = null;
		
		Destroy (mGhostCamera.gameObject);
		mGhostCamera = null;
		
		Destroy (shadowPlane);
		shadowPlane = null;
		
		Destroy (additiveMaterial);
		additiveMaterial = null;
		
		
		Destroy (mRenderTexture1);
		mRenderTexture1 = null;
		Destroy (mRenderTexture2);
		mRenderTexture2 = null;
		
		Destroy (mShadowRender1);
		mShadowRender1 = null;
		
		Destroy (mShadowRender2);
		mShadowRender2 = null;
		
		if (Camera.main == null) {
			return;
		}

		CameraRenderObserver camRenderObserver = Camera.main.GetComponent<CameraRenderObserver> ();
		
		if (camRenderObserver != null) {
			camRenderObserver.onRenderImageEvent -= onRenderImage;
		}
	}
	
	void Update (){
		
		if (Camera.main == null || mGhostCamera == null){
			return;
		}
		
		int fingerLayer = LayerMask.NameToLayer (fingerLayerName);
		int ringLayer = LayerMask.NameToLayer (ringLayerName);
		
		mGhostCamera.CopyFrom (Camera.main);
		
		mGhostCamera.depth = Camera.main.depth + 1;
		mGhostCamera.targetTexture = mRenderTexture1;
		// Pass one draws only the finger layer, filling mRenderTexture1's depth buffer with the
		// finger's shape.
		mGhostCamera.cullingMask = 1 << fingerLayer;
		mGhostCamera.clearFlags = CameraClearFlags.SolidColor;
		mGhostCamera.backgroundColor = Color.clear;
		mGhostCamera.Render ();
		
		mGhostCamera.targetTexture = mRenderTexture2;
		mGhostCamera.cullingMask = 0;
		mGhostCamera.SetTargetBuffers (mRenderTexture2.colorBuffer, mRenderTexture2.depthBuffer);
		mGhostCamera.clearFlags = CameraClearFlags.SolidColor;
		mGhostCamera.backgroundColor = Color.clear;
		mGhostCamera.Render ();
		
		mGhostCamera.targetTexture = mRenderTexture2;
		mGhostCamera.cullingMask = 1 << ringLayer;
		// Pass three draws the ring into mRenderTexture2's cleared color buffer but depth-tests
		// against the finger depth from pass one without clearing, so ring parts behind the finger
		// are dropped; the finger's own color never reaches this buffer.
		mGhostCamera.SetTargetBuffers (mRenderTexture2.colorBuffer, mRenderTexture1.depthBuffer);
		mGhostCamera.clearFlags = CameraClearFlags.Nothing;
		mGhostCamera.Render ();
		
		
		// The shadow passes repeat the same three steps from the ring's position at 512x512; the
		// next Update's CopyFrom moves the camera back.
		mGhostCamera.transform.position = ring.transform.position;
		mGhostCamera.targetTexture = mShadowRender1;
		mGhostCamera.cullingMask = 1 << fingerLayer;
		mGhostCamera.clearFlags = CameraClearFlags.SolidColor;
		mGhostCamera.backgroundColor = Color.clear;
		mGhostCamera.Render ();
		
		mGhostCamera.targetTexture = mShadowRender2;
		mGhostCamera.cullingMask = 0;
		mGhostCamera.SetTargetBuffers (mShadowRender2.colorBuffer, mShadowRender2.depthBuffer);
		mGhostCamera.clearFlags = CameraClearFlags.SolidColor;
		mGhostCamera.backgroundColor = Color.clear;
		mGhostCamera.Render ();
		
		mGhostCamera.targetTexture = mShadowRender2;
		mGhostCamera.cullingMask = 1 << ringLayer;
		mGhostCamera.SetTargetBuffers (mShadowRender2.colorBuffer, mShadowRender1.depthBuffer);
		mGhostCamera.clearFlags = CameraClearFlags.Nothing;
		mGhostCamera.Render ();
		if (shadowPlane != null) {
			shadowPlane.GetComponent<Renderer> ().material.mainTexture = mShadowRender2;

			var x = ring.transform.position.x;
			// The plane follows the ring in x and sits 0.02 units below it, keeping its own z.
			var y = ring.transform.position.y - 0.02f;
			var z = shadowPlane.transform.position.z;
			shadowPlane.transform.position = new Vector3 (x, y, z);
		}
	}
	
	void onRenderImage (RenderTexture src, RenderTexture dest)
	{
		
		// Once OnDestroy has nulled these, a remaining callback returns without drawing.
		if (mRenderTexture2 == null || additiveMaterial == null) {
			return;
		}
		
		additiveMaterial.mainTexture = mRenderTexture2;
		
		float a = Time.realtimeSinceStartup;
		Graphics.Blit (mRenderTexture2, dest, additiveMaterial);
		a = Time.realtimeSinceStartup - a;
	}
}
