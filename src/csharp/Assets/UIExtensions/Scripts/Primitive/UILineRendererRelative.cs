/*
 * Draws a textured polyline whose shape is stored relative to two RectTransforms, so it follows
 * them when they move. Each mesh rebuild maps Points onto the current start-to-end line and adds
 * both endpoints. It then gives every point a u coordinate proportional to path length and emits
 * one rotated quad per segment plus a joint quad at each bend. GetScreenPositionAlongLine and
 * GetWorldPositionAlongLine sample the same path by fraction of its length.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Render a Line in the UI either from point to point or as a Bezier curve.
/// <para>Serializes the basis points (already on a line between the start end end)</para>
/// <para>and converts to relative points along a 2D line between a start transform and end transform in Update</para>
/// </summary>
[AddComponentMenu("UI/Extensions/Primitives/UILineRenderer")]
public class UILineRendererRelative : MaskableGraphic
{
    [SerializeField]
    private Texture m_Texture;

    /// <summary>
    /// Each x is a fraction along the start-to-end vector and each y a perpendicular distance in
    /// local units; e.g. (0.5, 10) is the midpoint shifted 10 units to the normal side.
    /// </summary>
    public Vector2[] Points;

    public RectTransform startTransform;
    public RectTransform endTransform;

    private RectTransform m_canvasTransform;
    public RectTransform canvasTransform
    {
        get
        {
            if (m_canvasTransform == null)
            {
                m_canvasTransform = canvas.GetComponent<RectTransform>();
            }
            return m_canvasTransform;
        }
    }

    [SerializeField]
    private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

    public float LineThickness = 2;

    public override Texture mainTexture
    {
        get
        {
            // Falls back to the white texture so an untextured line draws in the graphic's color.
            return m_Texture == null ? s_WhiteTexture : m_Texture;
        }
    }
    public Texture texture
    {
        get
        {
            return m_Texture;
        }
        set
        {
            if (this.m_Texture == value) return;

            m_Texture = value;
            SetVerticesDirty();
            SetMaterialDirty();
        }
    }

    public Rect UVRect
    {
        get
        {
            return m_UVRect;
        }
        set
        {
            if (m_UVRect == value) return;
            m_UVRect = value;
            SetVerticesDirty();
        }
    }

    /// <summary>
    /// Draws the chart on the mesh
    /// </summary>
    /// <param name="vh"></param>
    protected override void OnPopulateMesh(VertexHelper vh)
    {
        if (startTransform == null || endTransform == null) return;

        //// Create the list of relative points supplying a start and end point to stick the relative points too
        Vector2[] RelativePointsList = GetFullPointList();

        // Scaling by UVRect.width makes u run from 0 to that width along the whole path, so the
        // texture stretches once over the line whatever its length.
        float[] cumulativeRelativeDistances = GetCumulativeRelativeDistances(RelativePointsList, UVRect.width);

        BuildLine(vh, RelativePointsList, cumulativeRelativeDistances);
    }

    /// <summary>
    /// Insert the start and end transform positions into the points list (at the beginning and at the end)
    /// </summary>
    /// <returns></returns>
    protected Vector2[] GetFullPointList()
    {
        // add start point and end point
        Vector2 startPoint = GetScreenPointFromWorld(startTransform.position);
        Vector2 endPoint = GetScreenPointFromWorld(endTransform.position);

        List<Vector2> RelativePointsList = new List<Vector2>();
        RelativePointsList.Add(startPoint);

        for (int i = 0; i < Points.Length; i++)
        {
            // Mapping against the current endpoints is what makes the curve follow the transforms.
            RelativePointsList.Add(PutPointOnLine(Points[i], startPoint, endPoint));
        }

        RelativePointsList.Add(endPoint);

        return RelativePointsList.ToArray();
    }

    protected Vector2 GetScreenPointFromWorld(Vector3 worldPos)
    {
        // Offset from this graphic's world position, divided by the canvas scale, with rotation
        // ignored; e.g. world (110, 50), this at (100, 50), canvas scale 0.5 gives (20, 0).
        return new Vector2(
            (worldPos.x - transform.position.x) / canvas.transform.localScale.x,
            (worldPos.y - transform.position.y) / canvas.transform.localScale.y);
    }

    /// <summary>
    /// Given a relative point position (x, y) put it on a 2d line defined by startpoint and endpoint.
    /// </summary>
    /// <param name="relativePoint"></param>
    /// <param name="startPoint"></param>
    /// <param name="endPoint"></param>
    /// <returns></returns>
    protected Vector2 PutPointOnLine(Vector2 relativePoint, Vector2 startPoint, Vector2 endPoint)
    {
        Vector2 lineVector = endPoint - startPoint;

        // walk along the x a percentage of the line defined by relativePoint.x
        Vector2 pointOnLine = lineVector * relativePoint.x;

        // get the normal vector to the line (normalized turned towards the positive y side)
        Vector2 normalLine = new Vector2(-lineVector.y, lineVector.x).normalized;

        // e.g. start (0,0), end (100,0), point (0.25, 10): 25 along, normal (0,1), result (25,
        // 10); the normal is the line turned 90° counterclockwise.
        return startPoint + pointOnLine + normalLine * relativePoint.y;
    }

    protected float[] GetCumulativeRelativeDistances(Vector2[] points, float scale = 1f)
    {
        float totalDistance;
        float[] absoluteDistances = GetAbsoluteDistances(points, out totalDistance);
        
        float[] cumulativeRelativeDistances = new float[points.Length];

        cumulativeRelativeDistances[0] = 0;

        // Entry i is the path length up to point i as a fraction of the total, times scale, so the
        // last entry equals scale; e.g. segments 30 and 10 give 0, 0.75, 1. If all points coincide
        // the total is 0 and later entries become NaN.
        for (int i = 1; i < points.Length; i++)
        {
            cumulativeRelativeDistances[i] = cumulativeRelativeDistances[i - 1] +
                absoluteDistances[i]/totalDistance * scale;
        }
        
        return cumulativeRelativeDistances;
    }

    protected float[] GetAbsoluteDistances(Vector2[] points, out float totalDistance)
    {
        float[] distances = new float[points.Length];
        totalDistance = 0;
        distances[0] = 0;
        for (int i = 1; i < points.Length; i++)
        {
            // distances[i] is the segment ending at point i, so index 0 stays 0.
            distances[i] = Vector2.Distance(points[i - 1], points[i]);
            totalDistance += distances[i];
        }
        return distances;
    }

    protected void BuildLine(VertexHelper vh, Vector2[] points, float[] uCoordList)
    {
        vh.Clear();

        Vector2 bottomLeftCorner = Vector2.zero;
        Vector2 bottomRightCorner = Vector2.zero;

        for (int i = 1; i < points.Length; i++)
        {
            Vector2 A = points[i - 1];
            Vector2 B = points[i];

            A = new Vector2(A.x, A.y);
            B = new Vector2(B.x, B.y);

            // Segment direction in degrees, used to turn the thickness offsets.
            float angle = Mathf.Atan2(B.y - A.y, B.x - A.x) * 180 / Mathf.PI;

            Vector2 bottomLeft = new Vector2(A.x, A.y - LineThickness / 2);
            Vector2 topLeft = new Vector2(A.x, A.y + LineThickness / 2);
            Vector2 topRight = new Vector2(B.x, B.y + LineThickness / 2);
            Vector2 bottomRight = new Vector2(B.x, B.y - LineThickness / 2);

            // Corners are laid out as if the segment were horizontal, offset LineThickness/2 up
            // and down, then rotated about their own end point, giving a rectangle of that
            // thickness aligned with A to B.
            bottomLeft =
                (Vector2)RotatePointAroundPivot(bottomLeft, A, new Vector3(0, 0, angle));
            topLeft =
                (Vector2)RotatePointAroundPivot(topLeft, A, new Vector3(0, 0, angle));
            topRight =
                (Vector2)RotatePointAroundPivot(topRight, B, new Vector3(0, 0, angle));
            bottomRight =
                (Vector2)RotatePointAroundPivot(bottomRight, B, new Vector3(0, 0, angle));
            
            // u comes from the cumulative distances and v spans 0 to UVRect.height, both shifted
            // by UVRect.position.
            Vector2 uvBottomLeft = UVRect.position + new Vector2(uCoordList[i-1], 0);
            Vector2 uvBottomRight = UVRect.position + new Vector2(uCoordList[i], 0);
            Vector2 uvTopLeft = UVRect.position + new Vector2(uCoordList[i-1], UVRect.height);
            Vector2 uvTopRight = UVRect.position + new Vector2(uCoordList[i], UVRect.height);
            
            // From the second segment on, a quad joins this segment's start edge to the previous
            // segment's end edge to fill the gap at the bend; all its UVs use the segment start's
            // u.
            if (i > 1)
            {
                Vector2[] uvTriangle = new[] {uvBottomLeft, uvTopLeft, uvTopLeft, uvBottomLeft};
                AddQuad(vh,
                    new[] { bottomLeft, topLeft, bottomLeftCorner, bottomRightCorner },
                    uvTriangle
                );
            }

            Vector2[] uvs = new[] {uvBottomLeft, uvTopLeft, uvTopRight, uvBottomRight};
            AddQuad(vh,
                new[] {bottomLeft, topLeft, topRight, bottomRight},
                uvs
            );

            // Saves this segment's end edge for the next joint; bottomLeftCorner receives the
            // top-right corner.
            bottomLeftCorner = topRight;
            bottomRightCorner = bottomRight;
        }
    }

    protected void AddQuad(VertexHelper vh, Vector2[] vertices, Vector2[] uvs)
    {
        UIVertex[] quad = new UIVertex[4];
        // Vertices take the graphic's color; four vertices and four UVs are expected, in order
        // around the quad.
        for (int i = 0; i < vertices.Length; i++)
        {
            var vert = UIVertex.simpleVert;
            vert.color = color;
            vert.position = vertices[i];
            vert.uv0 = uvs[i];

            quad[i] = vert;
        }
        vh.AddUIVertexQuad(quad);
    }

    protected Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles)
    {
        var dir = point - pivot;
        dir = Quaternion.Euler(angles) * dir;
        point = dir + pivot;
        return point;
    }
    
    public Vector3 GetWorldPositionAlongLine(float percentage)
    {
        Vector3 screenPoint;

        RectTransform rt = (RectTransform) canvas.transform;

        // A null camera converts the point as for a screen-space overlay canvas; the result is
        // then scaled by the canvas scale and offset by this graphic's position.
        RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, GetScreenPositionAlongLine(percentage), null, out screenPoint);

        return Vector3.Scale(screenPoint, rt.transform.localScale) + transform.position;

    }
    public Vector2 GetScreenPositionAlongLine(float percentage)
    {
        Vector2[] relativePointsList = GetFullPointList();
        float[] cumulativeRelativeDistances = GetCumulativeRelativeDistances(relativePointsList, 1);

        // Finds the segment whose cumulative range holds percentage and interpolates within it;
        // e.g. with 0, 0.75, 1, percentage 0.875 gives the midpoint of the last segment. Values
        // outside 0 to 1 match no segment and return the end point.
        for (int i = 0; i < relativePointsList.Length - 1; i++)
        {
            if (percentage >= cumulativeRelativeDistances[i]
                && percentage <= cumulativeRelativeDistances[i + 1])
            {
                return GetPointBetweenPoints(relativePointsList[i], relativePointsList[i + 1],
                    (percentage - cumulativeRelativeDistances[i]) /
                    (cumulativeRelativeDistances[i + 1] - cumulativeRelativeDistances[i]));
            }
        }

        return relativePointsList[relativePointsList.Length - 1];
    }

    protected Vector3 GetPointBetweenPoints(Vector2 pointA, Vector2 pointB, float offset)
    {
        Vector2 dist = pointB - pointA;
        dist *= offset;
        return pointA + dist;
    }
}
