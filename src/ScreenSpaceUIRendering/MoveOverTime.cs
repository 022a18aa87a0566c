/*
 * Slides the object at speed local units per second from where it stood when last enabled.
 */
using UnityEngine;

public class MoveOverTime : MonoBehaviour 
{
	[SerializeField] private Vector3 speed = Vector3.right;
	
	private float startTime;
	private Vector3 startPos;
	
	private void OnEnable()
	{
		startTime = Time.time;
		startPos = transform.localPosition;
	}
	
	private void Update () 
	{
		transform.localPosition = startPos + ((Time.time - startTime) * speed);
	}
}
