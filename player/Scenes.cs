// The scenes and prefabs the player registers: each holds what src/ looks up by name, tag or type, wired as the scene would be.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes {
	/// <summary>
	/// Camera() sets an orthographic size of 1, so the view is 2 world units high, and scaling each
	/// UI root by 2/ManualHeight makes ManualHeight UI units fill that height (if ManualHeight is
	/// 1280, the scale is 1/640).
	/// </summary>
	const float UIScale = 2f / CombineTryonController.ManualHeight;

	public static void Register() {
		// Each scene name is registered with a builder that creates its objects; the shared
		// prefabs and assets below are built once, when Register runs.
		Engine.RegisterScene(Consts.Scene_Opening, () => {
			Camera("Main Camera", "MainCamera");
			Go("PlatformMessageHandler", null, typeof(PlatformMessageHandler));
			Go("OpeningController", null, typeof(OpeningController));
		});
		Engine.RegisterScene(Consts.Scene_Waiting, () => {
			Camera("Main Camera", "MainCamera");
			WaitingController waiting = Go("WaitingController", null, typeof(WaitingController)).GetComponent<WaitingController>();
			GameObject root = UIRoot("UI Root (2D)");
			// The delegate names WaitingController.onButtonClick by string, so the method is
			// looked up by reflection only when the delegate runs.
			Button("Button", root, 0, -400, 300, 120).onClick.Add(new EventDelegate(waiting, "onButtonClick"));
		});
		Engine.RegisterScene(Consts.Scene_CombineTryOn, () => TryonScene<CombineTryonController>("CombineTryonController"));
		Engine.RegisterScene(Consts.Scene_WebCombineTryOn, () => TryonScene<WebCombineTryonController>("WebCombineTryonController"));
		Engine.RegisterScene(Consts.Scene_3DShow, () => {
			Camera main = Camera("Main Camera", "MainCamera");
			// Unlike the orthographic set-up Camera() gives at z -2000, this camera is perspective
			// and sits at z -3, three units from the origin.
			main.orthographic = false;
			main.transform.position = new Vector3(0, 0, -3);
			GameObject canvas = Go("Canvas", null);
			ShowController show = WithGestures(Go("ShowController", null, typeof(ShowController))).GetComponent<ShowController>();
			show.backgroundImage = Go("BackgroundImage", canvas, typeof(Image)).GetComponent<Image>();
			show.positionText = Go("PositionText", canvas, typeof(Text)).GetComponent<Text>();
			show.intervalAngleInput = Go("IntervalAngleInput", canvas, typeof(InputField)).GetComponent<InputField>();
			// Ending an edit in the angle field calls ShowController.OnIntervalAngleChange with
			// the field's text.
			show.intervalAngleInput.onEndEdit.AddListener(show.OnIntervalAngleChange);
			Golds(show);
		});

		// Prefabs and assets are built inside Engine.AssetScope and registered under the Resources
		// paths they are loaded by.
		using (Engine.AssetScope()) {
			GameObject erasure = new GameObject("ErasureObject");
			// Erasure carries the renderer, collider and controller; the two brush images are its
			// siblings under ErasureObject and are handed to the controller by reference.
			GameObject brushArea = Go("Erasure", erasure, typeof(MeshRenderer), typeof(BoxCollider), typeof(ErasureController));
			brushArea.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Mark"));
			// A plane as in Unity, flat in its local Y and turned to face the main camera, so that
			// ErasureController.Start stretches its local X and Z over the screen.
			brushArea.GetComponent<BoxCollider>().size = new Vector3(1, 0, 1);
			// Turning -90 degrees about X takes the plane's local Y, (0,1,0), to (0,0,-1), toward
			// the main camera at z -2000.
			brushArea.transform.localEulerAngles = new Vector3(-90, 0, 0);
			brushArea.GetComponent<ErasureController>().brushEditorImage = Go("BrushEditorImage", erasure, typeof(MeshRenderer));
			brushArea.GetComponent<ErasureController>().brushRemoveImage = Go("BrushRemoveImage", erasure, typeof(MeshRenderer));
			Resources.Register("Prefabs/ErasureObject", erasure);
			Resources.Register("Prefabs/ModelAnimation", new GameObject("ModelAnimation"));
			Resources.Register("Prefabs/ChangeClothesEffect", Go("ChangeClothesEffect", null, typeof(ParticleSystem)));
			Resources.Register("Prefabs/ChangeOrnamentEffect", Go("ChangeOrnamentEffect", null, typeof(ParticleSystem)));
			// The layer list's row: a widget with a collider and the child objects Texture, Index
			// and Name.
			GameObject item = Go("LayerItem", null, typeof(UIWidget), typeof(BoxCollider));
			Go("Texture", item, typeof(UITexture));
			Go("Index", item, typeof(UILabel));
			Go("Name", item, typeof(UILabel));
			Resources.Register("Prefabs/UIs/Items/LayerItem", item);
			// RingRenderScript's finger (span 1 between its borders), shadow plane and additive material.
			GameObject finger = new GameObject("finger");
			Go("leftBorder", finger).transform.localPosition = new Vector3(-0.5f, 0, 0);
			Go("rightBorder", finger).transform.localPosition = new Vector3(0.5f, 0, 0);
			Resources.Register("Prefabs/finger", finger);
			Resources.Register("Prefabs/shadowPlane", Go("shadowPlane", null, typeof(MeshRenderer)));
			Resources.Register("Materials/AdditiveMaterial", new Material(Shader.Find("Particles/Additive")) { name = "AdditiveMaterial" });
			// The IK state's bone lines and the joint marks a finger drags (TryonObjectManager.OpenIK).
			Resources.Register("Prefabs/LineRenderer", Go("LineRenderer", null, typeof(LineRenderer)));
			GameObject mark = Go("BonesMark", null, typeof(MeshRenderer), typeof(SphereCollider));
			mark.transform.localScale = Vector3.one * 0.1f;
			Resources.Register("Prefabs/BonesMark", mark);
			// NGUI's language table: the languages its header names.
			Resources.Register("Localization", new TextAsset(System.IO.File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "Localization.txt"))));
		}
	}

	/// <summary>
	/// Both try-on scenes share this layout. T is the controller type, and it is added last, after
	/// every object above exists.
	/// </summary>
	static void TryonScene<T>(string name) where T : CombineTryonController {
		Camera("Main Camera", "MainCamera");
		Camera("BackgroundCamera", "BackgroundCamera");
		Camera("UICamera", "UICamera");
		Camera show = Camera("3DShowCamera", "3DShowCamera");
		show.orthographic = false;
		// The 3D show camera sees only the 3DShow layer: if that layer were 8, the mask would be 1
		// << 8 = 256.
		show.cullingMask = 1 << LayerMask.NameToLayer(Consts.LayerName_3DShow);

		GameObject background = UIRoot("Background Root (2D)");
		GameObject backgroundWindow = Widget("BackgroundWindow", background, 720, 1280);
		Go("BackgroundImage", backgroundWindow, typeof(UITexture));
		Widget("Window", UIRoot("Main Root (2D)"), 720, 1280);

		GameObject person = Go("PersonImage", null, typeof(MeshRenderer));
		person.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
		// The photo is a flat quad: its box collider has no depth, so models in front of it are hit first.
		Go("ImageWhole", Go("ColliderMenu", person), typeof(BoxCollider)).GetComponent<BoxCollider>().size = new Vector3(1, 1, 0);

		GameObject ui = UIRoot("UI Root (2D)");
		GameObject window = Widget("UIWindow", ui, 720, 1280);
		GameObject floatMenu = Go("FloatMenu", window);
		GameObject actionMenu = Go("ActionMenu", floatMenu);
		// MenuFrame is the 300 by 300 widget the five action buttons keep to, each at a corner or
		// the centre through GravityInNGUIWidget.
		UIWidget frame = Widget("MenuFrame", actionMenu, 300, 300).GetComponent<UIWidget>();
		Around(Button("BtnMove", actionMenu, 0, 0, 80, 80), frame, GravityInNGUIWidget.Gravity.TopLeft);
		Around(Button("BtnScale", actionMenu, 0, 0, 80, 80), frame, GravityInNGUIWidget.Gravity.BottomRight);
		Around(Button("BtnZRotate", actionMenu, 0, 0, 80, 80), frame, GravityInNGUIWidget.Gravity.TopRight);
		Around(Button("BtnXYRotate", actionMenu, 0, 0, 80, 80), frame, GravityInNGUIWidget.Gravity.BottomLeft);
		Around(Button("BtnMidMenu", actionMenu, 0, 0, 80, 80), frame, GravityInNGUIWidget.Gravity.Center);
		GameObject midMenu = Go("MidMenu", floatMenu);
		string[] midButtons = { "BtnReset", "BtnMidMenuClose", "BtnErasure", "BtnDelete" };
		// x = -150 + i*100 puts the four mid-menu buttons in a row at -150, -50, 50 and 150.
		for (int i = 0; i < midButtons.Length; i++) Button(midButtons[i], midMenu, -150 + i * 100, 0, 80, 80);
		Button("BtnIKMenuClose", Go("IKMenu", floatMenu), 0, 500, 80, 80);
		GameObject floatButton = Go("FloatButton", window);
		string[] ikButtons = { "BtnIKArmDepthUpL", "BtnIKArmDepthUpR", "BtnIKArmDepthDownL", "BtnIKArmDepthDownR", "BtnIKLegDepthUpL", "BtnIKLegDepthUpR", "BtnIKLegDepthDownL", "BtnIKLegDepthDownR" };
		// x = -300 + (i % 4)*200 gives -300, -100, 100 and 300; the four arm buttons sit at y 300
		// and the four leg buttons at y -300.
		for (int i = 0; i < ikButtons.Length; i++) Button(ikButtons[i], floatButton, -300 + (i % 4) * 200, i < 4 ? 300 : -300, 80, 80);
		Button("LayerButton", window, 300, 560, 100, 100);
		GameObject container = Widget("LayerContainer", window, 600, 800);
		UIGrid grid = Go("LayerGrid", container, typeof(UIGrid)).GetComponent<UIGrid>();
		// Rows stack vertically, 100 units apart.
		grid.arrangement = UIGrid.Arrangement.Vertical;
		grid.cellHeight = 100;

		Golds(WithGestures(Go(name, null, typeof(T))).GetComponent<T>());
	}

	/// <summary>The scene's gesture set-up: every event on, each message sent to the controller (the selection found by raycast rides in the gesture).</summary>
	static GameObject WithGestures(GameObject controller) {
		// Each scene that calls this gets its own FingerGestures object at the root; the
		// FingerGestureCreater goes on the controller itself.
		Go("FingerGestures", null, typeof(FingerGestures));
		FingerGestureCreater creater = controller.AddComponent<FingerGestureCreater>();
		creater.fingerDownEvent = creater.fingerMotionEvent = creater.fingerUpEvent = true;
		creater.gestureDragEvent = creater.doubleFingersDragEvent = creater.gestureLongPressEvent = true;
		creater.gesturePinchEvent = creater.gestureTwistEvent = creater.gestureTapEvent = creater.gestureDoubleTapEvent = true;
		// The controller hands each gesture on itself; a model under the finger gets none of its own.
		creater.gestureDragSendMessageToSelection = creater.doubleFingersDragSendMessageToSelection = creater.gestureLongPressSendMessageToSelection = GestureRecognizer.SelectionType.None;
		creater.gesturePinchSendMessageToSelection = creater.gestureTwistSendMessageToSelection = creater.gestureTapSendMessageToSelection = creater.gestureDoubleTapSendMessageToSelection = GestureRecognizer.SelectionType.None;
		return controller;
	}

	/// <summary>The controller's gold finishes (white, red, yellow), which it hands to the models for NotifyChangeAllModelMaterial.</summary>
	static void Golds(CombineTryonController controller) {
		controller.Material_White_KGold = Gold("white_kgold", new Color(0.9f, 0.9f, 0.88f));
		controller.Material_Red_KGold = Gold("red_kgold", new Color(0.9f, 0.6f, 0.5f));
		controller.Material_Yellow_KGold = Gold("yellow_kgold", new Color(0.95f, 0.8f, 0.4f));
	}

	/// <summary>A gold finish the scene's controller hands to the models for NotifyChangeAllModelMaterial.</summary>
	static Material Gold(string name, Color color) {
		// Each call makes a new Standard-shader material named for its finish, so the three golds
		// are separate materials.
		Material m = new Material(Shader.Find("Standard"));
		m.name = name;
		m.color = color;
		return m;
	}

	static GameObject Go(string name, GameObject parent, params Type[] components) {
		GameObject go = new GameObject(name);
		// Passing false keeps the child's local position, rotation and scale as set, so positions
		// set later (as Button does) are relative to the parent.
		if (parent != null) go.transform.SetParent(parent.transform, false);
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	/// <summary>An orthographic camera as NGUI sets it up: the 1280-unit-high UI maps to 2 world units.</summary>
	static Camera Camera(string name, string tag) {
		GameObject go = Go(name, null);
		go.tag = tag;
		// At z -2000 with clip planes at 0.3 and 5000, and no rotation set, the camera looks along
		// +Z and sees from z -1999.7 to z 3000.
		go.transform.position = new Vector3(0, 0, -2000);
		Camera camera = go.AddComponent<Camera>();
		camera.orthographic = true;
		// An orthographic size is half the view height, so the view is 2 world units high.
		camera.orthographicSize = 1;
		camera.nearClipPlane = 0.3f;
		camera.farClipPlane = 5000;
		return camera;
	}

	static GameObject UIRoot(string name) {
		GameObject root = Go(name, null, typeof(UIRoot));
		root.transform.localScale = Vector3.one * UIScale;
		root.layer = LayerMask.NameToLayer(Consts.LayerName_UI);
		return root;
	}

	static GameObject Widget(string name, GameObject parent, int width, int height) {
		GameObject go = Go(name, parent, typeof(UIWidget));
		go.GetComponent<UIWidget>().SetDimensions(width, height);
		return go;
	}

	static UIButton Button(string name, GameObject parent, float x, float y, int width, int height) {
		GameObject go = Widget(name, parent, width, height);
		go.transform.localPosition = new Vector3(x, y, 0);
		// The collider matches the widget's width and height in UI units, with depth 1; the UI
		// root's scale brings it to the button's size on screen.
		go.AddComponent<BoxCollider>().size = new Vector3(width, height, 1);
		return go.AddComponent<UIButton>();
	}

	static void Around(UIButton button, UIWidget frame, GravityInNGUIWidget.Gravity gravity) {
		GravityInNGUIWidget g = button.gameObject.AddComponent<GravityInNGUIWidget>();
		g.uiWidget = frame;
		g.gravity = gravity;
	}
}
