using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.Travel.Views
{
    // An Image that draws a given mesh instead of a quad. Vertex colours tint the image colour; the UVs come from
    // the mesh (useMeshUV) or from where each vertex lies in the rect.
    public class CustomMeshImage : Image
    {
        public bool useMeshUV;

        private Mesh mesh;

        public void SetMesh(Mesh newMesh)
        {
            mesh = newMesh;
            SetVerticesDirty();
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            if(mesh == null)
            {
                return;
            }

            Vector3[] vertices = mesh.vertices;
            Color[] colors = mesh.colors;
            Vector2[] uvs = mesh.uv;
            int[] triangles = mesh.triangles;
            Rect rect = rectTransform.rect;

            for (int i = 0; i < vertices.Length; i++)
            {
                Color vertexColor = i < colors.Length ? colors[i] * color : color;
                Vector2 uv;
                if(useMeshUV && i < uvs.Length)
                {
                    uv = uvs[i];
                }
                else
                {
                    uv = new Vector2(rect.width > 0 ? (vertices[i].x - rect.xMin) / rect.width : 0f,
                        rect.height > 0 ? (vertices[i].y - rect.yMin) / rect.height : 0f);
                }
                vh.AddVert(vertices[i], vertexColor, uv);
            }

            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                vh.AddTriangle(triangles[i], triangles[i + 1], triangles[i + 2]);
            }
        }
    }
}
