/*
 * Each frame, writes this object's world position into _ObjCenter on every renderer material whose
 * name contains "Shadow".
 */
using UnityEngine;

public class PlaneShadowCaster : MonoBehaviour
{
	void Start ()
	{

	}

	void Update ()
	{
		if (GetComponent<Renderer>() != null && GetComponent<Renderer>().materials != null) {
			foreach (Material mat in GetComponent<Renderer>().materials) {
				if (mat.name.Contains("Shadow")) {
					mat.SetVector ("_ObjCenter", gameObject.transform.position);
				}
			}
		}
	}
}
