/*
 * Jitters an orthographic camera's position and size around the values captured in Start,
 * shrinking the jitter by decay each step until intensity reaches zero, then restores both. Shake
 * stops any running shake first, so repeated calls restart rather than stack.
 */
using UnityEngine;
using System.Collections;

public class CameraShake : MonoBehaviour
{
    private Vector3 startPosition;
    private float startSize;

    private void Start()
    {
        startPosition = transform.position;
        startSize = GetComponent<Camera>().orthographicSize;
    }

    private IEnumerator DoShake(float intensity, float decay)
    {
        while (intensity > 0)
        {
            transform.position = startPosition + Random.insideUnitSphere * intensity;
            GetComponent<Camera>().orthographicSize = startSize + (Random.value*2-1) * intensity;

            intensity -= decay;

            // The wait is intensity squared over 200 seconds, e.g. 0.405 s at intensity 9, so
            // steps come faster as the shake dies down.
            yield return new WaitForSeconds(intensity * intensity / 200);
        }

        transform.position = startPosition;
        GetComponent<Camera>().orthographicSize = startSize;

    }

    public void Shake(float intensity, float decay, bool vibrate=true)
    {
        StopAllCoroutines();
        StartCoroutine(DoShake(intensity, decay));
    }
}
