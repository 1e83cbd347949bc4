/*
 * Exercises the 3D show scene and the web try-on scene through host commands, then inspects the
 * placed models, their rotation and the loaded images. Show facts enter the scene with EnterShow,
 * add bundles with NotifyAddModel JSON built by AddShow, and find models under ShowRoot. Calling
 * EnterShow again restarts the host, so one fact can check several loads, each from an empty
 * scene. Web facts start WebCombineTryOn directly and address WebCombineTryonController. The
 * UpdateActData record there holds placements that LoadImage applies by tag and AddModel by type
 * code.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestHost;

/// <summary>The 3D show scene (ShowController) and the web try-on scene (WebCombineTryonController).</summary>
public class ShowWebTests {
	/// <summary>
	/// Looked up on every access, so it follows the current scene after a restart.
	/// </summary>
	static Transform ShowRoot { get { return TestHost.Find("ShowRoot").transform; } }

	static void EnterShow() {
		TestHost.Start();
		TestHost.Run("PlatformMessageHandler NotifyEnter3DShowScene x");
	}

	static string AddShow(string id, int type, string bundle) {
		// The type is the numeric code, and the bundle is resolved by TestHost.Data and passed as
		// a file url.
		return "PlatformMessageHandler NotifyAddModel {\"id\":\"" + id + "\",\"type\":" + type + ",\"url\":\"file://" + TestHost.Data(bundle) + "\"}";
	}

	static string Png(int width, int height) { return TestHost.Photo("show-" + width + "x" + height + ".png", width, height); }

	/// <summary>x and y only: the try-on scene sets each model's depth by its layer.</summary>
	static Vector3 XY(Vector3 v) { return new Vector3(v.x, v.y, 0); }

	[Fact]
	public void ShowRingIsPlacedOnShowRootAndTurns() {
		EnterShow();
		TestHost.Run(AddShow("r1", 291, "show-ring.unity3d"));
		// The show scene reports the load with 0, an empty string and False.
		Assert.Contains("onModelLoadFinished(r1, 0, , False)", TestHost.Calls());
		Transform ring = ShowRoot.GetChild(0);
		Assert.StartsWith("show-ring", ring.name);
		// A ring sits at ShowRoot's origin scaled by 8. The root stands at z 0.39, tilted 20°
		// about x, and the model's parts are moved onto the 3DShow layer.
		Near(Vector3.zero, ring.localPosition);
		Near(Vector3.one * 8, ring.localScale);
		Near(new Vector3(0, 0, 0.39f), ShowRoot.position);
		Assert.Equal(LayerMask.NameToLayer("3DShow"), ring.Find("band").gameObject.layer);
		Vector3 before = ShowRoot.eulerAngles;
		Assert.Equal(20f, before.x, 2);
		// Six frames turn the root by one degree about z, the ring's spin axis.
		TestHost.Frames(6);
		Near(before + new Vector3(0, 0, 1), ShowRoot.eulerAngles);
	}

	[Fact]
	public void ShowTypesPickTheirPiecesAndPlacement() {
		EnterShow();
		TestHost.Run(AddShow("n1", 256, "show-neck.unity3d"));
		Transform neck = ShowRoot.GetChild(0);
		// A necklace uses the bundle piece whose name ends in "-show", placed 0.15 below the
		// origin and scaled by 12. It also switches the spin axis to up and the drag axis to down.
		Assert.StartsWith("show-neck-show", neck.name);
		Near(new Vector3(0, -0.15f, 0), neck.localPosition);
		Near(Vector3.one * 12, neck.localScale);
		Assert.Equal(Vector3.up, ShowRoot.GetComponent<AutoRotate>().axis);
		Assert.Equal(Vector3.down, ShowRoot.GetComponent<DragRotate>().dragXAxis);
		Quaternion before = ShowRoot.rotation;
		// After 60 frames of spin the root's up is still tilted -20° about x, so the necklace
		// turns about its own up axis.
		Near(Quaternion.Euler(-20f, 0, 0) * Vector3.up, ShowRoot.up);
		TestHost.Frames(60);
		Assert.True(Quaternion.Angle(before, ShowRoot.rotation) > 5f);
		Near(Quaternion.Euler(-20f, 0, 0) * Vector3.up, ShowRoot.up);
		// A ring loaded next spins and drags about the default axes again.
		TestHost.Run(AddShow("r1", 291, "show-ring.unity3d"));
		Assert.Equal(Vector3.forward, ShowRoot.GetComponent<AutoRotate>().axis);
		Assert.Equal(Vector3.forward, ShowRoot.GetComponent<DragRotate>().dragXAxis);

		EnterShow();
		TestHost.Run(AddShow("e1", 289, "show-ear.unity3d"));
		// The ear bundle yields a left and a right piece at -0.2 and 0.2 on x, each scaled by 5.
		Assert.Equal(new[] { "show-ear-left", "show-ear-right" }, ShowRoot.Cast<Transform>().Select(t => t.name));
		Near(new Vector3(-0.2f, 0, 0), ShowRoot.GetChild(0).localPosition);
		Near(new Vector3(0.2f, 0, 0), ShowRoot.GetChild(1).localPosition);
		Near(Vector3.one * 5, ShowRoot.GetChild(1).localScale);

		EnterShow();
		// A stud bundle with one piece becomes a single model at the origin; two frames later only
		// one object of that name exists and no error was logged.
		TestHost.Run(AddShow("e2", 289, "show-stud.unity3d"));
		TestHost.Frames(2);
		Assert.Equal(new[] { "show-stud" }, ShowRoot.Cast<Transform>().Select(t => t.name));
		Near(Vector3.zero, ShowRoot.GetChild(0).localPosition);
		Assert.Single(Engine.SceneObjects(), g => g.name == "show-stud");
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ShowChangeAllModelMaterialSwapsMetalParts() {
		EnterShow();
		// The band gets the controller's Material_Red_KGold while the Diamond part keeps a
		// non-gold material, and the change is reported with a null model id.
		TestHost.Run(AddShow("r1", 291, "show-ring.unity3d"), "PlatformMessageHandler NotifyChangeAllModelMaterial K红");
		Transform ring = ShowRoot.GetChild(0);
		Assert.Same(ShowController.instance.Material_Red_KGold, ring.Find("band").GetComponent<Renderer>().sharedMaterial);
		Assert.DoesNotContain("kgold", ring.Find("Diamond").GetComponent<Renderer>().sharedMaterial.name);
		Assert.Equal("onModelMaterialChanged(null, K红)", TestHost.Calls().Last());
	}

	[Fact]
	public void ShowAutoRotateChangeStopsAndRestarts() {
		EnterShow();
		// The first toggle stops the spin, 30 frames then leave the rotation unchanged, and a
		// second toggle resumes turning at once.
		TestHost.Run(AddShow("r1", 291, "show-ring.unity3d"), "ShowController OnAutoRotateChange");
		Quaternion stopped = ShowRoot.rotation;
		TestHost.Frames(30);
		Assert.Equal(0f, Quaternion.Angle(stopped, ShowRoot.rotation), 3);
		TestHost.Run("ShowController OnAutoRotateChange");
		Assert.True(Quaternion.Angle(stopped, ShowRoot.rotation) > 0.1f);
	}

	[Fact]
	public void ShowIntervalInputSetsEveryDiamondFlashing() {
		EnterShow();
		// The typed value sets both interval angles on every DiamondFlashingV2 under the root,
		// here on both ear pieces.
		TestHost.Run(AddShow("e1", 289, "show-ear.unity3d"), "type IntervalAngleInput 30");
		DiamondFlashingV2[] dfs = ShowRoot.GetComponentsInChildren<DiamondFlashingV2>();
		Assert.Equal(2, dfs.Length);
		Assert.All(dfs, d => Assert.Equal(30, d.changeTextureIntervalAngleInCamera));
		Assert.All(dfs, d => Assert.Equal(30, d.changeTextureIntervalAngleInTransform));
	}

	[Fact]
	public void ShowIntervalInputSkipsZeroAndLogsText() {
		EnterShow();
		// -370 is stored as 10. Then 0 and 720 leave the 10 unchanged, and non-numeric text logs
		// the conversion failure and also keeps 10.
		TestHost.Run(AddShow("r1", 291, "show-ring.unity3d"), "type IntervalAngleInput -370");
		DiamondFlashingV2 df = ShowRoot.GetComponentInChildren<DiamondFlashingV2>();
		Assert.Equal(10, df.changeTextureIntervalAngleInTransform);
		TestHost.Run("type IntervalAngleInput 0", "type IntervalAngleInput 720");
		Assert.Equal(10, df.changeTextureIntervalAngleInCamera);
		string log = TestHost.Capture(() => TestHost.Run("type IntervalAngleInput abc"), true);
		Assert.Contains("Convert input text ToInt32 failed", log);
		Assert.Equal(10, df.changeTextureIntervalAngleInCamera);
	}

	[Fact]
	public void ShowBackgroundImageBecomesSprite() {
		EnterShow();
		// A BACKGROUND_IMAGE load turns the file into a point-filtered sprite covering the whole
		// 40 by 30 texture, and the image is shown.
		TestHost.Run("PlatformMessageHandler NotifyLoadImage {\"tag\":\"BACKGROUND_IMAGE\",\"path\":\"" + Png(40, 30) + "\"}");
		Image image = TestHost.Find("BackgroundImage").GetComponent<Image>();
		Assert.NotNull(image.sprite);
		Assert.Equal(new Rect(0, 0, 40, 30), image.sprite.rect);
		Assert.Equal(40, image.sprite.texture.width);
		Assert.Equal(FilterMode.Point, image.sprite.texture.filterMode);
		Assert.True(image.gameObject.activeSelf);
	}

	/// <summary>
	/// A PERSON_IMAGE placement plus two models of type 291: the first has needReadRecord and
	/// per-piece arrays of x, y and scale slider values, the second has only positions.
	/// </summary>
	const string Record = "{\"recordId\":5,\"PERSON_IMAGE\":{\"tag\":\"PERSON_IMAGE\",\"xPosition\":0.25,\"yPosition\":-0.5,\"localScale\":1.5},"
		+ "\"modelList\":[{\"type\":291,\"needReadRecord\":1,\"xPosition\":[0.3],\"yPosition\":[-0.4],\"scaleSliderValue\":[0.5]},{\"type\":291,\"xPosition\":[0.9],\"yPosition\":[0.9]}]}";

	static string AddWeb(string id, string typeName, string bundle) {
		// Web models name their type by host name, not by code; "戒指" is checked below to give
		// Config.Type_Ring.
		return "WebCombineTryonController AddModel {\"id\":\"" + id + "\",\"typeName\":\"" + typeName + "\",\"url\":\"file://" + TestHost.Data(bundle) + "\"}";
	}

	[Fact]
	public void WebLoadImageTakesRecordPlacement() {
		TestHost.Start("WebCombineTryOn");
		TestHost.Run("WebCombineTryonController UpdateActData " + Record,
			"WebCombineTryonController LoadImage {\"tag\":\"PERSON_IMAGE\",\"path\":\"" + Png(40, 60) + "\"}");
		Transform person = TestHost.Find("PersonImage").transform;
		// The person image takes the record's position and scale, and the web scene sends no host
		// calls.
		Near(new Vector3(0.25f, -0.5f, 0), person.localPosition);
		Near(Vector3.one * 1.5f, person.localScale);
		Assert.Empty(TestHost.Calls());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void WebAddModelTakesRecordOfItsTypeAndUpdateActDataMovesIt() {
		TestHost.Start("WebCombineTryOn");
		// The ring takes the first record entry of type 291, landing at (0.3, -0.4) with a scale
		// other than 1; a later UpdateActData with only a model list moves it.
		TestHost.Run("WebCombineTryonController UpdateActData " + Record, AddWeb("w1", "戒指", "show-ring.unity3d"));
		TestHost.Frames(30);
		Transform ring = ModelNamed("show-ring");
		Assert.Equal(Config.Type_Ring, ring.GetComponent<TryonObjectManager>().type);
		Near(new Vector3(0.3f, -0.4f, 0), XY(ring.localPosition));
		Assert.NotEqual(1f, ring.localScale.x, 2);

		TestHost.Run("WebCombineTryonController UpdateActData {\"modelList\":[{\"type\":291,\"xPosition\":[-0.1],\"yPosition\":[0.2]}]}");
		TestHost.Frames(30);
		Near(new Vector3(-0.1f, 0.2f, 0), XY(ring.localPosition));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void WebRemoveModelAndRemoveAllModels() {
		TestHost.Start("WebCombineTryOn");
		TestHost.Run(AddWeb("w1", "戒指", "show-ring.unity3d"), AddWeb("w2", "耳环", "show-ear.unity3d"));
		// RemoveModel takes the model id and removes only that model, and the dump lists the
		// scene's object names.
		TestHost.Run("WebCombineTryonController RemoveModel w1");
		string dump = TestHost.Capture(() => TestHost.Run("dump"));
		Assert.DoesNotContain("show-ring", dump);
		Assert.Contains("show-ear-left", dump);
		Assert.Contains("show-ear-right", dump);
		TestHost.Run("WebCombineTryonController RemoveAllModels x");
		dump = TestHost.Capture(() => TestHost.Run("dump"));
		Assert.DoesNotContain("show-ear", dump);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void WebGesturesMoveNothing() {
		TestHost.Start("WebCombineTryOn");
		TestHost.Run("WebCombineTryonController LoadImage {\"tag\":\"PERSON_IMAGE\",\"path\":\"" + Png(40, 60) + "\"}", AddWeb("w1", "戒指", "show-ring.unity3d"));
		TestHost.Frames(30);
		Transform person = TestHost.Find("PersonImage").transform, ring = ModelNamed("show-ring");
		Vector3 p = person.position, r = ring.position, s = person.localScale;
		// Drag, two-finger drag, pinch, twist and long press all leave the person image and the
		// ring where they were.
		TestHost.Run("drag 360 640 100 100", "drag 360 640 100 100 2", "pinch 360 640 200", "twist 360 640 30", "longpress 360 640");
		TestHost.Frames(5);
		Near(p, person.position);
		Near(s, person.localScale);
		Near(r, ring.position);
	}

	[Fact]
	public void WebRecordAppliesOnlyAfterUpdateAndByType() {
		TestHost.Start("WebCombineTryOn");
		// Without a prior record, the image's own xPosition is not applied, so it stays at the
		// origin.
		TestHost.Run("WebCombineTryonController LoadImage {\"tag\":\"PERSON_IMAGE\",\"xPosition\":0.4,\"path\":\"" + Png(40, 60) + "\"}");
		Near(Vector3.zero, TestHost.Find("PersonImage").transform.localPosition);

		// The ear pieces get no placement from a record whose entries are all type 291 and sit at
		// ±0.1; an unknown name gives Type_Unknown at the origin.
		TestHost.Run("WebCombineTryonController UpdateActData " + Record, AddWeb("w2", "耳环", "show-ear.unity3d"), AddWeb("w3", "不存在", "show-stud.unity3d"));
		TestHost.Frames(30);
		Near(new Vector3(0.1f, 0, 0), XY(ModelNamed("show-ear-left").localPosition));
		Near(new Vector3(-0.1f, 0, 0), XY(ModelNamed("show-ear-right").localPosition));
		TryonObjectManager stud = ModelNamed("show-stud").GetComponent<TryonObjectManager>();
		Assert.Equal(Config.Type_Unknown, stud.type);
		Near(Vector3.zero, XY(stud.transform.localPosition));
	}
}
