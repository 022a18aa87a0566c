/*
 * Shows one draw pile: a card back while cards remain or an empty marker at zero, with tooltip
 * text from the player or enemy strings depending on isEnemy. TriggerPainFX takes a pooled effect,
 * aims it diagonally away from the pile and returns its communicator to the caller.
 */
using NowhereProphet.Conflict.Commands;
using NowhereProphet.FX;
using NowhereProphet.Views;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace NowhereProphet.Conflict.Views {
	public class DeckDrawPileView : UIBehaviour {
		[SerializeField]
		private Image cardBack;
		[SerializeField]
		private Image noCardLeft;
		[SerializeField]
		private TooltipTrigger tooltip;

		[Header("Tooltip Infos")]
		[SerializeField]
		private DeckType deckType;
		[SerializeField]
		private bool isEnemy;


		public void SetDeckCounts(int handCount, int drawCount, int discardCount, int maxHandSize) {
			cardBack.gameObject.SetActive(drawCount > 0);
			noCardLeft.gameObject.SetActive(drawCount == 0);

			if (!isEnemy) {
				tooltip.text = LocaStrings.DrawPileTooltip(deckType, handCount, drawCount, discardCount, maxHandSize);
			} else {
				tooltip.text = LocaStrings.DrawPileTooltipEnemy(deckType, handCount, drawCount, discardCount, maxHandSize);
			}
		}

		public FXCommunicator TriggerPainFX() {
			GameObject fx = PrefabPoolManager.Get(FXDictionary.FXname.CARD_DRAW_PAIN);

			fx.GetComponent<FXAnchoredMove>().posDelta = GetPainFxDistance();
			fx.GetComponent<FXTransformRotate>().rotationDelta = GetPainFxRotation();

			// Parenting first and then zeroing localPosition makes the effect start exactly on the
			// pile.
			fx.transform.SetParent(transform);
			fx.transform.localPosition = Vector3.zero;

			fx.SetActive(true);
			return fx.GetComponent<FXCommunicator>();
		}

		/// <summary>
		/// Player piles push upward (convoy right, other decks left), and enemy piles push downward
		/// with the sides mirrored; for example, an enemy convoy gets (-400, -400).
		/// </summary>
		private Vector2 GetPainFxDistance() {
			if (!isEnemy) {
				if (deckType == DeckType.Convoy) {
					return new Vector2(400, 400);
				} else {
					return new Vector2(-400, 400);
				}
			} else {
				if (deckType == DeckType.Convoy) {
					return new Vector2(-400, -400);
				} else {
					return new Vector2(400, -400);
				}
			}
		}

		private Vector3 GetPainFxRotation() {
			// && binds tighter than ||, so this is +7.5 for the player's convoy or the enemy's
			// leader and -7.5 for every other combination.
			if (!isEnemy && deckType == DeckType.Convoy || isEnemy && deckType == DeckType.Leader) {
				return new Vector3(0, 0, 7.5f);
			} else {
				return new Vector3(0, 0, -7.5f);
			}
		}
	}
}
