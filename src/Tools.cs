/*
 * Finds or adds components on GameObjects and cuts names out of slash-separated paths. Each Ensure
 * helper looks for the component first and adds one only when none is found, so repeated calls
 * reuse a single instance instead of stacking duplicates. EnsureTryonObjectComponents chains two
 * of these helpers to prepare a tryon object and configures them from its from3DShow flag. The two
 * find methods pass their result to LogUtil.Log before returning it.
 */
using UnityEngine;

public class Tools
{

	public Tools ()
	{
	}

	public static TryonObjectManager EnsureTryonObjectManagerComponent (GameObject target)
	{
		// Unity's == on a GameObject also treats a destroyed object as null, so such a target
		// returns null instead of throwing. The same check recurs in the helpers down to
		// EnsureUIContext.
		if (target == null) {
			return null;
		}
		TryonObjectManager tryonObjectManager = target.GetComponent<TryonObjectManager> ();
		if (tryonObjectManager == null) {
			tryonObjectManager = target.AddComponent<TryonObjectManager> ();
		}
		return tryonObjectManager;
	}

	public static FingerGestureEvent EnsureFingerGestureComponent (GameObject target)
	{
		if (target == null) {
			return null;
		}
		FingerGestureEvent fingerGestureEvent = target.GetComponent<FingerGestureEvent> ();
		if (fingerGestureEvent == null) {
			fingerGestureEvent = target.AddComponent<FingerGestureEvent> ();
		}
		return fingerGestureEvent;
	}

	public static BindToTarget EnsureBindToTargetComponent (GameObject target)
	{
		if (target == null) {
			return null;
		}
		BindToTarget bindToTarget = target.GetComponent<BindToTarget> ();
		if (bindToTarget == null) {
			bindToTarget = target.AddComponent<BindToTarget> ();
		}
		return bindToTarget;
	}
	public static BindAroundToTarget EnsureBindAroundToTargetComponent (GameObject target)
	{
		if (target == null) {
			return null;
		}
		BindAroundToTarget bindAroundToTarget = target.GetComponent<BindAroundToTarget> ();
		if (bindAroundToTarget == null) {
			bindAroundToTarget = target.AddComponent<BindAroundToTarget> ();
		}
		return bindAroundToTarget;
	}

	public static SetRenderQueue EnsureSetRenderQueueComponent (GameObject target)
	{
		if (target == null) {
			return null;
		}
		SetRenderQueue setRenderQueue = target.GetComponent<SetRenderQueue> ();
		if (setRenderQueue == null) {
			setRenderQueue = target.AddComponent<SetRenderQueue> ();
		}
		return setRenderQueue;
	}

	public static SetRenderQueue EnsureSetRenderQueueComponent (GameObject target, int renderQueue, bool includeChildrens)
	{
		if (target == null) {
			return null;
		}
		SetRenderQueue setRenderQueue = target.GetComponent<SetRenderQueue> ();
		if (setRenderQueue == null) {
			setRenderQueue = target.AddComponent<SetRenderQueue> ();
		}
		// Unlike the one-argument overload, this writes both settings on every call, overwriting
		// the values on a component that already existed.
		setRenderQueue.renderQueue = renderQueue;
		setRenderQueue.includeChildrens = includeChildrens;
		return setRenderQueue;
	}

	public static ChangeBSC EnsureImageChangeBSC (GameObject target)
	{
		if (target == null) {
			return null;
		}
		ChangeBSC changeBSC = target.GetComponent<ChangeBSC> ();
		if (changeBSC == null) {
			changeBSC = target.AddComponent<ChangeBSC> ();
		}
		return changeBSC;
	}

	public static TweenPosition EnsureTweenPosition (GameObject target)
	{
		if (target == null) {
			return null;
		}
		TweenPosition tween = target.GetComponent<TweenPosition> ();
		if (tween == null) {
			tween = target.AddComponent<TweenPosition> ();
		}
		return tween;
	}

	public static UIContext EnsureUIContext (GameObject target)
	{
		if (target == null) {
			return null;
		}
		// GetComponentInChildren searches the target and its active descendants, so a UIContext on
		// an active child is returned as is. Otherwise, including when the only one sits on an
		// inactive child, a new one goes on the target itself.
		UIContext uiContext = target.GetComponentInChildren<UIContext> ();
		if (uiContext == null) {
			uiContext = target.AddComponent<UIContext> ();
		}
		return uiContext;
	}

