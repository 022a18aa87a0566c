/*
 * A drop target for actions without a target. Drops and clicks are always forwarded together with
 * the interactable flag, so listeners decide whether to act. Enter and exit events and hover
 * highlighting happen only while it is interactable, and the outline reflects both flags.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using NowhereProphet.Conflict.Commands;
using NowhereProphet.Views;

namespace NowhereProphet.Conflict.Views {

	public class DropWidgetNoTarget : MonoBehaviour, IDropHandler, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler {
		[SerializeField]
		private SimpleOutline outline;

		public event Action<PointerEventData, bool> onClicked;
		public event Action<PointerEventData, bool> onDroppedOn;
		public event Action<PointerEventData> onPointerEnter;
		public event Action<PointerEventData> onPointerExit;

		private bool hovered;
		private bool interactable = true;


		/// <summary>
		/// Repeated calls return early, so the alert pulse plays only on a real switch to
		/// interactable; the object is activated either way.
		/// </summary>
		public void SetInteractable(bool interactable) {
			if (this.interactable == interactable) {
				return;
			}

			this.interactable = interactable;
			gameObject.SetActive(true);
			outline.SetHoverable(interactable, true);

			if (this.interactable) {
				outline.TriggerAlert();
				// A pointer already resting on the widget shows as hovered again once it becomes
				// interactable.
				outline.SetHovered(interactable && hovered);
			}
		}

		private void SetHovered(bool hovered) {
			if (this.hovered == hovered) {
				return;
			}

			this.hovered = hovered;
			outline.SetHovered(interactable && hovered);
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
			// Hover is also cleared when it was set before interactability was lost, so the
			// highlight does not stay stuck.
			if (interactable || hovered) {
				SetHovered(false);
			}
			if (interactable && onPointerExit != null) {
				onPointerExit(eventData);
			}
		}
	}
}
