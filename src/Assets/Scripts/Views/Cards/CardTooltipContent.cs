/*
 * Shows a card in a tooltip at double scale. For a board follower whose attack or max health
 * differs from its starting values, the tooltip switches between base and current stats every
 * second through a chain of Invoke calls. Each Set method cancels pending invokes, and
 * SetBoardCard and SetCard also clear the follower, so any earlier cycle stops. Init must run
 * before any Set method, because it swaps the prefab reference for a live instance.
 */
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Views;
using UnityEngine;
using NowhereProphet.Cards;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Views;
using NowhereProphet.Convoy;

public class CardTooltipContent : MonoBehaviour
{
	public CardViewVisuals cardVisuals;
	private bool showBaseStats;
	private BoardFollower follower;
	private const float statOverrideDuration = 1.0f;

	private Card card;

	public void Init()
	{
		// Replaces the prefab reference with a child instance, so Init must run only once; a
		// second call would clone the instance.
		cardVisuals = Instantiate(cardVisuals, transform);
		cardVisuals.transform.localPosition = Vector3.zero;
		cardVisuals.transform.localScale = new Vector3(2.0f, 2.0f, 2.0f);
	}

	public void SetBoardCard(BoardCard boardCard)
	{
		cardVisuals.SetCard(boardCard);
		card = boardCard.GetCard();
		// Clearing the follower and cancelling invokes ends a stat-swap cycle started by an
		// earlier SetBoardFollower.
		follower = null;

		CancelInvoke();
	}

	public void SetCard(Card card)
	{
		this.card = card;
		follower = null;

		CancelInvoke();

		if (card != null)
		{
			cardVisuals.SetCard(card);
		}
		else
		{
			cardVisuals.SetCard(null);
		}


	}

	public void SetBoardFollower(BoardFollower boardFollower)
	{
		follower = boardFollower;
		// Starts on base stats, so the first swap one second later shows the current values.
		showBaseStats = true;

		cardVisuals.SetCard(boardFollower.boardCard);
		cardVisuals.OverrideFollowerState(boardFollower, showBaseStats);
		CancelInvoke();

		// Schedules the cycle only when attack or max health actually differs from its starting
		// value.
		if (NeedToSwapFollowerStats(boardFollower))
		{
			Invoke(nameof(SwapBoardFollowerStats), statOverrideDuration);
		}
	}

	private bool NeedToSwapFollowerStats(BoardFollower boardFollower)
	{
		if (boardFollower.Attack != boardFollower.startAttack)
		{
			return true;
		}

		if (boardFollower.MaxHealth != boardFollower.startHealth)
		{
			return true;
		}

		return false;
	}

	private void SwapBoardFollowerStats()
	{
		// Returning without rescheduling is what ends the chain once the tooltip is disabled or
		// the follower is cleared.
		if (!isActiveAndEnabled || follower == null)
		{
			return;
		}
		showBaseStats = !showBaseStats;
		cardVisuals.OverrideFollowerState(follower, showBaseStats);

		Invoke(nameof(SwapBoardFollowerStats), statOverrideDuration);
	}

	public bool IsCard(BoardCard card)
	{
		// Compares against the card asset behind the board card's link.
		return this.card == card.cardLink.Asset;
	}

	public bool IsCard(Card card)
	{
		return this.card == card;
	}
}
