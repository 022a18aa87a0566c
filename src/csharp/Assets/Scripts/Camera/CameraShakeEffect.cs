/*
 * Moves its object's local position to random points around where it stood when enabled, with a
 * radius shrinking to zero over duration, then sets it back; a new Shake restarts any running
 * shake.
 */
using UnityEngine;
using System.Collections;

// Shakes the transform it sits on (the camera or the board); Shake reaches the active one.
public class CameraShakeEffect : MonoBehaviour
{
    public float duration = 0.4f;
    public float maxOffset = 20f;

    private static CameraShakeEffect instance;
    private Vector3 startPosition;

    private void OnEnable()
    {
        instance = this;
        startPosition = transform.localPosition;
    }

    private void OnDisable()
    {
        if (instance == this)
        {
            instance = null;
        }
        transform.localPosition = startPosition;
    }

    public static void Shake(float intensity)
    {
        if (instance == null)
        {
            return;
        }
        instance.StopAllCoroutines();
        instance.StartCoroutine(instance.DoShake(intensity));
    }

    private IEnumerator DoShake(float intensity)
    {
        float time = 0f;
        while (time < duration)
        {
            // Example: intensity 0.5, maxOffset 20 and time 0.2 of 0.4 give 0.5 × 20 × 0.5 = 5, so
            // the offset is at most 5 units, since insideUnitSphere has length at most 1.
            float strength = intensity * maxOffset * (1f - time / duration);
            transform.localPosition = startPosition + Random.insideUnitSphere * strength;
            time += Time.deltaTime;
            yield return null;
        }
        transform.localPosition = startPosition;
    }
}
