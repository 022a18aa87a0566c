/*
 * Adds pointer handling and status badges to CardFollowerView. Setting a follower shows the new
 * badge and the in-deck or dead state, and clearing resets them. Hovering a card that has a
 * follower focuses it and shows its rename button, and clicks and rename presses are raised as
 * events carrying this view. Init must run before use, since it hashes the trigger names and wires
 * the rename button.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace NowhereProphet.Convoy.Views
{
	public class CardFollowerViewInteractive : CardFollowerView, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
	{
		public event Action<CardFollowerViewInteractive> onCardClicked;
		public event Action<CardFollowerViewInteractive> onCardRenameClicked;

		[SerializeField] private Button renameButton;
		[SerializeField] private GameObject newIndicator;
		[SerializeField] private GameObject inDeckIndicator;
		[SerializeField] private GameObject deadIndicator;
		[SerializeField] private Animator anim;

		/// <summary>
		/// Animator trigger ids, hashed once in Init.
		/// </summary>
		private int addToDeckHash;
		private int removeFromDeckHash;
		private int deathHash;

		public override void Init()
		{
			base.Init();

			addToDeckHash = Animator.StringToHash("AddToDeck");
			removeFromDeckHash = Animator.StringToHash("RemoveFromDeck");
			deathHash = Animator.StringToHash("Death");

			renameButton.onClick.AddListener(HandleOnRenameClicked);
			renameButton.gameObject.SetActive(false);
		}

		public override void SetCardFromFollower(Follower follower)
		{
			base.SetCardFromFollower(follower);
			ShowAsNew(follower.isNew);
			// Passing a dead follower as isDead overrides isInDeck: the dead badge shows, and the
			// in-deck badge and active highlight stay off.
			ShowAsInDeck(follower.isInDeck, !follower.isAlive);
		}

		public override void ClearCard()
		{
			base.ClearCard();
			ShowAsNew(false);
			ShowAsInDeck(false, false);
			renameButton.gameObject.SetActive(false);
		}

		public void UpdateFollowerName(Follower follower)
		{
			CardVisuals.OverrideFollowerName(follower.name, follower.isFavorite);
		}

		public void ShowAsNew(bool isNew)
		{
			newIndicator.SetActive(isNew);
		}

		public void ShowAsInDeck(bool inDeck, bool isDead)
		{
			inDeckIndicator.SetActive(inDeck && !isDead);
			deadIndicator.SetActive(isDead);
			CardVisuals.ShowAsActiveCard(inDeck && !isDead);
		}

		public void TriggerDeckAnim(bool inDeck)
		{
			anim.SetTrigger(inDeck ? addToDeckHash : removeFromDeckHash);
		}

		public void TriggerDeathAnim()
		{
			anim.SetTrigger(deathHash);
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			// Empty views, whose uid is -1, ignore clicks and hover.
			if (GetFollowerUID() < 0)
			{
				return;
			}

			onCardClicked?.Invoke(this);
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			if (GetFollowerUID() < 0)
			{
				return;
			}

			CardVisuals.ShowAsFocusedCard(true);
			renameButton.gameObject.SetActive(true);
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			// Exit has no uid check, so a view cleared while hovered still loses its focus and its
			// rename button.
			CardVisuals.ShowAsFocusedCard(false);
			renameButton.gameObject.SetActive(false);
		}

		private void HandleOnRenameClicked()
		{
			onCardRenameClicked?.Invoke(this);
		}
	}
}
