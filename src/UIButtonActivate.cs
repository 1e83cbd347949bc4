/*
 * Clicking sets the target's active flag to state through NGUITools; a null target is ignored.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/Button Activate")]
public class UIButtonActivate : MonoBehaviour
{
	public GameObject target;
	public bool state = true;

	void OnClick () 
	{ 
		if (target != null) NGUITools.SetActive(target, state);
	}
}
