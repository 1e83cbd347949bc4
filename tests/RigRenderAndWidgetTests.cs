using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;
using static TestHost;

/// <summary>Binds, IK, materials, cameras and NGUI pieces doing their work as frames run.</summary>
public class RigRenderAndWidgetTests {
	static T C<T>(string name) where T : Component { return TestHost.Find(name).GetComponent<T>(); }
	/// <summary>Turns compared within 0.05 degrees here.</summary>
	const float Turn = 0.05f;
	static Quaternion Z(float degrees) { return Quaternion.Euler(0, 0, degrees); }
	static float Dir(Vector3 from, Vector3 to) { return Mathf.Atan2(to.y - from.y, to.x - from.x) * Mathf.Rad2Deg; }

	[Fact]
	public void BindToTargetFollowsTargetPositionScaleAndRotation() {
		StartWithModel("CombineTryon", "comp2-bind.unity3d");
		Transform lead = T("lead"), follow = T("follow");
		Near(lead.position + new Vector3(0, 0.5f, 0), follow.position);
		lead.position = new Vector3(0.3f, -0.2f, lead.position.z);
		lead.localScale = Vector3.one * 3;
		lead.rotation = Z(40);
		TestHost.Frames(1);
		// The offset grows with the target's scale; scale is twice the target's; z rotation 10 past it.
		Near(lead.position + new Vector3(0, 0.5f * lead.lossyScale.y, 0), follow.position);
		Near(lead.lossyScale * 2, follow.lossyScale);
		Near(Z(50), follow.rotation, Turn);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void BindAroundToTargetOrbitsTargetByItsTurn() {
		StartWithModel("CombineTryon", "comp2-bind.unity3d");
		Transform lead = T("lead"), orbit = T("orbit");
		Near(lead.position + new Vector3(0.5f, 0, 0), orbit.position);
		lead.position += new Vector3(0.2f, 0.1f, 0);
		lead.rotation = Z(40);
		TestHost.Frames(1);
		Near(lead.position + Z(40) * new Vector3(0.5f, 0, 0), orbit.position);
		Near(Quaternion.identity, orbit.rotation, Turn);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void Arm2DIKBendsBonesSoTheHandReachesTheTarget() {
		StartWithModel("CombineTryon", "comp2-ik.unity3d");
		Transform upper = T("upper"), aim = T("aim");
		Near(aim.position, T("hand").position);
		aim.position = upper.position + new Vector3(0, 1.2f, 0);
		TestHost.Frames(1);
		// Elbow bent clockwise: the shoulder turns 36.87 degrees, the forearm 143.13.
		Near(aim.position, T("hand").position);
		Near(Z(36.87f), upper.rotation, Turn);
		Near(Z(143.13f), T("lower").rotation, Turn);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void Necklace2DIKKeepsPendantHangingBetweenMovedEnds() {
		StartWithModel("CombineTryon", "comp2-ik.unity3d");
		Transform l = T("l"), r = T("r"), b = T("b");
		Near(Z(-135), l.rotation, Turn);
		l.position -= new Vector3(0.4f, 0, 0);
		TestHost.Frames(1);
		// The legs keep their length sqrt 2; the pendant hangs midway below; each end points at it.
		Assert.Equal(Mathf.Sqrt(2), Vector3.Distance(l.position, b.position), 3);
		Assert.Equal(Mathf.Sqrt(2), Vector3.Distance(r.position, b.position), 3);
		Near(new Vector3((l.position.x + r.position.x) / 2, l.position.y - Mathf.Sqrt(2 - 0.64f), l.position.z), b.position);
		Near(Z(Dir(l.position, b.position)), l.rotation, Turn);
		Near(Z(Dir(r.position, b.position)), r.rotation, Turn);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void SetRenderQueuePutsQueueOnMaterialsAndChildrensWhenAsked() {
		StartWithModel("3DShow", "comp2-queue.unity3d");
		Assert.Equal(new[] { 3100, 3100 }, C<Renderer>("all").sharedMaterials.Select(m => m.renderQueue));
		Assert.Equal(3100, C<Renderer>("kid").sharedMaterial.renderQueue);
		Assert.Equal(3200, C<Renderer>("one").sharedMaterial.renderQueue);
		Assert.Equal(2000, C<Renderer>("kid2").sharedMaterial.renderQueue);
		// A new value takes effect on the next LateUpdate; -1 leaves the materials as they are.
		C<SetRenderQueue>("one").renderQueue = 3300;
		TestHost.Frames(1);
		C<SetRenderQueue>("one").renderQueue = -1;
		TestHost.Frames(1);
		Assert.Equal(3300, C<Renderer>("one").sharedMaterial.renderQueue);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void PlaneShadowCasterFeedsItsPositionToShadowMaterials() {
		StartWithModel("CombineTryon", "comp2-mat.unity3d");
		Transform floor = T("floor");
		floor.position += new Vector3(0.2f, 0.1f, 0);
		TestHost.Frames(1);
		Material[] mats = floor.GetComponent<Renderer>().sharedMaterials;
		Near(floor.position, mats[1].GetVector("_ObjCenter"));
		Assert.Equal(Vector4.zero, mats[0].GetVector("_ObjCenter"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ChangeBSCClampsAmountsAndPassesThemEvery300Ms() {
		StartWithModel("CombineTryon", "comp2-mat.unity3d");
		ChangeBSC bsc = C<ChangeBSC>("photo");
		Material bscMat = (Material)typeof(ChangeBSC).GetField("bscMat", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(bsc);
		// The renderer shows a render texture the size of the photo, the effect reads the photo.
		RenderTexture shown = Assert.IsType<RenderTexture>(C<Renderer>("photo").sharedMaterial.mainTexture);
		Assert.Equal((4, 4, TextureWrapMode.Repeat), (shown.width, shown.height, shown.wrapMode));
		Assert.Equal("p", bscMat.mainTexture.name);
		Assert.Equal((2f, 0f, 0.5f), (bscMat.GetFloat("_BrightnessAmount"), bscMat.GetFloat("_SaturationAmount"), bscMat.GetFloat("_ContrastAmount")));
		Assert.Equal((2f, 0f), (bsc.brightnessAmount, bsc.saturationAmount));
		// A change is passed at the next 0.3 s tick; the one after waits a whole 18 frames of 1/60 s.
		System.Func<float, int> framesUntilPassed = v => {
			bsc.brightnessAmount = v;
			int n = 0;
			while (bscMat.GetFloat("_BrightnessAmount") != v && n < 40) { TestHost.Frames(1); n++; }
			return n;
		};
		Assert.InRange(framesUntilPassed(1.5f), 1, 19);
		Assert.InRange(framesUntilPassed(0.7f), 17, 19);
		// Turned off and on again, it keeps its effect material and passes the next change.
		bsc.enabled = false;
		bsc.enabled = true;
		Assert.InRange(framesUntilPassed(1.2f), 1, 19);
		Assert.True(bscMat);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void HDRCameraBuildsInnerCameraAndCaptureRendersThroughImageEffects() {
		StartWithModel("CombineTryon", "comp2-cam.unity3d");
		HDRCamera hdr = C<HDRCamera>("eye");
		var seen = new List<(RenderTexture src, RenderTexture dest)>();
		C<CameraRenderObserver>("eye").onRenderImageEvent += (s, d) => seen.Add((s, d));
		RenderTexture light = new RenderTexture(8, 8, 0);
		hdr.NotifyHDRTexture(light);
		TestHost.Frames(1);

		// The inner camera: a disabled child rendering layer Model on transparent black into a screen-size texture.
		Camera inner = hdr.innerCamera;
		Assert.Same(hdr.transform, inner.transform.parent);
		Assert.False(inner.enabled);
		Assert.Equal(1 << LayerMask.NameToLayer("Model"), inner.cullingMask);
		Assert.Equal((CameraClearFlags.SolidColor, new Color(0, 0, 0, 0)), (inner.clearFlags, inner.backgroundColor));
		Assert.Same(hdr.innerTex, inner.targetTexture);
		Assert.Equal((720, 1280, 32), (hdr.innerTex.width, hdr.innerTex.height, hdr.innerTex.depth));
		// Its render hands HDRCameraResult the rendered image and the HDR light.
		Assert.Same(hdr.hdrMat, hdr.hcr.mat);
		Assert.Equal("HDR/Diffuse", hdr.hdrMat.shader.name);
		Assert.IsType<RenderTexture>(hdr.hcr.mat.mainTexture);
		Assert.Same(light, hdr.hcr.mat.GetTexture("_HDR"));

		// CameraCapture renders the eye into its texture and shows it on the screen; the eye's
		// image effects run in turn, the observer's output being the captured texture.
		RenderTexture captured = C<Camera>("eye").targetTexture;
		Assert.Equal((720, 1280, 24, 8, FilterMode.Point), (captured.width, captured.height, captured.depth, captured.antiAliasing, captured.filterMode));
		Assert.Same(captured, C<Renderer>("screen").sharedMaterial.mainTexture);
		Assert.Same(captured, seen.Last().dest);
		Assert.NotSame(captured, seen.Last().src);
		Assert.Equal("Custom/Clip", hdr.renderMat.shader.name);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void UIButtonActivateSetsTargetActiveToStateOnClick() {
		StartWithModel("CombineTryon", "comp2-ui.unity3d");
		TestHost.Run("click btnHide");
		Assert.False(TestHost.Find("panel").activeSelf);
		TestHost.Run("click btnHide");
		Assert.False(TestHost.Find("panel").activeSelf);
		TestHost.Run("click btnShow");
		Assert.True(TestHost.Find("panel").activeSelf);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void LanguageSelectionListsKnownLanguagesAndAChoiceSetsTheLanguage() {
		StartWithModel("CombineTryon", "comp2-ui.unity3d");
		UIPopupList list = C<UIPopupList>("lang");
		// The languages the player's Localization resource names.
		Assert.Equal(new[] { "English", "Chinese" }, list.items);
		Assert.Equal("English", list.value);
		list.value = "Chinese";
		Assert.Equal("Chinese", Localization.language);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void UIArcThumbMovesThumbAlongTheArcWithTheBar() {
		StartWithModel("CombineTryon", "comp2-ui.unity3d");
		Transform thumb = T("thumb");
		// Unanchored and put under the bar; at 0 it sits at -90 degrees: radius 100 left of the centre (0, 10).
		Assert.Null(thumb.GetComponent<UISprite>().anchorTarget);
		Assert.Same(T("bar"), thumb.parent);
		Near(new Vector3(-100, 10, 0), thumb.localPosition);
		C<UIProgressBar>("bar").value = 0.5f;
		TestHost.Frames(1);
		Near(new Vector3(0, 110, 0), thumb.localPosition);
		C<UIProgressBar>("bar").value = 0.75f;
		TestHost.Frames(1);
		Near(new Vector3(100 * Mathf.Sin(45 * Mathf.Deg2Rad), 10 + 100 * Mathf.Cos(45 * Mathf.Deg2Rad), 0), thumb.localPosition);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void GravityInNGUIWidgetPlacesMenuButtonsAtTheFrameSides() {
		// A bag (not clothes): its middle-menu button goes to the bottom centre. Tapped then twisted, the menu turns with it.
		StartWithModel("CombineTryon", "comp2-bag.unity3d", 272);
		TestHost.Run("tap 360 640", "twist 360 640 30", "frames 2");
		UIWidget frame = C<UIWidget>("MenuFrame");
		Transform ft = frame.transform;
		Assert.NotEqual(0, ft.eulerAngles.z, 1);
		System.Action<string, int, int> at = (button, x, y) => {
			Near(ft.position + ft.rotation * Vector3.Scale(new Vector3(x, y, 0), ft.lossyScale), T(button).position);
			Near(ft.rotation, T(button).rotation, Turn);
		};
		at("BtnMove", -frame.width / 2, frame.height / 2);
		at("BtnScale", frame.width / 2, -frame.height / 2);
		at("BtnZRotate", frame.width / 2, frame.height / 2);
		at("BtnXYRotate", -frame.width / 2, -frame.height / 2);
		at("BtnMidMenu", 0, -frame.height / 2);
		// Each margin moves its button in from its own side.
		foreach (string button in new[] { "BtnMove", "BtnZRotate" }) {
			GravityInNGUIWidget g = C<GravityInNGUIWidget>(button);
			g.marginLeft = g.marginRight = 10;
			g.marginTop = 20;
		}
		TestHost.Frames(1);
		at("BtnMove", -frame.width / 2 + 10, frame.height / 2 - 20);
		at("BtnZRotate", frame.width / 2 - 10, frame.height / 2 - 20);
		Assert.Empty(Engine.Errors);
	}

	// ---------- Rules and branches those jobs rest on.

	[Fact]
	public void BindsTakePerAxisPerKindTargetsAndOrbitMirroredOrInXZ() {
		StartWithModel("CombineTryon", "comp2-bind.unity3d");
		Transform lead = T("lead"), other = T("other"), follow2 = T("follow2");
		float y = follow2.position.y;
		// Position from its own target, x only; scale made uniform from z, then y from the (fallback) target.
		Near(new Vector3(other.position.x, y, follow2.position.z), follow2.position);
		Near(new Vector3(3, lead.lossyScale.y, 3), follow2.lossyScale);
		lead.rotation = Quaternion.Euler(20, 30, 40);
		TestHost.Frames(1);
		Near(Quaternion.identity, follow2.rotation, Turn);
		// reverse turns the other way, followRotate keeps the turn; XZ orbits about up by the y turn, keeping its own y.
		Near(lead.position + Z(-40) * new Vector3(0.5f, 0, 0), T("orbit2").position);
		Near(Z(-40), T("orbit2").rotation, Turn);
		Vector3 o3 = lead.position + Quaternion.Euler(0, 30, 0) * new Vector3(0, 0, 0.5f);
		Near(new Vector3(o3.x, T("orbit3").position.y, o3.z), T("orbit3").position);
		// YZ orbits about x by the x turn, the same way as the target, keeping its own x.
		Vector3 o4 = lead.position + Quaternion.Euler(20, 0, 0) * new Vector3(0, 0.5f, 0);
		Near(new Vector3(T("orbit4").position.x, o4.y, o4.z), T("orbit4").position);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void IKBendsOtherWayClampsOutOfReachAndLeavesBonesWhileTargetsStay() {
		StartWithModel("CombineTryon", "comp2-ik.unity3d");
		Transform upper2 = T("upper2"), aim2 = T("aim2"), hand2 = T("hand2");
		// BendCCW: the elbow goes above, shoulder at 90 and forearm at 0.
		Near(Z(90), upper2.rotation, Turn);
		Near(aim2.position, hand2.position);
		// Out of reach with ClampTargetPosition: the target is pulled in to 2, the arm straight toward it (solved again the frame after, the target having moved).
		aim2.position = upper2.position + new Vector3(3, 0, 0);
		TestHost.Frames(2);
		Near(upper2.position + new Vector3(2, 0, 0), aim2.position);
		Near(aim2.position, hand2.position);
		// A target that did not move leaves bones others turned.
		upper2.rotation = Z(5);
		TestHost.Frames(1);
		Near(Z(5), upper2.rotation, Turn);

		// Necklace: the right end moved alone gives the same hang; a left end pulled too far comes back to 2 sqrt 2 from the right.
		Transform l = T("l"), r = T("r"), b = T("b");
		r.position += new Vector3(0.4f, 0, 0);
		TestHost.Frames(1);
		Near(new Vector3((l.position.x + r.position.x) / 2, l.position.y - Mathf.Sqrt(2 - 0.64f), l.position.z), b.position);
		l.position += new Vector3(5, 0, 0);
		TestHost.Frames(1);
		Near(r.position + new Vector3(2 * Mathf.Sqrt(2), 0, 0), l.position);
		// The right end pulled too far comes back too (the frame after the left end settled), and the pendant hangs straight between the ends.
		TestHost.Frames(1);
		r.position += new Vector3(-5, -3, 0);
		TestHost.Frames(1);
		Assert.Equal(2 * Mathf.Sqrt(2), Vector3.Distance(l.position, r.position), 3);
		Near((l.position + r.position) / 2, b.position);
		Assert.Empty(Engine.Errors);
	}
}
