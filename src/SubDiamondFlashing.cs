/*
 * Shows a random handful of the diamond's named child parts while the diamond faces a certain way,
 * hiding the rest. Start collects up to ten children by name in a fixed order and then calls
 * RandomFlashing once. RandomFlashing hides every collected part, checks the orientation, and
 * activates randomly drawn entries. It is public and can be called again to pick a new set.
 */
using UnityEngine;
using System.Collections.Generic;

public class SubDiamondFlashing : MonoBehaviour{
	public Camera currentCamera;
	public Transform[] flashingObjects;
	public int randomFlashingCount = 5;
	
	public string LogTag{
		get { return GetType ().Name; }
	}
	
	void Start (){
		List<Transform> lsFlashingObjs = new List<Transform> ();
		// Matching is by substring and any lookup that finds nothing is skipped, so the array can
		// end up shorter than ten or empty.
		Transform core3Arr = U3DUtils.FindChildRecursivelyContainsName (this.transform, "Diamond_core3_Arr");
		if (core3Arr != null) {
			lsFlashingObjs.Add (core3Arr);
		}
		
		Transform core4Frag1 = U3DUtils.FindChildRecursivelyContainsName (this.transform, "Diamond_core4_frag1");
		if (core4Frag1 != null) {
			lsFlashingObjs.Add (core4Frag1);
		}
		
		Transform core5Frag2 = U3DUtils.FindChildRecursivelyContainsName (this.transform, "Diamond_core5_frag2");
		if (core5Frag2 != null) {
			lsFlashingObjs.Add (core5Frag2);
		}
		
		Transform core6Frag3 = U3DUtils.FindChildRecursivelyContainsName (this.transform, "Diamond_core6_frag3");
		if (core6Frag3 != null) {
			lsFlashingObjs.Add (core6Frag3);
		}
		
		Transform core7Frag4 = U3DUtils.FindChildRecursivelyContainsName (this.transform, "Diamond_core7_frag4");
		if (core7Frag4 != null) {
			lsFlashingObjs.Add (core7Frag4);
		}
		
		Transform core8Frag5 = U3DUtils.FindChildRecursivelyContainsName (this.transform, "Diamond_core8_frag5");
		if (core8Frag5 != null) {
			lsFlashingObjs.Add (core8Frag5);
		}
		
		Transform core8Frag6 = U3DUtils.FindChildRecursivelyContainsName (this.transform, "Diamond_core8_frag6");
		if (core8Frag6 != null) {
			lsFlashingObjs.Add (core8Frag6);
		}
		
		Transform core8Frag7 = U3DUtils.FindChildRecursivelyContainsName (this.transform, "Diamond_core8_frag7");
		if (core8Frag7 != null) {
			lsFlashingObjs.Add (core8Frag7);
		}
		
		Transform core9Debris = U3DUtils.FindChildRecursivelyContainsName (this.transform, "Diamond_core9_debris");
		if (core9Debris != null) {
			lsFlashingObjs.Add (core9Debris);
		}

		Transform crown = U3DUtils.FindChildRecursivelyContainsName (this.transform, "Diamond_crown");
		if (crown != null) {
			lsFlashingObjs.Add (crown);
		}

		// This replaces any array set in the Inspector.
		flashingObjects = lsFlashingObjs.ToArray ();
		
		RandomFlashing ();
	}
	
	void Update (){
	}
	
	void hideAllFlashing (){
		if (flashingObjects == null) {
			return;
		}
		
		foreach (Transform transform  in flashingObjects) {
			if (transform != null) {
				transform.gameObject.SetActive (false);
			}
		}
	}
	
	bool flashingVisible(){
		// Visible only while the local up axis has a negative world z component; z exactly zero
		// counts as hidden.
		if (transform.up.z < 0f) {
			return true;
		}
		return false;
	}

	public void RandomFlashing () {
		if (flashingObjects == null || flashingObjects.Length == 0) {
			return;
		}
		
		// Hiding comes first, so the previous set is cleared even when the orientation check stops
		// here.
		hideAllFlashing ();
		if (!flashingVisible()) {
			return;
		}
		
		// Indexes are drawn with repetition, so fewer than randomFlashingCount distinct facets may
		// light up.
		int[] randomIndex = new int[randomFlashingCount];
		
		// Range's int overload excludes the maximum, so indexes run from 0 to Length - 1; a count
		// of zero leaves everything hidden.
		for (int i = 0; i < randomFlashingCount; i++) {
			int index = UnityEngine.Random.Range (0, flashingObjects.Length);
			
			Transform trans = flashingObjects [index];
			if (trans != null) {
				trans.gameObject.SetActive (true);
			}
		}
	}
}
