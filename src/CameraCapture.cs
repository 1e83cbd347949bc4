/*
 * Each LateUpdate renders captureTargetCamera into a render texture and shows it as target's main
 * texture; without a camera it does nothing.
 */
using UnityEngine;

public class CameraCapture : MonoBehaviour {

	public Camera captureTargetCamera;

	public RenderTexture captureRenderTexture;

	public Transform target;

	void Start () {
	}

	void Update () {
	}

	private void LateUpdate () {
		if (captureTargetCamera == null) {
			return;
		}

		if (captureRenderTexture == null) {
			// Created once, at the screen size of that moment, with a 24-bit depth buffer.
			captureRenderTexture = new RenderTexture (Screen.width, Screen.height, 24);
			captureRenderTexture.antiAliasing = 8;
			captureRenderTexture.filterMode = FilterMode.Point;
		}

		captureTargetCamera.targetTexture = captureRenderTexture;
		captureTargetCamera.Render ();

		if (target != null) {
			target.GetComponent<Renderer>().material.mainTexture = captureRenderTexture;
		}
	}
}
