/*
 * Draws one RouteRoad as a line whose points, thickness and colour come from the road, and shows
 * travel progress by sliding the line's UV window. SetRouteRoad links the road and must come
 * first, because UpdateTravelled, SetThickness and GetConvoyPosition read it without a null check.
 * It also hides the view unless the road is known or debug mode is on. UpdateTravelled and
 * GetConvoyPosition both use the road's completion percentage, so the texture offset and the
 * convoy position follow the same progress.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.Travel.Views
{
	public class RouteRoadView : MonoBehaviour 
	{
	    private                                 RouteRoad                   road;
         [SerializeField]
        private                                 UILineRendererRelative      lineRenderer;

        public                                  Color                       defaultColor;
        public                                  Color                       desertColor;
        public                                  Color                       mountainColor;
        public                                  Color                       swampColor;
        public                                  Color                       cryptColor;

        public                                  bool                        showDebug;

        public void SetRouteRoad(RouteRoad road)
        {
            this.road = road;

            // Visibility is set before the null check, so a null road hides the view.
            gameObject.SetActive(road != null && (showDebug || road.isKnown));

            if(road == null)
            {
                return;
            }

            UpdateVisuals();
            UpdateTravelled();
            
            name = "ROAD_" + road.startNodeUID + " --- " + road.endNodeUID;
        }

        public void UpdateVisuals()
        {
            if(road != null)
            {
                lineRenderer.Points = road.GetRandomDisplayPoints();
                // Quality is cast to int, then multiplied by 5: quality 2 gives thickness 10.
                lineRenderer.LineThickness = (int)road.quality * 5;
                lineRenderer.color = GetDefaultColor();
            }
        }

        public void UncoverRoad()
        {
            // Outside debug mode the road was hidden, so uncovering shows it; in debug mode it was
            // already visible, and its points, thickness and colour are refreshed instead.
            if(!showDebug)
            {
                gameObject.SetActive(true);
            }
            else
            {
                UpdateVisuals();
            }
        }

        /// <summary>
        /// Leaving hover restores the terrain-based colour, not whatever colour was set before
        /// hovering.
        /// </summary>
        public void SetHovered(bool state)
        {
            if(state)
            {
                lineRenderer.color = Color.white;
            }
            else
            {
                lineRenderer.color = GetDefaultColor();
            }
        }

        /// <summary>
        /// lerp scales both thickness and alpha: quality 2 with lerp 0.5 gives thickness 5 and
        /// alpha 0.5. Marking the vertices dirty makes the new thickness take effect.
        /// </summary>
        public void SetThickness(float lerp)
        {
            lineRenderer.LineThickness = (int)road.quality * 5f * lerp;
            lineRenderer.canvasRenderer.SetAlpha(lerp);
            lineRenderer.SetVerticesDirty();
        }

        private Color GetDefaultColor()
        {
            if(road == null)
            {
                return defaultColor;
            }

            // In debug mode locked roads show translucent blue and unknown roads show their
            // terrain colour at 20% alpha; locked takes priority.
            if(showDebug)
            {
                if(road.isLocked)
                {
                    return new Color(0.5f, 0.5f, 1, 0.2f);
                }
                else if(!road.isKnown)
                {
                    return GetColorForTerrainType(road.terrainType) * new Color(1, 1, 1, 0.2f);
                }
            }

            return GetColorForTerrainType(road.terrainType);
        }

        private Color GetColorForTerrainType(TerrainType type)
        {
            switch(type)
            {
                case TerrainType.Crypt:
                    return cryptColor;
                case TerrainType.Desert:
                    return desertColor;
                case TerrainType.Mountains:
                    return mountainColor;
                case TerrainType.Swamp:
                    return swampColor;
                default:
                    return defaultColor;
            }
        }

        /// <summary>
        /// Moving to the last sibling draws this road above its siblings.
        /// </summary>
        public void EnterRoad()
        {
            transform.SetAsLastSibling();
        }

         /// <summary>
         /// The UV window is half the texture wide and slides with completion. Start-to-end shows u
         /// 0.5..1 at 0% and u 0..0.5 at 100%; end-to-start uses width -0.5, so the texture is
         /// mirrored, running from u 0.5 down to 0 at 0% and from 1 down to 0.5 at 100%.
         /// </summary>
         public void UpdateTravelled()
         {
             if(road.currentDirection == RouteRoad.Direction.EndToStart)
             {
                 lineRenderer.UVRect = new Rect(new Vector2(0.5f + road.GetCompletionPercentage() * 0.5f, 0.5f), new Vector2(-0.5f, 1f));
             }
             else
             {
                 lineRenderer.UVRect = new Rect(new Vector2(((1f - road.GetCompletionPercentage()) * 0.5f), 0.5f), new Vector2(0.5f, 1f));
             }
         }

         /// <summary>
         /// Anchors the line's ends to the given node transforms; marking the vertices dirty
         /// rebuilds the line for the new ends.
         /// </summary>
         public void SetRoadEndPoints(RectTransform start, RectTransform end)
         {
             lineRenderer.startTransform = start;
             lineRenderer.endTransform = end;
             lineRenderer.SetVerticesDirty();
         }

        public Vector3 GetConvoyPosition()
        {
             return lineRenderer.GetWorldPositionAlongLine(road.GetCompletionPercentage());
        }
	}
}
