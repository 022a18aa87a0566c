using System;
using UnityEngine;
using UnityEngine.EventSystems;
using NowhereProphet.Views;

namespace NowhereProphet.Conflict.Views {

/// <summary>
/// Base for board tokens. It turns UI pointer and drag callbacks into static events, so listeners
/// receive events from every token and must unsubscribe themselves.
/// </summary>
public abstract class BoardTokenView : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler,
				IPointerClickHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IDropHandler {
#region Inspector Members
   [HideInInspector] public RectTransform rectTrans;
   public SimpleOutline outline;
   public CanvasGroup canvasGroup;
#endregion

   protected bool isDragging;

   // the player has control over this object
   protected bool isInteractive;

   // this object can be interacted on right now
   protected bool isTargetable;

   // this object is highlighted in some way
   protected bool isActive;


//=======================================================================
// DELEGATES / EVENTS
//=======================================================================
#region Delegates and Events
   /// <para>Arg1: Board token being dragged</para>
   /// <para>Arg2: PointerEventData used to start dragging</para>
   /// <para>Arg3: True if this token can be dragged</para>
   public static event Action<BoardTokenView, PointerEventData, bool> onStartDrag;

   /// <para>Arg1: Board token being dragged</para>
   /// <para>Arg2: PointerEventData used during dragging</para>
   public static event Action<BoardTokenView, PointerEventData> onDrag;

   /// <para>Arg1: Board token being dragged</para>
   /// <para>Arg2: PointerEventData used to stop dragging</para>
   public static event Action<BoardTokenView, PointerEventData> onStopDrag;

   /// <para>Arg1: Board token that is the destination for a dragged over token</para>
   /// <para>Arg2: PointerEventData used to during drop</para>
   /// <para>Arg3: True if this catching token is valid for dropping</para>
   public static event Action<BoardTokenView, PointerEventData, bool> onDroppedOn;

   /// <para>Arg1: Board token presenting the pointer event</para>
   /// <para>Arg2: PointerEventData used when pointer is over this token</para>
   public static event Action<BoardTokenView, PointerEventData> onPointerEnter;

   /// <para>Arg1: Board token presenting the pointer event</para>
   /// <para>Arg2: PointerEventData used when pointer no longer over this token</para>
   public static event Action<BoardTokenView, PointerEventData> onPointerExit;

   /// <para>Arg1: Board token being interacted with</para>
   /// <para>Arg2: True if this token is marked as interactive (clickable)</para>
   /// <para>Arg3: True if this token is marked as a target (clickable)</para>
   /// <para>Arg4: PointerEventData used when this token was clicked on</para>
   public static event Action<BoardTokenView, bool, bool, PointerEventData> onPointerClick;
#endregion


//=======================================================================
// PROPERTIES
//=======================================================================
#region Properties
   public abstract BoardToken baseData { get; }
#endregion


//=======================================================================
// PUBLIC METHODS
//=======================================================================
#region Public Methods
   public virtual void Init() {
      // rectTrans is set only here. SetHovered and SetPowerPosition use it, so Init must run
      // first.
      rectTrans = gameObject.GetComponent<RectTransform>();
      rectTrans.localScale = Vector3.one;
      rectTrans.localPosition = Vector3.zero;

      if (outline != null) {
         outline.SetHoverable(false, true);
      }
   }


   /// <summary>
   /// A token marked active reports itself as neither targetable nor interactive.
   /// </summary>
   public bool IsTargetable() {
      return isTargetable && !isActive;
   }

   public bool IsInteractive() {
      return isInteractive && !isActive;
   }

   public virtual void ShowAsInteractable(bool show) {
      // Also compares the outline's hover state, so a call resyncs the outline even when the flag
      // already matches.
      if (isInteractive == show && (outline == null || show == outline.IsHoverable())) {
         return;
      }

      isInteractive = show;

      if (outline != null) {
         outline.SetHoverable(show, true);
      }
   }

   public virtual void ShowAsTarget(bool selected) {
      if (isTargetable == selected) {
         return;
      }

      isTargetable = selected;

      if (outline == null) {
         return;
      }

      // If I am no longer interactive or targetable, and no longer need hover
      if (!isTargetable && !isInteractive) {
         outline.SetHoverable(false, true);
      }
      // if I am now targetable but not other things
      else if (isTargetable && !isInteractive) {
         outline.SetHoverable(true, true);
      }

      // Alerts on every change into the targetable state.
      if (isTargetable) {
         outline.TriggerAlert();
      }
   }

   public virtual void ShowAsPatternTarget(bool selected) {
      if (outline != null) {
         outline.SetHovered(selected);
      }
   }

   public virtual void ShowAsActive(bool selected) {
      isActive = selected;

      if (outline != null) {
         outline.MarkAsActive(selected);
      }
   }

   /// <summary>
   /// Grows to 1.1x on hover only while interactive or targetable. Exit always restores scale 1, so
   /// a token whose flags cleared mid-hover doesn't stay enlarged.
   /// </summary>
   protected virtual void SetHovered(bool show) {
      // Ensure the rect is the right size
      if (isInteractive || isTargetable) {
         if (outline != null) {
            outline.SetHovered(show);
         }

         if (show) {
            SoundManager.PlaySfx("HoverCard");

            rectTrans.localScale = Vector3.one * 1.1f;
         }
         else {
            rectTrans.localScale = Vector3.one;
         }
      }
      else {
         if (!show) {
            rectTrans.localScale = Vector3.one;
         }
      }
   }

   public void SetInteractable(bool interact) {
      if (canvasGroup != null) {
         canvasGroup.interactable = interact;
         // Turning raycasts off too means the token receives no pointer events at all.
         canvasGroup.blocksRaycasts = interact;
      }
   }


   #region Controller Events
   public virtual void OnPointerEnter(PointerEventData eventData) {
      SetHovered(true);

      onPointerEnter?.Invoke(this, eventData);
   }

   public virtual void OnPointerExit(PointerEventData eventData) {
      SetHovered(false);

      onPointerExit?.Invoke(this, eventData);
   }

   public virtual void OnPointerClick(PointerEventData eventData) {
      onPointerClick?.Invoke(this, isInteractive, isTargetable, eventData);
   }

   public void OnBeginDrag(PointerEventData eventData) {
      if (isInteractive) {
         isDragging = true;
      }

      // Fires even for non-interactive tokens, with false, so listeners can react to the attempt.
      // onDrag and onStopDrag follow only when dragging actually started.
      onStartDrag?.Invoke(this, eventData, isInteractive);
   }

   public void OnDrag(PointerEventData eventData) {
      if (isDragging) {
         onDrag?.Invoke(this, eventData);
      }
   }

   public void OnEndDrag(PointerEventData eventData) {
      if (isDragging) {
         isDragging = false;

         onStopDrag?.Invoke(this, eventData);
      }
   }

   public void OnDrop(PointerEventData eventData) {
      // Raised on any token. Listeners decide validity from the isTargetable flag.
      onDroppedOn?.Invoke(this, eventData, isTargetable);
   }
   #endregion


#endregion


}

} // namespace NowhereProphet.Conflict.Views
