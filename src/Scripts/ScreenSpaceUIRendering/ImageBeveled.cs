/*
 * Image that draws its rect with chosen corners cut off diagonally and ignores raycasts landing in
 * those cut corners. For Simple images with at least one bevel, OnPopulateMesh builds the mesh
 * from SetVertices, which walks the perimeter, and SetTriangles, which joins it as a fan around a
 * center vertex or by a fixed split. UVs either stretch the sprite's atlas rect across the rect or
 * repeat the sprite at its own size.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Sprites;

namespace Nortevik.UIExtensions
{
	public class ImageBeveled : Image
	{
		public enum UVGeneration
		{
			Stretched,
			Tiled
		}
		
		/// <summary>
		/// Length cut from each beveled corner along both edges, in local units; the cut is the
		/// line where the distances along the two edges sum to this.
		/// </summary>
		public float bevelSize = 50;
		public bool bevelBottomLeft = true;
		public bool bevelTopLeft;
		public bool bevelTopRight = true;
		public bool bevelBottomRight;
		public bool centerPoint = true;
		public UVGeneration uvGeneration;
		
		public override bool IsRaycastLocationValid(Vector2 screenPos, Camera eventCamera) 
		{
			Vector2 localPoint;
			bool raycastInsideRect = RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPos, eventCamera, out localPoint);
			if(!raycastInsideRect) return false;
			
			if(bevelSize < 0 || GetNumActiveBevels() == 0) return raycastInsideRect;
			// Shifts the pivot-relative point so (0,0) is the bottom-left corner, the origin the
			// corner tests assume.
			localPoint.x += rectTransform.rect.width * rectTransform.pivot.x;
			localPoint.y += rectTransform.rect.height * rectTransform.pivot.y;
			// Each test rejects points whose distances to that corner's two edges sum to less than
			// bevelSize: with 50, (20,20) sums to 40 and is rejected, while (30,30) sums to 60 and
			// hits.
			if(bevelBottomLeft && localPoint.x + localPoint.y < bevelSize) return false;
			if(bevelTopLeft && (localPoint.x + (rectTransform.rect.height - localPoint.y) < bevelSize)) return false;
			if(bevelTopRight && (rectTransform.rect.width - localPoint.x + (rectTransform.rect.height - localPoint.y) < bevelSize)) return false;
			if(bevelBottomRight && rectTransform.rect.width - localPoint.x + localPoint.y < bevelSize) return false;
			return raycastInsideRect;
		}
		
		private int GetNumActiveBevels()
		{
			int num = 0;
			if(bevelBottomLeft) num++;
			if(bevelTopLeft) num++;
			if(bevelTopRight) num++;
			if(bevelBottomRight) num++;
			return num;
		}
		
		protected override void OnPopulateMesh(VertexHelper vh) 
		{
			if(!IsActive() || type != Type.Simple || GetNumActiveBevels() == 0) {
				base.OnPopulateMesh(vh);
				return;
			}
			vh.Clear();
			
			SetVertices(vh);
			SetTriangles(vh);
		}
		
		/// <summary>
		/// Walks clockwise from bottom-left through top-left, top-right and bottom-right, adding
		/// two vertices at a beveled corner and one otherwise, so there are 4 plus the bevel count
		/// and the center vertex lands at that index.
		/// </summary>
		private void SetVertices(VertexHelper vh)
		{
			/*
			 * TOP RIGHT
			 * RightTop
			 * RightBottom
			 * 
			 * BOTTOM RIGHT
			 * BottomRight
			 * BottomLeft
			 * 
			 * BOTTOM LEFT
			 * LeftBottom
			 * LeftTop
			 * 
			 * TOP LEFT
			 * TopLeft
			 * TopRight
			 */
			Vector3 TopRight = new Vector3(rectTransform.rect.width * (1-rectTransform.pivot.x), rectTransform.rect.height * (1-rectTransform.pivot.y));
			// Corners are relative to the pivot: width 100 with pivot x 0.5 puts TopRight.x at 50
			// and BottomLeft.x at -50.
			Vector3 BottomLeft = new Vector3(TopRight.x - rectTransform.rect.width, TopRight.y - rectTransform.rect.height);
			Vector3 TopLeft = new Vector3(BottomLeft.x, TopRight.y);
			Vector3 BottomRight = new Vector3(TopRight.x, BottomLeft.y);
			
			if(bevelBottomLeft)
			{
				// The first point lies on the edge arriving at the corner and the second on the
				// edge leaving it, keeping the walk in order.
				AddVertex(vh, OffsetVector(BottomLeft, bevelSize, 0));
				AddVertex(vh, OffsetVector(BottomLeft, 0, bevelSize));
			}
			else AddVertex(vh, BottomLeft);
			if(bevelTopLeft)
			{
				AddVertex(vh, OffsetVector(TopLeft, 0, -bevelSize));
				AddVertex(vh, OffsetVector(TopLeft, bevelSize, 0));
			}
			else AddVertex(vh, TopLeft);
			if(bevelTopRight)
			{
				AddVertex(vh, OffsetVector(TopRight, -bevelSize, 0));
				AddVertex(vh, OffsetVector(TopRight, 0, -bevelSize));
			}
			else AddVertex(vh, TopRight);
			if(bevelBottomRight)
			{
				AddVertex(vh, OffsetVector(BottomRight, 0, bevelSize));
				AddVertex(vh, OffsetVector(BottomRight, -bevelSize, 0));
			}
			else AddVertex(vh, BottomRight);
			if(centerPoint) AddVertex(vh, Vector3.Lerp(TopRight, BottomLeft, 0.5f));
		}
		
		private Vector3 OffsetVector(Vector3 originalPos, float offsetX, float offsetY)
		{
			return new Vector3 {
				x = originalPos.x + offsetX,
				y = originalPos.y + offsetY,
				z = originalPos.z
			};
		}
		
		private void AddVertex(VertexHelper vh, Vector3 pos)
		{
			vh.AddVert(pos, color, GetUV(pos));
		}
		private Vector2 GetUV(Vector3 position)
		{
			switch(uvGeneration)
			{
				case UVGeneration.Tiled:
					return GetTiledUV(position);
				default:
					return GetStretchedUV(position);
			}
		}
		private Vector2 GetStretchedUV(Vector3 position)
		{
			// Outer UV rect of overrideSprite as min u, min v, max u, max v; when it is null all
			// four are zero, so every UV is (0,0).
			Vector4 overrideSpriteBorderScale = overrideSprite != null ? DataUtility.GetOuterUV(overrideSprite) : Vector4.zero;
			// Normalizes the position to 0–1 across the rect, then maps it into that range; x =
			// -50 with width 100 and pivot 0.5 gives the minimum u.
			float u = overrideSpriteBorderScale.x + (overrideSpriteBorderScale.z-overrideSpriteBorderScale.x) * ((position.x + rectTransform.rect.width * rectTransform.pivot.x) / rectTransform.rect.width);
			float v = overrideSpriteBorderScale.y + (overrideSpriteBorderScale.w-overrideSpriteBorderScale.y) * ((position.y + rectTransform.rect.height * rectTransform.pivot.y) / rectTransform.rect.height);
			
			return new Vector2(u, v);
		}
		
		private Vector2 GetTiledUV(Vector3 position)
		{
			// Size of one sprite repeat in local units; a 64-pixel sprite at 1 pixel per unit
			// gives u = 2 at 128 units from the left edge.
			float width = (sprite.rect.width / pixelsPerUnit);
			float height = (sprite.rect.height / pixelsPerUnit);
			
			float u = (position.x + rectTransform.rect.width * rectTransform.pivot.x) / width;
			float v = (position.y + rectTransform.rect.height * rectTransform.pivot.y) / height;
			return new Vector2(u, v);
		}
		
		private void SetTriangles(VertexHelper vh)
		{
			// Layouts depend only on the bevel count, since the vertices always come in the same
			// clockwise perimeter order whichever corners are cut.
			int numActiveBevels = GetNumActiveBevels();
			
			if(centerPoint)
			{
				if(numActiveBevels == 4)
				{
					// Fan around the center: each triangle takes a consecutive perimeter pair, and
					// the last one wraps back to vertex 0.
					vh.AddTriangle(8, 0, 1);
					vh.AddTriangle(8, 1, 2);
					
					vh.AddTriangle(8, 2, 3);
					vh.AddTriangle(8, 3, 4);
					
					vh.AddTriangle(8, 4, 5);
					vh.AddTriangle(8, 5, 6);
					
					vh.AddTriangle(8, 6, 7);
					vh.AddTriangle(8, 7, 0);
				}
				else if(numActiveBevels == 3)
				{
					vh.AddTriangle(7, 0, 1);
					vh.AddTriangle(7, 1, 2);
					
					vh.AddTriangle(7, 2, 3);
					vh.AddTriangle(7, 3, 4);
					
					vh.AddTriangle(7, 4, 5);
					vh.AddTriangle(7, 5, 6);
					
					vh.AddTriangle(7, 6, 0);
				}
				else if(numActiveBevels == 2)
				{
					vh.AddTriangle(6, 0, 1);
					vh.AddTriangle(6, 1, 2);
					
					vh.AddTriangle(6, 2, 3);
					vh.AddTriangle(6, 3, 4);
					
					vh.AddTriangle(6, 4, 5);
					vh.AddTriangle(6, 5, 0);
				}
				else if(numActiveBevels == 1)
				{
					vh.AddTriangle(5, 0, 1);
					vh.AddTriangle(5, 1, 2);
					
					vh.AddTriangle(5, 2, 3);
					vh.AddTriangle(5, 3, 4);
					
					vh.AddTriangle(5, 4, 0);
				}
				else
				{
					vh.AddTriangle(4, 0, 1);
					vh.AddTriangle(4, 1, 2);
					
					vh.AddTriangle(4, 2, 3);
					vh.AddTriangle(4, 3, 0);
				}
			}
			else
			{
				// Without a center, each count uses a fixed split of the perimeter polygon; with
				// no bevels, 0-1-2 and 2-3-0 split along the bottom-left to top-right diagonal.
				if(numActiveBevels == 4)
				{
					vh.AddTriangle(0, 1, 2);
					vh.AddTriangle(2, 3, 0);
					
					vh.AddTriangle(0, 3, 4);
					vh.AddTriangle(4, 7, 0);
					
					vh.AddTriangle(4, 5, 6);
					vh.AddTriangle(4, 6, 7);
				}
				else if(numActiveBevels == 3)
				{
					vh.AddTriangle(0, 1, 2);
					vh.AddTriangle(2, 3, 0);
					
					vh.AddTriangle(3, 4, 5);
					vh.AddTriangle(3, 5, 6);
					vh.AddTriangle(3, 6, 0);
				}
				else if(numActiveBevels == 2)
				{
					vh.AddTriangle(0, 1, 2);
					vh.AddTriangle(2, 3, 5);
					
					vh.AddTriangle(3, 4, 5);
					vh.AddTriangle(5, 0, 2);
				}
				else if(numActiveBevels == 1)
				{
					vh.AddTriangle(0, 1, 2);
					vh.AddTriangle(2, 3, 0);
					
					vh.AddTriangle(3, 4, 0);
				}
				else
				{
					vh.AddTriangle(0, 1, 2);
					vh.AddTriangle(2, 3, 0);
				}
			}
			
		}
	}
}
