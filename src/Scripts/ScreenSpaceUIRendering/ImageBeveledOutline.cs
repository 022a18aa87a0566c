/*
 * Draws only a band around a rect with optionally cut corners, shading from innerColor at the
 * rect's edge to outerColor at the band's outer side. SetVertices walks the same clockwise
 * perimeter as ImageBeveled, adding an inner and an outer vertex per point, and SetTriangles
 * stitches each pair to the next into a quad, wrapping the last pair to the first.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Nortevik.UIExtensions
{
	public class ImageBeveledOutline : MaskableGraphic
	{
		public float thickness = 20;
		public float bevelSize = 50;
		public bool bevelBottomLeft = true;
		public bool bevelTopLeft;
		public bool bevelTopRight = true;
		public bool bevelBottomRight;
		
		public Color innerColor = Color.black;
		public Color outerColor = Color.clear;
		
		/// <summary>
		/// Sideways share of the outward push at bevel points; plain corners push fully on both
		/// axes.
		/// </summary>
		private const float shift = 0.5f;
		
		protected override void OnPopulateMesh(VertexHelper vh) 
		{
			vh.Clear();		
			
			SetVertices(vh);
			SetTriangles(vh);
		}
		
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
			Vector3 BottomLeft = new Vector3(TopRight.x - rectTransform.rect.width, TopRight.y - rectTransform.rect.height);
			Vector3 TopLeft = new Vector3(BottomLeft.x, TopRight.y);
			Vector3 BottomRight = new Vector3(TopRight.x, BottomLeft.y);
			
			if(bevelBottomLeft)
			{
				// With thickness 20, this point's outer vertex sits (-10, -20) from it.
				AddVertex(vh, OffsetVector(BottomLeft, bevelSize, 0), new Vector3(-shift, -1));
				AddVertex(vh, OffsetVector(BottomLeft, 0, bevelSize), new Vector3(-1, -shift));
			}
			else AddVertex(vh, BottomLeft, new Vector3(-1, -1));
			if(bevelTopLeft)
			{
				AddVertex(vh, OffsetVector(TopLeft, 0, -bevelSize), new Vector3(-1, shift));
				AddVertex(vh, OffsetVector(TopLeft, bevelSize, 0), new Vector3(-shift, 1));
			}
			else AddVertex(vh, TopLeft, new Vector3(-1, 1));
			if(bevelTopRight)
			{
				AddVertex(vh, OffsetVector(TopRight, -bevelSize, 0), new Vector3(shift, 1));
				AddVertex(vh, OffsetVector(TopRight, 0, -bevelSize), new Vector3(1, shift));
			}
			else AddVertex(vh, TopRight, new Vector3(1, 1));
			if(bevelBottomRight)
			{
				AddVertex(vh, OffsetVector(BottomRight, 0, bevelSize), new Vector3(1, -shift));
				AddVertex(vh, OffsetVector(BottomRight, -bevelSize, 0), new Vector3(shift, -1));
			}
			else AddVertex(vh, BottomRight, new Vector3(1, -1));
		}
		
		private Vector3 OffsetVector(Vector3 originalPos, float offsetX, float offsetY)
		{
			return new Vector3 {
				x = originalPos.x + offsetX,
				y = originalPos.y + offsetY,
				z = originalPos.z
			};
		}
		
		/// <summary>
		/// The band grows outward from the rect's edge by thickness along outerVertDirection.
		/// </summary>
		private void AddVertex(VertexHelper vh, Vector3 pos, Vector3 outerVertDirection)
		{
			// Even indices are inner vertices and odd ones outer, the pairing SetTriangles relies
			// on; UVs only mark inner (0) against outer (1).
			vh.AddVert(pos, innerColor, Vector2.zero);
			vh.AddVert(pos + (outerVertDirection*thickness), outerColor, Vector2.one);
		}
		
		private void SetTriangles(VertexHelper vh)
		{
			int nextVertex, nextOuterVertex;
			
			for (int i = 0; i < vh.currentVertCount; i += 2)
			{
				nextVertex = i+2;
				nextOuterVertex = i+3;
				
				// Wraps around: with 12 vertices, i = 10 joins to vertices 0 and 1.
				if(nextVertex >= vh.currentVertCount) nextVertex -= vh.currentVertCount;
				if(nextOuterVertex >= vh.currentVertCount) nextOuterVertex -= vh.currentVertCount;
				
				vh.AddTriangle(i, i+1, nextVertex);
				vh.AddTriangle(nextVertex, i+1, nextOuterVertex);
			}
		}
	}
}
