/*
 * Drives a sparkling-gem effect on a model. At Start it finds named child pieces under the
 * "Diamond" transform, applies replacement textures, cubemaps and reflect alpha, and hides the six
 * piece groups and the lens flares. It also prepares the sub-diamonds and records each particle
 * system's baseline size, speed and shape radius. Each Update, while autoChange is on, the summed
 * camera and object rotation decides when to re-roll which piece of each group is shown, and when
 * to step the core textures back and forth through replaceDiamondTextures. LateUpdate rescales the
 * particles from the Start baselines whenever the object's world scale changes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class DiamondFlashingV2 : MonoBehaviour
{
	public Transform[] diamondCore_3 = new Transform[3];
	/// <summary>
	/// Each Display array has one slot, so a re-roll leaves one piece of its group active; if the
	/// randomly chosen entry is null, the whole group stays hidden.
	/// </summary>
	private Transform[] diamondCore_3_Display = new Transform[1];
	public Transform[] diamondDebris = new Transform[4];
	private Transform[] diamondDebris_Display = new Transform[1];
	public Transform[] diamondGroup_1 = new Transform[3];
	private Transform[] diamondGroup_1_Display = new Transform[1];
	public Transform[] diamondGroup_2 = new Transform[4];
	private Transform[] diamondGroup_2_Display = new Transform[1];
	public Transform[] diamondGroup_3 = new Transform[8];
	private Transform[] diamondGroup_3_Display = new Transform[1];
	public Transform[] diamondGroup_4 = new Transform[4];
	private Transform[] diamondGroup_4_Display = new Transform[1];
	public Transform[] diamondLensFlares = new Transform[4];
	/// <summary>
	/// Alpha given to the first, lowest-z transform in sortTransformList; later transforms fade
	/// from it.
	/// </summary>
	public float originAlpha = 1f;
	/// <summary>
	/// Last texture-change bucket seen; -1 makes the first computed bucket always count as a
	/// change.
	/// </summary>
	public int savedIndex = -1;
	/// <summary>
	/// Index of the texture now on the core materials; starting at -1 means the first step lands on
	/// 0.
	/// </summary>
	public int currentIndex = -1;
	public bool autoChange = true;
	public string[] particleShaderNames = {"Particles/Additive",
	"Particles/Alpha Blended",
	"Particles/Alpha Blended Premultiply"};

	public Camera currentCamera;
	float cameraAngle;
	float preAngle = 0;
	float curAngle;
	public Transform diamond;
	public Transform[] Diamond_crown_surfaces;

	public Transform Diamond_bodyoutside;

	public Transform Diamond_core1_bottom;

	public Transform Diamond_crown_inside;

	public Transform Diamond_crown;

	public Transform Diamond_crown_Cen;
	public Texture[] replaceDiamondTextures;

	/// <summary>
	/// Last seen rotation sums; a texture step is considered only when one of these differs from
	/// the current value.
	/// </summary>
	float savedTransformAngle = 0;
	float savedCameraAngle = 0;

	/// <summary>
	/// Degree spacing of re-rolls: a re-roll happens when the truncated angle sum is a multiple of
	/// this value.
	/// </summary>
	public int randomIntervalAngle = 5;
	/// <summary>
	/// Degrees per texture bucket; Update divides by these, so they must not be zero while more
	/// than one replacement texture is set.
	/// </summary>
	public int changeTextureIntervalAngleInTransform = 2;
	public int changeTextureIntervalAngleInCamera = 2;

	public Cubemap Diamond_bodyoutside_Cubemap;
	public Cubemap Diamond_crown_Cubemap;
	public Cubemap Diamond_crown_Cen_Cubemap;


	public Transform replaceSubDiamond;
	public Transform[] subDiamonds;

	public Shader[] particleShaders;
	public ParticleSystem[] particles;
	public float[] particlesStartSize;
	public float[] particlesStartSpeed;
	public float[] particlesRadius;
	/// <summary>
	/// Direction of the ping-pong walk through replaceDiamondTextures; true means currentIndex is
	/// counting down.
	/// </summary>
	bool reverse = false;
	/// <summary>
	/// Starts at 0, so the first LateUpdate applies the current scale unless that scale is
	/// approximately zero.
	/// </summary>
	float lastScale;

	public string LogTag{get{return GetType().Name;}}

	void Start()
	{
		if (currentCamera == null) {
			currentCamera = Camera.main;
		}

		if (diamond == null) {
			diamond = U3DUtils.FindChildRecursivelyEqualsName(transform, "Diamond");
		}

		LogUtil.Log(LogTag, "start currentCamera="+currentCamera+"; diamond="+diamond);

		// Every lookup is a direct child search on diamond, so pieces nested deeper stay null and
		// the later loops skip them.
		if (diamond != null) {
			//core3
			diamondCore_3[0] = diamond.FindChild ("Diamond_core3_Arr01");
			diamondCore_3[1] = diamond.FindChild ("Diamond_core3_Arr02");
			diamondCore_3[2] = diamond.FindChild ("Diamond_core3_Arr03");

			//debris
			diamondDebris[0] = diamond.FindChild ("Diamond_debris_01");
			diamondDebris[1] = diamond.FindChild ("Diamond_debris_02");
			diamondDebris[2] = diamond.FindChild ("Diamond_debris_03");
			diamondDebris[3] = diamond.FindChild ("Diamond_debris_04");

			//group1
			diamondGroup_1[0] = diamond.FindChild ("Diamond_Group1_01");
			diamondGroup_1[1] = diamond.FindChild ("Diamond_Group1_02");
			diamondGroup_1[2] = diamond.FindChild ("Diamond_Group1_03");

			//group2
			diamondGroup_2[0] = diamond.FindChild ("Diamond_Group2_01");
			diamondGroup_2[1] = diamond.FindChild ("Diamond_Group2_02");
			diamondGroup_2[2] = diamond.FindChild ("Diamond_Group2_03");
			diamondGroup_2[3] = diamond.FindChild ("Diamond_Group2_04");

			//group3
			diamondGroup_3[0] = diamond.FindChild ("Diamond_Group3_01");
			diamondGroup_3[1] = diamond.FindChild ("Diamond_Group3_02");
			diamondGroup_3[2] = diamond.FindChild ("Diamond_Group3_03");
			diamondGroup_3[3] = diamond.FindChild ("Diamond_Group3_04");
			diamondGroup_3[4] = diamond.FindChild ("Diamond_Group3_05");
			diamondGroup_3[5] = diamond.FindChild ("Diamond_Group3_06");
			diamondGroup_3[6] = diamond.FindChild ("Diamond_Group3_07");
			diamondGroup_3[7] = diamond.FindChild ("Diamond_Group3_08");

			//group4
			diamondGroup_4[0] = diamond.FindChild ("Diamond_Group4_01");
			diamondGroup_4[1] = diamond.FindChild ("Diamond_Group4_02");
			diamondGroup_4[2] = diamond.FindChild ("Diamond_Group4_03");
			diamondGroup_4[3] = diamond.FindChild ("Diamond_Group4_04");

			Diamond_bodyoutside = diamond.FindChild ("Diamond_bodyoutside");
			Diamond_core1_bottom = diamond.FindChild ("Diamond_core1_bottom");
			Diamond_crown_inside = diamond.FindChild ("Diamond_crown_inside");
			Diamond_crown = diamond.FindChild ("Diamond_crown");
			Diamond_crown_Cen = diamond.FindChild ("Diamond_crown_Cen");

			//lens flare
			diamondLensFlares[0] = diamond.FindChild ("lens-flare_1");
			diamondLensFlares[1] = diamond.FindChild ("lens-flare_2");
			diamondLensFlares[2] = diamond.FindChild ("lens-flare_3");
			diamondLensFlares[3] = diamond.FindChild ("lens-flare_4");
		}


		// The cubemap and reflect-alpha changes below also run only when at least one replacement
		// texture is set.
		if (replaceDiamondTextures != null && replaceDiamondTextures.Length>0) {
			if (Diamond_core1_bottom != null) {
				Diamond_core1_bottom.GetComponentInChildren<Renderer> ().material.mainTexture = replaceDiamondTextures[0];
			}
			if (Diamond_crown_inside != null) {
				Diamond_crown_inside.GetComponentInChildren<Renderer> ().material.mainTexture = replaceDiamondTextures[0];
			}
			if (Diamond_bodyoutside != null && Diamond_bodyoutside_Cubemap!=null) {
				Diamond_bodyoutside.GetComponentInChildren<Renderer> ().material.SetTexture("_Cube", Diamond_bodyoutside_Cubemap);
			}
			if (Diamond_crown != null) {
				Color c = Diamond_crown.GetComponentInChildren<Renderer> ().material.GetColor ("_ReflectColor");
				// Keeps the existing reflect colour and only lowers its alpha to 50/255, about
				// 0.196.
				c.a = 50/255.0f;
				Diamond_crown.GetComponentInChildren<Renderer> ().material.SetColor ("_ReflectColor", c);

				if(Diamond_crown_Cubemap!=null)
					Diamond_crown.GetComponentInChildren<Renderer> ().material.SetTexture("_Cube", Diamond_crown_Cubemap);
			}
			if (Diamond_crown_Cen != null) {
				Color c = Diamond_crown_Cen.GetComponentInChildren<Renderer> ().material.GetColor ("_ReflectColor");
				c.a = 50/255.0f;
				Diamond_crown_Cen.GetComponentInChildren<Renderer> ().material.SetColor ("_ReflectColor", c);

				if(Diamond_crown_Cen_Cubemap!=null)
					Diamond_crown_Cen.GetComponentInChildren<Renderer> ().material.SetTexture("_Cube", Diamond_crown_Cen_Cubemap);
			}
		}



		// Starts with every group hidden; the first angle match in Update turns one piece of each
		// group back on.
		if (diamond != null) {
			//turn off all
			for (int i = 0; i < diamondCore_3.Length; i++) {
				if (diamondCore_3 [i] != null) {
					diamondCore_3[i].gameObject.SetActive (false);
				}
			}
			for (int i = 0; i < diamondDebris.Length; i++) {
				if (diamondDebris [i] != null) {
					diamondDebris[i].gameObject.SetActive (false);
				}
			}
			for (int i = 0; i < diamondGroup_1.Length; i++) {
				if (diamondGroup_1 [i] != null) {
					diamondGroup_1[i].gameObject.SetActive (false);
				}
			}
			for (int i = 0; i < diamondGroup_2.Length; i++) {
				if (diamondGroup_2 [i] != null) {
					diamondGroup_2[i].gameObject.SetActive (false);
				}
			}
			for (int i = 0; i < diamondGroup_3.Length; i++) {
				if (diamondGroup_3 [i] != null) {
					diamondGroup_3[i].gameObject.SetActive (false);
				}
			}
			for (int i = 0; i < diamondGroup_4.Length; i++) {
				if (diamondGroup_4 [i] != null) {
					diamondGroup_4[i].gameObject.SetActive (false);
				}
			}

			RandomLensFlares ();

		}

		// Crown surfaces are searched, and their children switched on, only when the array was
		// left null.
		if (Diamond_crown_surfaces == null) {
			Diamond_crown_surfaces = U3DUtils.FindChildsRecursivelyContainsName (transform, "Diamond_crown_surface");
			RandomDiamondCrownSurfaceObjects();
		}

		//replace sub diamond
		if (subDiamonds == null) {
			subDiamonds = U3DUtils.FindChildsRecursivelyContainsName(transform, "Diamond_U5_Def_8-13");
		}

		// ReplaceTransform's result is written back into the array, so later steps work on the
		// replacement rather than the found child.
		if (subDiamonds != null) {
			if (replaceSubDiamond != null) {
				for (int i = 0; i < subDiamonds.Length; i++) {
					subDiamonds [i] = U3DUtils.ReplaceTransform (subDiamonds [i], replaceSubDiamond, true, true);
				}
			}
			foreach(Transform subDiamond in subDiamonds){
				// Each sub-diamond shares this camera, and RandomSubDiamonds later drives its
				// flashing.
				SubDiamondFlashing sub = Tools.EnsureSubDiamondFlashing(subDiamond.gameObject);
				sub.currentCamera = currentCamera;
			}
		}

		//replace ParticleAlphaBlend
		if (particleShaderNames != null && particleShaderNames.Length>0) {
			// Shaders are resolved once here, at the same index as their names, so the particle
			// loop below can swap by index.
			particleShaders = new Shader[particleShaderNames.Length];
			for (int i = 0; i < particleShaderNames.Length; i++) {
				particleShaders [i] = Shader.Find (particleShaderNames [i]);
			}
		}
		if (particles == null) {
			particles = transform.GetComponentsInChildren<ParticleSystem>();
		}

		//init the start properties of particles
		if (particles != null) {
			// The three baseline arrays are indexed like particles; a null entry still advances
			// index, which keeps them aligned for ScaleParticles.
			particlesStartSize = new float[particles.Length];
			particlesStartSpeed = new float[particles.Length];
			particlesRadius = new float[particles.Length];
			int index = 0;
			foreach (ParticleSystem particle in particles) {
				if (particle != null) {
					ParticleSystemRenderer pmr = particle.GetComponent<ParticleSystemRenderer>();
					LogUtil.Log(LogTag, "find ParticleSystemRenderer: " + pmr.material.shader);
					string existName = pmr.material.shader.name;
					if (particleShaderNames != null && particleShaderNames.Length>0) {
						for (int i = 0; i < particleShaderNames.Length; i++) {
							if (existName.Equals(particleShaderNames[i])) {
								// A material whose shader name is in the list gets the shader
								// found under that same name.
								pmr.material.shader = particleShaders[i];
							}
						}
					}
					particlesStartSize [index] = particle.startSize;
					particlesStartSpeed [index] = particle.startSpeed;
					particlesRadius [index] = particle.shape.radius;

					//推动粒子动起来
					particle.Play();
				}
				index++;
			}
		}
	}

	void Update()
	{
		if (diamond != null) {
			if (autoChange) {				
				// Sums camera roll, object yaw and object roll, then truncates the sum to whole
				// degrees so exact multiples can be matched.
				cameraAngle = currentCamera.transform.eulerAngles.z+transform.eulerAngles.y+transform.eulerAngles.z;
				cameraAngle=(int)cameraAngle;
				curAngle = cameraAngle;
				// Example with interval 5: a sum of 183.7 becomes 183, remainder 3, no re-roll;
				// 185.2 becomes 185, remainder 0, re-roll.
				cameraAngle = cameraAngle % randomIntervalAngle;
				// The preAngle check stops repeated re-rolls on every frame while the angle rests
				// on the same multiple.
				if (cameraAngle == 0 && curAngle != preAngle) {
					RandomDiamondCore3 ();
					RandomDiamondDebris ();
					RandomDiamondGroup1 ();
					RandomDiamondGroup2 ();
					RandomDiamondGroup3 ();
					RandomDiamondGroup4 ();
					RandomSubDiamonds ();
					RandomLensFlares();
					RandomDiamondCrownSurfaceObjects();
					preAngle = curAngle;
				}

				// Cycling needs at least two textures; with one, Start's assignment stays fixed.
				if (replaceDiamondTextures != null && replaceDiamondTextures.Length > 1) {
					float changeAngle = 0;
					int changeInterval = 5;
					bool changeTexture = false;

					// Object rotation wins: the camera yaw is checked only on frames where the
					// object's z plus y sum did not change.
					float savedTransformAngleTemp = transform.eulerAngles.z + transform.eulerAngles.y;
					if (savedTransformAngle != savedTransformAngleTemp) {
						savedTransformAngle = savedTransformAngleTemp;

						// Euler angles lie in 0..360, so the sum lies in 0..720; the modulo folds
						// it back into 0..360.
						changeAngle = Mathf.Abs (savedTransformAngle + 360) % 360;

						changeInterval = changeTextureIntervalAngleInTransform;

						changeTexture = true;
					} else if (savedCameraAngle != currentCamera.transform.eulerAngles.y) {
						savedCameraAngle = currentCamera.transform.eulerAngles.y;

						changeAngle = Mathf.Abs (savedCameraAngle + 360) % 360;

						changeInterval = changeTextureIntervalAngleInCamera;

						changeTexture = true;
					}

					if (changeTexture) {
						// The cast binds to changeAngle before the division. Example: 37.5 with
						// interval 2 gives 37 / 2 = 18, and with 3 textures 18 % 3 = 0.
						int index = (int)changeAngle / changeInterval;
						index = index % replaceDiamondTextures.Length;
						// The bucket only detects a change; the texture shown comes from stepping
						// currentIndex, not from the bucket value.
						if (savedIndex != index) {
							savedIndex = index;
							// With 3 textures, currentIndex runs -1→0→1→2, flips to counting down
							// 1→0, flips again, then 1→2, and so on.
							if (!reverse) {
								currentIndex++;
							} else {
								currentIndex--;
							}
							if (Diamond_core1_bottom != null) {
								Diamond_core1_bottom.GetComponentInChildren<Renderer> ().material.mainTexture = replaceDiamondTextures [currentIndex];
							}
							if (Diamond_crown_inside != null) {
								Diamond_crown_inside.GetComponentInChildren<Renderer> ().material.mainTexture = replaceDiamondTextures [currentIndex];
							}

							// Flipping right after reaching an end keeps the next step inside the
							// array bounds.
							if (!reverse && currentIndex == replaceDiamondTextures.Length - 1) {
								reverse = true;
							} else if (reverse && currentIndex == 0) {
								reverse = false;
							}
						}
					}
				}
			}
		}
	}

	void LateUpdate(){
		// Runs after every Update, so scale changes made during Update reach the particles in the
		// same frame.
		ScaleParticles ();
	}

	/// <summary>
	/// Picks one random piece into the display slot, then shows it and hides every other piece;
	/// the same pattern repeats in the group methods below.
	/// </summary>
	void RandomDiamondCore3(){
		int index = 0;
		int randomIndex = 0;
		for (index = 0; index < diamondCore_3_Display.Length;index++){
			// Range with int bounds leaves out the upper bound, so randomIndex is always a valid index.
			randomIndex = UnityEngine.Random.Range (0, diamondCore_3.Length);
			diamondCore_3_Display [index] = diamondCore_3 [randomIndex];
		}
		for (index = 0; index < diamondCore_3.Length; index++) {
			if (diamondCore_3 [index] != null) {
				diamondCore_3[index].gameObject.SetActive (System.Array.IndexOf (diamondCore_3_Display, diamondCore_3 [index]) >= 0);
			}
		}
	}

	void RandomDiamondDebris(){
		int index = 0;
		int randomIndex = 0;
		for (index = 0; index < diamondDebris_Display.Length;index++){
			randomIndex = UnityEngine.Random.Range (0, diamondDebris.Length);
			diamondDebris_Display [index] = diamondDebris [randomIndex];
		}
		for (index = 0; index < diamondDebris.Length; index++) {
			if (diamondDebris [index] != null) {
				diamondDebris[index].gameObject.SetActive (System.Array.IndexOf (diamondDebris_Display, diamondDebris [index]) >= 0);
			}
		}
	}

	void RandomDiamondGroup1(){
		int index = 0;
		int randomIndex = 0;
		for (index = 0; index < diamondGroup_1_Display.Length;index++){
			randomIndex = UnityEngine.Random.Range (0, diamondGroup_1.Length);
			diamondGroup_1_Display [index] = diamondGroup_1 [randomIndex];
		}
		for (index = 0; index < diamondGroup_1.Length; index++) {
			if (diamondGroup_1 [index] != null) {
				diamondGroup_1[index].gameObject.SetActive (System.Array.IndexOf (diamondGroup_1_Display, diamondGroup_1 [index]) >= 0);
			}
		}
	}

	void RandomDiamondGroup2(){
		int index = 0;
		int randomIndex = 0;
		for (index = 0; index < diamondGroup_2_Display.Length;index++){
			randomIndex = UnityEngine.Random.Range (0, diamondGroup_2.Length);
			diamondGroup_2_Display [index] = diamondGroup_2 [randomIndex];
		}
		for (index = 0; index < diamondGroup_2.Length; index++) {
			if (diamondGroup_2 [index] != null) {
				diamondGroup_2[index].gameObject.SetActive (System.Array.IndexOf (diamondGroup_2_Display, diamondGroup_2 [index]) >= 0);
			}
		}
	}

	void RandomDiamondGroup3(){
		int index = 0;
		int randomIndex = 0;
		for (index = 0; index < diamondGroup_3_Display.Length;index++){
			randomIndex = UnityEngine.Random.Range (0, diamondGroup_3.Length);
			diamondGroup_3_Display [index] = diamondGroup_3 [randomIndex];
		}
		for (index = 0; index < diamondGroup_3.Length; index++) {
			if (diamondGroup_3 [index] != null) {
				diamondGroup_3[index].gameObject.SetActive (System.Array.IndexOf (diamondGroup_3_Display, diamondGroup_3 [index]) >= 0);
			}
		}
	}

	void RandomDiamondGroup4(){
		int index = 0;
		int randomIndex = 0;
		for (index = 0; index < diamondGroup_4_Display.Length;index++){
			randomIndex = UnityEngine.Random.Range (0, diamondGroup_4.Length);
			diamondGroup_4_Display [index] = diamondGroup_4 [randomIndex];
		}
		for (index = 0; index < diamondGroup_4.Length; index++) {
			if (diamondGroup_4 [index] != null) {
				diamondGroup_4[index].gameObject.SetActive (System.Array.IndexOf (diamondGroup_4_Display, diamondGroup_4 [index]) >= 0);
			}
		}
	}

	/// <summary>
	/// Hides each lens flare that was found; this method never turns any of them on.
	/// </summary>
	void RandomLensFlares(){
		if(diamondLensFlares==null){
			return;
		}
		for (int i = 0; i < diamondLensFlares.Length; i++) {
			if (diamondLensFlares [i] != null) {
				diamondLensFlares[i].gameObject.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Sorts by world z, then fades alpha from originAlpha downward and deactivates transforms
	/// whose alpha reaches 0.
	/// </summary>
	void sortTransformList(List<Transform> list){
		list.Sort (compareZDistance);

		int index = -1;
		// Parsed as (originAlpha / Count) * 2. Example: originAlpha 1 and 4 transforms give a step
		// of 0.5, so the alphas are 1, 0.5, 0 and 0, and the last two are deactivated.
		float alphaSpace = originAlpha / list.Count*2;
		foreach (Transform trans in list) {
			index++;

			Vector4 color = trans.GetComponent<Renderer> ().material.GetVector ("_ReflectColor");

			float alpha = originAlpha - alphaSpace * index;
			if (alpha < 0) {
				alpha = 0;
			}
			color.w = alpha;
			trans.GetComponent<Renderer> ().material.SetVector ("_ReflectColor", color);

			if (alpha == 0) {
				trans.gameObject.SetActive (false);
			} else {
				trans.gameObject.SetActive (true);
			}
		}
	}

	/// <summary>
	/// Activates every direct child of each crown surface and never hides any of them.
	/// </summary>
	void RandomDiamondCrownSurfaceObjects(){
		if (Diamond_crown_surfaces != null) {
			foreach (Transform surface in Diamond_crown_surfaces) {
				if(surface!=null){
					foreach (Transform child in surface) {
						child.gameObject.SetActive(true);
					}
				}
			}
		}
	}

	/// <summary>
	/// Ascending order by the z of each renderer's world bounds centre; equal z returns 0.
	/// </summary>
	int compareZDistance(Transform a, Transform b){
		float aZ = a.GetComponent<Renderer>().bounds.center.z;
		float bZ = b.GetComponent<Renderer>().bounds.center.z;

		if(aZ<bZ)
			return -1;
		else if(aZ>bZ)
			return 1;
		return 0;
	}

	/// <summary>
	/// Each sub-diamond's component is fetched or added again, then asked to pick new flashing.
	/// </summary>
	void RandomSubDiamonds(){
		if(subDiamonds!=null){
			foreach (Transform trans in subDiamonds) {
				SubDiamondFlashing sdf = Tools.EnsureSubDiamondFlashing(trans.gameObject);
				sdf.RandomFlashing();
			}
		}
	}

	/// <summary>
	/// Only inactive particle objects are touched, so repeated calls do not restart running
	/// systems.
	/// </summary>
	public void PlayParticles(){
		if(particles!=null){
			foreach (ParticleSystem particle in particles) {
				if (particle != null && !particle.gameObject.activeSelf) {
					particle.gameObject.SetActive (true);
					particle.Play ();
				}
			}
		}
	}

	/// <summary>
	/// Only active particle objects are stopped and deactivated, so repeated calls do nothing.
	/// </summary>
	public void StopParticles(){
		if(particles!=null){
			foreach (ParticleSystem particle in particles) {
				if (particle != null && particle.gameObject.activeSelf) {
					particle.Stop ();
					particle.gameObject.SetActive (false);
				}
			}
		}
	}

	void CheckIsPlayParticles(){
		if(diamond!=null){
			// Plays the particles when the diamond's up axis has a negative world z, and stops
			// them otherwise.
			if(diamond.up.z<0){
				PlayParticles();
			}else{
				StopParticles();
			}
		}
	}

	void ScaleParticles(){
		if (particles != null) {
			// Only the x axis of world scale is used; non-uniform scale on y or z is ignored.
			float scaleTemp = transform.lossyScale.x;
			// Skipping near-equal scales avoids rewriting particle settings, and logging, on every
			// frame.
			if(Mathf.Approximately(scaleTemp, lastScale)){
				return;
			}
			lastScale = scaleTemp;
			for (int i = 0; i < particles.Length; i++) {
				ParticleSystem particle = particles [i];
				if (particle != null) {
					// Example: a baseline size of 0.2 at a world scale of 3 gives 0.6; scaling
					// always starts from the Start baselines, so it does not compound.
					particle.startSize = particlesStartSize[i] * lastScale;
					particle.startSpeed = particlesStartSpeed[i] * lastScale;
					// The module is a struct handle, and setting radius on the copy still changes
					// the particle system.
					ParticleSystem.ShapeModule shapeModuleTemp = particle.shape;
					shapeModuleTemp.radius = particlesRadius [i] * lastScale;
					LogUtil.Log(LogTag, "ScaleParticle " + particle + " startSize to " + particle.startSize);
				}
			}
		}
	}

}
