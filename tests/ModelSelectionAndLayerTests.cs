/*
 * Drives the try-on scene through handler commands and checks two things after each step: the host
 * calls the scene reported, which Take returns and clears, and the scene objects themselves,
 * through material highlight, activity, depth and render queue. Tryon wears the models before any
 * check, so every test starts with its models in place and an empty call log. Engine.Errors shows
 * whether a command ended in a logged exception.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Selecting models and the control modes, visibility, swapping layers, the gold finishes, hiding or removing the selection.</summary>
public class ModelSelectionAndLayerTests {
	const string Handler = "PlatformMessageHandler ";

	/// <summary>The try-on scene with the given models (id, bundle, type), host calls cleared.</summary>
	static void Tryon(params (string id, string file, int type)[] models) {
		TestHost.StartTryon();
		foreach (var m in models) TestHost.Run(TestHost.AddModel(m.id, m.file, m.type));
		// Dropping the calls made during setup means each test's first Take sees only its own
		// commands.
		AndroidHost.Clear();
	}

	/// <summary>
	/// Clearing after every read makes each call return only what happened since the previous one.
	/// </summary>
	static List<string> Take() { var calls = TestHost.Calls(); AndroidHost.Clear(); return calls; }

	static GameObject Model(string id, int i = 0) { return TestHost.Models(id)[i]; }

	static Material Part(string id, string part, int i = 0) { return Model(id, i).transform.Find(part).GetComponent<Renderer>().sharedMaterial; }

	/// <summary>The highlight the selection gives its materials.</summary>
	static float Alpha(string id, string part, int i = 0) { return Part(id, part, i).GetFloat("_AlphaAmount"); }

	[Fact]
	public void SelectModelHighlightsItAndUnknownIdClears() {
		Tryon(("r1", "ring.unity3d", 291), ("e1", "earring.unity3d", 289));
		TestHost.Run(Handler + "NotifySetSelectModel r1");
		Assert.Equal(new[] { "onModelVisibleChanged(r1, True)", "onUIStateChanged(ACTION)", "onSelectedModelChanged(r1)" }, Take());
		Assert.Equal(0.3f, Alpha("r1", "band"));
		GameObject menu = TestHost.Find("FloatMenu");
		Assert.True(menu.activeSelf);
		Assert.Same(Model("r1").transform, menu.GetComponent<BindToTarget>().bindTarget);

		TestHost.Run(Handler + "NotifySetSelectModel e1");
		// Moving the selection between models raises no UI state change because the state is
		// already ACTION; the old highlight drops to 0, and only the first of the two earring
		// objects is highlighted.
		Assert.Equal(new[] { "onModelVisibleChanged(e1, True)", "onSelectedModelChanged(e1)" }, Take());
		Assert.Equal(0f, Alpha("r1", "band"));
		Assert.Equal(0.3f, Alpha("e1", "hook"));
		Assert.Equal(0f, Alpha("e1", "hook", 1));

		// The first unknown id clears the selection; the second finds nothing selected and raises
		// no notice.
		TestHost.Run(Handler + "NotifySetSelectModel nope", Handler + "NotifySetSelectModel nope");
		Assert.Equal(new[] { "onUIStateChanged(NORMAL)", "onSelectedModelChanged()" }, Take());
		Assert.Equal(0f, Alpha("e1", "hook"));
		Assert.False(menu.activeSelf);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ControlModeNoneClearsAndBlocksSelecting() {
		Tryon(("r1", "ring.unity3d", 291));
		TestHost.Run(Handler + "NotifySetSelectModel r1");
		AndroidHost.Clear();
		TestHost.Run(Handler + "NotifySetSelectObjectControlMode NONE", Handler + "NotifySetSelectModel r1");
		// Under NONE the selection is cleared, and a select command only reports the model as
		// visible, with no selection change.
		Assert.Equal(new[] { "onUIStateChanged(NORMAL)", "onSelectedModelChanged()", "onModelVisibleChanged(r1, True)" }, Take());
		Assert.Equal(0f, Alpha("r1", "band"));
		Assert.False(TestHost.Find("FloatMenu").activeSelf);

		// Each mode name allows selecting again; a name that is none of them (here misspelt) is NONE.
		foreach (string mode in new[] { "ONLY_ACTIONFRAME", "ONLY_GESTURE", "SUPPORT_ACTIONFRAMW_AND_GESTURE", "SUPPORT_ACTIONFRAME_AND_GESTURE" }) {
			TestHost.Run(Handler + "NotifySetSelectObjectControlMode " + mode, Handler + "NotifySetSelectModel r1");
			var calls = Take();
			Assert.Equal(mode != "SUPPORT_ACTIONFRAME_AND_GESTURE", calls.Contains("onSelectedModelChanged(r1)"));
			// Ending each pass with NONE makes the next pass start with nothing selected, so a
			// permitted select always raises onSelectedModelChanged.
			TestHost.Run(Handler + "NotifySetSelectObjectControlMode NONE");
		}
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void SetModelVisibleHidesAndShowsEveryObjectOfTheModel() {
		Tryon(("e1", "earring.unity3d", 289), ("r1", "ring.unity3d", 291));
		TestHost.Run(Handler + "NotifySetModelVisible e1@false");
		Assert.Equal(new[] { "onModelVisibleChanged(e1, False)" }, Take());
		Assert.Equal(2, TestHost.Models("e1").Count);
		Assert.All(TestHost.Models("e1"), g => Assert.False(g.activeSelf));
		Assert.True(Model("r1").activeSelf);

		// The unknown id raises no notice.
		TestHost.Run(Handler + "NotifySetModelVisible e1@true", Handler + "NotifySetModelVisible nope@false");
		Assert.Equal(new[] { "onModelVisibleChanged(e1, True)" }, Take());
		Assert.All(TestHost.Models("e1"), g => Assert.True(g.activeSelf));
	}

	[Fact]
	public void InterchangeModelLayerSwapsLayersAndDepths() {
		Tryon(("t1", "top.unity3d", 17), ("t2", "top.unity3d", 33));
		// t2 starts at layer 1 and z -1, t1 at layer 0; the swap exchanges both.
		Assert.Equal(-1f, Model("t2").transform.position.z);
		TestHost.Run(Handler + "NotifyInterchangeModelLayer t1@t2");
		Assert.Equal(new[] { "onModelLayerChanged(t1, 1)", "onModelLayerChanged(t2, 0)" }, Take());
		Assert.Equal(-1f, Model("t1").transform.position.z);
		Assert.Equal(0f, Model("t2").transform.position.z);
		// t1, now at layer 1, expects render queue 4010, where a coat at layer 2 expects 4020 in
		// ModelTests.
		Assert.Equal(4010, Model("t1").GetComponent<SetRenderQueue>().renderQueue);
		Assert.Empty(Engine.Errors);

		// Both ids must be worn: an unknown one throws before anything is swapped.
		TestHost.Run(Handler + "NotifyInterchangeModelLayer t1@nope");
		Assert.Empty(Take());
		Assert.Contains(Engine.Errors, e => e.Contains("KeyNotFoundException"));
		Assert.Equal(-1f, Model("t1").transform.position.z);
	}

	[Fact]
	public void ChangeAllModelMaterialTurnsEveryMetalPart() {
		Tryon();
		TestHost.Run(TestHost.AddModel("r1", "ring.unity3d", 291));
		Assert.Equal("onModelMaterialChanged(r1, K白)", TestHost.Calls().Last());  // white gold is the default finish
		TestHost.Run(TestHost.AddModel("e1", "earring.unity3d", 289), TestHost.AddModel("t1", "top.unity3d", 17));
		CombineTryonController c = CombineTryonController.instance;
		Assert.Equal(c.Material_White_KGold.color, Part("r1", "band").color);
		AndroidHost.Clear();

		foreach (var (tag, gold) in new[] { ("K红", c.Material_Red_KGold), ("K黄", c.Material_Yellow_KGold) }) {
			TestHost.Run(Handler + "NotifyChangeAllModelMaterial " + tag);
			// There is one notice per object, so the two-object earring reports twice, and the top
			// is reported even though its cloth keeps its material.
			Assert.Equal(new[] { "r1", "e1", "e1", "t1" }.Select(id => "onModelMaterialChanged(" + id + ", " + tag + ")"), Take());
			foreach (Material m in new[] { Part("r1", "band"), Part("e1", "hook"), Part("e1", "hook", 1) }) {
				Assert.StartsWith(gold.name, m.name);
				Assert.Equal(gold.color, m.color);
			}
			Assert.StartsWith("cotton", Part("t1", "cloth").name);
			Assert.StartsWith("Default-Material", Part("r1", "shadow").name);
		}

		// A tag outside the known finishes raises nothing and leaves the yellow finish from the
		// last pass in place, which the scene dump also shows.
		TestHost.Run(Handler + "NotifyChangeAllModelMaterial K绿");
		Assert.Empty(Take());
		Assert.StartsWith("yellow_kgold", Part("r1", "band").name);
		Assert.Matches(@"\n  band .*\n      material yellow_kgold", TestHost.Capture(() => TestHost.Run("dump ring")));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void HideOrRemoveSelectedRemovesALayerOnceAllItsObjectsAreHidden() {
		Tryon(("r1", "ring.unity3d", 291), ("e1", "earring.unity3d", 289));
		TestHost.Run(Handler + "NotifySetSelectModel r1", Handler + "NotifyHideOrRemoveSelectedModle x");
		// The ring has a single object, so hiding it removes the whole model once the selection is
		// cleared.
		Assert.Equal(new[] { "onModelVisibleChanged(r1, True)", "onUIStateChanged(ACTION)", "onSelectedModelChanged(r1)", "onUIStateChanged(NORMAL)", "onSelectedModelChanged()", "onModelRemoved(r1)" }, Take());
		Assert.Empty(TestHost.Models("r1"));

		// One earring hidden: the selection goes, the layer stays.
		TestHost.Run(Handler + "NotifySetSelectModel e1", Handler + "NotifyHideOrRemoveSelectedModle x");
		Assert.Equal(new[] { "onModelVisibleChanged(e1, True)", "onUIStateChanged(ACTION)", "onSelectedModelChanged(e1)", "onUIStateChanged(NORMAL)", "onSelectedModelChanged()" }, Take());
		GameObject left = Model("e1"), right = Model("e1", 1);
		Assert.False(left.activeSelf);
		Assert.True(right.activeSelf);

		// The other one, selected by a tap, hidden too: the layer is removed.
		Vector3 p = Camera.main.WorldToScreenPoint(right.transform.position);
		// InvariantCulture keeps a decimal point in the command text whatever the locale. A tap
		// selection raises no onModelVisibleChanged, unlike NotifySetSelectModel.
		TestHost.Run("tap " + p.x.ToString(CultureInfo.InvariantCulture) + " " + p.y.ToString(CultureInfo.InvariantCulture), Handler + "NotifyHideOrRemoveSelectedModle x");
		Assert.Equal(new[] { "onUIStateChanged(ACTION)", "onSelectedModelChanged(e1)", "onUIStateChanged(NORMAL)", "onSelectedModelChanged()", "onModelRemoved(e1)" }, Take());
		Assert.Empty(TestHost.Models("e1"));
		Assert.Empty(Engine.Errors);
	}
}
