/*
 * Loads background and person photos into the try-on scene through NotifyLoadImage, either from
 * files or from a local HTTP server. It checks how each photo is sized and placed and what the
 * host is told. It also covers replacing and removing photos, missing sources, requests sent
 * before the scene exists, and two requests for one url. Photos are written by TestHost.Photo into
 * TestHost.TempDir, the folder the server serves. xUnit builds a new instance for each test and
 * disposes it afterwards, which stops any server that test started.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The try-on scene's background and person photos: load from file and http, place, replace, queue, fail, remove.</summary>
public class ImageTests : IDisposable {
	/// <summary>
	/// Set only by Serve. It is null in tests that load from files.
	/// </summary>
	LocalHttp server;

	/// <summary>Serves the photo folder on 127.0.0.1 (404 for what is not there); returns the base url.</summary>
	string Serve() {
		server = new LocalHttp((r, body) => {
			// The request path, minus its leading slash, names a file in TestHost.TempDir.
			// Returning null for a missing file gives the 404.
			string file = Path.Combine(TestHost.TempDir, r.Url.AbsolutePath.TrimStart('/'));
			return File.Exists(file) ? File.ReadAllBytes(file) : null;
		});
		return server.Url;
	}

	public void Dispose() { if (server != null) server.Dispose(); }

	static string Load(string tag, string source, string extra = "") {
		// A source starting with http is sent under the url key, and anything else under path.
		// extra is appended inside the JSON object.
		string key = source.StartsWith("http") ? "url" : "path";
		return "PlatformMessageHandler NotifyLoadImage {\"tag\":\"" + tag + "\",\"" + key + "\":\"" + source + "\"" + extra + "}";
	}

	static UITexture Background() { return TestHost.Find("BackgroundImage").GetComponent<UITexture>(); }
	static Texture PersonTexture() { return TestHost.Find("PersonImage").GetComponent<Renderer>().sharedMaterial.mainTexture; }
	static Transform ImageWhole() { return TestHost.Find("ImageWhole").transform; }
	/// <summary>
	/// Keeps only the load-finished calls, so other host calls made during start-up do not disturb
	/// the checks.
	/// </summary>
	static List<string> Loaded() { return TestHost.Calls().Where(c => c.StartsWith("onImageLoadFinished")).ToList(); }

	[Fact]
	public void BackgroundFromFileOrHttpCoversWindow() {
		string jpg = TestHost.Photo("bg.jpg", 1000, 1000);
		TestHost.StartTryon();
		TestHost.Run(Load("BACKGROUND_IMAGE", jpg));
		UITexture bg = Background();
		Assert.True(bg.gameObject.activeSelf);
		Assert.Equal(new[] { 1000, 1000 }, new[] { bg.mainTexture.width, bg.mainTexture.height });
		// The 1000 x 1000 photo is scaled to cover the 720 x 1280 window. The height of 1280 sets
		// the scale, which gives 1280 x 1280.
		Assert.Equal(new[] { 1280, 1280 }, new[] { bg.width, bg.height });
		Assert.Equal(new[] { "onImageLoadFinished(BACKGROUND_IMAGE, file://" + jpg + ")" }, Loaded());
		Assert.Empty(Engine.Errors);

		// The same from a local server.
		TestHost.Photo("wide.jpg", 600, 400);
		string url = Serve() + "wide.jpg";
		AndroidHost.Clear();
		TestHost.Run(Load("BACKGROUND_IMAGE", url));
		Assert.Equal(new[] { 600, 400 }, new[] { bg.mainTexture.width, bg.mainTexture.height });
		// A 600 x 400 photo at a height of 1280 gives a width of 1920, wider than the window.
		Assert.Equal(new[] { 1920, 1280 }, new[] { bg.width, bg.height });
		Assert.Equal(new[] { "onImageLoadFinished(BACKGROUND_IMAGE, " + url + ")" }, Loaded());
	}

	[Fact]
	public void PersonImageStretchedToPhotoAndCoversScreen() {
		string png = TestHost.Photo("person.png", 400, 800);
		TestHost.StartTryon();
		TestHost.Run(Load("PERSON_IMAGE", png));
		Assert.True(TestHost.Find("PersonImage").activeSelf);
		Assert.Equal(new[] { 400, 800 }, new[] { PersonTexture().width, PersonTexture().height });
		// The screen is 1.125 x 2 world units: the 1:2 photo keeps its aspect and covers it, full width.
		Vector3 size = ImageWhole().GetComponent<Collider>().bounds.size;
		Assert.Equal(1.125f, size.x, 3);
		Assert.Equal(2.25f, size.y, 3);
		Assert.Equal(Vector3.one, TestHost.Find("ColliderMenu").transform.localScale);
		Assert.Equal(new[] { "onImageLoadFinished(PERSON_IMAGE, file://" + png + ")" }, Loaded());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void PersonImageRestoresSavedRecord() {
		string png = TestHost.Photo("record.png", 200, 100);
		TestHost.StartTryon();
		// needReadRecord 1 makes the record fields apply: x, y and localScale go to the person,
		// and childXScale and childYScale go to ImageWhole.
		TestHost.Run(Load("PERSON_IMAGE", png, ",\"needReadRecord\":1,\"xPosition\":0.25,\"yPosition\":-0.5,\"localScale\":1.5,\"childXScale\":2,\"childYScale\":0.75"));
		Transform person = TestHost.Find("PersonImage").transform;
		Assert.Equal(0.25f, person.localPosition.x, 4);
		Assert.Equal(-0.5f, person.localPosition.y, 4);
		Assert.Equal(1.5f, person.localScale.x, 4);
		Assert.Equal(new Vector3(2, 0.75f, 1), ImageWhole().localScale);
		Assert.Single(Loaded());
	}

	[Fact]
	public void SecondImageReplacesFirstAndReleasesItsTexture() {
		string first = TestHost.Photo("first.png", 100, 200), second = TestHost.Photo("second.png", 300, 150);
		TestHost.StartTryon();
		TestHost.Run(Load("PERSON_IMAGE", first));
		Texture old = PersonTexture();
		TestHost.Run(Load("PERSON_IMAGE", second));
		// Unity's == null treats a destroyed object as null, which is how the released texture is
		// detected.
		Assert.True(old == null, "the first photo's texture is destroyed");
		Assert.Equal(300, PersonTexture().width);
		AndroidHost.Clear();
		TestHost.Run("PlatformMessageHandler NotifyRemoveAllImages x");
		Assert.Equal(new[] { "onImageRemoved(PERSON_IMAGE, " + second + ")" }, TestHost.Calls());
	}

	[Fact]
	public void ImageSentBeforeSceneLoadsWhenSceneStarts() {
		string jpg = TestHost.Photo("early.jpg", 720, 1280);
		TestHost.Start();
		// Before the try-on scene exists, the request is held and nothing loads.
		TestHost.Run(Load("BACKGROUND_IMAGE", jpg));
		Assert.Empty(Loaded());
		TestHost.Run("PlatformMessageHandler NotifyEnterCombineTryonScene x");
		Assert.Equal(new[] { "onImageLoadFinished(BACKGROUND_IMAGE, file://" + jpg + ")" }, Loaded());
		// A photo with the window's own shape keeps its 720 x 1280 size.
		Assert.Equal(new[] { 720, 1280 }, new[] { Background().width, Background().height });
	}

	[Fact]
	public void MissingFileAnd404LoadNothingAndQueueGoesOn() {
		string good = TestHost.Photo("good.png", 100, 100), next = TestHost.Photo("next.png", 50, 50), bg = TestHost.Photo("keep.jpg", 100, 100);
		string root = Serve();
		TestHost.Start();
		// Both wait for the scene, then load one after the other: the 404 must not hold up the photo behind it.
		TestHost.Run(Load("BACKGROUND_IMAGE", root + "absent.jpg"), Load("PERSON_IMAGE", good));
		TestHost.Run("PlatformMessageHandler NotifyEnterCombineTryonScene x");
		// Only the person photo reports success, and the background stays hidden.
		Assert.Equal(new[] { "onImageLoadFinished(PERSON_IMAGE, file://" + good + ")" }, Loaded());
		Assert.False(TestHost.Find("BackgroundImage").activeSelf);

		// A missing file in place of a shown background leaves that background as it was.
		TestHost.Run(Load("BACKGROUND_IMAGE", bg));
		Texture shown = Background().mainTexture;
		AndroidHost.Clear();
		TestHost.Run(Load("BACKGROUND_IMAGE", Path.Combine(TestHost.TempDir, "absent.jpg")), Load("PERSON_IMAGE", next));
		// The missing file reports nothing, and the person photo queued behind it still loads.
		Assert.Equal(new[] { "onImageLoadFinished(PERSON_IMAGE, file://" + next + ")" }, TestHost.Calls());
		Assert.Same(shown, Background().mainTexture);
		Assert.True(shown != null && Background().gameObject.activeSelf);
		// There is one error each for the 404 and for the missing file.
		Assert.Equal(2, Engine.Errors.Count);
		Assert.All(Engine.Errors, e => Assert.StartsWith("DoWWWLoad ==> www.error", e));
	}

	[Fact]
	public void RemoveImageHidesItAndTellsHost() {
		string png = TestHost.Photo("remove.png", 100, 100), jpg = TestHost.Photo("removebg.jpg", 100, 100);
		TestHost.StartTryon();
		TestHost.Run(Load("PERSON_IMAGE", png), Load("BACKGROUND_IMAGE", jpg));
		AndroidHost.Clear();
		// An unknown tag removes nothing and reports nothing.
		TestHost.Run("PlatformMessageHandler NotifyRemoveImage PERSON_IMAGE", "PlatformMessageHandler NotifyRemoveImage NO_SUCH_IMAGE");
		Assert.False(TestHost.Find("PersonImage").activeSelf);
		Assert.Null(PersonTexture());
		Assert.True(Background().gameObject.activeSelf);
		Assert.Equal(new[] { "onImageRemoved(PERSON_IMAGE, " + png + ")" }, TestHost.Calls());
		TestHost.Run("PlatformMessageHandler NotifyRemoveAllImages x");
		Assert.False(Background().gameObject.activeSelf);
		Assert.Null(Background().mainTexture);
		Assert.Equal("onImageRemoved(BACKGROUND_IMAGE, " + jpg + ")", TestHost.Calls().Last());
		// Two calls in all: the unknown tag adds none, and RemoveAll adds none for the person
		// photo that is already gone.
		Assert.Equal(2, TestHost.Calls().Count);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void SameUrlWhileLoadingIsFetchedOnceAndServesBoth() {
		string root = Serve();
		TestHost.Photo("shared.png", 100, 100);
		TestHost.Start();
		// Both requests are queued until the scene is entered, and then they share one download.
		TestHost.Run(Load("BACKGROUND_IMAGE", root + "shared.png"), Load("PERSON_IMAGE", root + "shared.png"));
		TestHost.Run("PlatformMessageHandler NotifyEnterCombineTryonScene x");
		Assert.Equal(2, Loaded().Count);
		// Only one request reaches the server, and both images hold the same texture object.
		Assert.Single(server.Requests);
		Assert.Same(Background().mainTexture, PersonTexture());
	}
}
