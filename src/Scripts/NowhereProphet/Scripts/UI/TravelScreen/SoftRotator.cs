using UnityEngine;

// Turns its transform around the z axis, speeding up softly after being enabled.
public class SoftRotator : MonoBehaviour
{
	public float degreesPerSecond = -90f;
	public float acceleration = 180f;

	private float currentSpeed;

	private void OnEnable()
	{
		currentSpeed = 0f;
	}

	private void Update()
	{
		currentSpeed = Mathf.MoveTowards(currentSpeed, degreesPerSecond, acceleration * Time.deltaTime);
		transform.localRotation = transform.localRotation * Quaternion.Euler(0f, 0f, currentSpeed * Time.deltaTime);
	}
}
