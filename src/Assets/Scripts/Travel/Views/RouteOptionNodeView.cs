/*
 * Colours one node of the route-option minimap: SetInfo stores whether the node was visited and
 * its location type, and the colour is recomputed from those two values whenever selection is
 * cleared.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.Travel.Views
{
    public class RouteOptionNodeView : MonoBehaviour
    {
         [SerializeField] private Image          nodeImage;

         private bool           isVisited;
         private LocationType   nodeType;

         public void SetInfo(bool isVisited, LocationType nodeType)
         {
            this.isVisited = isVisited;
            this.nodeType = nodeType;
            ShowDefaultColor();
         }
        public void SetSelected(bool isSelected)
        {
            if(isSelected)
            {
                nodeImage.color = Config.focusedColor;
            }
            else
            {
                ShowDefaultColor();
            }
        }

        /// <summary>
        /// Strongholds use the warning palette and all other types the positive one; the dark
        /// variant marks a visited node.
        /// </summary>
        public void ShowDefaultColor()
        {
            if(nodeType == LocationType.Stronghold)
            {
                nodeImage.color = isVisited ? Config.warningColorDark : Config.warningColor;
            }
            else
            {
                nodeImage.color = isVisited ? Config.positiveColorDark : Config.positiveColor;
            }
        }
    }
}