	/// <summary>
	/// 确保试穿物件上挂载了高亮效果脚本
	/// </summary>
	/// <param name="tryonObject">Tryon object.</param>
	public static DiamondFlashingV2 EnsureDiamondFlashing (GameObject tryonObject)
	{
		// From here to ensureDragRotate there is no null check, so a null argument makes this
		// GetComponent call throw.
		DiamondFlashingV2 diamondFlashingV2 = tryonObject.GetComponent<DiamondFlashingV2> (); 
		if (diamondFlashingV2 == null) {
			diamondFlashingV2 = tryonObject.AddComponent<DiamondFlashingV2> ();
		}
		return diamondFlashingV2;
	}

	/// <summary>
	/// 确保试穿物件上挂载了高亮效果脚本
	/// </summary>
	/// <param name="tryonObject">Tryon object.</param>
	public static SubDiamondFlashing EnsureSubDiamondFlashing (GameObject tryonObject)
	{
		SubDiamondFlashing subDiamondFlashing = tryonObject.GetComponent<SubDiamondFlashing> (); 
		if (subDiamondFlashing == null) {
			subDiamondFlashing = tryonObject.AddComponent<SubDiamondFlashing> ();
		}
		return subDiamondFlashing;
	}

	/// <summary>
	/// 确保模型上挂载了方向旋转启动脚本
	/// </summary>
	/// <param name="gameObject">Game object.</param>
	public static AutoRotate EnsureAutoRotate (GameObject gameObject)
	{
		AutoRotate autoRotate = gameObject.GetComponent<AutoRotate> ();
		if (autoRotate == null) {
			autoRotate = gameObject.AddComponent<AutoRotate> ();
		}
		return autoRotate;
	}

	/// <summary>
	/// 确保模型上挂载了方向旋转启动脚本
	/// </summary>
	/// <param name="gameObject">Game object.</param>
	public static DragRotate ensureDragRotate (GameObject gameObject)
	{
		DragRotate dragRotate = gameObject.GetComponent<DragRotate> ();
		if (dragRotate == null) {
			dragRotate = gameObject.AddComponent<DragRotate> ();
		}
		return dragRotate;
	}


	public static void EnsureTryonObjectComponents (GameObject tryonObject, bool from3DShow)
	{
		// autoChange is written on every call, so preparing an object outside the 3D show sets it
		// back to false.
		DiamondFlashingV2 diamondFlashingV2 = EnsureDiamondFlashing (tryonObject);
		diamondFlashingV2.autoChange = from3DShow;

		TryonObjectManager tryonObjectManager = EnsureTryonObjectManagerComponent (tryonObject);
		// Outside 3D show mode, the manager's existing layerName is left untouched.
		if (from3DShow) {
			tryonObjectManager.layerName = Consts.LayerName_3DShow;
		}
	}
	public static string findFileName(string url)
	{
		// With no '/', LastIndexOf gives -1 and the whole string is returned; a trailing '/'
		// yields an empty name. Example: "assets/shirt.png" gives "shirt.png".
		int lastSlashIndex = url.LastIndexOf('/');
		string originFileName = url.Substring(lastSlashIndex + 1);
		LogUtil.Log("findFileName", originFileName);
		return originFileName;
	}

	public static string findBaseName(string url)
	{
		int lastSlashIndex = url.LastIndexOf('/');
		// Takes the first dot after the last slash, so "a/shirt.tar.gz" gives "shirt". With no dot
		// the name runs to the end, and a name starting with a dot comes out empty.
		int dotIndex = url.IndexOf(".", lastSlashIndex + 1);
		if (dotIndex < 0) {
			dotIndex = url.Length;
		}

		string originBaseName = url.Substring(lastSlashIndex + 1, dotIndex - lastSlashIndex - 1);

		// At most one platform suffix is removed, tested case-insensitively in this order.
		// "Shirt_Android" lowers to end in "_android", endIndex is 5, leaving "Shirt", while
		// "a_ios_android" keeps "a_ios".
		if (originBaseName.ToLower().EndsWith("_android")) {
			int endIndex = originBaseName.ToLower().LastIndexOf ("_android");
			originBaseName = originBaseName.Substring (0, endIndex);
		} else if (originBaseName.ToLower().EndsWith("_iphone")) {
			int endIndex = originBaseName.ToLower().LastIndexOf ("_iphone");
			originBaseName = originBaseName.Substring (0, endIndex);
		} else if (originBaseName.ToLower().EndsWith("_ios")) {
			int endIndex = originBaseName.ToLower().LastIndexOf ("_ios");
			originBaseName = originBaseName.Substring (0, endIndex);
		} else if (originBaseName.ToLower().EndsWith("_webplayer")) {
			int endIndex = originBaseName.ToLower().LastIndexOf ("_webplayer");
			originBaseName = originBaseName.Substring (0, endIndex);
		}

		LogUtil.Log("findBaseName", originBaseName);
		return originBaseName;
	}
}
