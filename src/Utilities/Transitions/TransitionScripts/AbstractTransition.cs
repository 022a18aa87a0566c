using System;
using UnityEngine;

// Base class for transitions between two states A and B; fires onTransitionDone when the end is reached
public abstract class AbstractTransition : MonoBehaviour
{
	public enum AOrB
	{
		A,
		B
	}

	public AOrB initialItem = AOrB.A;

	public float durationFromAToB = 0.3f;
	public Easing.Type easingFromAToB = Easing.Type.OUT_QUAD;
	public float durationFromBToA = 0.3f;
	public Easing.Type easingFromBToA = Easing.Type.OUT_QUAD;

	public event Action<AOrB> onTransitionDone;

	protected Easing easing;

	/// <summary>
	/// easing is only set here, so a subclass overriding OnEnable must call base first.
	/// </summary>
	protected virtual void OnEnable()
	{
		easing = Easing.Get();
	}

	public abstract void TransitFromAToB();

	public abstract void TransitFromBToA();

	protected void FireOnTransitionDone(AOrB endItem)
	{
		if (onTransitionDone != null)
		{
			onTransitionDone(endItem);
		}
	}
}
