/*
 * Plays finger commands into the try-on and 3D show scenes: down, move, up, tap, drag, pinch,
 * twist, long press and double tap. It then checks where models, the photo and the menus end up,
 * and what the host is told. Helpers turn an object's current world position into screen
 * coordinates, so a command lands on a button or model wherever it is. On the 720 x 1280 screen,
 * 64 pixels of drag match 0.1 world units, which is why 64 and -32 pixel drags move things by 0.1
 * and -0.05. Host calls are cleared after set-up, so each test reads only its own.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Touch gestures in the try-on and 3D show scenes, driven through the player's finger commands.</summary>
public class GestureTests {
	/// <summary>
	/// Model ids. At treats these two names as models rather than as scene objects.
	/// </summary>
	const string Ring = "r1", Top = "t1";

	/// <summary>
	/// A 36 x 64 photo written by TestHost.Photo. Its path is used for both photo tags and as the
	/// thumbnail body in the layer test.
	/// </summary>
	static string Png { get { return TestHost.Photo("gesture-photo.png", 36, 64); } }

	/// <summary>The try-on scene with a background photo and the given models, host calls cleared.</summary>
	static void Tryon(params string[] models) {
		TestHost.StartTryon();
		// Both photo tags are loaded before the models are added, and the assertion below confirms
		// that the background came up.
		TestHost.Run("PlatformMessageHandler NotifyLoadImage {\"tag\":\"BACKGROUND_IMAGE\",\"path\":\"" + Png + "\"}",
			"PlatformMessageHandler NotifyLoadImage {\"tag\":\"PERSON_IMAGE\",\"path\":\"" + Png + "\"}");
		TestHost.Run(models);
		Assert.True(TestHost.Find("BackgroundImage").activeSelf);
		AndroidHost.Clear();
	}

	static GameObject Obj(string id) { return TestHost.Model(id).gameObject; }

	/// <summary>
	/// Invariant culture with at most three decimals keeps command coordinates parseable whatever
	/// the machine's locale.
	/// </summary>
	static string F(float v) { return v.ToString("0.###", CultureInfo.InvariantCulture); }

	/// <summary>The screen point of an object (or of a model by id), plus an offset in pixels.</summary>
	static string At(string name, float dx = 0, float dy = 0) {
		// Ring and Top are looked up as models; any other name is looked up as a scene object.
		GameObject go = name == Ring || name == Top ? Obj(name) : TestHost.Find(name);
		Vector3 p = Camera.main.WorldToScreenPoint(go.transform.position);
		return F(p.x + dx) + " " + F(p.y + dy);
	}

	/// <summary>A one-finger drag: down on the object, a move by (dx, dy), up.</summary>
	static void Drag(string name, float dx, float dy, float offsetY = 0) {
		string from = At(name, 0, offsetY);
		// The up point is worked out again after the move, so it lands wherever the object has
		// moved to.
		TestHost.Run("down " + from, "move " + from + " " + F(dx) + " " + F(dy), "up " + At(name, 0, offsetY));
	}

	/// <summary>
	/// Allows 0.01 either way, which leaves room for rounding in the pixel-to-world conversion.
	/// </summary>
	static void Near(float expected, float actual) { Assert.InRange(actual, expected - 0.01f, expected + 0.01f); }

	[Fact]
	public void TapSelectsModelWithFloatMenuOnItAndEmptyTapClears() {
		Tryon(TestHost.AddModel(Ring, "gesture-ring.unity3d", 291));
		// Dragging the empty screen moves the photo by 0.1 and the ring with it, which is why the
		// ring is at x 0.1 when it is tapped.
		TestHost.Run("drag 100 100 64 64");
		TestHost.Run("tap " + At(Ring));
		// A tap on a model reports the ACTION UI state before the selection.
		Assert.Equal(new[] { "onUIStateChanged(ACTION)", "onSelectedModelChanged(r1)" }, TestHost.Calls());
		GameObject menu = TestHost.Find("FloatMenu");
		Assert.True(menu.activeSelf);
		Near(0.1f, Obj(Ring).transform.position.x);
		Near(Obj(Ring).transform.position.x, menu.transform.position.x);
		Near(Obj(Ring).transform.position.y, menu.transform.position.y);

		AndroidHost.Clear();
		// A tap away from any model clears the selection: the host gets NORMAL and an empty id,
		// and the float menu hides.
		TestHost.Run("tap 20 20");
		Assert.Equal(new[] { "onUIStateChanged(NORMAL)", "onSelectedModelChanged()" }, TestHost.Calls());
		Assert.False(menu.activeSelf);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void NoneModeTapOnModelOnlyReportsTheTouch() {
		Tryon(TestHost.AddModel(Ring, "gesture-ring.unity3d", 291), "PlatformMessageHandler NotifySetSelectObjectControlMode NONE");
		AndroidHost.Clear();
		// In NONE mode only the tap on the model is reported, with its screen point. The empty tap
		// and the drag neither select the ring nor move it.
		TestHost.Run("tap 380 650", "tap 20 20", "down 360 640", "move 360 640 64 0", "up 424 640");
		Assert.Equal(new[] { "onModelTouched(r1, 380, 650)" }, TestHost.Calls());
		Assert.Equal(Vector3.zero, Obj(Ring).transform.localPosition);
	}

	[Fact]
	public void DownOnMoveButtonOrFrameThenMoveMovesClothesAndSharedPositionUntilUp() {
		Tryon(TestHost.AddModel(Top, "gesture-top.unity3d", 17));
		TestHost.Run("tap 360 640");
		// Dragging from the move button moves the top 0.1 right. The frame drag starts 100 px
		// above the frame's centre and moves the top 0.05 down.
		Drag("BtnMove", 64, 0);
		Near(0.1f, Obj(Top).transform.localPosition.x);
		Drag("MenuFrame", 0, -32, 100);
		Near(-0.05f, Obj(Top).transform.localPosition.y);
		// The top's position is also written to slot 0 of the shared xPosition and yPosition
		// lists.
		Assert.Equal(Obj(Top).transform.localPosition.x, (float)CombineTryonController.CommonClothesModel.xPosition[0]);
		Assert.Equal(Obj(Top).transform.localPosition.y, (float)CombineTryonController.CommonClothesModel.yPosition[0]);

		// A move after up is ignored, so x stays at the 0.1 left by the first drag.
		TestHost.Run("move " + At("MenuFrame", 0, 100) + " 64 0");
		Near(0.1f, Obj(Top).transform.localPosition.x);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void DownOnScaleButtonThenMoveScales() {
		Tryon(TestHost.AddModel(Ring, "gesture-ring.unity3d", 291));
		TestHost.Run("tap 360 640");
		// A 72 px drag on the scale button gives a scale of 1.8 and reports the scale attribute as
		// 60, under the name the test lists.
		Drag("BtnScale", 72, 0);
		Near(1.8f, Obj(Ring).transform.localScale.x);
		Assert.Contains("onTryonObjectAttributeChanged(缩放, 60)", TestHost.Calls());
	}

	[Fact]
	public void RotateButtonsTurnSelection() {
		Tryon(TestHost.AddModel(Ring, "gesture-ring.unity3d", 291));
		TestHost.Run("tap 360 640");
		Vector3 button = Camera.main.WorldToScreenPoint(TestHost.Find("BtnZRotate").transform.position);
		// The expected z turn is the angle the button sweeps round the screen centre (360, 640) as
		// it moves 72 px up.
		Vector2 from = (Vector2)button - new Vector2(360, 640), to = from + new Vector2(0, 72);
		Drag("BtnZRotate", 0, 72);
		Near((Mathf.Atan2(to.y, to.x) - Mathf.Atan2(from.y, from.x)) * Mathf.Rad2Deg, Obj(Ring).transform.eulerAngles.z);

		// A 72 px sideways drag on the XY button turns the ring by -12 degrees about y, which
		// reads back as 348.
		Drag("BtnXYRotate", 72, 0);
		Near(360 - 12, Obj(Ring).transform.eulerAngles.y);
	}

	[Fact]
	public void PinchAndTwistScaleAndTurnSelection() {
		Tryon(TestHost.AddModel(Ring, "gesture-ring.unity3d", 291));
		// With a model selected, pinch and twist act on the model, not the photo. A 72 px pinch
		// gives 1.8, as the scale button does, and a 90 twist gives 45 degrees.
		TestHost.Run("tap 360 640", "pinch 360 640 72", "twist 360 640 90");
		Near(1.8f, Obj(Ring).transform.localScale.x);
		Near(45, Obj(Ring).transform.eulerAngles.z);
		Assert.Equal(Vector3.one, TestHost.Find("PersonImage").transform.localScale);
	}

	[Fact]
	public void NormalPinchScalesPhotoWithinOneToTwoAndDragMovesIt() {
		Tryon(TestHost.AddModel(Ring, "gesture-ring.unity3d", 291));
		Transform photo = TestHost.Find("PersonImage").transform;
		// With nothing selected, a pinch scales the photo: 100 px gives 1.5, 400 more is held at
		// 2, and -300 is held at 1.
		TestHost.Run("pinch 100 100 100");
		Near(1.5f, photo.localScale.x);
		TestHost.Run("pinch 100 100 400");
		Near(2, photo.localScale.x);
		TestHost.Run("pinch 100 100 -300");
		Near(1, photo.localScale.x);
		TestHost.Run("drag 100 100 64 -32");
		Near(0.1f, photo.position.x);
		Near(-0.05f, photo.position.y);
	}

	[Fact]
	public void DoubleTapPutsPhotoBack() {
		Tryon();
		Transform photo = TestHost.Find("PersonImage").transform;
		// The double tap undoes both the earlier pinch and the drag.
		TestHost.Run("pinch 100 100 100", "drag 100 100 64 64", "doubletap 100 100");
		Assert.Equal(Vector3.zero, photo.localPosition);
		Assert.Equal(Vector3.one, photo.localScale);
	}

	[Fact]
	public void LongPressTogglesFullScreen() {
		Tryon();
		// Each long press flips full screen and reports the new value.
		TestHost.Run("longpress 300 300", "longpress 300 300");
		Assert.Equal(new[] { "onFullScreenChanged(True)", "onFullScreenChanged(False)" }, TestHost.Calls());
	}

	[Fact]
	public void MidMenuButtonShowsAndCloseButtonHidesMidMenu() {
		Tryon(TestHost.AddModel(Ring, "gesture-ring.unity3d", 291));
		TestHost.Run("tap 360 640");
		// The mid menu button and the mid menu replace each other, and the close button swaps them
		// back.
		TestHost.Run("tap " + At("BtnMidMenu"));
		Assert.True(TestHost.Find("MidMenu").activeSelf);
		Assert.False(TestHost.Find("BtnMidMenu").activeSelf);
		TestHost.Run("tap " + At("BtnMidMenuClose"));
		Assert.False(TestHost.Find("MidMenu").activeSelf);
		Assert.True(TestHost.Find("BtnMidMenu").activeSelf);
	}

	[Fact]
	public void ResetButtonPutsSelectionBack() {
		Tryon(TestHost.AddModel(Ring, "gesture-ring.unity3d", 291));
		TestHost.Run("tap 360 640");
		// Scale and position are changed first, so the reset has something to undo.
		Drag("BtnScale", 72, 0);
		Drag("BtnMove", 64, 0);
		TestHost.Run("tap " + At("BtnMidMenu"));
		TestHost.Run("tap " + At("BtnReset"));
		Assert.Equal(Vector3.zero, Obj(Ring).transform.localPosition);
		Assert.Equal(Vector3.one, Obj(Ring).transform.localScale);
	}

	[Fact]
	public void ErasureButtonOpensErasure() {
		Tryon(TestHost.AddModel(Ring, "gesture-ring.unity3d", 291));
		TestHost.Run("tap 360 640");
		TestHost.Run("tap " + At("BtnMidMenu"));
		AndroidHost.Clear();
		// The erasure button hides the float menu, enters the editor state and reports a brush
		// size of 50.
		TestHost.Run("tap " + At("BtnErasure"));
		Assert.Equal(new[] { "onUIStateChanged(ERASURE)", "onErasureStateChanged(EDITOR)", "onErasureBrushSizeChanged(50)" }, TestHost.Calls());
		Assert.False(TestHost.Find("FloatMenu").activeSelf);
		Assert.Equal(ErasureController.State.EDITOR, TestHost.Find("otherErasureObject").GetComponentInChildren<ErasureController>().state);
	}

	[Fact]
	public void DeleteButtonRemovesSelection() {
		Tryon(TestHost.AddModel(Ring, "gesture-ring.unity3d", 291));
		TestHost.Run("tap 360 640");
		TestHost.Run("tap " + At("BtnMidMenu"));
		AndroidHost.Clear();
		// Deleting reports the cleared selection before the removal, and afterwards no
		// TryonObjectManager is left.
		TestHost.Run("tap " + At("BtnDelete"));
		Assert.Equal(new[] { "onUIStateChanged(NORMAL)", "onSelectedModelChanged()", "onModelRemoved(r1)" }, TestHost.Calls());
		Assert.Empty(Object.FindObjectsOfType<TryonObjectManager>());
	}

	[Fact]
	public void LayerButtonOpensNumberedClothesListWithThumbnailsAndClosesIt() {
		// Thumbnails come from a server, so they arrive after the grid has laid its items out.
		using (var server = new LocalHttp((r, body) => { System.Threading.Thread.Sleep(50); return System.IO.File.ReadAllBytes(Png); })) {
			// thumb is a JSON fragment appended to a model's description. The server answers every
			// request with the photo after 50 ms.
			string thumb = ",\"imageUrl\":\"" + server.Url + "thumb.png\"";
			Tryon(TestHost.AddModel(Top, "gesture-top.unity3d", 17, ",\"name\":\"Top\"" + thumb), TestHost.AddModel("p1", "gesture-ring.unity3d", 81, thumb),
				TestHost.AddModel(Ring, "gesture-ring.unity3d", 291), "CombineTryonController ShowLayerButton");
			TestHost.Run("tap " + At("LayerButton"));
		}
		Transform grid = TestHost.Find("LayerGrid").transform;
		// Three models are added, but the grid lists only p1 and Top, in that order, numbered from
		// 1. The ring r1 is not listed.
		Assert.Equal(new[] { "p1", "Top" }, grid.Cast<Transform>().Select(t => t.name));
		Assert.Equal(new[] { "1", "2" }, grid.Cast<Transform>().Select(t => t.Find("Index").GetComponent<UILabel>().text));
		// The unnamed p1 shows a label built from its id, and Top shows its given name.
		Assert.Equal(new[] { "商品ID:p1", "Top" }, grid.Cast<Transform>().Select(t => t.Find("Name").GetComponent<UILabel>().text));
		// Each item's texture is the 36 px wide photo that was served, so the late thumbnails
		// still reached their items.
		Assert.All(grid.Cast<Transform>(), t => Assert.Equal(36, t.GetComponentInChildren<UITexture>().mainTexture.width));
		// Different positions show that the items were laid out separately and not stacked.
		Assert.NotEqual(grid.GetChild(0).localPosition, grid.GetChild(1).localPosition);

		// A second tap on the layer button hides the list and removes its items.
		TestHost.Run("tap " + At("LayerButton"));
		Assert.False(TestHost.Find("LayerContainer").activeSelf);
		Assert.Equal(0, grid.childCount);
		Assert.Empty(Engine.Errors);
	}

	/// <summary>The top selected and in IK state.</summary>
	static void TopInIK() {
		Tryon(TestHost.AddModel(Top, "gesture-top.unity3d", 17));
		// IK is set through the host command after the tap has selected the top.
		TestHost.Run("tap 360 640", "PlatformMessageHandler NotifyChangeSelectedModelState IK");
		AndroidHost.Clear();
	}

	[Fact]
	public void IKHandleDragBendsAndStretchesItsBone() {
		TopInIK();
		Transform elbow = TestHost.Find("arm_front-L").transform, hand = TestHost.Find("hand-L").transform;
		Vector3 before = hand.position - elbow.position;
		// The hand's mark is dragged 60 px down.
		Drag("gesture-top_handLMark", 0, -60);
		// The finger went clockwise round the elbow, and the hand follows it.
		Assert.True(Vector3.Cross(before, hand.position - elbow.position).z < 0);
		TestHost.Run("PlatformMessageHandler NotifyCallBackSelectedTryonObjectAttribute 左前臂旋转",
			"PlatformMessageHandler NotifyCallBackSelectedTryonObjectAttribute 左前臂长",
			"PlatformMessageHandler NotifyCallBackSelectedTryonObjectAttribute 左上臂长");
		// Each of the last three calls is split on ", " and has its closing bracket dropped, which
		// leaves the percent after the attribute name.
		float[] percent = TestHost.Calls().TakeLast(3).Select(c => float.Parse(c.Split(", ")[1].TrimEnd(')'), CultureInfo.InvariantCulture)).ToArray();
		// The first attribute falls below 50, the second rises above 50, and the third stays at
		// 50.
		Assert.InRange(percent[0], 1, 49);
		Assert.InRange(percent[1], 51, 99);
		Assert.Equal(50, percent[2]);
	}

	[Fact]
	public void IKDepthButtonFlipsLimbDepth() {
		TopInIK();
		Transform upperarm = TestHost.Find("arm_upper-L").transform;
		Near(-0.1f, upperarm.position.z);
		// Tapping the depth-down button moves the upper arm from z -0.1 to 0.1 and swaps which
		// depth button is shown.
		TestHost.Run("tap " + At("BtnIKArmDepthDownL"));
		Near(0.1f, upperarm.position.z);
		Assert.True(TestHost.Find("BtnIKArmDepthUpL").activeSelf);
		Assert.False(TestHost.Find("BtnIKArmDepthDownL").activeSelf);
	}

	[Fact]
	public void IKMenuCloseButtonLeavesIK() {
		TopInIK();
		Assert.True(TestHost.Find("IKMenu").activeSelf);
		// Closing the IK menu leaves IK and clears the selection, and the hand mark object no
		// longer exists.
		TestHost.Run("tap " + At("BtnIKMenuClose"));
		Assert.Equal(new[] { "onUIStateChanged(NORMAL)", "onSelectedModelChanged()" }, TestHost.Calls());
		Assert.Null(GameObject.Find("gesture-top_handLMark"));
		Assert.False(TestHost.Find("IKMenu").activeSelf);
	}

	/// <summary>The 3D show scene with the ring on show, host calls cleared.</summary>
	static Transform Show() {
		TestHost.Start();
		// The show scene is entered before the ring is added, and the calls are cleared
		// afterwards.
		TestHost.Run("PlatformMessageHandler NotifyEnter3DShowScene x", TestHost.AddModel(Ring, "gesture-ring.unity3d", 291));
		AndroidHost.Clear();
		return GameObject.Find("ShowRoot").transform;
	}

	[Fact]
	public void ShowDragPinchAndTwistTurnAndScaleModel() {
		Transform root = Show();
		TestHost.Run("down 360 640");
		Quaternion before = root.rotation;
		TestHost.Run("drag 360 640 72 0");
		// A 72 px sideways drag turns the root 36 degrees, half a degree per pixel, about its own
		// forward axis, because the turn is applied on the right of the old rotation.
		Assert.True(Quaternion.Angle(before * Quaternion.AngleAxis(36, Vector3.forward), root.rotation) < 0.1f);
		// A drag up turns it about the world's left axis.
		before = root.rotation;
		TestHost.Run("drag 360 640 0 72");
		// An upward 72 px drag is applied on the left, in world space, as -36 degrees about the
		// left axis.
		TestHost.Near(Quaternion.AngleAxis(-36, Vector3.left) * before, root.rotation, 0.05f);
		before = root.rotation;
		TestHost.Run("twist 360 640 30");
		// A twist of 30 turns the root 30 degrees about world z.
		Assert.True(Quaternion.Angle(Quaternion.Euler(0, 0, 30) * before, root.rotation) < 0.1f);
		TestHost.Run("pinch 360 640 300");
		// A 300 px pinch gives 1.5, and -150 takes it back to 1. The model stays at the root's
		// origin throughout.
		Near(1.5f, root.localScale.x);
		TestHost.Run("pinch 360 640 -150");
		Near(1, root.localScale.x);
		Assert.Equal(Vector3.zero, root.GetChild(0).localPosition);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ShowFingerDownPausesRotationAndSparkleUntilUp() {
		Transform root = Show();
		GameObject sparkle = root.GetComponentInChildren<ParticleSystem>(true).gameObject;
		// While the finger is down, the root holds still over 30 frames and the particle object is
		// hidden. Up restores both.
		TestHost.Run("down 360 640");
		Quaternion held = root.rotation;
		TestHost.Frames(30);
		Assert.Equal(held, root.rotation);
		Assert.False(sparkle.activeSelf);
		TestHost.Run("up 360 640");
		Assert.True(sparkle.activeSelf);
		Assert.NotEqual(held, root.rotation);
	}

	[Fact]
	public void GesturesOutsideTheirStateOrDragDoNothing() {
		Tryon(TestHost.AddModel(Ring, "gesture-ring.unity3d", 291));
		Transform photo = TestHost.Find("PersonImage").transform;
		// The photo is dragged to x 0.1 and the ring is selected before the checks.
		TestHost.Run("drag 100 100 64 0", "tap 360 640");
		AndroidHost.Clear();
		// With a model selected, long press and double tap do nothing, and a move with no finger
		// down moves neither the photo nor the ring.
		TestHost.Run("longpress 100 100", "doubletap 100 100", "move 360 640 64 0");
		Assert.Empty(TestHost.Calls());
		Near(0.1f, photo.position.x);
		Assert.Equal(Vector3.zero, Obj(Ring).transform.localPosition);

		string move = At("BtnMove");
		// A pinch between the down on the move button and the move stops that drag, so the ring
		// stays where it was.
		TestHost.Run("down " + move, "pinch 360 640 0", "move " + move + " 64 0");
		Assert.Equal(Vector3.zero, Obj(Ring).transform.localPosition);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void DragFingerCountPicksOneOrTwoFingerRecognizer() {
		Tryon(TestHost.AddModel(Top, "gesture-top.unity3d", 17));
		Transform photo = TestHost.Find("PersonImage").transform;
		// The trailing 2 makes this a two-finger drag, which leaves the photo alone in the normal
		// state.
		TestHost.Run("drag 100 100 64 0 2");
		Assert.Equal(0, photo.position.x);
		// In IK the roles swap: a one-finger drag leaves the photo alone, and a two-finger drag
		// moves it 0.1 up.
		TestHost.Run("tap 360 640", "PlatformMessageHandler NotifyChangeSelectedModelState IK", "drag 100 100 64 0", "drag 100 100 0 64 2");
		Assert.Equal(0, photo.position.x);
		Near(0.1f, photo.position.y);
	}
}
