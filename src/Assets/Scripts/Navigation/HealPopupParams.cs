/*
 * Carries the heal cost given to a screen when it is shown.
 */
using UnityEngine;

public class HealPopupParams : ScreenParams {
	public readonly int healCost;

	public HealPopupParams(int cost) {
		healCost = cost;
	}
}
