/*
 * Sizing happens only when DoFit is called, so the size does not follow later changes to the
 * target on its own.
 */
namespace NowhereProphet.Views
{
    using UnityEngine;

    // Gives its RectTransform the size of the target RectTransform plus padding.
    [RequireComponent(typeof(RectTransform))]
    public class RectSizeLinker : MonoBehaviour
    {
        [SerializeField] private RectTransform target;
        [SerializeField] private bool fitWidth = true;
        [SerializeField] private bool fitHeight = true;
        [SerializeField] private Vector2 padding;

        public void DoFit()
        {
            // Each axis is set on its own, so a disabled axis keeps its size; a target 200 wide
            // with padding.x of 20 gives a width of 220.
            var rectTransform = (RectTransform)transform;
            if (fitWidth)
                rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, target.rect.width + padding.x);
            if (fitHeight)
                rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, target.rect.height + padding.y);
        }
    }
}
