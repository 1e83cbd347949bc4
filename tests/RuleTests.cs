/*
 * Checks the pure type-code rules and the scene-graph helpers that the player scripts rely on, by
 * calling each static member directly and comparing the result with expected rows or objects. The
 * type-code theories need no running player. The transform, camera, texture and skinned-mesh facts
 * first call TestHost.Start so that GameObjects, cameras and render textures can be created. Each
 * scene fact builds its own small hierarchy with the Child and Skinned helpers, so the results
 * depend only on the order in which children are added.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Config's type tables, Tools' url names and U3DUtils' helpers, called directly as the scripts call them.</summary>
public class RuleTests {
	/// <summary>
	/// Each row pairs a whole host type name with its type code; only exact names match, so "上衣"
	/// without a suffix, an English name, the empty string and null all give -1.
	/// </summary>
	[Theory]
	[InlineData("上衣长袖", 17)] [InlineData("上衣短袖", 18)] [InlineData("上衣无袖", 19)] [InlineData("上衣蝙蝠袖", 20)]
	[InlineData("外套长袖", 33)] [InlineData("外套短袖", 34)] [InlineData("外套无袖", 35)] [InlineData("外套蝙蝠袖", 36)]
	[InlineData("连衣裙长袖", 49)] [InlineData("连衣裙短袖", 50)] [InlineData("连衣裙无袖", 51)] [InlineData("连衣裙蝙蝠袖", 52)]
	[InlineData("婚装长袖", 97)] [InlineData("婚装短袖", 98)] [InlineData("婚装无袖", 99)] [InlineData("婚装蝙蝠袖", 100)]
	[InlineData("裙子", 64)] [InlineData("裤子长裤", 81)] [InlineData("裤子短裤", 82)]
	[InlineData("连体裤长袖长裤", 113)] [InlineData("连体裤短袖长裤", 114)] [InlineData("连体裤无袖长裤", 115)] [InlineData("连体裤蝙蝠袖长裤", 116)]
	[InlineData("连体裤长袖短裤", 117)] [InlineData("连体裤短袖短裤", 118)] [InlineData("连体裤无袖短裤", 119)] [InlineData("连体裤蝙蝠袖短裤", 120)]
	[InlineData("内衣", 128)] [InlineData("包包背包", 273)] [InlineData("包包斜挎包", 274)] [InlineData("包包单肩包", 275)] [InlineData("包包手提包", 276)]
	[InlineData("项链", 256)] [InlineData("耳环", 289)] [InlineData("发饰", 290)] [InlineData("戒指", 291)] [InlineData("腕饰", 294)]
	[InlineData("帽子", 295)] [InlineData("假发", 296)] [InlineData("眼镜", 297)] [InlineData("手表", 304)] [InlineData("发饰头冠", 305)] [InlineData("旅行箱", 320)]
	[InlineData(null, -1)] [InlineData("", -1)] [InlineData("上衣", -1)] [InlineData("ring", -1)]
	public void GetTryonTypeMapsEachHostName(string name, int type) {
		Assert.Equal(type, Config.GetTryonType(name));
	}

	/// <summary>Group, clothes, top clothes, layer priority and IK mode of each type code, as Config's tables and comments give them.</summary>
	[Theory]
	[InlineData(16, 16, true, true, 3, -1)] [InlineData(17, 16, true, true, 3, 1)] [InlineData(18, 16, true, true, 3, 2)] [InlineData(19, 16, true, true, 3, 4)] [InlineData(20, 16, true, true, 3, 3)]
	[InlineData(33, 32, true, true, 2, 1)] [InlineData(34, 32, true, true, 2, 2)] [InlineData(35, 32, true, true, 2, 4)] [InlineData(36, 32, true, true, 2, 3)]
	[InlineData(48, 48, true, true, 4, -1)] [InlineData(49, 48, true, true, 4, 33)] [InlineData(50, 48, true, true, 4, 34)] [InlineData(51, 48, true, true, 4, 36)] [InlineData(52, 48, true, true, 4, 35)]
	[InlineData(64, 64, true, false, 5, 7)] [InlineData(80, 80, true, false, 6, -1)] [InlineData(81, 80, true, false, 6, 5)] [InlineData(82, 80, true, false, 6, 6)]
	[InlineData(97, 96, true, true, 3, 1)] [InlineData(98, 96, true, true, 3, 2)] [InlineData(99, 96, true, true, 3, 4)] [InlineData(100, 96, true, true, 3, 3)]
	[InlineData(112, 112, true, true, 4, -1)] [InlineData(113, 112, true, true, 4, 17)] [InlineData(114, 112, true, true, 4, 18)] [InlineData(115, 112, true, true, 4, 19)] [InlineData(116, 112, true, true, 4, 20)]
	[InlineData(117, 112, true, true, 4, 21)] [InlineData(118, 112, true, true, 4, 22)] [InlineData(119, 112, true, true, 4, 23)] [InlineData(120, 112, true, true, 4, 24)]
	[InlineData(128, 128, true, false, 0, -1)] [InlineData(256, 256, false, false, 0, 16)] [InlineData(274, 272, false, false, 0, -1)] [InlineData(276, 272, false, false, 0, -1)]
	[InlineData(289, 288, false, false, 0, -1)] [InlineData(293, 288, false, false, 0, -1)] [InlineData(304, 288, false, false, 0, -1)] [InlineData(305, 288, false, false, 0, -1)] [InlineData(320, 320, false, false, 0, -1)]
	public void TypeRulesPerType(int type, int main, bool clothes, bool top, int priority, int ik) {
		// Codes of one garment group share that group's code, and accessories 274 and 276 give
		// 272. Codes 289 through 305 give 288; 304 and 305 among them, so the group is not simply
		// the code with its low four bits cleared.
		Assert.Equal(main, Config.GetMainType(type));
		// In these rows, clothes covers every code from 16 through 128 and nothing from 256 up,
		// while top clothes also leaves out 64, the 80 group and 128.
		Assert.Equal(clothes, Config.IsClothesType(type));
		Assert.Equal(top, Config.IsTopClothesType(type));
		// Priorities seen are 2 for the 32 group, 3 for the 16 and 96 groups, 4 for 48 and 112, 5
		// for 64, 6 for 80, and 0 for 128 and every accessory.
		Assert.Equal(priority, Config.getLayerPriority(type));
		// Bare group codes and most accessories give -1, 256 gives 16, and the order within a
		// group isn't kept, e.g. 19 gives 4 but 20 gives 3, and 51 gives 36 but 52 gives 35.
		Assert.Equal(ik, Config.GetIKOfType(type));
	}

	/// <summary>Whether a worn item (first) goes when the second is put on; each pair is checked both ways round.</summary>
	[Theory]
	[InlineData(17, 20, true)] [InlineData(33, 100, true)] [InlineData(64, 82, true)]
	[InlineData(49, 120, true)] [InlineData(291, 292, true)] [InlineData(291, 293, true)] [InlineData(274, 274, true)]
	[InlineData(17, 33, false)] [InlineData(17, 49, false)] [InlineData(49, 81, false)] [InlineData(64, 17, false)] [InlineData(292, 293, false)]
	[InlineData(128, 17, false)] [InlineData(256, 291, false)]
	public void IsNeedReplaceByGroup(int worn, int added, bool replace) {
		// Both argument orders must agree. Same-group codes replace each other, even a code with
		// itself, and so do some cross-group pairs (33 with 100, 49 with 120, 64 with 82). The
		// relation isn't transitive: 291 goes with 292 and with 293, but 292 and 293 coexist.
		Assert.Equal(replace, Config.IsNeedReplace(worn, added));
		Assert.Equal(replace, Config.IsNeedReplace(added, worn));
	}

	/// <summary>
	/// findBaseName drops the directory, everything from the first dot, and one trailing platform
	/// suffix in whatever letter case ("_Android", "_IPHONE", "_WebPlayer", "_android").
	/// findFileName keeps all after the last slash. "android.unity3d" keeps its name since no
	/// underscore precedes it, and a url ending in a slash gives empty strings for both.
	/// </summary>
	[Theory]
	[InlineData("http://h/a/ring_Android.unity3d", "ring", "ring_Android.unity3d")]
	[InlineData("file:///d.x/coat.v2.bundle", "coat", "coat.v2.bundle")]
	[InlineData("/m/Bag_IPHONE.unity3d", "Bag", "Bag_IPHONE.unity3d")]
	[InlineData("a_ios_android", "a_ios", "a_ios_android")]
	[InlineData("x/hat_WebPlayer", "hat", "hat_WebPlayer")]
	[InlineData("x/android.unity3d", "android", "android.unity3d")]
	[InlineData("x/", "", "")]
	public void FindBaseAndFileName(string url, string baseName, string fileName) {
		Assert.Equal(baseName, Tools.findBaseName(url));
		Assert.Equal(fileName, Tools.findFileName(url));
	}

	/// <summary>
	/// Each Ensure helper prefixes the scheme only when the url lacks it, so an already prefixed
	/// url comes back unchanged; EnsureUrlIdentifier accepts the scheme with or without "://", and
	/// "/r.unity3d" becomes a file url with three slashes.
	/// </summary>
	[Fact]
	public void UrlHelpersAddOnlyMissingScheme() {
		Assert.Equal("http://h/x.png", U3DUtils.EnsureHttpIdentifier("h/x.png"));
		Assert.Equal("http://h/x.png", U3DUtils.EnsureHttpIdentifier("http://h/x.png"));
		Assert.Equal("file:///tmp/x.png", U3DUtils.EnsureFileIdentifier("/tmp/x.png"));
		Assert.Equal("file:///tmp/x.png", U3DUtils.EnsureFileIdentifier("file:///tmp/x.png"));
		Assert.Equal("http://h/r.unity3d", U3DUtils.EnsureUrlIdentifier("h/r.unity3d", "http"));
		Assert.Equal("file:///r.unity3d", U3DUtils.EnsureUrlIdentifier("/r.unity3d", "file://"));
		Assert.Equal("file:///r.unity3d", U3DUtils.EnsureUrlIdentifier("file:///r.unity3d", "file"));
	}

	/// <summary>
	/// Appends a named, tagged object under parent; the call order sets the sibling order that the
	/// ordered search results below depend on.
	/// </summary>
	static Transform Child(Transform parent, string name, string tag = "Untagged") {
		var go = new GameObject(name) { tag = tag };
		go.transform.parent = parent;
		return go.transform;
	}

	[Fact]
	public void ChildSearchesByNameTagAndPart() {
		TestHost.Start();
		Transform root = new GameObject("Root").transform;
		// Root holds Arm (Bone) > hand (Grip) > Finger, then arm, then Leg with Arm (Bone) and
		// LegPad (Grip); the two "Arm" objects and "arm" separate direct from recursive and
		// case-sensitive from ignore-case matches.
		Transform arm = Child(root, "Arm", "Bone"), hand = Child(arm, "hand", "Grip"), finger = Child(hand, "Finger");
		Transform lower = Child(root, "arm"), leg = Child(root, "Leg");
		Transform deepArm = Child(leg, "Arm", "Bone"), pad = Child(leg, "LegPad", "Grip");

		// A slash path is followed down from root, but a plain name is matched only against direct
		// children, so the great-grandchild "Finger" gives null.
		Assert.Same(deepArm, U3DUtils.FindChildEqualsName(root, "Leg/Arm"));
		Assert.Null(U3DUtils.FindChildEqualsName(root, "Finger"));
		Assert.Equal(new[] { arm }, U3DUtils.FindChildsEqualsName(root, "Arm"));
		Assert.Same(arm, U3DUtils.FindChildEqualsIgnoreCaseName(root, "ARM"));
		// Ignore-case matching finds both "Arm" and "arm" among direct children in sibling order,
		// but not the deeper Leg/Arm.
		Assert.Equal(new[] { arm, lower }, U3DUtils.FindChildsEqualsIgnoreCaseName(root, "ARM"));
		// The recursive search reaches Finger and, for "Arm", returns the direct child before the
		// one under Leg; a name found nowhere gives null.
		Assert.Same(finger, U3DUtils.FindChildRecursivelyEqualsName(root, "Finger"));
		Assert.Same(arm, U3DUtils.FindChildRecursivelyEqualsName(root, "Arm"));
		Assert.Null(U3DUtils.FindChildRecursivelyEqualsName(root, "Toe"));
		Assert.Equal(new[] { arm, deepArm }, U3DUtils.FindChildsRecursivelyEqualsName(root, "Arm"));
		// No direct child of root has the "Grip" tag, because hand and LegPad are deeper. The
		// direct tag search therefore gives null, while the recursive ones find hand, then pad.
		Assert.Null(U3DUtils.FindChildEqualsTag(root, "Grip"));
		Assert.Equal(new[] { arm }, U3DUtils.FindChildsEqualsTag(root, "Bone"));
		Assert.Same(hand, U3DUtils.FindChildRecursivelyEqualsTag(root, "Grip"));
		Assert.Equal(new[] { hand, pad }, U3DUtils.FindChildsRecursivelyEqualsTag(root, "Grip"));
		// Contains-matching is case-sensitive: "Leg" hits Leg itself before LegPad, and "rm" finds
		// Arm, arm and Leg/Arm only.
		Assert.Same(leg, U3DUtils.FindChildRecursivelyContainsName(root, "Leg"));
		Assert.Same(pad, U3DUtils.FindChildRecursivelyContainsName(root, "Pad"));
		Assert.Equal(new[] { arm, lower, deepArm }, U3DUtils.FindChildsRecursivelyContainsName(root, "rm"));
		// The recursive ignore-case search finds Finger from "FING", while the direct one with
		// "AR" keeps to root's children and so leaves out Leg/Arm.
		Assert.Same(finger, U3DUtils.FindChildRecursivelyContainsIgnoreCaseName(root, "FING"));
		Assert.Equal(new[] { arm, lower }, U3DUtils.FindChildsContainsIgnoreCaseName(root, "AR"));
		// GetRootTransform climbs from Finger up to Root, and FindGameObjectOfName finds an object
		// by name anywhere in the scene.
		Assert.Same(root, U3DUtils.GetRootTransform(finger));
		Assert.Same(finger.gameObject, U3DUtils.FindGameObjectOfName("Finger"));
	}

	[Fact]
	public void SizeConversionsFollowCameraProjection() {
		TestHost.Start();
		var cam = new GameObject("RuleCam").AddComponent<Camera>();
		cam.transform.position = new Vector3(0, 0, -10);
		cam.orthographic = true;  // 10 world units over 1280 px: 128 px a unit
		// At depth 0 the orthographic view spans 5.625 by 10 world units; at 128 px a unit that is
		// a 720 by 1280 px screen.
		Vector2 world = U3DUtils.ScreenToWorldSize(cam, new Vector2(Screen.width, Screen.height), 0);
		Assert.Equal(5.625f, world.x, 3);
		Assert.Equal(10f, world.y, 3);
		// One world unit is 128 px, and WorldToScreenSize scales x and y by it while z passes
		// through, so (1, 2, 3) gives (128, 256, 3).
		Assert.Equal(128f, U3DUtils.WorldToScreenDistance(cam, 1), 2);
		Vector3 screen = U3DUtils.WorldToScreenSize(cam, new Vector3(1, 2, 3));
		Assert.Equal(new[] { 128f, 256f, 3f }, new[] { screen.x, screen.y, screen.z }.Select(v => (float)System.Math.Round(v, 2)));

		cam.orthographic = false;  // 60° high at 10 units: 11.547 world units over 1280 px
		// Perspective size grows with depth. At 10 units the height is 2·10·tan 30° = 11.547 and
		// the width is 11.547·720/1280 = 6.495, while depth 0 gives size 0.
		world = U3DUtils.ScreenToWorldSize(cam, new Vector2(Screen.width, Screen.height), 10);
		Assert.Equal(6.4952f, world.x, 3);
		Assert.Equal(11.547f, world.y, 3);
		Assert.Equal(0f, U3DUtils.ScreenToWorldSize(cam, new Vector2(100, 100), 0).y, 3);
		// One unit maps to 1280 / 11.547 ≈ 110.85 px, the scale at 10 units' depth, where the
		// origin lies from this camera.
		Assert.Equal(110.851f, U3DUtils.WorldToScreenDistance(cam, 1), 2);
	}

	/// <summary>
	/// Levels divide the source by 4, 8, 12, 16, 20 and so on, with no side below 8, and the last
	/// level is always 8 by 8; for example, 300 high gives 75, 37, 25, 18, 15. These rows never
	/// yield fewer than four levels, so count 2 still gives four textures.
	/// </summary>
	[Theory]
	[InlineData(256, 128, 2, "64x32 32x16 21x10 8x8")]
	[InlineData(512, 300, 6, "128x75 64x37 42x25 32x18 25x15 8x8")]
	[InlineData(40, 40, 4, "10x10 8x8 8x8 8x8")]
	public void HDRBlurTextureSizes(int width, int height, int count, string sizes) {
		RenderTexture[] levels = U3DUtils.ComputeHDRBlurTexture(new Texture2D(width, height), count);
		Assert.Equal(sizes, string.Join(" ", levels.Select(t => t.width + "x" + t.height)));
	}

	/// <summary>A skinned child whose bind pose for each bone is marked by a translation of 1, 2, ... in bone order.</summary>
	static SkinnedMeshRenderer Skinned(Transform parent, string name, int vertices, int subMeshes, Transform[] bones, params string[] materials) {
		var smr = Child(parent, name).gameObject.AddComponent<SkinnedMeshRenderer>();
		// The vertices are all zero and there are no triangles; only the vertex count, submesh
		// count and bind poses matter to the combine.
		smr.sharedMesh = new Mesh { vertices = new Vector3[vertices], subMeshCount = subMeshes, bindposes = bones.Select((b, i) => new Matrix4x4 { m03 = i + 1, m33 = 1 }).ToArray() };
		smr.bones = bones;
		// The materials use the built-in Diffuse shader and carry the given names, one per
		// submesh.
		smr.sharedMaterials = materials.Select(m => new Material(Shader.Find("Diffuse")) { name = m }).ToArray();
		return smr;
	}

	[Fact]
	public void CombineSkinnedMeshesRemapsBonesToClone() {
		TestHost.Start();
		Transform avatar = new GameObject("Avatar").transform;
		// Avatar > Armature > Hips > Spine holds the bones. Body (3 vertices, 2 submeshes, both
		// bones), Hat (2 vertices, Spine only) and Cape are renderer children of Avatar.
		Transform hips = Child(Child(avatar, "Armature"), "Hips"), spine = Child(hips, "Spine");
		SkinnedMeshRenderer body = Skinned(avatar, "Body", 3, 2, new[] { hips, spine }, "skin", "cloth");
		Skinned(avatar, "Hat", 2, 1, new[] { spine }, "felt");
		// Cape is deactivated, so its bone, vertices and material must be absent from the merged
		// result.
		Skinned(avatar, "Cape", 5, 1, new[] { hips }, "silk").gameObject.SetActive(false);

		GameObject clone = U3DUtils.CombineSkinnedMeshes(avatar.gameObject);
		TestHost.Frames(1);
		var merged = clone.GetComponent<SkinnedMeshRenderer>();
		// Bones once per submesh of each active renderer, each the clone's own transform of that name.
		Assert.Equal("Hips Spine Hips Spine Spine", string.Join(" ", merged.bones.Select(b => b.name)));
		// Every merged bone has the clone as its root, so none points back into the source avatar.
		Assert.All(merged.bones, b => Assert.Same(clone.transform, U3DUtils.GetRootTransform(b)));
		Assert.Same(clone.transform.Find("Armature/Hips/Spine"), merged.bones[1]);
		// Bind poses repeat per submesh the same way: Body's pair twice, then Hat's single pose,
		// which was index 0 in Hat and so also reads 1.
		Assert.Equal("1 2 1 2 1", string.Join(" ", merged.sharedMesh.bindposes.Select(p => p.m03)));
		// Vertices are copied per submesh too: Body's 3 twice plus Hat's 2 make 8, with Cape's 5
		// left out.
		Assert.Equal(3 * 2 + 2, merged.sharedMesh.vertices.Length);
		// One material slot per submesh, each keeping its own submesh.
		Assert.Equal("skin cloth felt", string.Join(" ", merged.sharedMaterials.Select(m => m.name.Replace(" (Instance)", ""))));
		Assert.Equal(3, merged.sharedMesh.subMeshCount);
		// The clone keeps the bone hierarchy but drops the renderer children, while the source
		// avatar and Body's bone list stay as they were.
		Assert.Null(clone.transform.Find("Body"));
		Assert.Null(clone.transform.Find("Hat"));
		Assert.Same(hips, body.bones[0]);
		Assert.NotNull(avatar.Find("Body"));

		// A source whose root holds the renderer gives a live clone with that mesh.
		GameObject solo = U3DUtils.CombineSkinnedMeshes(body.gameObject);
		TestHost.Frames(1);
		// Assert.True relies on Unity's implicit bool on GameObject, which is false for a
		// destroyed object as well as for null.
		Assert.True(solo);
		// Body's two submeshes survive when the renderer sits on the root itself.
		Assert.Equal(2, solo.GetComponent<SkinnedMeshRenderer>().sharedMesh.subMeshCount);
	}
}
