/*
 * Tests for editing the selected model and saving the try-on. Each test drives the app through
 * TestHost.Run, which takes PlatformMessageHandler messages built by H and pointer steps ("down",
 * "move", "up"). The tests then check transforms, materials and scene objects, plus the host
 * callbacks that TestHost.Calls and AndroidHost.Calls record. Most tests begin with Selected,
 * which clears the recorded calls once the selection is confirmed, so each later assertion sees
 * only the calls its own steps caused. Save tests parse the JSON sent to the host back through
 * FromJson, and some tests also require Engine.Errors to stay empty.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Editing the selected model (reset, mirror, states, IK, attributes, 3D view) and saving the try-on.</summary>
public class EditTests {
	/// <summary>
	/// Every message names the handler object first, then the method, then its single argument.
	/// </summary>
	static string H(string message) { return "PlatformMessageHandler " + message; }

	/// <summary>CombineTryOn with the ring (type 291) or the long-sleeved top (type 17) added and selected.</summary>
	static Transform Selected(bool top) {
		TestHost.Start();
		string id = top ? "t1" : "r1";
		// The selection must be confirmed before the recorded calls are cleared, or a failed
		// selection would pass unnoticed.
		TestHost.Run(H("NotifyEnterCombineTryonScene x"), top ? TestHost.AddModel(id, "edit-top.unity3d", 17) : TestHost.AddModel(id, "edit-ring.unity3d", 291), H("NotifySetSelectModel " + id));
		Assert.Contains("onSelectedModelChanged(" + id + ")", TestHost.Calls());
		// After this, TestHost.Calls starts empty, as the empty result in StateRulesRefuse...
		// relies on.
		AndroidHost.Clear();
		// The model is looked up by its bundle file name without the .unity3d extension.
		return TestHost.ModelNamed(top ? "edit-top" : "edit-ring");
	}

	static Transform Bone(Transform model, string name) { return U3DUtils.FindChildRecursivelyEqualsName(model, name); }

	/// <summary>
	/// Rounds both values to three decimals before comparing, so a computed 3.3999999 still matches
	/// 3.4.
	/// </summary>
	static void Near(float expected, float actual) { Assert.Equal(expected, actual, 3); }

	/// <summary>
	/// Keeps the order in which the states were reported, so repeats and order show up in the
	/// comparison.
	/// </summary>
	static string[] States() { return TestHost.Calls().Where(c => c.StartsWith("onUIStateChanged(")).ToArray(); }

	[Fact]
	public void ResetBringsTheLayerBackActiveAtItsOrigin() {
		Transform ring = Selected(false);
		// A 60-pixel drag moves the ring. 缩放@80 gives the slider 0.6, since percent p maps to (p -
		// 50) / 50, which makes the scale 3.4.
		TestHost.Run("down 360 640", "move 420 640 60 0", "up 420 640", H("NotifySetSelectedTryonObjectAttribute 缩放@80"), H("NotifySetSelectedTryonObjectAttribute 水平旋转@75"));
		Assert.NotEqual(0f, ring.localPosition.x);
		Near(3.4f, ring.localScale.x);
		// Hiding the model first shows that reset also makes it active again.
		TestHost.Run(H("NotifySetModelVisible r1@false"), H("NotifyResetSelectedModel x"));
		Assert.True(ring.gameObject.activeSelf);
		// The cast drops z, so only the x and y of the position must return to zero.
		Assert.Equal(Vector2.zero, (Vector2)ring.localPosition);
		Assert.Equal(Vector3.one, ring.localScale);
		Near(0f, Quaternion.Angle(Quaternion.identity, ring.rotation));
	}

	[Fact]
	public void MirrorTurnsHalfAboutWorldYAndTwiceRestores() {
		Transform ring = Selected(false);
		TestHost.Run(H("NotifyMirrorSelectedModel x"));
		// The euler y alone does not prove a turn about Y; right.x of -1 rules out a plain
		// 180-degree turn about Z, which would leave y at 0.
		Near(180f, ring.eulerAngles.y);
		Near(-1f, ring.right.x);
		TestHost.Run(H("NotifyMirrorSelectedModel x"));
		Near(0f, Quaternion.Angle(Quaternion.identity, ring.rotation));
	}

	[Fact]
	public void StatesChangeCloseTheOldOneAndIgnoreRepeats() {
		Selected(true);
		// The second TONING is a repeat and must add no report, so five states come out of six
		// state messages.
		TestHost.Run(H("NotifyChangeSelectedModelState TONING"), H("NotifyChangeSelectedModelState TONING"), H("NotifyCloseSelectedTryonObjectToning x"),
			H("NotifyChangeSelectedModelState SETTING"), H("NotifyCloseSelectedTryonObjectSetting x"),
			H("NotifyChangeSelectedModelState ERASURE"), H("NotifyChangeSelectedModelState ACTION"), H("NotifyChangeSelectedModelState NORMAL"));
		Assert.Equal(new[] { "onUIStateChanged(TONING)", "onUIStateChanged(SETTING)", "onUIStateChanged(ERASURE)", "onUIStateChanged(ACTION)", "onUIStateChanged(NORMAL)" }, States());
		var calls = TestHost.Calls();
		// Leaving ERASURE puts the brush back to NORMAL before ACTION opens; NORMAL drops the selection.
		Assert.True(calls.LastIndexOf("onErasureStateChanged(NORMAL)") < calls.IndexOf("onUIStateChanged(ACTION)"));
		Assert.Equal("onSelectedModelChanged()", calls.Last());
		// With the selection dropped, the floating menu is hidden.
		Assert.False(CombineTryonController.instance.FloatMenu.activeSelf);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void IKOnTheTopBuildsHandlesAndReportsBounds() {
		Transform top = Selected(true);
		TestHost.Run(H("NotifyChangeSelectedModelState IK"));
		Assert.Equal(new[] { "onUIStateChanged(IK)" }, States());
		// IK handles are scene objects named after the model plus a mark suffix.
		foreach (string mark in new[] { "body3Mark", "body2Mark", "bodyMark", "collarMark", "handLMark", "forearmRMark", "upperarmLMark", "thighRMark" })
			Assert.NotNull(TestHost.Find("edit-top_" + mark));
		LineRenderer arm = TestHost.Find("edit-top_ArmLLine").GetComponent<LineRenderer>();
		// The left-arm line has three points, and the first one follows the hand-L bone.
		Assert.Equal(3, arm.positionCount);
		Assert.Equal(Bone(top, "hand-L").position.x, arm.GetPosition(0).x, 3);
		Assert.True(CombineTryonController.instance.BtnIKArmDepthDownR.gameObject.activeSelf);

		// Single also requires that IK sends exactly one onIKBounds call: argument 0 is the body
		// rectangle and argument 1 the button rectangle.
		AndroidCall ik = AndroidHost.Calls.Single(c => c.Method == "onIKBounds");
		RectBounds body = RectBounds.FromJson((string)ik.Args[0]), button = RectBounds.FromJson((string)ik.Args[1]);
		Assert.Equal(new[] { 360.0, 640.0, 384.0, 512.0 }, new[] { body.centerX, body.centerY, body.width, body.height }.Select(v => System.Math.Round(v, 1)));
		Assert.Equal(80.0, button.width, 1);
		// The depth button lies left of the body's centre x of 360.
		Assert.True(button.centerX < 360);

		TestHost.Run(H("NotifyChangeSelectedModelState ACTION"));
		// Leaving IK for ACTION destroys the handles and hides the depth button again.
		Assert.Null(TestHost.Find("edit-top_body3Mark"));
		Assert.False(CombineTryonController.instance.BtnIKArmDepthDownR.gameObject.activeSelf);
	}

	[Fact]
	public void Show3DPlayCopiesTheModelAndClose3DShowUndoesIt() {
		Selected(false);
		TestHost.Run(H("NotifyChangeSelectedModelState SHOW3DPLAY"));
		Assert.Equal(new[] { "onUIStateChanged(SHOW3DPLAY)" }, States());
		GameObject root = GameObject.Find("ShowRoot");
		Transform copy = root.transform.GetChild(0);
		// The shown object is a clone, so "(Clone)" is stripped before comparing names.
		Assert.Equal("edit-ring", copy.GetComponent<TryonObjectManager>().name.Replace("(Clone)", ""));
		// The copy's diamond part is moved onto the 3D-show layer so only 3DShowCamera renders it.
		Assert.Equal(LayerMask.NameToLayer(Consts.LayerName_3DShow), copy.Find("diamond").gameObject.layer);
		string[] cameras = { "Main Camera", "BackgroundCamera", "UICamera" };
		Assert.All(cameras, c => Assert.False(TestHost.Find(c).activeSelf));
		Assert.True(TestHost.Find("3DShowCamera").activeSelf);

		TestHost.Run(H("NotifyClose3DShow x"));
		// Closing empties ShowRoot and hides it, and the three normal cameras come back on.
		Assert.Equal(0, TestHost.Find("ShowRoot").transform.childCount);
		Assert.False(TestHost.Find("ShowRoot").activeSelf);
		Assert.All(cameras, c => Assert.True(TestHost.Find(c).activeSelf));
		Assert.False(TestHost.Find("3DShowCamera").activeSelf);
	}

	[Fact]
	public void TransformAttributesMoveTheObjectAfterAFrame() {
		Transform ring = Selected(false);
		TestHost.Run(H("NotifySetSelectedTryonObjectAttribute 缩放@80"), H("NotifySetSelectedTryonObjectAttribute 水平旋转@75"),
			H("NotifySetSelectedTryonObjectAttribute 纵向旋转@25"), H("NotifySetSelectedTryonObjectAttribute 横向旋转@75"));
		// The ring's scale range is 0.1..5, so slider 0.6 is 1 + 0.6 * 4; Z turns by -0.5 * 180, Y by 0.5 * 60, X by 0.5 * 60.
		Near(3.4f, ring.localScale.x);
		Vector3 e = ring.eulerAngles;
		Near(270f, e.z);
		Near(30f, e.y);
		Near(30f, e.x);
		// The report carries the percent as sent (25), not the slider value.
		Assert.Contains("onTryonObjectAttributeChanged(纵向旋转, 25)", TestHost.Calls());
		AndroidHost.Clear();
		TestHost.Run(H("NotifyCallBackSelectedTryonObjectAttribute 缩放"));
		// Asking for an attribute back reports the stored percent, here 80.
		Assert.Equal(new[] { "onTryonObjectAttributeChanged(缩放, 80)" }, TestHost.Calls());
	}

	[Fact]
	public void ImageAttributesSetTheMaterials() {
		Transform ring = Selected(false);
		TestHost.Run(H("NotifySetSelectedTryonObjectAttribute 透明度@40"), H("NotifySetSelectedTryonObjectAttribute 亮度@75"),
			H("NotifySetSelectedTryonObjectAttribute 饱和度@25"), H("NotifySetSelectedTryonObjectAttribute 对比度@100"));
		Material m = Bone(ring, "diamond").GetComponent<Renderer>().material;
		// 透明度 maps percent to alpha as p / 100, so 40 gives 0.4. The other three use p / 50: 75
		// gives 1.5, 25 gives 0.5 and 100 gives 2.
		Near(0.4f, m.GetFloat("_AlphaAmount"));
		Near(1.5f, m.GetFloat("_BrightnessAmount"));
		Near(0.5f, m.GetFloat("_SaturationAmount"));
		Near(2f, m.GetFloat("_ContrastAmount"));
		AndroidHost.Clear();
		TestHost.Run(H("NotifyCallBackSelectedTryonObjectAttribute 亮度"));
		Assert.Equal(new[] { "onTryonObjectAttributeChanged(亮度, 75)" }, TestHost.Calls());
	}

	[Fact]
	public void BoneAttributesTurnMoveAndWidenTheTopsBones() {
		Transform top = Selected(true);
		TestHost.Run(H("NotifySetSelectedTryonObjectAttribute 左臂旋转@75"), H("NotifySetSelectedTryonObjectAttribute 颈宽@100"), H("NotifySetSelectedTryonObjectAttribute 腰围@100"));
		// 左臂旋转@75 is slider 0.5, which turns the upper arm 45 degrees about local z.
		Near(45f, Bone(top, "arm_upper-L").localEulerAngles.z);
		Near(2f, Bone(top, "collar").localScale.y);
		// 腰围@100 spreads the waist bones symmetrically from 0.15 to 0.19; reset puts them back at
		// 0.15.
		Near(0.19f, Bone(top, "waist-L").localPosition.x);
		Near(-0.19f, Bone(top, "waist-R").localPosition.x);
		Assert.Contains("onTryonObjectAttributeChanged(左臂旋转, 75)", TestHost.Calls());
		TestHost.Run(H("NotifyResetSelectedModel x"));
		Near(0f, Bone(top, "arm_upper-L").localEulerAngles.z);
		Near(0.15f, Bone(top, "waist-L").localPosition.x);
	}

	[Fact]
	public void UpdataModelDataPlacesTheObjects() {
		Transform top = Selected(true);
		// The JSON gives raw slider values, not percents.
		TestHost.Run(H("NotifyUpdataModelData {\"id\":\"t1\",\"xPosition\":[0.1],\"yPosition\":[0.2],\"scaleSliderValue\":[0.5],\"rotateZSliderValue\":[0.25],\"rotateYSliderValue\":[0],\"rotateXSliderValue\":[0]}"));
		Near(0.1f, top.localPosition.x);
		Near(0.2f, top.localPosition.y);
		// On the top, slider 0.5 gives scale 1.5, not the ring's 1 + 0.5 * 4 = 3, so each model
		// has its own scale range.
		Near(1.5f, top.localScale.x);
		// rotateZ 0.25 turns by -0.25 * 180 = -45 degrees, which reads as 315.
		Near(315f, top.eulerAngles.z);
		Near(0.5f, (float)CombineTryonController.CommonClothesModel.scaleSliderValue[0]);
	}

	[Fact]
	public void SaveTryonDataSendsWhatParsesBack() {
		TestHost.Start();
		string photo = TestHost.Photo("edit-photo.png", 40, 30);
		TestHost.Run(H("NotifyEnterCombineTryonScene x"), H("NotifyLoadImage {\"tag\":\"BACKGROUND_IMAGE\",\"path\":\"" + photo + "\"}"),
			TestHost.AddModel("t1", "edit-top.unity3d", 17), TestHost.AddModel("r1", "edit-ring.unity3d", 291),
			H("NotifySetSelectModel t1"), H("NotifySetSelectedTryonObjectAttribute 缩放@80"),
			H("NotifyUpdataModelData {\"id\":\"r1\",\"xPosition\":[0.1],\"yPosition\":[-0.2],\"scaleSliderValue\":[0.25],\"rotateZSliderValue\":[0],\"rotateYSliderValue\":[0],\"rotateXSliderValue\":[0.5]}"),
			H("NotifySaveTryonData 12"));
		AndroidCall save = AndroidHost.Calls.Single(c => c.Method == "onSaveTryonData");
		TryonData data = TryonData.FromJson((string)save.Args[0]);
		// recordId is the integer argument of NotifySaveTryonData.
		Assert.Equal(12, data.recordId);
		Assert.Equal(photo, data.BACKGROUND_IMAGE.path);
		Assert.Equal(1, data.BACKGROUND_IMAGE.needReadRecord);
		Assert.Equal(1.0, data.BACKGROUND_IMAGE.localScale);
		// Models are listed in the order they were added, not in order of selection.
		Assert.Equal(new[] { "t1", "r1" }, data.modelList.Select(m => m.id));
		ModelInfo top = data.FindModelWithType(17), ring = data.FindModelWithType(291);
		// 缩放@80 is stored as slider 0.6, as in (80 - 50) / 50.
		Assert.Equal(0.6, top.scaleSliderValue[0], 3);
		Assert.Equal(new[] { 0.1, -0.2, 0.25, 0.5 }, new[] { ring.xPosition[0], ring.yPosition[0], ring.scaleSliderValue[0], ring.rotateXSliderValue[0] }.Select(v => System.Math.Round(v, 3)));
		Assert.Equal(1, ring.needReadRecord);
		Assert.Equal(0.6, data.commonClothesModel.scaleSliderValue[0], 3);
	}

	[Fact]
	public void SaveModelActDataSendsWhatParsesBack() {
		Selected(false);
		TestHost.Run(H("NotifyUpdataModelData {\"id\":\"r1\",\"xPosition\":[-0.1],\"yPosition\":[0.3],\"scaleSliderValue\":[0],\"rotateZSliderValue\":[0.5],\"rotateYSliderValue\":[0],\"rotateXSliderValue\":[0]}"),
			H("NotifySaveModelActData r1"));
		ActData act = ActData.FromJson((string)AndroidHost.Calls.Single(c => c.Method == "onSaveModelActData").Args[0]);
		Assert.Equal("r1", act.modelInfo.id);
		Assert.Equal(291, act.modelInfo.type);
		Assert.Equal(new[] { -0.1, 0.3, 0.5 }, new[] { act.modelInfo.xPosition[0], act.modelInfo.yPosition[0], act.modelInfo.rotateZSliderValue[0] }.Select(v => System.Math.Round(v, 3)));
	}

	[Fact]
	public void StateRulesRefuseSettingForAccessoriesAndIgnoreMissingSelection() {
		Transform ring = Selected(false);
		TestHost.Run(H("NotifyChangeSelectedModelState SETTING"), H("NotifyChangeSelectedModelState ACTION"));
		Assert.Empty(States());
		Assert.True(CombineTryonController.instance.FloatMenu.activeSelf);

		// NORMAL drops the selection, so every edit message after it must change nothing and
		// report nothing.
		TestHost.Run(H("NotifyChangeSelectedModelState NORMAL"));
		AndroidHost.Clear();
		Quaternion before = ring.rotation;
		TestHost.Run(H("NotifyMirrorSelectedModel x"), H("NotifyResetSelectedModel x"), H("NotifyChangeSelectedModelState TONING"),
			H("NotifyChangeSelectedModelState ERASURE"), H("NotifyChangeSelectedModelState ACTION"),
			H("NotifySetSelectedTryonObjectAttribute 缩放@80"), H("NotifyCallBackSelectedTryonObjectAttribute 缩放"));
		Assert.Empty(TestHost.Calls());
		// Equals compares components exactly, so even a tiny change of rotation fails here.
		Assert.Equal(before, ring.rotation);
		Assert.Equal(Vector3.one, ring.localScale);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AttributeRulesClampPercentsAndSkipUnknownNames() {
		Transform ring = Selected(false);
		// An unknown attribute name is skipped on both set and read-back, without a report.
		TestHost.Run(H("NotifySetSelectedTryonObjectAttribute 不存在@80"), H("NotifyCallBackSelectedTryonObjectAttribute 不存在"));
		Assert.Empty(TestHost.Calls());
		Assert.Equal(Vector3.one, ring.localScale);
		// 150 clamps to 100, giving slider 1 and scale 1 + 1 * 4 = 5. -20 clamps to 0, giving
		// alpha 0.
		TestHost.Run(H("NotifySetSelectedTryonObjectAttribute 缩放@150"), H("NotifySetSelectedTryonObjectAttribute 透明度@-20"));
		Near(5f, ring.localScale.x);
		Near(0f, Bone(ring, "diamond").GetComponent<Renderer>().material.GetFloat("_AlphaAmount"));
		// Only the clamped scale is reported, as 100; the transparency change adds no entry.
		Assert.Equal(new[] { "onTryonObjectAttributeChanged(缩放, 100)" }, TestHost.Calls());
		// A decimal point reads the same where the locale writes a decimal comma.
		var culture = System.Globalization.CultureInfo.CurrentCulture;
		// de-DE writes decimals with a comma. Read as 62.5, the value gives slider 0.25 and scale
		// 2; a culture-bound parse would instead clamp to 100, giving 5.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		// The finally block restores the culture so later tests run under the original one.
		try { TestHost.Run(H("NotifySetSelectedTryonObjectAttribute 缩放@62.5")); } finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
		Near(2f, ring.localScale.x);
	}

	[Fact]
	public void SaveRulesGiveMinusOneForABadRecordIdAndNothingForAnUnknownModel() {
		Selected(false);
		// "abc" is not an integer record id, and "nobody" is no loaded model.
		TestHost.Run(H("NotifySaveTryonData abc"), H("NotifySaveModelActData nobody"));
		AndroidCall save = AndroidHost.Calls.Single(c => c.Method == "onSaveTryonData");
		Assert.Equal(-1, TryonData.FromJson((string)save.Args[0]).recordId);
		Assert.DoesNotContain(AndroidHost.Calls, c => c.Method == "onSaveModelActData");
		// The unknown id ends in a KeyNotFound error recorded by Engine, and no act data is sent.
		Assert.Contains(Engine.Errors, e => e.Contains("KeyNotFound"));
	}
}
