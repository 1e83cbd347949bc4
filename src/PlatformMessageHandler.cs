/*
 * Bridges Unity and the hosting Android activity in both directions. Each Call* method wraps
 * com.unity3d.player.UnityPlayer, reads its static currentActivity and invokes a Java method on it
 * by name, passing strings, numbers or booleans; a few return a string. Each Notify* method takes
 * one string from the native side and either switches scenes or forwards a command to
 * CombineTryonController.instance, dropping it when that is null, except that images and models
 * are queued in the controller's static collections. Commands carrying several values pack them
 * into one string separated by '@'. The static instance is set in Start and survives scene loads,
 * and OpeningController waits for it before its first call.
 */
using UnityEngine;
using System;
using System.Globalization;

public class PlatformMessageHandler : MonoBehaviour {

	public const string TAG = "PlatformMessageHandler";
	
	/// <summary>
	/// Set only in Start, so it is null until this component has started; OpeningController polls
	/// it in LateUpdate before making the first native call. A later Start on another copy would
	/// overwrite it.
	/// </summary>
	public static PlatformMessageHandler instance = null;	
	
	void Start () {
		instance = this;
		// Keeps this object alive across the Application.LoadLevel calls below, so instance still
		// points at a live component after a scene switch.
		DontDestroyOnLoad(instance);
	}
	
	void Update () {
	}
	
	/// <summary>
	/// Static, so a scene switch needs no handler instance; Application.LoadLevel replaces the
	/// current scene, destroying objects not marked DontDestroyOnLoad.
	/// </summary>
	public static void BackToWaiting() {
        LogUtil.Log(TAG, "BackToWaiting");
        Application.LoadLevel(Consts.Scene_Waiting);
	}

	public static void EnterTryonScene() {
        // Cleared before the load so that, until it is set again, Notify* commands see null: image
        // and model requests are then queued in the controller's static collections, and the rest
        // are dropped instead of reaching the old scene's controller.
        CombineTryonController.instance = null;
		Application.LoadLevel(Consts.Scene_CombineTryOn);
	}
	
	public static void Enter3DShowScene() {
        // Same clearing as in EnterTryonScene, so try-on commands are not sent to the controller
        // of the scene being left.
        CombineTryonController.instance = null;
		Application.LoadLevel(Consts.Scene_3DShow);
	}
	
	/// <summary>
	/// Template for every Call* method below: wrap the UnityPlayer class, read its static
	/// currentActivity field and invoke the named Java method on that activity; the using block
	/// disposes the class wrapper when the call returns. The Java method is matched at run time by
	/// its name and by the types of the arguments passed.
	/// </summary>
	public void CallShowLoadingIndicator() {
	    using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
	    {
	        AndroidJavaObject playerActivity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
	        playerActivity.Call("showLoadingIndicatorDialog");
	    }
	}
	
	/// <summary>
	/// Overload that passes a message string to the same Java method as the no-argument version, so
	/// the activity must offer both signatures.
	/// </summary>
	public void CallShowLoadingIndicator(string message) {
	    using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
	    {
	        AndroidJavaObject playerActivity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
	        playerActivity.Call("showLoadingIndicatorDialog", message);
	    }
	}
	
	/// <summary>
	/// Calls showLoadingIndicator, a different Java method from the two overloads above, passing
	/// the bool as its only argument.
	/// </summary>
	public void CallShowLoadingIndicator(bool cancelable) {
	    using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
	    {
	        AndroidJavaObject playerActivity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
	        playerActivity.Call("showLoadingIndicator", cancelable);
	    }
	}
	
	/// <summary>
	/// Hides the dialog through hideLoadingIndicatorDialog; nothing on this side tracks whether one
	/// is showing.
	/// </summary>
	public void CallHideLoadingIndicator() {
	    using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
	    {
	        AndroidJavaObject playerActivity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
	        playerActivity.Call("hideLoadingIndicatorDialog");
	    }
	}
	
	public void CallShowToast(string text) {
	    using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
	    {
	        AndroidJavaObject playerActivity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
	        playerActivity.Call("showToast", text);
	    }
	}
	
	/// <summary>
	/// Returns whatever the activity's getString yields for resName, after logging the pair.
	/// </summary>
	public string CallGetString(string resName) {
	    using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
	    {
	        AndroidJavaObject playerActivity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
	        var retVal = playerActivity.Call<string>("getString", resName);
	        LogUtil.Log(TAG, "CallGetString: " + resName + "; " + retVal);
	        return retVal;
	    }
	}
	
