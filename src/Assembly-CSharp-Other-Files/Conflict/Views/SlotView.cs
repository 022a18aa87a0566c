/*
 * Shows one GridSlot: a side-colored outline and attack marker, and whether the slot takes clicks
 * as a target. SetSlot keeps a two-way link with the slot. ShowAsTarget resets the marker, so
 * ShowAttackMarker has to follow it for a marker to appear.
 */
using UnityEngine;
using UnityEngine.UI;
using NowhereProphet.AssetPrototypes;

namespace NowhereProphet.Conflict.Views
{
    public class SlotView : BoardTokenView
    {
        [System.NonSerialized, HideInInspector]
        GridSlot data;

        [SerializeField] private Image slotGfx = null;
        [SerializeField] private Image attackablePosMarker = null;

        public enum MarkerType : byte
        {
            None,
            Frontline,
            Sniper,
            Blast,
            Cover
        }

        public override BoardToken baseData
        {
            get
            {
                return data;
            }
        }

        /// <summary>
        /// Detaches the old slot first, refreshes only a non-null new one, and hides the object
        /// when there is none.
        /// </summary>
        public void SetSlot(GridSlot slot)
        {
            if (data == slot)
                return;

            if (data != null)  
                data.view = null;
            
            data = slot;
            
            if (data != null)
            {
                data.view = this;
                UpdateView();
            }
            
            gameObject.SetActive(data != null);
        }

        public void UpdateView()
        {
            Color slotBoarderColor = data.ownerSide == GameBoard.PLAYER_SIDE ? Config.positiveColor : Config.warningColor;
            outline.SetDefaultColor(slotBoarderColor);
            attackablePosMarker.color = slotBoarderColor;
        }

        public override void ShowAsTarget(bool isTarget)
        {
            base.ShowAsTarget(isTarget);

            ShowAttackMarker(MarkerType.None);
            // Only target slots receive raycasts, so the other slots don't take clicks.
            slotGfx.raycastTarget = isTarget;
        }

        public void ShowAttackMarker(MarkerType markerType)
        {
            if (markerType == MarkerType.None)
            {
                attackablePosMarker.gameObject.SetActive(false);
                attackablePosMarker.overrideSprite = null;
            }
            else if (isTargetable)
            {
                // Frontline keeps the marker's own sprite, and the other types fetch one from
                // SpriteDirectory. Nothing appears unless the slot is targetable.
                attackablePosMarker.overrideSprite = markerType == MarkerType.Frontline ? null : SpriteDirectory.GetSlotAction(markerType);
                attackablePosMarker.gameObject.SetActive(true);
            }

        }
    }
}
