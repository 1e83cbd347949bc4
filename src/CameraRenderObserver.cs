using UnityEngine;

public class CameraRenderObserver : MonoBehaviour {
	/// <summary>
	/// Log tags
	/// </summary>
	public string LogTag{
		get{
			return this.GetType().Name;
		}
	}

	public delegate void onRenderImage(RenderTexture src, RenderTexture dest);
	public event onRenderImage onRenderImageEvent;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Unity calls this only on a Camera's GameObject. Nothing is copied here, so subscribers must
	/// write into dest themselves.
	/// </summary>
	void OnRenderImage (RenderTexture src, RenderTexture dest) {
		if (onRenderImageEvent != null) {
			onRenderImageEvent(src, dest);
		}
	}
}
