/*
 * Spins the object about its local Z axis at speed degrees per second, measured from a start time.
 */
using UnityEngine;

public class RotateOverTime : MonoBehaviour {

	private float startTime;
	[SerializeField] bool syncWithAll = false;
	[SerializeField] float speed = 1;
	void OnEnable(){
		// Starting from zero gives synced instances with equal speed the same angle.
		if (syncWithAll) startTime = 0;
		else startTime = Time.time;
	}

	void Update () {
		transform.localRotation = Quaternion.Euler(0f, 0f, (Time.time-startTime)*speed);	
	}
}
