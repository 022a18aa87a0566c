/*
 * Draws one road between two minimap nodes as a relative line with a jittered path, a faction
 * marker and a background region sprite, and reports clicks with its road and node numbers. Setup
 * runs through SetRoadEndPoints, SetRoadPoints, SetFaction and SetRoadRegion. SetRoadStates
 * records whether the road was seen and picks the explored or unexplored texture, and SetSelected
 * then colours the line from those states. Point jitter and the region sprite and rotation all
 * draw from the System.Random passed in, so a seeded generator used in the same order gives the
 * same layout.
 */
using System;
using NowhereProphet.Views;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace NowhereProphet.Travel.Views
{
    public class RouteOptionRoadView : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField]
        private Image region;
        [SerializeField]
         private RectTransform factionPos;
         [SerializeField]
         private Image faction;
         [SerializeField]
         private UILineRendererRelative lineRenderer;
         [SerializeField]
         private HoverableOutline outline;

         [SerializeField]
        private Texture2D unexploredRoadTexture;

        [SerializeField]
        private Sprite[] regionSprites;

        /// <summary>
        /// Line colours for SetSelected: selected overrides seen, and seen overrides the grey
        /// default; regionSeen goes to the outline, not the line.
        /// </summary>
        private readonly Color colorRoadDefault      = new Color(0.4f, 0.4f, 0.4f);
        private readonly Color colorRoadSelected     = Config.focusedColor;
        private readonly Color colorRoadSeen          = Color.black;
        private readonly Color regionSeen             = new Color(0.2f, 0.2f, 0.2f);

        /// <summary>
        /// UV width grows with road length: a road 300 anchored units long gets UV width 300 / 30 =
        /// 10.
        /// </summary>
        private const float                uvLengthScale         = 30f;

        private bool wasSeen;

        /// <summary>
        /// Arguments are numRoad, startNodeNum and targetNodeNum, in that order.
        /// </summary>
        public event Action<int, int, int> onRoadClicked;

        public int numRoad;
        public int startNodeNum;
        public int targetNodeNum;

        public void SetRoadEndPoints(RectTransform start, RectTransform end)
        {
            lineRenderer.startTransform = start;
            lineRenderer.endTransform = end;
            lineRenderer.SetVerticesDirty();

            // Distance is measured between anchoredPosition values, not world positions.
            var distance = Vector2.Distance(start.anchoredPosition, end.anchoredPosition);
            var uvScale = lineRenderer.UVRect;
            uvScale.width = distance / uvLengthScale;
            lineRenderer.UVRect = uvScale;
        }

         public void SetRoadPoints(Vector2[] points, System.Random rnd)
         {
             lineRenderer.Points = GetRandomDisplayPoints(points, rnd);
         }

         /// <summary>
         /// Builds 2n+1 points from n control points: even slots are midpoints between neighbours,
         /// starting from the origin and ending at (1, 0), and odd slots are the control points.
         /// Example with the default x values 0.25, 0.5, 0.75: 0.125, 0.25, 0.375, 0.5, 0.625,
         /// 0.75, 0.875.
         /// </summary>
         private Vector2[] GetRandomDisplayPoints(Vector2[] points, System.Random rnd)
         {
             // An empty input falls back to three evenly spaced points on a straight line.
             if(points.Length == 0)
             {
                 points = new Vector2[] { new Vector2(0.25f, 0f), new Vector2(0.5f, 0f), new Vector2(0.75f, 0f) };
             }

             var displayPoints       = new Vector2[points.Length * 2 + 1];
             var pointIndex          = 0;
             var start               = Vector2.zero;
             var end                 = points[0];
             for (int i = 0; i < displayPoints.Length; i++)
             {
                 if(i % 2 == 0)
                 {
                     displayPoints[i]   = Vector2.Lerp(start, end, 0.5f);
                 }
                 else
                 {
                     pointIndex         = (i - 1) / 2;
                     displayPoints[i]   = points[pointIndex];

                     start              = points[pointIndex];
                     end                = pointIndex + 1 < points.Length ? points[pointIndex + 1] : Vector2.right;
                 }

                 // The first and last points stay fixed so the line meets its ends; interior
                 // points get x jitter of up to ±0.075 and y jitter of up to ±10.
                 if(i > 0 && i + 1 < displayPoints.Length)
                 {
                     displayPoints[i].x += (float)(-1d + 2d * rnd.NextDouble()) * 0.075f;
                     displayPoints[i].y += (float)(-1d + 2d * rnd.NextDouble()) * 10;
                 }
             }

             return displayPoints;
         }

         public void SetFaction(Vector3 pos, Sprite img)
         {
            factionPos.position     = pos;
            faction.sprite          = img;
         }

         public void SetRoadRegion(Vector3 pos, Vector2 size, System.Random rnd)
         {
            region.transform.position = pos;
            region.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
            region.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
            region.sprite = regionSprites.GetRandom(rnd);
            // Next(0, 2) returns 0 or 1, so the region is rotated by either 0 or 180 degrees.
            region.rectTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, rnd.Next(0, 2) * 180));
         }

         public void SetRoadStates(bool wasSeen, bool canTravel, bool isExplored)
         {
            // wasSeen is kept for SetSelected; the outline default changes only for a seen road,
            // and a later call with false leaves it as it was.
            this.wasSeen = wasSeen;
            // A null texture marks an explored road; unexplored roads use unexploredRoadTexture.
            lineRenderer.texture = isExplored ? null : unexploredRoadTexture;

            if(wasSeen)
            {
                outline.SetDefaultColor(regionSeen);
            }
         }

         public void SetSelected(bool isSelected)
         {
            if(isSelected)
            {
                lineRenderer.color = colorRoadSelected;
            }
            else
            {
                if(wasSeen)
                {
                    lineRenderer.color = colorRoadSeen;
                }
                else
                {
                    lineRenderer.color = colorRoadDefault;
                }
            }

            // The outline highlight follows selection alone, regardless of the seen state.
            outline.MarkAsActive(isSelected);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if(onRoadClicked != null)
            {
                onRoadClicked(numRoad, startNodeNum, targetNodeNum);
            }
        }
    }
}
