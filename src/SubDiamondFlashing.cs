using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Turns on a random subset of diamond facet objects at each call and hides the rest.
/// </summary>
public class SubDiamondFlashing : MonoBehaviour{
	public Camera currentCamera;
	public Transform[] flashingObjects;
	public int randomFlashingCount = 5;
	
	public string LogTag{
		get { return GetType ().Name; }
	}
	
	void Start (){
		List<Transform> lsFlashingObjs = new List<Transform> ();
		// Each name is a substring match, and any name that is not found is skipped, so the array
		// can be shorter than ten or even empty.
		Transform transform1 = U3DUtils.FindChildRecursivelyContainsName (this.transform, "Diamond_core3_Arr");
		if (transform1 != null) {
			lsFlashingObjs.Add (transform1);
		}
		
		Transform transform2 = U3DUtils.FindChildRecursivelyContainsName (this.transform, "Diamond_core4_frag1");
		if (transform2 != null) {
			lsFlashingObjs.Add (transform2);
		}
		
		Transform transform3 = U3DUtils.FindChildRecursivelyContainsName (this.transform, "Diamond_core5_frag2");
		if (transform3 != null) {
			lsFlashingObjs.Add (transform3);
		}
		
		Transform transform4 = U3DUtils.FindChildRecursivelyContainsName (this.transform, "Diamond_core6_frag3");
		if (transform4 != null) {
			lsFlashingObjs.Add (transform4);
		}
		
		Transform transform5 = U3DUtils.FindChildRecursivelyContainsName (this.transform, "Diamond_core7_frag4");
		if (transform5 != null) {
			lsFlashingObjs.Add (transform5);
		}
		
		Transform transform6 = U3DUtils.FindChildRecursivelyContainsName (this.transform, "Diamond_core8_frag5");
		if (transform6 != null) {
			lsFlashingObjs.Add (transform6);
		}
		
		Transform transform7 = U3DUtils.FindChildRecursivelyContainsName (this.transform, "Diamond_core8_frag6");
		if (transform7 != null) {
			lsFlashingObjs.Add (transform7);
		}
		
		Transform transform8 = U3DUtils.FindChildRecursivelyContainsName (this.transform, "Diamond_core8_frag7");
		if (transform8 != null) {
			lsFlashingObjs.Add (transform8);
		}
		
		Transform transform9 = U3DUtils.FindChildRecursivelyContainsName (this.transform, "Diamond_core9_debris");
		if (transform9 != null) {
			lsFlashingObjs.Add (transform9);
		}

		Transform transform10 = U3DUtils.FindChildRecursivelyContainsName (this.transform, "Diamond_crown");
		if (transform10 != null) {
			lsFlashingObjs.Add (transform10);
		}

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
		// Facets show only while the ring's local up axis points toward negative z.
		if (transform.up.z < 0f) {
			return true;
		}
		return false;
	}

	public void RandomFlashing () {
		if (flashingObjects == null || flashingObjects.Length == 0) {
			return;
		}
		
		hideAllFlashing ();
		if (!flashingVisible()) {
			return;
		}
		
		// Indexes are drawn with repetition, so fewer than randomFlashingCount distinct facets may
		// light up.
		int[] randomIndex = new int[randomFlashingCount];
		
		for (int i = 0; i < randomFlashingCount; i++) {
			int index = UnityEngine.Random.Range (0, flashingObjects.Length);
			
			Transform trans = flashingObjects [index];
			if (trans != null) {
				trans.gameObject.SetActive (true);
			}
		}
	}
}
