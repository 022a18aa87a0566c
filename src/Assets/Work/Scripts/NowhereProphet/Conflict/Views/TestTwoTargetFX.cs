/*
 * Fires a two-target effect every delay seconds. FireFX parents the effect to the target token,
 * resets its local position and scale, executes it from source to target, and then activates it.
 */
using UnityEngine;
using NowhereProphet.Conflict.Commands;
using NowhereProphet.Conflict.Views;

public class TestTwoTargetFX : MonoBehaviour
{
	public TwoTargetEffect effect;
	public BoardTokenView sourceToken;
	public BoardTokenView targetToken;
	public float delay = 2f;

	float time;

	void Update()
	{
		time += Time.deltaTime;

		if (time < delay)
		{
			return;
		}
		// Subtracting delay instead of resetting to zero keeps the overshoot. With delay 2 and
		// time 2.05, the next count starts at 0.05.
		time -= delay;

		FireFX();
	}

	void FireFX() {
		effect.transform.SetParent(targetToken.transform);
		effect.transform.localPosition = Vector3.zero;
		effect.transform.localScale = Vector3.one;
		effect.Execute(sourceToken,targetToken);
		effect.gameObject.SetActive(true);
	}
}
