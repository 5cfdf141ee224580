/*
 * Spins this object's rigidbody randomly about Z on each s_levelscreen.OnScrolling event while
 * enabled.
 */
using UnityEngine;

public class s_levelscreenscroll : MonoBehaviour {

	float[] torqueImpulses = new float[]{-0.3f,-0.4f,0.4f,0.3f};

	void OnEnable () {
		s_levelscreen.OnScrolling+= OnScrollEvent;
		
	}
	
	void OnScrollEvent(bool scrolling)
	{
		// Clearing the spin first keeps impulses from stacking across repeated events.
		GetComponent<Rigidbody>().angularVelocity=Vector3.zero;
		GetComponent<Rigidbody>().AddTorque(0,0,torqueImpulses[Random.Range(0,torqueImpulses.Length)],ForceMode.Impulse);
	}

	void OnDisable()
	{
		s_levelscreen.OnScrolling-= OnScrollEvent;
	}
}
