/*
 * Makes a diamond model seem to sparkle as the camera turns. Start finds the diamond's named child
 * parts, keeps the nine fragment parts in one array and hides five of them. Whenever the camera's
 * whole-degree yaw lands on a new multiple of five, Update hides all nine and shows three picked
 * at random, which may repeat.
 */
using UnityEngine;

public class DiamondFlashing : MonoBehaviour
{
	public Camera currentCamera;
	public Transform diamond;
	
	private Transform core2cen1;
	private Transform core2cen2;
	private Transform core2cen3;
	private Transform core3Arr;
	private Transform core4Frag1;
	private Transform core5Frag2;
	private Transform core6Frag3;
	private Transform core7Frag4;
	private Transform core8Frag5;
	private Transform core8Frag6;
	private Transform core8Frag7;
	private Transform core9Debris;
	private Transform[] cenSources = new Transform[3];
	private Transform[] cenDisplay = new Transform[3];
	private Transform[] fragSources = new Transform[9];
	private Transform[] fragDisplay = new Transform[3];
	private int randomIndex = 0;
	private int index = 0;
	private float angle = 0f;
	private float preAngle = 0f;
	private float curAngle = 0f;
	/// <summary>
	/// Yaw step in whole degrees between redraws.
	/// </summary>
	private int intervalAngle = 5;

	public string LogTag
	{
		get {
			return this.GetType().Name;
		}
	}
	
	void Start ()
	{
		if (currentCamera == null)
		{
			currentCamera = Camera.main;
		}
		if (diamond == null)
		{
			diamond = U3DUtils.FindChildRecursivelyEqualsName(transform, "Diamond");
		}
		LogUtil.Log(LogTag, "start currentCamera="+currentCamera+"; diamond="+diamond);
		if (diamond != null)
		{
			core2cen1 = diamond.FindChild("Diamond_core2_Cen_p1");
			core2cen2 = diamond.FindChild("Diamond_core2_Cen_p2");
			core2cen3 = diamond.FindChild("Diamond_core2_Cen_p3");
			cenSources[0] = core2cen1;
			cenSources[1] = core2cen2;
			cenSources[2] = core2cen3;
			
			core3Arr = diamond.FindChild("Diamond_core3_Arr");
			core4Frag1 = diamond.FindChild("Diamond_core4_frag1");
			core5Frag2 = diamond.FindChild("Diamond_core5_frag2");
			core6Frag3 = diamond.FindChild("Diamond_core6_frag3");
			core7Frag4 = diamond.FindChild("Diamond_core7_frag4");
			core8Frag5 = diamond.FindChild("Diamond_core8_frag5");
			core8Frag6 = diamond.FindChild("Diamond_core8_frag6");
			core8Frag7 = diamond.FindChild("Diamond_core8_frag7");
			core9Debris = diamond.FindChild("Diamond_core9_debris");
			fragSources[0] = core3Arr;
			fragSources[1] = core4Frag1;
			fragSources[2] = core5Frag2;
			fragSources[3] = core6Frag3;
			fragSources[4] = core7Frag4;
			fragSources[5] = core8Frag5;
			fragSources[6] = core8Frag6;
			fragSources[7] = core8Frag7;
			fragSources[8] = core9Debris;
		}
		else
		{
			return;
		}
		
		core4Frag1.gameObject.SetActive(false);
		core6Frag3.gameObject.SetActive(false);
		core8Frag6.gameObject.SetActive(false);
		core8Frag7.gameObject.SetActive(false);
		core9Debris.gameObject.SetActive(false);
	}
	
	void Update ()
	{
		if (diamond == null)
		{
			return;
		}
		
		// Example: yaw 45.7 truncates to 45, and 45 % 5 is 0, so a redraw runs unless the last one
		// was also at 45. Yaw 47.2 gives 47 and a remainder of 2, so nothing happens. preAngle
		// keeps a still camera from redrawing every frame.
		angle = currentCamera.transform.eulerAngles.y;
		angle = (int)angle;
		curAngle = angle;
		angle = angle % intervalAngle;
		if (angle == 0 && curAngle != preAngle)
		{
			DisplayRandomFrag();
			preAngle = curAngle;
		}
		else
		{
			return;
		}
	}
	
	void DisplayRandomFrag()
	{
		for (index=0; index<fragDisplay.Length;index++ )
		{
			// The int overload excludes its upper bound, so indices run 0 to 8, covering all nine
			// sources. Slots can pick the same part, which then shows fewer than three.
			randomIndex = Random.Range(0,9);
			fragDisplay[index] = fragSources[randomIndex];
		}
		
		for (int i=0; i<fragSources.Length; i++)
		{
			if (fragSources[i]!=null)
			{
				// All sources are hidden first so only the parts picked this time remain visible.
				fragSources[i].gameObject.SetActive(false);
			}
		}
		
		for (index=0; index<fragDisplay.Length;index++ )
		{
			if (fragDisplay[index]!=null)
			{
				fragDisplay[index].gameObject.SetActive(true);
			}
		}
	}
}
