using UnityEngine;
using NowhereProphet.Conflict.Views;

namespace NowhereProphet.Views
{
    // Shows the card of the board follower it belongs to while the pointer is over it.
    public class TooltipFollowerTrigger : TooltipTrigger
    {
        protected override void ShowTooltip()
        {
            var followerView = GetComponentInParent<BoardFollowerView>();
            TooltipManager.Instance.ShowFollowerTooltip(followerView.GetData(), transform as RectTransform);
        }
    }
}
