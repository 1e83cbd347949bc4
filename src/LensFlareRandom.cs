/*
 * Randomly lights a few lens flares at random real-time intervals, and keeps their brightness
 * scaled by the object's world x scale, capped at maxBrightness.
 */
using UnityEngine;

public class LensFlareRandom : MonoBehaviour {
	public LensFlare[] flares;
	public int maxFlareCount = 5;
	public Vector2 intervalTimeRange = new Vector2(1, 5);
	public float maxBrightness = 0.5f;
	public float fixBrightness = 0.4f;
	public bool fixedBrightness;

	float[] srcBrightness;
	Vector3 srcScale;
	float intervaleTime = 0f;
	float time = 0f;
	
	void Start () {
		if(flares==null || flares.Length==0){
			flares = GetComponentsInChildren<LensFlare>();
		}
		if(flares!=null){
			foreach(LensFlare flare in flares){
				flare.enabled = false;
			}

			srcBrightness = new float[flares.Length];
			for (int i = 0; i < flares.Length; i++) {
				srcBrightness[i] = flares[i].brightness;
			}
		}

		srcScale = Vector3.one;
	}

	void Update () {
	}

	void FixedUpdate(){
		// Real time ignores timeScale; since time and intervaleTime both start at 0, the first
		// FixedUpdate picks flares at once.
		if (Time.realtimeSinceStartup-time > intervaleTime) {
			randomFlare ();
			time = Time.realtimeSinceStartup;
		}
		updateFlareBrightness ();
	}

	void randomFlare(){
		if (flares != null && flares.Length>0) {
			foreach (LensFlare flare in flares) {
				flare.enabled = false;
			}

			int length = flares.Length;

			// Picks 1..maxFlareCount flares with replacement, so duplicate picks can light fewer
			// distinct flares.
			int count = Random.Range (0, maxFlareCount)+1;
			for (int i = 0; i < count;i++){
				int rand = Random.Range (0, length);
				flares [rand].enabled = true;
			}
			
			intervaleTime = Random.Range(intervalTimeRange.x, intervalTimeRange.y);
		}
	}

	void updateFlareBrightness(){
		if (flares != null && flares.Length>0) {
			float scale = transform.lossyScale.x / srcScale.x;

			for (int i = 0; i < flares.Length; i++) {
				if(fixedBrightness){
					flares[i].brightness = fixBrightness;
				}else{
					// srcScale is one, so scale is the world x scale. Example: a source brightness
					// of 0.3 at scale 2 gives 0.6, which is capped to 0.5.
					flares[i].brightness = Mathf.Min(maxBrightness, srcBrightness[i]*scale);
				}
			}
		}
	}
}
