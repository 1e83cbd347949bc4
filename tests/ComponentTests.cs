using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;
using static TestHost;

/// <summary>Components carried by model bundles (fields set by the bundle) doing their work as frames run.</summary>
public class ComponentTests {
	static string Tex(string name, string property = "_MainTex") {
		Texture t = TestHost.Find(name).GetComponent<Renderer>().sharedMaterial.GetTexture(property);
		return t == null ? null : t.name;
	}
	/// <summary>Runs frames a little over `seconds` of real time apart (time-based components read the real clock), gathering what each frame shows.</summary>
	static List<string> Watch(int frames, float seconds, System.Func<string> read) {
		var seen = new List<string> { read() };
		for (int i = 0; i < frames; i++) {
			if (seconds > 0) Thread.Sleep((int)(seconds * 1000) + 10);
			TestHost.Frames(1);
			string s = read();
			if (seen[seen.Count - 1] != s) seen.Add(s);
		}
		return seen;
	}

	[Fact]
	public void AutoRotateTurnsItsTargetBySpeedEachFixedUpdate() {
		StartWithModel("CombineTryon", TestHost.Data("comp-spin.unity3d"));
		Quaternion before = T("gem").rotation;
		TestHost.Frames(30);
		// 60 degrees a second, 1/60 s a fixed step, about world up (not the tilted gem's own up): 30 degrees; its own object stays.
		Near(Quaternion.AngleAxis(30, Vector3.up) * before, T("gem").rotation);
		Near(Quaternion.identity, T("hub").rotation);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void Camera3DShowLooksAtTargetOrbitsOnMoveAndTurnsTarget() {
		StartWithModel("CombineTryon", TestHost.Data("comp-orbit.unity3d"));
		Transform eye = T("eye"), gem = T("gem");
		TestHost.Run("eye Start3DShow");
		Near(gem.position + new Vector3(0, 1, -1), eye.position);
		Near((gem.position - eye.position).normalized, eye.forward);

		// One finger moved (4, -10): yaw 0 + 4 * 10 * 0.5 = 20, pitch 45 + 50 = 95 held at yMaxLimit 80.
		TestHost.Run("move 100 100 4 -10");
		Quaternion orbit = Quaternion.Euler(80, 20, 0);
		Near(orbit, eye.rotation);
		Near(gem.position + orbit * new Vector3(0, 0, -Mathf.Sqrt(2)), eye.position);

		// No touch: the target turns 30 degrees a second about its up axis, the camera stays.
		Quaternion turned = gem.rotation, at = eye.rotation;
		TestHost.Frames(12);
		Near(turned * Quaternion.AngleAxis(6, Vector3.up), gem.rotation);
		Near(at, eye.rotation);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void CubeRandomKeepsOneTaggedChildOnChangingEveryHalfSecond() {
		StartWithModel("CombineTryon", TestHost.Data("comp-cube.unity3d"));
		string[] tagged = { "c0", "c1", "c2", "c3", "c4", "c5" };
		Thread.Sleep(520);
		TestHost.Frames(1);
		// The pick is drawn from index 3 up to Length - 2.
		Assert.Single(tagged, On);
		Assert.True(On("c3") || On("c4"));
		Assert.True(On("plain"));

		TestHost.Find("c0").SetActive(true);
		TestHost.Frames(3);
		Assert.True(On("c0"));
		Thread.Sleep(520);
		TestHost.Frames(1);
		Assert.Single(tagged, On);
		Assert.False(On("c0"));
		// Two cubes assigned: the pick stays inside them.
		Assert.Single(new[] { "p0", "p1" }, On);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void LensFlareRandomLightsSomeFlaresWithBrightnessByScale() {
		StartWithModel("CombineTryon", TestHost.Data("comp-flare.unity3d"));
		TestHost.Frames(2);
		LensFlare[] lights = TestHost.Find("lights").GetComponentsInChildren<LensFlare>();
		// maxFlareCount 2: one or two on; brightness = min(0.5, own x scale 2 * 0.2 / 0.3 / 0.1).
		Assert.InRange(lights.Count(f => f.enabled), 1, 2);
		Assert.Equal(new[] { 0.4f, 0.5f, 0.2f }, lights.Select(f => (float)System.Math.Round(f.brightness, 4)));
		// The listed flares with the fixed brightness: exactly one on.
		LensFlare[] fixedOnes = TestHost.Find("fixed").GetComponentsInChildren<LensFlare>();
		Assert.Single(fixedOnes, f => f.enabled);
		Assert.All(fixedOnes, f => Assert.Equal(0.35f, f.brightness));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void DiamondFlashingAndSubDiamondFlashingShowRandomPieces() {
		StartWithModel("CombineTryon", TestHost.Data("comp-sparkle.unity3d"));
		string[] frags = { "Diamond_core3_Arr", "Diamond_core4_frag1", "Diamond_core5_frag2", "Diamond_core6_frag3", "Diamond_core7_frag4",
			"Diamond_core8_frag5", "Diamond_core8_frag6", "Diamond_core8_frag7", "Diamond_core9_debris" };
		// Start leaves four on; the camera's yaw 35 (a multiple of 5) reshuffles to three picks or fewer.
		Assert.InRange(frags.Count(On), 1, 3);
		Assert.True(On("Diamond_core2_Cen_p1"));
		// The piece set facing the camera (up.z < 0) shows up to its two picks, the other none.
		Assert.InRange(new[] { "Diamond_core3_Arr_a", "Diamond_core4_frag1_a", "Diamond_core5_frag2_a", "Diamond_crown_a" }.Count(On), 1, 2);
		Assert.False(On("Diamond_core3_Arr_b") || On("Diamond_crown_b"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void DiamondFlashingV2StepsTexturesAsTheShowTurnsTheRing() {
		StartWithModel("3DShow", TestHost.Data("comp-ring.unity3d"));
		Texture[] textures = ShowController.instance.replaceDiamondTextures;
		Assert.Equal(textures[0].name, Tex("Diamond_core1_bottom"));
		// The show root turns 10 degrees a second; each new 2-degree bucket shows the next texture.
		List<string> shown = Watch(50, 0, () => Tex("Diamond_core1_bottom"));
		Assert.True(shown.Count >= 3);
		Assert.Equal(textures.Take(shown.Count).Select(t => t.name), shown);
		Assert.Equal(shown.Last(), Tex("Diamond_crown_inside"));
		Assert.Equal(50 / 255f, TestHost.Find("Diamond_crown").GetComponent<Renderer>().sharedMaterial.GetColor("_ReflectColor").a, 4);
		// The reshuffle shows one pick of each group (core3 holds all three of its pieces); lens flares stay off.
		Assert.Single(new[] { "Diamond_core3_Arr01", "Diamond_core3_Arr02", "Diamond_core3_Arr03" }, On);
		Assert.False(On("lens-flare_2"));
		Assert.True(On("facet"));
		Assert.NotNull(TestHost.Find("Diamond_U5_Def_8-13").GetComponent<SubDiamondFlashing>());
		ParticleSystem sparks = TestHost.Find("sparks").GetComponent<ParticleSystem>();
		Assert.True(sparks.isPlaying);
		Assert.Equal(0.2f * 5, sparks.startSize, 4);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void RingRenderScriptFitsFingerAndFeedsShadowPlane() {
		StartWithModel("3DShow", TestHost.Data("comp-ring.unity3d"));
		TestHost.Frames(2);
		Transform ring = TestHost.Find("comp-ring(Clone)").transform, finger = T("finger(Clone)");
		Assert.Same(ring, finger.parent);
		Transform[] borders = finger.GetComponentsInChildren<Transform>().Where(t => t.name.EndsWith("Border")).ToArray();
		Assert.Equal(Vector3.Distance(T("leftBorder").position, T("rightBorder").position), Vector3.Distance(borders[0].position, borders[1].position), 4);

		Camera ghost = TestHost.Find("GhostCamera").GetComponent<Camera>();
		Assert.False(ghost.enabled);
		Assert.Equal(1 << LayerMask.NameToLayer("Model"), ghost.cullingMask);
		Assert.Equal(512, ghost.targetTexture.width);
		Transform shadow = T("shadowPlane(Clone)");
		Assert.Same(ghost.targetTexture, shadow.GetComponent<Renderer>().sharedMaterial.mainTexture);
		Near(new Vector3(ring.position.x, ring.position.y - 0.02f, 0), shadow.position);
		Assert.NotNull(Camera.main.GetComponent<CameraRenderObserver>());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AnimatorTextureCyclesTexturesAndRemovesModelAfterLoops() {
		StartWithModel("CombineTryon", TestHost.Data("comp-anim.unity3d"));
		// Every 0.05 s the next texture: glow's main texture twice round then the whole model goes; rim's _Rim texture.
		List<string> shown = Watch(8, 0.05f, () => TestHost.Find("glow") == null ? "gone" : Tex("glow") + " " + Tex("rim", "_Rim") + " " + Tex("rim"));
		Assert.Equal(new[] { "g0 r0 ", "g1 r1 ", "g2 r0 ", "g0 r1 ", "g1 r0 ", "g2 r1 ", "gone" }, shown);
		// The model's root went with it (the try-on controller, not told, then trips over it in LateUpdate).
		Assert.Null(TestHost.Find("comp-anim"));
	}

	[Fact]
	public void ReversePositionMirrorsTargetOnChosenAxes() {
		StartWithModel("CombineTryon", TestHost.Data("comp-screen.unity3d"));
		Near(new Vector3(-0.3f, 0.5f, -0.1f), T("mirror").position);
		T("gem").position = new Vector3(-2, 3, 4);
		TestHost.Frames(1);
		Near(new Vector3(2, 0.5f, -4), T("mirror").position);
	}

	[Fact]
	public void PositionLimitPullsTargetBackToCoverTheScreen() {
		StartWithModel("CombineTryon", TestHost.Data("comp-screen.unity3d"));
		// The screen is 1.125 x 2 world units: the 4 x 4 collider at (1.5, -1.2) left a gap on the left and at the top.
		Near(new Vector3(1.5f - 0.0625f, -1f, 0), T("cover").position);
		Bounds b = T("cover").GetComponent<Collider>().bounds;
		Assert.True(b.min.x <= -0.5625f + 1e-4f && b.max.y >= 1 - 1e-4f);
	}

	[Fact]
	public void FitDimensionInScreenScalesColliderToScreenWorldSize() {
		StartWithModel("CombineTryon", TestHost.Data("comp-screen.unity3d"));
		Near(new Vector3(1.125f, 2, 1), T("fit").GetComponent<Collider>().bounds.size);
		// Its own camera, of orthographic size 2, sees twice as much.
		Near(new Vector3(2.25f, 4, 1), T("fit3").GetComponent<Collider>().bounds.size);
	}

	// ---------- Rules and branches those jobs rest on.

	[Fact]
	public void ScreenGadgetsCoverOtherSidesKeepParentAndNeedACollider() {
		StartWithModel("CombineTryon", TestHost.Data("comp-screen.unity3d"));
		// Gaps on the right and at the bottom: the else branches move it right and down.
		Near(new Vector3(-1.5f + 0.0625f, 1f, 0), T("cover2").position);
		// Under a parent scaled 2 the world size still fits; the object stays under its parent.
		Near(new Vector3(1.125f, 2, 2), T("fit2").GetComponent<Collider>().bounds.size);
		Assert.Equal("big", T("fit2").parent.name);
		// Without a collider nothing is scaled.
		Near(Vector3.one * 3, T("bare").localScale);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void Camera3DShowIgnoresInputUntilStartedAndKeepsYawLimits() {
		StartWithModel("CombineTryon", TestHost.Data("comp-orbit.unity3d"));
		Transform eye = T("eye"), gem = T("gem");
		Vector3 eyeAt = eye.position;
		Quaternion gemAt = gem.rotation;
		TestHost.Run("move 100 100 4 -10", "frames 10");
		Near(eyeAt, eye.position);
		Near(gemAt, gem.rotation);

		// eye2 limits yaw to -10..10 and does not turn the target.
		TestHost.Run("eye2 Start3DShow", "move 100 100 4 -10", "frames 10");
		Near(Quaternion.Euler(80, 10, 0), T("eye2").rotation);
		Near(gemAt, gem.rotation);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AnimatorTextureStopsAfterLoopsTakesIntervalAsPositiveAndSkipsNoTextures() {
		StartWithModel("CombineTryon", TestHost.Data("comp-loop.unity3d"));
		var ever = new List<string>();
		List<string> once = Watch(5, 0.05f, () => { ever.Add(Tex("ever")); return Tex("once"); });
		// loopCount 1 without autoDestory: one pass, then the last texture stays and so does the object.
		Assert.Equal(new[] { "o0", "o1" }, once);
		Assert.NotNull(TestHost.Find("once"));
		// -0.5 s works as 0.5 s: over these 0.3 s at most one change, not one a frame.
		Assert.InRange(ever.Distinct().Count(), 1, 2);
		Assert.Null(Tex("none"));
		Assert.Empty(Engine.Errors);
	}
}
