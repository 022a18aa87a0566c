/*
 * Image that scrolls its texture on a Simple-type quad by offsetting all four UVs by elapsed time
 * times scrollSpeed. Update marks the vertices dirty every frame so OnPopulateMesh rebuilds the
 * quad with the new offset; other image types fall back to Image's own mesh.
 */
using UnityEngine;
using UnityEngine.UI;
using Nortevik.UIExtensions;

public class ImageUVScroll : Image
{
	public Vector2 scrollSpeed;
	
	private void Update()
	{
		SetVerticesDirty();
	}
	
	protected override void OnPopulateMesh(VertexHelper vh) 
	{
		if(!IsActive() || type != Type.Simple) {
			base.OnPopulateMesh(vh);
			return;
		}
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
		
		vh.AddVert(BottomLeft, color, GetUV(0, 0));
		vh.AddVert(TopLeft, color, GetUV(0, 1));
		vh.AddVert(TopRight, color, GetUV(1, 1));
		vh.AddVert(BottomRight, color, GetUV(1, 0));
	}
	/// <summary>
	/// Corners start at the 0–1 UV square; with scrollSpeed (0.5, 0) at 3 s, every u is shifted by
	/// 1.5.
	/// </summary>
	private Vector2 GetUV(float posX, float posY)
	{
		posX += Time.time * scrollSpeed.x;
		posY += Time.time * scrollSpeed.y;
		return new Vector2(posX, posY);
	}
	
	private void SetTriangles(VertexHelper vh)
	{
		vh.AddTriangle(0, 1, 2);
		vh.AddTriangle(2, 3, 0);
	}
}
