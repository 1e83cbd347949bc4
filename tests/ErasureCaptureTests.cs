/*
 * Drives the try-on player through host commands and checks the erasure controller, the brush
 * sphere and its images, and the host calls that report each change. It also checks the screenshot
 * files or uploads that a capture leaves behind. Each test starts its own scene through TestHost,
 * so host calls are read relative to the ones start-up makes. Captured files are decoded back into
 * textures, which checks both their format and their pixel size.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Erasure states and brush sizes, the brush under the finger, screenshots to file, and their upload.</summary>
public class ErasureCaptureTests {
	/// <summary>
	/// Passing true to GetComponentInChildren lets the controller be found even while its object is
	/// inactive.
	/// </summary>
	static ErasureController Erasure() { return TestHost.Find("otherErasureObject").GetComponentInChildren<ErasureController>(true); }

	/// <summary>
	/// Checks that the file opens with the given leading bytes before decoding it, so a wrong
	/// format fails here rather than in LoadImage. The 2 x 2 texture is only a starting size, which
	/// LoadImage replaces with the image's own.
	/// </summary>
	static Texture2D Image(string file, params byte[] magic) {
		byte[] data = File.ReadAllBytes(file);
		Assert.Equal(magic, data.Take(magic.Length));
		Texture2D t = new Texture2D(2, 2);
		Assert.True(t.LoadImage(data));
		return t;
	}

	/// <summary>
	/// Leading bytes that Image compares against the start of a written file.
	/// </summary>
	static readonly byte[] Jpeg = { 0xFF, 0xD8 }, Png = { 0x89, (byte)'P', (byte)'N', (byte)'G' };

	/// <summary>
	/// Makes a new, uniquely named directory on each call, so tests never read one another's files.
	/// </summary>
	static string Temp() { return Directory.CreateTempSubdirectory("erase-").FullName; }

	[Fact]
	public void OtherErasureStateSwitchesControllerAndTellsHost() {
		TestHost.StartTryon();
		// EDITOR turns the collider on, adds a second material, and shows the sphere and the
		// editor brush image.
		TestHost.Run("PlatformMessageHandler NotifySetOtherErasureState EDITOR");
		ErasureController erasure = Erasure();
		Assert.Equal(ErasureController.State.EDITOR, erasure.state);
		Assert.True(erasure.GetComponent<Collider>().enabled);
		Assert.Equal(new[] { "Particles/Additive", "Mark" }, erasure.GetComponent<MeshRenderer>().sharedMaterials.Select(m => m.shader.name));
		Assert.True(TestHost.Find("Sphere").activeSelf);
		Assert.True(TestHost.Find("BrushEditorImage").activeSelf);

		TestHost.Run("PlatformMessageHandler NotifySetOtherErasureState REMOVE");
		Assert.Equal(ErasureController.State.REMOVE, erasure.state);
		Assert.True(TestHost.Find("BrushRemoveImage").activeSelf);
		Assert.False(TestHost.Find("BrushEditorImage").activeSelf);

		// Any word other than EDITOR or REMOVE falls back to NORMAL, which turns the collider and
		// sphere off and leaves a single material.
		TestHost.Run("PlatformMessageHandler NotifySetOtherErasureState whatever");
		Assert.Equal(ErasureController.State.NORMAL, erasure.state);
		Assert.False(erasure.GetComponent<Collider>().enabled);
		Assert.False(TestHost.Find("Sphere").activeSelf);
		Assert.Single(erasure.GetComponent<MeshRenderer>().sharedMaterials);
		// The first four host calls come from starting the scene. After them, each state change is
		// reported once, in order.
		Assert.Equal(new[] { "onErasureStateChanged(EDITOR)", "onErasureStateChanged(REMOVE)", "onErasureStateChanged(NORMAL)" }, TestHost.Calls().Skip(4));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void OtherBrushSizeByPercentIsClampedAndCloseReturnsToNormal() {
		TestHost.StartTryon();
		TestHost.Run("PlatformMessageHandler NotifySetOtherErasureState EDITOR", "PlatformMessageHandler NotifySetOtherErasureBrushSize 50");
		// The expected sizes fit 0.01 + percent × 0.0009: 50 gives 0.055, 150 is clamped to 100
		// and gives 0.1, 0 gives 0.01, and 12.5 gives 0.02125.
		Assert.Equal(0.055f, Erasure().brushSize, 5);
		Assert.Equal(0.055f, TestHost.Find("Sphere").transform.localScale.x, 5);
		TestHost.Run("PlatformMessageHandler NotifySetOtherErasureBrushSize 150");
		Assert.Equal(0.1f, Erasure().brushSize, 5);
		TestHost.Run("PlatformMessageHandler NotifyCloseSelectedTryonObjectErasure x");
		Assert.Equal(ErasureController.State.NORMAL, Erasure().state);
		// The host hears the clamped 100, not the 150 that was sent, and closing the erasure
		// reports the return to NORMAL.
		Assert.Equal(new[] { "onErasureBrushSizeChanged(50)", "onErasureBrushSizeChanged(100)", "onErasureStateChanged(NORMAL)" }, TestHost.Calls().Skip(5));
		// A decimal point reads the same where the locale writes a decimal comma.
		var culture = System.Globalization.CultureInfo.CurrentCulture;
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		// The culture is put back in finally, so a failing run cannot leave later tests parsing
		// under de-DE.
		try { TestHost.Run("PlatformMessageHandler NotifySetOtherErasureBrushSize 12.5"); } finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
		Assert.Equal(0.02125f, Erasure().brushSize, 5);
	}

	[Fact]
	public void SelectionGatedErasureSettersWaitForAModel() {
		TestHost.StartTryon();
		// With no model selected, these two setters change nothing and report nothing, unlike the
		// Other variants.
		TestHost.Run("PlatformMessageHandler NotifySetErasureState EDITOR", "PlatformMessageHandler NotifySetErasureBrushSize 100");
		Assert.Equal(ErasureController.State.NORMAL, Erasure().state);
		Assert.DoesNotContain(TestHost.Calls(), c => c.StartsWith("onErasure"));

		// AddModel builds the command that loads a model. Once r1 is selected, the same setters
		// take effect.
		TestHost.Run(TestHost.AddModel("r1", "erase-ring.unity3d", 291),
			"PlatformMessageHandler NotifySetSelectModel r1", "PlatformMessageHandler NotifySetErasureState REMOVE", "PlatformMessageHandler NotifySetErasureBrushSize 0");
		Assert.Equal(ErasureController.State.REMOVE, Erasure().state);
		// A brush size of 0 maps to the 0.01 floor of the percent scale.
		Assert.Equal(0.01f, Erasure().brushSize, 5);
		Assert.Equal(new[] { "onSelectedModelChanged(r1)", "onErasureStateChanged(REMOVE)", "onErasureBrushSizeChanged(0)" }, TestHost.Calls().TakeLast(3));
	}

	[Fact]
	public void FingerMovesBrushInEditorOnly() {
		TestHost.StartTryon();
		TestHost.Run("down 100 200");
		// Outside the editor state, a touch leaves the sphere parked at (1000, 1000, 0).
		Assert.Equal(new Vector3(1000, 1000, 0), TestHost.Find("Sphere").transform.position);
		// Screen 720 x 1280 under an orthographic camera of size 1 at z -2000: x (100/360-1)*0.5625, y 200/640-1, then 0.2 higher.
		TestHost.Run("PlatformMessageHandler NotifySetOtherErasureState EDITOR", "down 100 200");
		Vector3 at = TestHost.Find("Sphere").transform.position;
		Assert.Equal(new Vector3(-0.40625f, -0.4875f, -2000f), at);
		// The editor brush image is placed at the same point as the sphere.
		Assert.Equal(at, TestHost.Find("BrushEditorImage").transform.position);
		TestHost.Run("move 350 600 10 40");
		// The move ends at (360, 640), the screen centre, so x is 0 and y is only the 0.2 lift.
		Assert.Equal(new Vector3(0, 0.2f, -2000f), TestHost.Find("Sphere").transform.position);
		// The erasure area covers the screen, top to bottom, in front of the photo.
		ScreenRaycaster raycaster = Engine.SceneObjects().Select(g => g.GetComponent<ScreenRaycaster>()).First(r => r != null);
		// Rows near the top, middle and bottom of the screen all hit the collider named Erasure.
		Assert.All(new[] { 1270f, 640f, 10f }, y => {
			Assert.True(raycaster.Raycast(new Vector2(360, y), out RaycastHit hit));
			Assert.Equal("Erasure", hit.collider.name);
		});
	}

	[Fact]
	public void CaptureWritesScreenSizedJpeg() {
		TestHost.StartTryon();
		string file = Path.Combine(Temp(), "shot.jpg");
		// A path ending in .jpg is written as JPEG at the full 720 x 1280 screen size, and the
		// host is told that path.
		TestHost.Run("PlatformMessageHandler NotifyCaptureScreenShot " + file);
		Texture2D image = Image(file, Jpeg);
		Assert.Equal((720, 1280), (image.width, image.height));
		Assert.Equal("onScreenShotSucceed(" + file + ")", TestHost.Calls().Last());
	}

	[Fact]
	public void SmallScreenCaptureIsPngScaledTo720() {
		TestHost.StartTryon();
		string file = Path.Combine(Temp(), "shot.png");
		// At 480 x 800 the capture is scaled up to a width of 720, so the height is 800 × 1.5 =
		// 1200.
		TestHost.Run("screen 480 800", "PlatformMessageHandler NotifyCaptureScreenShot " + file);
		Texture2D image = Image(file, Png);
		Assert.Equal((720, 1200), (image.width, image.height));
		Assert.Equal("onScreenShotSucceed(" + file + ")", TestHost.Calls().Last());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void CaptureFileComesFromHostOrFails() {
		TestHost.StartTryon();
		// An empty path makes the player ask the host for one through newScreenshotFile, then
		// report success with the path it gets back.
		TestHost.Run("PlatformMessageHandler NotifyCaptureScreenShot ");
		var calls = TestHost.Calls().Skip(4).ToList();
		Assert.Equal("newScreenshotFile()", calls[0]);
		// The file path is cut out of the text of the success call.
		string file = calls[1].Substring("onScreenShotSucceed(".Length).TrimEnd(')');
		Assert.Equal(1280, Image(file, Jpeg).height);
		File.Delete(file);

		// AndroidHost.Clear empties the recorded calls, so the next assertion sees only the
		// failure.
		AndroidHost.Clear();
		// A path into a directory that does not exist fails the write, which is reported with code
		// 1.
		TestHost.Run("PlatformMessageHandler NotifyCaptureScreenShot " + Path.Combine(Temp(), "no-such-dir", "shot.jpg"));
		Assert.Equal(new[] { "onScreenShotFailed(1)" }, TestHost.Calls());
	}

	[Fact]
	public void WebCaptureUploadsScreenImage() {
		string dir = Temp();
		// UploadServer saves what is posted into dir, and the using block disposes it when the
		// test ends.
		using (var server = new UploadServer(dir)) {
			TestHost.Start("WebCombineTryOn");
			// In the web scene the capture is posted to the url instead of being written locally,
			// and no host calls are made.
			TestHost.Run("WebCombineTryonController CaptureScreenShot " + server.Url);
			string saved = Directory.GetFiles(dir).Single();
			Texture2D image = Image(saved, Jpeg);
			Assert.Equal((720, 1280), (image.width, image.height));
			// The last two bytes are checked as well as the first two, so the check covers the end
			// of the saved body as well as its start.
			Assert.Equal(new byte[] { 0xFF, 0xD9 }, File.ReadAllBytes(saved).TakeLast(2));
			Assert.Empty(TestHost.Calls());
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void UploadAnswersReachTheHost() {
		// blocked is a plain file, so the second server's save directory lies under a file and
		// cannot be created.
		string dir = Temp(), blocked = Path.Combine(dir, "a-file");
		File.WriteAllText(blocked, "");
		using (var server = new UploadServer(dir))
		using (var unsaving = new UploadServer(Path.Combine(blocked, "uploads"))) {
			TestHost.StartTryon();
			// When a url is given, the capture is uploaded instead of written, and the host is
			// told the name the server saved the file under, not the url.
			TestHost.Run("PlatformMessageHandler NotifyCaptureScreenShot " + server.Url);
			string name = Path.GetFileName(Directory.GetFiles(dir, "*.jpg").Single());
			Assert.Equal("onScreenShotSucceed(" + name + ")", TestHost.Calls().Last());

			AndroidHost.Clear();
			// An unknown path on the same server and a server that cannot save both fail with code
			// 2, and no second file appears.
			TestHost.Run("PlatformMessageHandler NotifyCaptureScreenShot " + server.Url.Replace("/upload", "/elsewhere"),
				"PlatformMessageHandler NotifyCaptureScreenShot " + unsaving.Url);
			Assert.Equal(new[] { "onScreenShotFailed(2)", "onScreenShotFailed(2)" }, TestHost.Calls());
			Assert.Single(Directory.GetFiles(dir, "*.jpg"));
		}
	}
}
