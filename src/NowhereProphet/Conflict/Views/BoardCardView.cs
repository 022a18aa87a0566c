/*
 * Moves one hand card view between its draw, hand, preview and discard positions, one coroutine at
 * a time. SetCard binds the view to a BoardCard and sets the card's back-reference to this view.
 * The Set*Position calls must come before the Trigger*Anim calls that use those positions. While a
 * card is being previewed or discarded, isPreviewing and isDiscarding block reorder moves. A
 * discard ends in SetCard(null), which deactivates the view. If the object is inactive in the
 * hierarchy, no coroutine can start, so each animation jumps straight to its end state.
 */
using System.Collections;
using UnityEngine;
using NowhereProphet.Cards;
using NowhereProphet.Conflict.Commands;

namespace NowhereProphet.Conflict.Views {
	[RequireComponent(typeof(FXCommunicator))]
	public class BoardCardView : BoardTokenView {
		[SerializeField] private CardViewVisuals cardVisuals;
		public CardViewAnimator cardAnimator;

		[System.NonSerialized]
		public int siblingIndex = -1;

		[System.NonSerialized]
		private BoardCard data;
		[System.NonSerialized]
		private Leader owner;

		private Vector3 handPosition;
		private Vector3 drawPosition;
		private Vector3 discardPosition;
		private Vector3 previewPosition;

		private bool isDiscarding;
		private bool isPreviewing;
		private Coroutine moveCoroutine;

		private const float moveDuration = 0.3f;
		private const float previewScale = 1.25f;

		public override BoardToken baseData => data;

		public override void Init() {
			// Replaces the serialized prefab reference with a child instance, so each call to Init
			// makes one more copy.
			cardVisuals = Instantiate(cardVisuals, transform);
			cardVisuals.transform.localPosition = Vector3.zero;
			cardVisuals.transform.localScale = Vector3.one;
			outline = cardVisuals.GetOutlineObject();

			if (cardAnimator == null) {
				cardAnimator = gameObject.AddComponent<CardViewAnimator>();
			}
			cardAnimator.Init(cardVisuals.transform as RectTransform);

			base.Init();
		}

		public bool IsCard(BoardCard card) {
			return data == card;
		}

		public void SetCard(BoardCard card) {
			SetCard(null, card);
		}

		public void SetCard(Leader newOwner, BoardCard card) {
			// Clears the old card's link only if it still points here, so a view that has since
			// taken the card keeps its link.
			if (data != null && data.view == this) {
				data.view = null;
			}

			// Stops any running move first, so a discard in flight cannot call SetCard(null) later
			// and clear the card set now.
			StopMove();
			data = card;
			owner = newOwner;
			siblingIndex = -1;
			isDragging = false;
			isDiscarding = false;
			isPreviewing = false;

			if (card != null) {
				card.view = this;
			}

			gameObject.SetActive(card != null);
			cardVisuals.SetCard(newOwner, card);
			rectTrans.localScale = Vector3.one;
			ShowAsActive(false);
			ShowAsInteractable(false);
			SetInteractable(card != null);
		}

		public void SetHandPosition(Vector3 pos) {
			handPosition = pos;
		}

		public void SetDrawPosition(Vector3 pos) {
			drawPosition = pos;
		}

		public void SetDiscardPosition(Vector3 pos) {
			discardPosition = pos;
		}

		public void SetPreviewPosition(Vector3 worldPos) {
			previewPosition = worldPos;
		}

		public void SetDragging(bool dragging) {
			isDragging = dragging;
		}

		public override void ShowAsInteractable(bool show) {
			base.ShowAsInteractable(show);

			// Without an owner, as after SetCard(card), CanPay keeps its last value.
			if (data != null && owner != null) {
				cardVisuals.CanPay = owner.CanPayCard(data);
			}
		}

		public void TriggerDrawAnim(bool instant = false) {
			isDiscarding = false;
			isPreviewing = false;
			rectTrans.localScale = Vector3.one;

			if (instant || !gameObject.activeInHierarchy) {
				StopMove();
				transform.localPosition = handPosition;
				return;
			}

			// A draw always starts from the draw position and eases into the hand slot.
			transform.localPosition = drawPosition;
			StartMove(DoMove(handPosition, false, Vector3.one));
		}

