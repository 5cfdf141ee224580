/*
 * Spins the object about its local Z axis by speed degrees every frame.
 */
using UnityEngine;

public class scr_PartiRotate : MonoBehaviour
{
	private int angle;
	public int speed;

	void Start ()
	{
	}

	void Update ()
	{
		angle += speed;
		transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, angle);
	}
}
