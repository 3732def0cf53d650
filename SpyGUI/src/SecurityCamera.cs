/*
 * Sweeps the object's yaw back and forth at 20 degrees per second between -RotateStartAngle and
 * RotateAngle - RotateStartAngle, keeping the other two angles.
 */
using UnityEngine;

public class SecurityCamera : MonoBehaviour
{
	public float RotateAngle;
	public float RotateStartAngle;

	void Start ()
	{
	
	}

	void Update ()
	{
	    transform.localEulerAngles = new Vector3(transform.localEulerAngles.x,
											Mathf.PingPong( Time.time * 20.0f, RotateAngle) - RotateStartAngle,
	                                        transform.localEulerAngles.z);
	}
}
