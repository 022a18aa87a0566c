// Stand-in for UnityEngine.Mesh (Unity engine): keeps vertices, triangles, colours and uvs; draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Color[] m_Colors = new Color[0];
        private Vector2[] m_UV = new Vector2[0];
        private int[] m_Triangles = new int[0];

        public Vector3[] vertices => (Vector3[])m_Vertices.Clone();
        public Color[] colors => (Color[])m_Colors.Clone();
        public Vector2[] uv => (Vector2[])m_UV.Clone();
        public int[] triangles => (int[])m_Triangles.Clone();

        public void SetVertices(List<Vector3> inVertices) => m_Vertices = inVertices.ToArray();
        /// <summary>
        /// Normals are discarded here; Unity keeps them.
        /// </summary>
        public void SetNormals(List<Vector3> inNormals) { }
        public void SetColors(List<Color> inColors) => m_Colors = inColors.ToArray();
        public void SetUVs(int channel, List<Vector2> uvs) { if (channel == 0) m_UV = uvs.ToArray(); }
        /// <summary>
        /// The submesh is ignored and the indices go unchecked, unlike in Unity.
        /// </summary>
        public void SetTriangles(int[] triangles, int submesh) => m_Triangles = (int[])triangles.Clone();
        public void SetTriangles(List<int> triangles, int submesh) => m_Triangles = triangles.ToArray();
    }
}
