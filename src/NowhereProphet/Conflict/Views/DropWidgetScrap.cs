/*
 * A scrap drop target drawn as a pog with a circle border, a circle background and an icon. Drops
 * and clicks are always forwarded along with the interactable flag, while enter and exit events
 * fire only when it is interactable. Hover and interactable together decide the highlight of both
 * circles through UpdatePogColors. SetExhausted separately greys the icon and marks both circles
 * as active.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using NowhereProphet.Conflict.Commands;
using NowhereProphet.Views;

namespace NowhereProphet.Conflict.Views {
	public class DropWidgetScrap : MonoBehaviour, IDropHandler, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler {
		[SerializeField]
		private Selectable selectable;
		[SerializeField]
		private SimpleOutline circleBorder;
		[SerializeField]
		private SimpleOutline circleBackground;
		[SerializeField]
		private Image icon;


		public event Action<PointerEventData, bool> onClicked;
		public event Action<PointerEventData, bool> onDroppedOn;
		public event Action<PointerEventData> onPointerEnter;
		public event Action<PointerEventData> onPointerExit;

		private bool hovered;
		private bool interactable = true;

		public void SetExhausted(bool isExhausted) {
			icon.color = isExhausted ? Color.grey : Color.white;
			circleBorder.MarkAsActive(isExhausted);
			circleBackground.MarkAsActive(isExhausted);
		}

		public void SetInteractable(bool interactable) {
			if (this.interactable == interactable) {
				return;
			}

			// The Selectable and the local flag change before the recolouring, so UpdatePogColors
			// reads the new state.
			selectable.interactable = interactable;
			this.interactable = interactable;
			UpdatePogColors();
			// The border pulses only on a real switch to interactable, because repeated calls
			// returned above.
			if (this.interactable) {
				circleBorder.TriggerAlert();
			}
			circleBorder.SetHoverable(interactable, true);
			circleBackground.SetHoverable(interactable, true);
		}

		/// <summary>
		/// Reports the local hover flag, which is only set while the pog is interactable.
		/// </summary>
		public bool IsHovered() {
			return hovered;
		}

		private void SetHovered(bool hovered) {
			if (this.hovered == hovered) {
				return;
			}

			this.hovered = hovered;
			UpdatePogColors();
		}

		private void UpdatePogColors() {
			circleBorder.SetHovered(interactable && hovered);
			circleBackground.SetHovered(interactable && hovered);
		}

		public void OnDrop(PointerEventData eventData) {
			if (onDroppedOn != null) {
				onDroppedOn(eventData, interactable);
			}
		}

		public void OnPointerClick(PointerEventData eventData) {
			if (onClicked != null) {
				onClicked(eventData, interactable);
			}
		}

		public void OnPointerEnter(PointerEventData eventData) {
			if (interactable) {
				SetHovered(true);
			}
			if (interactable && onPointerEnter != null) {
				onPointerEnter(eventData);
			}
		}

		public void OnPointerExit(PointerEventData eventData) {
			// Hover is cleared even after interactability was lost, so a pog disabled under the
			// pointer stops highlighting once the pointer leaves.
			if (interactable || hovered) {
				SetHovered(false);
			}
			if (interactable && onPointerExit != null) {
				onPointerExit(eventData);
			}
		}
	}
}