		public void TriggerReorderAnim(bool instant = false) {
			// A card being previewed or discarded ignores hand relayouts, so a preview is not
			// pulled back into the hand.
			if (isDiscarding || isPreviewing) {
				return;
			}

			if (instant || !gameObject.activeInHierarchy) {
				StopMove();
				transform.localPosition = handPosition;
				rectTrans.localScale = Vector3.one;
				return;
			}

			StartMove(DoMove(handPosition, false, Vector3.one));
		}

		public void TriggerPreviewAnim(bool show) {
			if (isDiscarding) {
				return;
			}

			isPreviewing = show;
			if (show) {
				// A preview always shows the front; on hiding, only cards whose ownerSide is not 0
				// get TurnToFront(false).
				cardAnimator.TurnToFront(true);
			} else if (data != null && data.ownerSide != 0) {
				cardAnimator.TurnToFront(false);
			}

			Vector3 targetScale = show ? Vector3.one * previewScale : Vector3.one;
			if (!gameObject.activeInHierarchy) {
				StopMove();
				if (show) {
					// The preview target is in world space and the hand target is local, so DoMove
					// takes isWorldPos to match.
					transform.position = previewPosition;
				} else {
					transform.localPosition = handPosition;
				}
				rectTrans.localScale = targetScale;
				return;
			}

			if (show) {
				StartMove(DoMove(previewPosition, true, targetScale));
			} else {
				StartMove(DoMove(handPosition, false, targetScale));
			}
		}

		public void TriggerDiscardAnim() {
			// Interaction is turned off at once, so the card cannot be picked again while it flies
			// to the discard pile.
			isDiscarding = true;
			isPreviewing = false;
			SetInteractable(false);

			if (!gameObject.activeInHierarchy) {
				EndDiscard();
				return;
			}

			StartMove(DoDiscard());
		}

		private void StartMove(IEnumerator routine) {
			StopMove();
			moveCoroutine = StartCoroutine(routine);
		}

		private void StopMove() {
			if (moveCoroutine != null) {
				StopCoroutine(moveCoroutine);
				moveCoroutine = null;
			}
		}

		/// <summary>
		/// Eases position over 0.3 s and scales linearly; at time 0.15 a preview scale runs halfway
		/// from 1 to 1.25, which is 1.125. The loop stops one frame short of the target, so the
		/// lines after it snap to the exact end values.
		/// </summary>
		private IEnumerator DoMove(Vector3 targetPos, bool isWorldPos, Vector3 targetScale) {
			float time = 0;
			Vector3 startPos = isWorldPos ? transform.position : transform.localPosition;
			Vector3 startScale = rectTrans.localScale;
			Easing easing = Easing.Get();

			while (time < moveDuration) {
				Vector3 pos = easing.VectorTween(Easing.Type.OUT_QUAD, time, startPos, targetPos - startPos, moveDuration);
				if (isWorldPos) {
					transform.position = pos;
				} else {
					transform.localPosition = pos;
				}
				rectTrans.localScale = Vector3.Lerp(startScale, targetScale, time / moveDuration);

				time += Time.deltaTime;
				yield return null;
			}

			if (isWorldPos) {
				transform.position = targetPos;
			} else {
				transform.localPosition = targetPos;
			}
			rectTrans.localScale = targetScale;
			// Marks that no move is running once it has finished.
			moveCoroutine = null;
		}

		/// <summary>
		/// Shrinks the card to half size on its way to the discard position; SetCard(null) in
		/// EndDiscard then resets the scale to one and hides the view.
		/// </summary>
		private IEnumerator DoDiscard() {
			float time = 0;
			Vector3 startPos = transform.localPosition;
			Vector3 startScale = rectTrans.localScale;
			Easing easing = Easing.Get();

			while (time < moveDuration) {
				transform.localPosition = easing.VectorTween(Easing.Type.IN_QUAD, time, startPos, discardPosition - startPos, moveDuration);
				rectTrans.localScale = Vector3.Lerp(startScale, Vector3.one * 0.5f, time / moveDuration);

				time += Time.deltaTime;
				yield return null;
			}

			// Cleared before EndDiscard, so the StopMove inside SetCard finds no move to stop.
			moveCoroutine = null;
			EndDiscard();
		}

		private void EndDiscard() {
			transform.localPosition = discardPosition;
			SetCard(null);
		}
	}
}