	/// <summary>
	/// OpeningController.LateUpdate calls this once, on the first frame after instance has been
	/// set.
	/// </summary>
	public void CallOnUnityStarted() {
		LogUtil.Log(TAG, "CallOnUnityStarted");
		
	    using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
	    {
	        AndroidJavaObject playerActivity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
	        playerActivity.Call("onUnityStarted");
	    }
	}
	
	/// <summary>
	/// Called by the Notify*Scene methods below when the requested scene is already loaded, passing
	/// that scene's Consts name.
	/// </summary>
	public void CallOnSceneStarted(string scene) {
	    using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
	    {
	        AndroidJavaObject playerActivity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
	        playerActivity.Call("onSceneStarted", scene);
	    }
	}
	
	/// <summary>
	/// Only starts the activity's camera flow; this call returns nothing to Unity.
	/// </summary>
	public void CallLaunchCamera() {
		LogUtil.Log(TAG, "CallLaunchCamera");
		
	    using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
	    {
	        AndroidJavaObject playerActivity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
	        playerActivity.Call("launchCamera");
	    }
	}
	
	public void CallLaunchGallery() {
		LogUtil.Log(TAG, "CallLaunchGallery");
		
	    using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
	    {
	        AndroidJavaObject playerActivity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
	        playerActivity.Call("launchGallery");
	    }
	}
	
	public string[] CallGetAssetFiles(string path) {
		LogUtil.Log(TAG, "CallGetAssetFiles: " + path);
		
		string retVal;
	    using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
	    {
	        AndroidJavaObject playerActivity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
	        retVal = playerActivity.Call<string>("getAssetFiles", path);
	        LogUtil.Log(TAG, "Call getAssetFiles Return value: " + retVal);
	    }
	    
		string[] files = retVal.Split('@');
		
		return files;
	}
	
	//////callbacks from Unity////////////////////////
	
	public void CallOnSaveTryonData(string json) {
	    // Passes the JSON text through unchanged; building it is the caller's job.
	    using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
	    {
	        AndroidJavaObject playerActivity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
	        playerActivity.Call("onSaveTryonData", json);
	    }
	}
	
	public void CallOnSaveModelActData(string json) {
	    using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
	    {
	        AndroidJavaObject playerActivity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
	        playerActivity.Call("onSaveModelActData", json);
	    }
	}
	
	public void CallOnUIStateChanged(string state) {
	    using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
	    {
	        AndroidJavaObject playerActivity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
	        playerActivity.Call("onUIStateChanged", state);
	    }
	}
	
	public void CallOnIKBounds(RectBounds bodyBounds, RectBounds btnBounds) {
	    using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
	    {
	        AndroidJavaObject playerActivity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
	        // Each RectBounds is turned into a string by RectBounds.ToJson, so the Java method
	        // receives two strings.
	        playerActivity.Call("onIKBounds", RectBounds.ToJson(bodyBounds), RectBounds.ToJson(btnBounds));
	    }
	}

	public void CallOnModelTouched(string id, float screenX, float screenY) {
	    using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
	    {
	        AndroidJavaObject playerActivity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
	        // The id and both coordinates reach Java as a string and two floats, so onModelTouched
	        // needs that exact signature.
	        playerActivity.Call("onModelTouched", id, screenX, screenY);
	    }
	}
	
	public void CallOnSelectedModelChanged(string id) {
	    using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
	    {
	        AndroidJavaObject playerActivity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
	        playerActivity.Call("onSelectedModelChanged",  id);
	    }
	}

	public void CallOnModelRemoved(string id) {
	    using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
	    {
	        AndroidJavaObject playerActivity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
	        playerActivity.Call("onModelRemoved",  id);
	    }
	}
	
	public void CallOnModelLayerChanged(string id, int layer) {
	    using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
	    {
	        AndroidJavaObject playerActivity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
	        playerActivity.Call("onModelLayerChanged", id, layer);
	    }
	}
	
	public void CallOnModelLoadStarted(string id) {
	    using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
	    {
	        AndroidJavaObject playerActivity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
	        playerActivity.Call("onModelLoadStarted", id);
	    }
	}
	
