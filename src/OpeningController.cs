/*
 * Logs screen size, caps Unity's cache, then polls each LateUpdate until PlatformMessageHandler
 * exists and notifies native once.
 */
using UnityEngine;

public class OpeningController : MonoBehaviour {

	public const string TAG = "OpeningController";

	void Start () {
		LogUtil.Log(TAG, "start");
		
		LogUtil.Log(TAG, "ScreenSize=" + Screen.width + "x" + Screen.height);
		
		Caching.maximumAvailableDiskSpace = 1024l * 1024l * 200l; // 200 MB
	}
	
	/// <summary>
	/// Static, so a reloaded scene does not send the report again.
	/// </summary>
	private static bool mFirstStart = true;
	
	void LateUpdate () {
		if (mFirstStart && PlatformMessageHandler.instance != null) {
			LogUtil.Log(TAG, "PlatformMessageHandler has instantiated, call start main activity");
			mFirstStart = false;
			PlatformMessageHandler.instance.CallOnUnityStarted();
		}
	}
	
}
