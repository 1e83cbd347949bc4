/*
 * Spins a transform, by default its own, about a fixed axis at a set speed in degrees per second,
 * stepped in FixedUpdate by the fixed time step.
 */
using UnityEngine;

public class AutoRotate : MonoBehaviour
{
	public Transform target;
	public float speed = 10;
	public Space relativeTo = Space.Self;
	public Vector3 axis = Vector3.forward;

	// Use this for initialization
	void Start ()
	{
        if (target == null)
        {
            target = this.transform;
        }
	}

	// fixed updates
	void FixedUpdate ()
	{
        if (target != null)
        {
		    target.Rotate(axis, speed * Time.fixedDeltaTime, relativeTo);
        }
	}
}
