/*
 * Declares only tap-handling fields; the class defines no methods.
 */
using UnityEngine;

public class s_googlescreen : MonoBehaviour{
	private Ray ray;
	private RaycastHit hit;
	private bool allow_touch = false;
	private Transform btn_google;
	private float delay = 1.0f;
}