	/// <summary>
	/// Forwards progress as given; any scaling is up to the caller.
	/// </summary>
	public void CallOnModelLoadProgress(string id, float progress) {
	    using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
	    {
	        AndroidJavaObject playerActivity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
	        playerActivity.Call("onModelLoadProgress", id, progress);
	    }
	}

	public void CallOnModelLoadFinished(string id, int layer, string faceTag, bool isClothes) {
	    using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
	    {
	        AndroidJavaObject playerActivity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
	        // Four arguments in this order: string, int, string, boolean; the Java method must
	        // declare them the same way.
	        playerActivity.Call("onModelLoadFinished", id, layer, faceTag, isClothes);
	    }
	}
	
	public void CallOnModelLoadFailed(string id, string error) {
	    using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
	    {
	        AndroidJavaObject playerActivity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
	        playerActivity.Call("onModelLoadFailed", id, error);
	    }
	}
	
	public void CallOnImageLoadFinished(string tag, string url) {
		using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			AndroidJavaObject playerActivity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
			playerActivity.Call("onImageLoadFinished", tag, url);
		}
	}
	
	public void CallOnImageRemoved(string tag, string url) {
		using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			AndroidJavaObject playerActivity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
			playerActivity.Call("onImageRemoved", tag, url);
		}
	}
	
	public void CallOnModelVisibleChanged(string id, bool visible) {
	    using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
	    {
	        AndroidJavaObject playerActivity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
	        playerActivity.Call("onModelVisibleChanged", id, visible);
	    }
	}
	
	public void CallOnModelMaterialChanged(string id, string materialTag) {
	    using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
	    {
	        AndroidJavaObject playerActivity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
	        playerActivity.Call("onModelMaterialChanged", id, materialTag);
	    }
	}
	
	/// <summary>
	/// Asks the activity for a file path, logs it and returns it; the path is chosen entirely on
	/// the Java side.
	/// </summary>
	public string CallNewScreenshotFile() {
		
	    using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
	    {
	        AndroidJavaObject playerActivity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
	        var retVal = playerActivity.Call<string>("newScreenshotFile");
		
	        LogUtil.Log(TAG, "CallNewScreenshotFile: " + retVal);
	        return retVal;
	    }
	}
	
	public void CallOnScreenShotSucceed(string path) {
	    using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
	    {
	        AndroidJavaObject playerActivity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
	        playerActivity.Call("onScreenShotSucceed", path);
	    }
	}
	
	public void CallOnScreenShotFailed(int errorCode) {
	    using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
	    {
	        AndroidJavaObject playerActivity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
	        playerActivity.Call("onScreenShotFailed", errorCode);
	    }
	}
	
	public void CallOnTryonObjectAttributeChanged(string attr, float percent) {
	    using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
	    {
	        AndroidJavaObject playerActivity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
	        playerActivity.Call("onTryonObjectAttributeChanged", attr, percent);
	    }
	}
	
	public void CallOnErasureStateChanged(string state) {
	    using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
	    {
	        AndroidJavaObject playerActivity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
	        playerActivity.Call("onErasureStateChanged", state);
	    }
	}
	
	public void CallOnErasureBrushSizeChanged(float percent) {
	    using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
	    {
	        AndroidJavaObject playerActivity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
	        playerActivity.Call("onErasureBrushSizeChanged", percent);
	    }
	}
	
	public void CallOnFullScreenChanged(bool fullScreen) {
	    using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
	    {
	        AndroidJavaObject playerActivity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
	        playerActivity.Call("onFullScreenChanged", fullScreen);
	    }
	}
	
	////////////callback from native///////////////////
	
	public void NotifyEnterCombineTryonScene(string tag) {
		// Loads the try-on scene only when it is not already current; a null or empty
		// loadedLevelName also counts as not current. When it is current, nothing reloads and the
		// activity is told directly that the scene has started.
		string levelName = Application.loadedLevelName;
		LogUtil.Log(TAG, "NotifyEnterCombineTryonScene: " + tag + "; loadedLevelName: " + levelName);
		
		if (string.IsNullOrEmpty(levelName) || !levelName.Equals(Consts.Scene_CombineTryOn)) {
			EnterTryonScene();
		} 
		else {
			CallOnSceneStarted(Consts.Scene_CombineTryOn);
		}
	}
	
	public void NotifyEnter3DShowScene(string tag) {
		string levelName = Application.loadedLevelName;
		LogUtil.Log(TAG, "NotifyEnter3DShowScene: " + tag + "; loadedLevelName: " + levelName);
		
		// Same check as NotifyEnterCombineTryonScene, for the 3D show scene.
		if (string.IsNullOrEmpty(levelName) || !levelName.Equals(Consts.Scene_3DShow)) {
			Enter3DShowScene();
		} else {
			CallOnSceneStarted(Consts.Scene_3DShow);
		}
	}
	
	public void NotifyBackToWaiting(string tag) {
		string levelName = Application.loadedLevelName;
		LogUtil.Log(TAG, "NotifyEnter3DShowScene: " + tag + "; loadedLevelName: " + levelName);
		
		// Same check for the waiting scene; the tag argument is only logged.
		if (string.IsNullOrEmpty(levelName) || !levelName.Equals(Consts.Scene_Waiting)) {
			BackToWaiting();
		} else {
			CallOnSceneStarted(Consts.Scene_Waiting);
		}
	}
	
	public void NotifySetSelectObjectControlMode(string value) {
		LogUtil.Log(TAG, "NotifySetSelectObjectControlMode: " + value);
		
		// Like most handlers below, the command is silently dropped when no try-on controller
		// exists; only NotifyLoadImage and NotifyAddModel keep requests for later.
		if (CombineTryonController.instance != null) {
			CombineTryonController.instance.SetSelectObjectControlMode(value);
		}
	}
	
	/// <summary>
	/// The path comes from the native side; the capture itself is started by the controller.
	/// </summary>
	public void NotifyCaptureScreenShot(string path) {
		LogUtil.Log(TAG, "NotifyCaptureScreenShot: " + path);
		
		if (CombineTryonController.instance != null) {
			CombineTryonController.instance.StartCaptureScreenshot(path);
		}
	}
	
	public void NotifyLoadImage(string json) {
		LogUtil.Log(TAG, "NotifyLoadImage: " + json);
		
		// Parsed before the controller check because both branches need imageInfo; the queue key
		// is its tag field.
		ImageInfo imageInfo = ImageInfo.FromJson(json);
		
		if (CombineTryonController.instance != null) {
			CombineTryonController.instance.LoadImage(imageInfo);
		}
		else {
			// Images queued here are keyed by tag; the same tag sent again before the controller
			// exists replaces the earlier info.
			CombineTryonController.preLoadImageDict[imageInfo.tag] = imageInfo;
		}
	}
	
	/// <summary>
	/// Removes by tag, the same key NotifyLoadImage uses when queuing; an image still waiting in
	/// preLoadImageDict is not removed here.
	/// </summary>
	public void NotifyRemoveImage(string tag) {
		LogUtil.Log(TAG, "NotifyRemoveImage: " + tag);
		
		if (CombineTryonController.instance != null) {
			CombineTryonController.instance.RemoveImage(tag);
		}
	}
	
	public void NotifyRemoveAllImages(string tag) {
		LogUtil.Log(TAG, "NotifyRemoveAllImages: " + tag);
		
		// Images still waiting in preLoadImageDict are left as they are.
		if (CombineTryonController.instance != null) {
			CombineTryonController.instance.RemoveAllImages();
		}
	}
	
	public void NotifySetSelectModel(string id) {
		if (CombineTryonController.instance != null) {
			CombineTryonController.instance.SetSelectModel(id); 
		}
	}
	
	public void NotifyAddModel(string json) {
		LogUtil.Log(TAG, "NotifyAddModel: " + json);
		
		ModelInfo modelInfo = ModelInfo.FromJson(json);

		if (CombineTryonController.instance != null) {
			CombineTryonController.instance.AddModel(modelInfo);
		}
		else {
			// Appended, not keyed: unlike queued images, the same model sent twice before the
			// controller exists is kept twice, in arrival order.
			CombineTryonController.preAddModelList.Add(modelInfo);
		}
	}
	
	/// <summary>
	/// Only clears live models; models already waiting in preAddModelList are not removed here.
	/// </summary>
	public void NotifyRemoveAllModels(string tag) {
		if (CombineTryonController.instance != null) {
			CombineTryonController.instance.RemoveAllModels();
		}
	}
	
	public void NotifyRemoveModel(string id) {
		LogUtil.Log(TAG, "NotifyRemoveModel: " + id);
		
		if (CombineTryonController.instance != null) {
			CombineTryonController.instance.RemoveModel(id); 
		}
	}
	
	public void NotifyInterchangeModelLayer(string ids) {
		LogUtil.Log(TAG, "NotifyInterchangeModelLayer: " + ids);
		
		if (CombineTryonController.instance != null) {
			// ids holds two model ids joined by '@', so "m1@m2" gives m1 and m2; parts after the
			// second are ignored. The split only happens when a controller exists.
			string[] idArr = ids.Split('@');
			CombineTryonController.instance.InterchangeModelLayer(idArr[0], idArr[1]);
		}
	}
	
	public void NotifyUpdataModelData(string json) {
		LogUtil.Log(TAG, "NotifyUpdataModelData: " + json);
		
		ModelInfo modelInfo = ModelInfo.FromJson(json);
		
		if (CombineTryonController.instance != null) {
			// The target model is picked by the id inside the JSON itself.
			CombineTryonController.instance.UpdateModelData(modelInfo.id, modelInfo);
		}
	}
	
	public void NotifySetModelVisible(string value) {
		LogUtil.Log(TAG, "NotifySetModelVisible: " + value);
		
		// value is "id@flag", e.g. "m1@true". Convert.ToBoolean accepts True or False in any
		// letter case and throws FormatException on anything else; the split runs even when no
		// controller exists.
		string[] items = value.Split('@');
		
		if (CombineTryonController.instance != null) {
			string id = items[0];
			bool visible = Convert.ToBoolean(items[1]);
			CombineTryonController.instance.SetModelVisible(id, visible);
		}
	}

	public void NotifyChangeAllModelMaterial(string materialTag) {
		LogUtil.Log(TAG, "NotifyChangeAllModelMaterial: " + materialTag);
		
		if (CombineTryonController.instance != null) {
			CombineTryonController.instance.ChangeAllModelMaterial(materialTag);
		}

		// Checked separately from the try-on controller, so when both exist each one changes its
		// materials.
		if (ShowController.instance != null) {
			ShowController.instance.ChangeAllModelMaterial(materialTag);
		}
	}

	public void NotifyHideOrRemoveSelectedModle(string tag) {
		LogUtil.Log(TAG, "NotifyHideOrRemoveSelectedModle: " + tag);
		
		if (CombineTryonController.instance != null) {
			CombineTryonController.instance.HideOrRemoveSelectedModle();
		}
	}
	
	public void NotifyResetSelectedModel(string tag) {
		LogUtil.Log(TAG, "NotifyResetSelectedModel: " + tag);
				
		if (CombineTryonController.instance != null) {
			CombineTryonController.instance.ResetSelectedTryonObjectTransform();
		}
	}
	
	public void NotifyMirrorSelectedModel(string tag) {
		LogUtil.Log(TAG, "NotifyMirrorSelectedModel: " + tag);

		if (CombineTryonController.instance != null) {
			CombineTryonController.instance.MirrorSelectedTryonObject();
		}
	}
	
	public void NotifyChangeSelectedModelState(string state) {
		LogUtil.Log(TAG, "NotifyChangeSelectedModelState: " + state);
		
		if (CombineTryonController.instance != null) {
			CombineTryonController.instance.ChangeSelectedTryonObjectState(state);
		}
	}
	
	public void NotifyCloseSelectedTryonObjectToning(string tag) {
		LogUtil.Log(TAG, "NotifyCloseSelectedTryonObjectToning: " + tag);
		
		if (CombineTryonController.instance != null) {
			// Passes false to the controller, as the setting and erasure close handlers below also
			// do.
			CombineTryonController.instance.CloseSelectedTryonObjectToning(false);
		}
	}
	
	public void NotifyCloseSelectedTryonObjectSetting(string tag) {
		LogUtil.Log(TAG, "NotifyCloseSelectedTryonObjectSetting: " + tag);
		
		if (CombineTryonController.instance != null) {
			CombineTryonController.instance.CloseSelectedTryonObjectSetting(false);
		}
	}
	
	public void NotifyOpenSelectedTryonObject3DShow(string tag) {
		LogUtil.Log(TAG, "NotifyOpenSelectedTryonObject3DShow: " + tag);
		
		if (CombineTryonController.instance != null) {
			CombineTryonController.instance.OpenSelectedTryonObject3DShow();
		}
	}
	
	public void NotifyClose3DShow(string tag) {
		LogUtil.Log(TAG, "NotifyCloseSelectedTryonObject3DShow: " + tag);
		
		if (CombineTryonController.instance != null) {
			CombineTryonController.instance.Close3DShow();
		}
	}
	
	public void NotifySetErasureState(string state) {
		LogUtil.Log(TAG, "NotifySetErasureState: " + state);
		
		if (CombineTryonController.instance != null) {
			CombineTryonController.instance.SetErasureState(state);
		}
	}

	public void NotifySetOtherErasureState(string state) {
		LogUtil.Log(TAG, "NotifySetOtherErasureState: " + state);
		
		if (CombineTryonController.instance != null) {
			CombineTryonController.instance.SetOtherErasureState(state);
		}
	}

	public void NotifySetErasureBrushSize(string percent) {
		LogUtil.Log(TAG, "NotifySetErasureBrushSize: " + percent);
		
		if (CombineTryonController.instance != null) {
			// Read with the invariant culture, so a decimal point means the same on every device
			// locale, and text that is not a number throws FormatException.
			CombineTryonController.instance.SetErasureBrushSizeByPercent(Convert.ToSingle(percent, CultureInfo.InvariantCulture));
		}
	}
	
	public void NotifySetOtherErasureBrushSize(string percent) {
		LogUtil.Log(TAG, "NotifySetOtherErasureBrushSize: " + percent);
		
		if (CombineTryonController.instance != null) {
			// Same invariant-culture parsing as in NotifySetErasureBrushSize, but handed to the
			// controller's SetOtherErasureBrushSizeByPercent.
			CombineTryonController.instance.SetOtherErasureBrushSizeByPercent(Convert.ToSingle(percent, CultureInfo.InvariantCulture));
		}
	}

	public void NotifyCloseSelectedTryonObjectErasure(string tag) {
		LogUtil.Log(TAG, "NotifyCloseSelectedTryonObjectErasure: " + tag);
		
		if (CombineTryonController.instance != null) {
			CombineTryonController.instance.CloseSelectedTryonObjectErasure(false);
		}
	}
	
	public void NotifyCallBackSelectedTryonObjectAttribute(string attr) {
		LogUtil.Log(TAG, "NotifyCallBackSelectedTryonObjectAttribute: " + attr);
		
		if (CombineTryonController.instance != null) {
			CombineTryonController.instance.CallBackSelectedTryonObjectAttribute(attr);
		}
	}
	
	public void NotifySetSelectedTryonObjectAttribute(string value) {
		LogUtil.Log(TAG, "NotifySetSelectedTryonObjectAttribute: " + value);
		
		string[] items = value.Split('@');
		
		if (CombineTryonController.instance != null) {
			string attr = items[0];
			float percent = Convert.ToSingle(items[1], CultureInfo.InvariantCulture);
			CombineTryonController.instance.SetSelectedTryonObjectAttribute(attr, percent);
		}
	}
	
	public void NotifySaveTryonData(string recordId) {
		LogUtil.Log(TAG, "NotifySaveTryonData: " + recordId);
		
		// Falls back to -1 when recordId is not a valid int, for example "abc" or a value beyond
		// int range; "12" gives 12. A null recordId does not throw: Convert.ToInt32 returns 0 for
		// it. The controller is called either way.
		int id = -1;
		try {
			id = Convert.ToInt32(recordId);
		}
		catch(Exception) {}
		
		if (CombineTryonController.instance != null) {
			CombineTryonController.instance.SaveTryonData(id);
		}
	}
	
	/// <summary>
	/// The id goes to the controller as text, unlike the record id above, which is parsed to int.
	/// </summary>
	public void NotifySaveModelActData(string id) {
		LogUtil.Log(TAG, "NotifySaveModelActData: " + id);
		
		if (CombineTryonController.instance != null) {
			CombineTryonController.instance.SaveModelActData(id);
		}
	}

	public void NotifyGC(string tag) {
		LogUtil.Log(TAG, "NotifyGC: " + tag);
		
		if (CombineTryonController.instance != null) {
			// Only the try-on controller is asked; nothing is freed here when it is absent.
			CombineTryonController.instance.GC();
		}
	}
	
	public void NotifyCleanCache(string tag) {
		LogUtil.Log(TAG, "NotifyCleanCache: " + tag);
		
		// Works without any controller; clears Unity's cache, whose size limit OpeningController
		// sets at startup.
		Caching.CleanCache();
	}
}
