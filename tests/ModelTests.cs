/*
 * Covers how NotifyAddModel turns a model description, from a local path or a LocalHttp URL, into
 * objects in the try-on scene. Results are judged by the host calls reported and by the objects'
 * names, components, positions and depths. EnterTryon starts each test in the scene with an empty
 * call log, Temp writes bundle files into fresh directories, and Server serves byte tables by
 * path. TestHost.Calls is read without clearing, so each assertion sees every call since the last
 * AndroidHost.Clear, and later checks often filter or skip earlier calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;
using static TestHost;

/// <summary>NotifyAddModel (file, http, typeName, textures), placement, add animation, load failure, layers, replacement, queueing, removal.</summary>
public class ModelTests {
	const string Handler = "PlatformMessageHandler ";

	static void EnterTryon() {
		TestHost.StartTryon();
		AndroidHost.Clear();
	}

	/// <summary>
	/// Each file gets its own new temporary directory, so the same name can be used in several
	/// tests without clashing.
	/// </summary>
	static string Temp(string name, string content) {
		string path = Path.Combine(Directory.CreateTempSubdirectory().FullName, name);
		File.WriteAllText(path, content);
		return path;
	}

	static byte[] Png(string name, int w, int h) { return File.ReadAllBytes(TestHost.Photo(name, w, h)); }

	/// <summary>A local server for the given paths (404 otherwise) that answers after a short delay.</summary>
	static LocalHttp Server(Dictionary<string, byte[]> files) {
		// The 50 ms delay spreads each download over several frames, so progress notices are
		// raised; a path not in the table gets a 404.
		return new LocalHttp((r, body) => { Thread.Sleep(50); byte[] b; return files.TryGetValue(r.Url.AbsolutePath, out b) ? b : null; });
	}

	[Fact]
	public void AddRingFromFileBuildsBoundModel() {
		EnterTryon();
		TestHost.Run(AddModel("r1", "ring.unity3d", 291));
		var calls = TestHost.Calls().Where(c => !c.StartsWith("onModelMaterialChanged")).ToList();  // the default finish: ModelSelectionAndLayerTests
		Assert.Equal("onModelLoadStarted(r1)", calls.First());
		Assert.Equal("onModelLoadFinished(r1, 0, null, False)", calls.Last());
		GameObject ring = Models().Single();
		Assert.Equal("ring", ring.name);
		Assert.Equal(291, ring.GetComponent<TryonObjectManager>().type);
		Assert.Equal("Diamond", ring.GetComponent<DiamondFlashingV2>().diamond.name);
		Assert.False(ring.transform.Find("Diamond/Diamond_Group1_01").gameObject.activeSelf);
		Assert.Same(TestHost.Find("PersonImage").transform, ring.transform.parent.GetComponent<BindToTarget>().bindTarget);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AddFromHttpByTypeNameLoadsTexturesInOrderFirst() {
		var files = new Dictionary<string, byte[]> { ["/ring.unity3d"] = File.ReadAllBytes(TestHost.Data("ring.unity3d")), ["/a.png"] = Png("model-a.png", 4, 2), ["/b.png"] = Png("model-b.png", 2, 6) };
		using (var server = Server(files)) {
			EnterTryon();
			TestHost.Run(Handler + "NotifyAddModel {\"id\":\"r1\",\"url\":\"" + server.Url + "ring.unity3d\",\"typeName\":\"戒指\",\"textureUrl\":[\"" + server.Url + "a.png\",\"" + server.Url + "b.png\"]}");
			// The bundle is requested first, then the textures in their listed order.
			Assert.Equal(new[] { "/ring.unity3d", "/a.png", "/b.png" }, server.Requests);
		}
		var calls = TestHost.Calls().Where(c => !c.StartsWith("onModelMaterialChanged")).ToList();
		// Because of the delay, a progress notice comes straight after onModelLoadStarted.
		Assert.StartsWith("onModelLoadProgress(r1, ", calls[1]);
		Assert.Equal("onModelLoadFinished(r1, 0, null, False)", calls.Last());
		TryonObjectManager ring = Model("r1");
		// The typeName alone, with no type field, sets type 291.
		Assert.Equal(291, ring.type);
		// imageTexture is the image from the first texture URL, 4 by 2, not the second one.
		Assert.Equal(4, ring.imageTexture.width);
		Assert.Equal(2, ring.imageTexture.height);
	}

	[Fact]
	public void EarringsAndCoupleRingsArePlacedApart() {
		EnterTryon();
		string tex = Photo("model-t.png", 3, 5);
		TestHost.Run(AddModel("e1", "earring.unity3d", 289, ",\"texturePath\":[\"" + tex + "\"]"), AddModel("m", "ring.unity3d", 292), AddModel("f", "ring.unity3d", 293));
		Assert.Equal(new[] { "onModelLoadFinished(e1, 0, null, False)", "onModelLoadFinished(m, 1, null, False)", "onModelLoadFinished(f, 2, null, False)" },
			TestHost.Calls().Where(c => c.StartsWith("onModelLoadFinished") || c.StartsWith("onModelRemoved")));
		GameObject left = Models().Single(g => g.name == "earring-left"), right = Models().Single(g => g.name == "earring-right");
		// The two earring objects, and the rings with types 292 and 293, are placed at mirrored x
		// offsets of 0.1 and -0.1; OriginPosition keeps the placed x.
		Assert.Equal(0.1f, left.transform.localPosition.x, 4);
		Assert.Equal(-0.1f, right.transform.localPosition.x, 4);
		// Only the first earring object gets the given texture; the other has none.
		Assert.Equal(3, left.GetComponent<TryonObjectManager>().imageTexture.width);
		Assert.Null(right.GetComponent<TryonObjectManager>().imageTexture);
		Assert.Equal(-0.1f, Model("m").transform.localPosition.x, 4);
		Assert.Equal(0.1f, Model("f").transform.localPosition.x, 4);
		Assert.Equal(0.1f, Model("f").OriginPosition.x, 4);
	}

	[Fact]
	public void UseAnimationPlaysAddAnimation() {
		EnterTryon();
		TestHost.Run(AddModel("r1", "ring.unity3d", 291, ",\"useAnimation\":true"));
		TryonObjectManager ring = Model("r1");
		Transform wrapper = ring.transform.parent;
		Assert.Equal("ring", wrapper.name);
		Assert.Same(TestHost.Find("PersonImage").transform, wrapper.GetComponent<BindToTarget>().bindTarget);
		Assert.Same(ring.transform, ring.effect.GetComponent<BindToTarget>().bindPositionTarget);
		Assert.StartsWith("ChangeOrnamentEffect", ring.effect.name);
		// Right after the add the alpha is above 0, and WaitFor returns true once the fade brings
		// it down to 0.
		Assert.True(ring.imageAlphaAmount > 0);
		// The fade runs on the real clock: about one second.
		var clock = System.Diagnostics.Stopwatch.StartNew();
		Assert.True(WaitFor(() => ring.imageAlphaAmount <= 0));
		Assert.True(clock.Elapsed.TotalSeconds > 0.9);
	}

	[Fact]
	public void UnloadableUrlReportsFailure() {
		using (var server = Server(new Dictionary<string, byte[]>())) {
			EnterTryon();
			TestHost.Run(AddModel("bad", "model-none.unity3d", 291), Handler + "NotifyAddModel {\"id\":\"gone\",\"url\":\"" + server.Url + "x.unity3d\",\"type\":291}");
		}
		var calls = TestHost.Calls();
		// A missing file reports the engine's message with the full path; an HTTP failure reports
		// the status line.
		Assert.Contains("onModelLoadFailed(bad, Couldn't open file " + TestHost.Data("model-none.unity3d") + ")", calls);
		Assert.Contains("onModelLoadFailed(gone, 404 Not Found)", calls);
		Assert.DoesNotContain(calls, c => c.StartsWith("onModelLoadFinished"));
		Assert.Empty(Models());
	}

	[Fact]
	public void BrokenBundleFailsEachTimeAndAGoodOneStillLoads() {
		EnterTryon();
		string broken = Temp("brk.unity3d", "brk Nonexistent\n");
		TestHost.Run(AddModel("brk", broken, 291), AddModel("brk", broken, 291), AddModel("ok", "ring.unity3d", 291));
		// Each attempt reports the same parse error, so a failed bundle is not kept between adds,
		// and a valid bundle added afterwards still loads.
		string failed = "onModelLoadFailed(brk, AssetBundle: data is not a valid bundle: line 1: unknown component type 'Nonexistent')";
		Assert.Equal(2, TestHost.Calls().Count(c => c == failed));
		Assert.Contains("onModelLoadFinished(ok, 0, null, False)", TestHost.Calls());
		Assert.Single(Models());
	}

	[Fact]
	public void ClothesLayersFollowPriorityAndDepth() {
		EnterTryon();
		TestHost.Run(AddModel("coat", "top.unity3d", 33), AddModel("top", "top.unity3d", 17), AddModel("pants", "top.unity3d", 81), AddModel("ring", "ring.unity3d", 291), AddModel("ear", "earring.unity3d", 289));
		// Trace: coat goes in at layer 0; top goes in at 0 and moves coat to 1; pants goes in at 0
		// and moves top to 1 and coat to 2. The jewellery raises no layer notices.
		Assert.Equal(new[] {
			"onModelLoadFinished(coat, 0, null, True)",
			"onModelLayerChanged(coat, 1)", "onModelLoadFinished(top, 0, null, True)",
			"onModelLayerChanged(top, 1)", "onModelLayerChanged(coat, 2)", "onModelLoadFinished(pants, 0, null, True)",
			"onModelLoadFinished(ring, 0, null, False)", "onModelLoadFinished(ear, 1, null, False)" },
			TestHost.Calls().Where(c => !c.StartsWith("onModelLoadStarted") && !c.StartsWith("onModelLoadProgress") && !c.StartsWith("onModelMaterialChanged")));
		// The z value is minus the layer: coat -2, top -1, pants 0.
		Assert.Equal(-2f, Model("coat").transform.position.z);
		Assert.Equal(-1f, Model("top").transform.position.z);
		Assert.Equal(0f, Model("pants").transform.position.z);
		Assert.Equal(0f, Model("ring").transform.position.z);
		Assert.Equal(-1f, Model("ear").transform.position.z);
		Assert.Equal(4000 + 20, Model("coat").GetComponent<SetRenderQueue>().renderQueue);
	}

	[Fact]
	public void ReplacementTakesTheWornItemsPlace() {
		EnterTryon();
		TestHost.Run(AddModel("r1", "ring.unity3d", 291), AddModel("top", "top.unity3d", 17));
		Model("r1").transform.localPosition = new Vector3(0.2f, 0.3f, 0); // where the user had dragged it
		TestHost.Run(AddModel("r2", "ring.unity3d", 291));
		// Three frames let the replacement take over the old position before it is read.
		TestHost.Frames(3);
		Assert.Equal(new Vector2(0.2f, 0.3f), (Vector2)Model("r2").transform.localPosition);
		// top2 is added twice, so the second copy replaces the first, and ring type 292 replaces
		// the worn 291 ring; Skip(2) drops the finished notices of r1 and top from the first
		// command.
		TestHost.Run(AddModel("top2", "top.unity3d", 18), AddModel("top2", "top.unity3d", 18), AddModel("m", "ring.unity3d", 292));
		var calls = TestHost.Calls().Where(c => c.StartsWith("onModelRemoved") || c.StartsWith("onModelLoadFinished")).Skip(2);
		Assert.Equal(new[] {
			"onModelRemoved(r1)", "onModelLoadFinished(r2, 0, null, False)",
			"onModelRemoved(top)", "onModelLoadFinished(top2, 0, null, True)",
			"onModelRemoved(top2)", "onModelLoadFinished(top2, 0, null, True)",
			"onModelRemoved(r2)", "onModelLoadFinished(m, 0, null, False)" }, calls);
		Assert.Equal(2, Models().Count);
		// m, replacing r2, gets the usual x of -0.1 and not the dragged position.
		Assert.Equal(-0.1f, Model("m").transform.localPosition.x, 4);
	}

	[Fact]
	public void ModelsSentBeforeTheSceneAreQueued() {
		TestHost.Start();
		TestHost.Run(AddModel("q1", "ring.unity3d", 291), AddModel("q2", "top.unity3d", 17));
		// Before the scene exists, add commands only queue; the one call so far is the startup
		// notice.
		Assert.Equal(new[] { "onUnityStarted()" }, TestHost.Calls());
		TestHost.Run(Handler + "NotifyEnterCombineTryonScene x");
		var calls = TestHost.Calls();
		// On entering the scene, the queued models start loading before the scene reports that it
		// has started.
		Assert.True(calls.IndexOf("onModelLoadStarted(q2)") < calls.IndexOf("onSceneStarted(CombineTryOn)"));
		Assert.Contains("onModelLoadFinished(q1, 0, null, False)", calls);
		Assert.Contains("onModelLoadFinished(q2, 0, null, True)", calls);
		Assert.Empty(CombineTryonController.preAddModelList);
		// The command settles only once the models have started and what waited on them has run.
		Assert.Contains("onModelMaterialChanged(q1, K白)", calls);
		Assert.NotNull(Model("q1").GetComponent<SetRenderQueue>());
		TestHost.Run(AddModel("rec", "top.unity3d", 18, ",\"needReadRecord\":1,\"scaleSliderValue\":[0.5]"));
		// A recorded scaleSliderValue of 0.5 gives this top an x scale of 1.5.
		Assert.Equal(1.5f, Model("rec").transform.localScale.x, 3);
	}

	[Fact]
	public void RemoveModelAndRemoveAllDestroyObjects() {
		EnterTryon();
		TestHost.Run(AddModel("r1", "ring.unity3d", 291), AddModel("e1", "earring.unity3d", 289), AddModel("t1", "top.unity3d", 17));
		AndroidHost.Clear();
		TestHost.Run(Handler + "NotifyRemoveModel e1", Handler + "NotifyRemoveModel nope");
		// Both earring objects go, and the unknown id raises no notice.
		Assert.Equal(new[] { "onModelRemoved(e1)" }, TestHost.Calls());
		Assert.Null(TestHost.Find("earring-left"));
		Assert.Null(TestHost.Find("earring-right"));
		Assert.Equal(2, Models().Count);
		TestHost.Run(Handler + "NotifyRemoveAllModels x");
		// The log was not cleared in between, so e1 is the earlier removal; removing all reports
		// r1 and then t1.
		Assert.Equal(new[] { "onModelRemoved(e1)", "onModelRemoved(r1)", "onModelRemoved(t1)" }, TestHost.Calls());
		Assert.Null(TestHost.Find("ring"));
		Assert.Null(TestHost.Find("top"));
		Assert.Empty(Engine.Errors);
		// After everything is removed, the same id can be added again.
		TestHost.Run(AddModel("r1", "ring.unity3d", 291));
		Assert.Single(Models());
	}

	[Fact]
	public void AssetNameComesFromTheFileName() {
		EnterTryon();
		// Bundle files are text lines giving an object path and its components.
		// ring_Android.unity3d yields the asset name ring, and model-stud.v2.unity3d yields
		// model-stud.
		string android = Temp("ring_Android.unity3d", File.ReadAllText(TestHost.Data("ring.unity3d")));
		string stud = Temp("model-stud.v2.unity3d", "model-stud BoxCollider\nmodel-stud/pin MeshRenderer\n");
		string wrong = Temp("model-wrong.unity3d", "other BoxCollider\n");
		TestHost.Run(AddModel("a", android, 291), AddModel("s", stud, 289));
		Assert.Equal("ring", Model("a").name);
		Assert.Equal(new[] { "model-stud-left", "model-stud-right" }, Models("s").Select(g => g.name));
		Assert.NotNull(TestHost.Find("model-stud-right").transform.Find("pin"));
		Assert.Empty(Engine.Errors);
		// A bundle whose object name does not match the file name never finishes and logs an
		// engine error.
		TestHost.Run(AddModel("w", wrong, 291));
		Assert.DoesNotContain("onModelLoadFinished(w", string.Join("\n", TestHost.Calls()));
		Assert.NotEmpty(Engine.Errors);
	}

	[Fact]
	public void SameBundleAskedTwiceInOneFrameLoadsOnce() {
		EnterTryon();
		GameObject handler = GameObject.Find("PlatformMessageHandler");
		// SendMessage bypasses Run, so both commands arrive within one frame before Host.Settle
		// lets them finish; both rings come from the one bundle, placed as index 0 and 1.
		handler.SendMessage("NotifyAddModel", "{\"id\":\"m\",\"path\":\"" + TestHost.Data("ring.unity3d") + "\",\"type\":292}");
		handler.SendMessage("NotifyAddModel", "{\"id\":\"f\",\"path\":\"" + TestHost.Data("ring.unity3d") + "\",\"type\":293}");
		Host.Settle();
		var calls = TestHost.Calls();
		Assert.Contains("onModelLoadFinished(m, 0, null, False)", calls);
		Assert.Contains("onModelLoadFinished(f, 1, null, False)", calls);
		Assert.Equal(2, Models().Count);

		// A path that is the start of an already loaded one still loads its own bundle.
		string older = Temp("model-gem.unity3d.old", "model-gem BoxCollider\nmodel-gem/old\n");
		// gem's path is a prefix of older's, which was added first; the child named new shows that
		// gem's own file was read.
		string gem = Path.Combine(Path.GetDirectoryName(older), "model-gem.unity3d");
		File.WriteAllText(gem, "model-gem BoxCollider\nmodel-gem/new\n");
		TestHost.Run(AddModel("o", older, 291), AddModel("g", gem, 291));
		Assert.NotNull(Model("g").transform.Find("new"));
	}
}
