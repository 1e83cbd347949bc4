using UnityEngine;

public class WaitingController : MonoBehaviour {

	public const string LogTag = "Waiting";
	// Use this for initialization
	void Start () {
		LogUtil.Log (LogTag, "loadedLevelName: "+Application.loadedLevelName);
		// Skips the notification when no message handler instance exists, so the scene can also
		// start standalone.
		if (PlatformMessageHandler.instance != null) {
			PlatformMessageHandler.instance.CallOnSceneStarted(Application.loadedLevelName);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void onButtonClick() {
		PlatformMessageHandler.EnterTryonScene ();
	}
}
