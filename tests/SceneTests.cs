/*
 * Drives the running player through TestHost command strings of the form "object method argument"
 * and checks the scene that results and the calls it sends to the host, read back with
 * TestHost.Calls. Each fact starts a fresh host. AndroidHost.Clear empties the recorded calls so
 * that later assertions see only what the next commands send. Engine.Errors collects logged
 * errors; it is used both to require a clean run and to count failures from malformed commands.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Start, scene switching by the host, the Waiting button, GC and cache, outgoing calls, bad commands.</summary>
public class SceneTests {
	[Fact]
	public void StartSendsUnityStartedOnceAcrossSceneLoads() {
		TestHost.Start();
		// onUnityStarted is sent once at start and never again when later commands load other
		// scenes.
		TestHost.Run("PlatformMessageHandler NotifyEnterCombineTryonScene x", "PlatformMessageHandler NotifyBackToWaiting x");
		Assert.Single(TestHost.Calls(), "onUnityStarted()");
	}

	[Fact]
	public void HostSwitchesScenesAndHandlerSurvives() {
		TestHost.Start();
		TestHost.Run("PlatformMessageHandler NotifyEnterCombineTryonScene x");
		Assert.Equal("CombineTryOn", Application.loadedLevelName);
		// Entering try-on from start sends these four calls in this order, and the loaded scene
		// has the handler and the erasure object.
		Assert.Equal(new[] { "onUnityStarted()", "onUIStateChanged(NORMAL)", "onSceneStarted(CombineTryOn)", "onFullScreenChanged(False)" }, TestHost.Calls());
		Assert.NotNull(CombineTryonController.instance);
		Assert.NotNull(GameObject.Find("otherErasureObject"));
		Assert.NotNull(GameObject.Find("PlatformMessageHandler"));

		AndroidHost.Clear();
		CombineTryonController before = CombineTryonController.instance;
		// Entering the scene that is already loaded keeps the same controller instance and sends
		// only onSceneStarted.
		TestHost.Run("PlatformMessageHandler NotifyEnterCombineTryonScene x");
		Assert.Same(before, CombineTryonController.instance);
		Assert.Equal(new[] { "onSceneStarted(CombineTryOn)" }, TestHost.Calls());

		TestHost.Run("PlatformMessageHandler NotifyEnter3DShowScene x");
		Assert.Equal("3DShow", Application.loadedLevelName);
		Assert.NotNull(ShowController.instance);

		AndroidHost.Clear();
		// Going back to Waiting ends with onSceneStarted(Waiting) and leaves no ShowController
		// object from the 3D show.
		TestHost.Run("PlatformMessageHandler NotifyBackToWaiting x");
		Assert.Equal("onSceneStarted(Waiting)", TestHost.Calls().Last());
		Assert.Null(GameObject.Find("ShowController"));
	}

	[Fact]
	public void WaitingButtonEntersTryon() {
		TestHost.Start();
		// Clicking the Waiting scene's "Button" loads CombineTryOn.
		TestHost.Run("PlatformMessageHandler NotifyBackToWaiting x", "click Button");
		Assert.Equal("CombineTryOn", Application.loadedLevelName);
	}

	[Fact]
	public void CleanCacheEmptiesDownloadCache() {
		TestHost.Start();
		string bundle = Path.Combine(Path.GetTempPath(), "cache-test.unity3d");
		// The bundle is plain text naming an asset and its component; it is rewritten after the
		// first load to show whether a later load reads the cache or the file.
		File.WriteAllText(bundle, "ring BoxCollider\n");
		WWW first = WWW.LoadFromCacheOrDownload("file://" + bundle, 1);
		Assert.True(TestHost.WaitFor(() => first.isDone));
		File.WriteAllText(bundle, "other\n");
		// NotifyGC leaves the download cache alone, so the same version still yields "ring".
		// NotifyCleanCache empties the cache, so the next load reads the rewritten file, which
		// lacks it.
		TestHost.Run("PlatformMessageHandler NotifyGC x");
		WWW cached = WWW.LoadFromCacheOrDownload("file://" + bundle, 1);
		Assert.True(TestHost.WaitFor(() => cached.isDone));
		Assert.NotNull(cached.assetBundle.LoadAsset("ring", typeof(GameObject)));
		TestHost.Run("PlatformMessageHandler NotifyCleanCache x");
		WWW fresh = WWW.LoadFromCacheOrDownload("file://" + bundle, 1);
		Assert.True(TestHost.WaitFor(() => fresh.isDone));
		Assert.Null(fresh.assetBundle.LoadAsset("ring", typeof(GameObject)));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void OutgoingCallsReachTheActivity() {
		TestHost.Start();
		PlatformMessageHandler handler = PlatformMessageHandler.instance;
		handler.CallOnModelLoadFinished("r1", 2, "face", true);
		handler.CallOnIKBounds(new RectBounds { centerX = 1, centerY = 2, width = 3, height = 4 }, new RectBounds());
		string dir = Directory.CreateTempSubdirectory().FullName;
		File.WriteAllText(Path.Combine(dir, "a.txt"), "");
		File.WriteAllText(Path.Combine(dir, "b.txt"), "");
		// CallGetAssetFiles returns bare file names without the directory, and
		// CallNewScreenshotFile gives a different path on each call.
		Assert.Equal(new[] { "a.txt", "b.txt" }, handler.CallGetAssetFiles(dir));
		Assert.NotEqual(handler.CallNewScreenshotFile(), handler.CallNewScreenshotFile());
		var calls = TestHost.Calls();
		Assert.Contains("onModelLoadFinished(r1, 2, face, True)", calls);
		// onIKBounds carries the bounds as JSON; spaces are stripped so the match holds whatever
		// spacing is used.
		string ik = calls.Single(c => c.StartsWith("onIKBounds("));
		Assert.Contains("\"centerX\":1", ik.Replace(" ", ""));
	}

	[Fact]
	public void BadCommandsAreLoggedAndPlayerGoesOn() {
		TestHost.Start();
		// An unknown object, an unknown method and a non-numeric argument each log an error rather
		// than stopping the player, which still obeys the next command.
		TestHost.Run("NoSuchObject Foo", "PlatformMessageHandler NoSuchMethod x", "PlatformMessageHandler NotifyEnterCombineTryonScene x", "PlatformMessageHandler NotifySetModelVisible abc");
		Assert.True(Engine.Errors.Count >= 3);
		TestHost.Run("PlatformMessageHandler NotifyBackToWaiting x");
		Assert.Equal("Waiting", Application.loadedLevelName);
	}
}
