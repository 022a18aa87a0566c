/*
 * Turns a RouteRegion's vertex data into a UI mesh tinted by terrain type. SetTransforms must be
 * called before SetRegion or SetMesh. It stores the origin, direction and 1/length that
 * GetDeformedPos uses to map each vertex from route space (x along the route, y across it) into
 * the mesh image's space.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NowhereProphet.Travel.Views
{
	public class RouteRegionView : MonoBehaviour 
	{
		public CustomMeshImage  meshImage;

        public Color desertColor;
        public Color mountainColor;
        public Color swampColor;

        private Vector3 zeroPos;
        private Vector3 lineVector;
        private float scale;

        public void SetTransforms(Vector3 startPos, Vector3 targetPos, float routeLength)
        {
            zeroPos                 = startPos;
            lineVector              = targetPos - startPos;
            // Route coordinates are divided by routeLength, so x equal to routeLength lands on
            // targetPos.
            scale                   = 1f / routeLength;
        }

        public void SetRegion(RouteRegion region)
        {
            if(region == null)
            {
                meshImage.SetMesh(null);
                return;
            }

            SetTerrainType(region.terrain);
            SetMesh(region.verticesX, region.verticesY, region.vertexAlphas, region.triangles);
        }

        public void SetTerrainType(TerrainType type)
        {
            // Terrain types without a case leave the current colour unchanged.
            switch(type)
            {
                case TerrainType.Desert:
                    meshImage.color = desertColor;
                    break;
                case TerrainType.Mountains:
                    meshImage.color = mountainColor;
                    break;
                case TerrainType.Swamp:
                    meshImage.color = swampColor;
                    break;
            }
        }

        /// <summary>
        /// verticesX, verticesY and vertexAlphas must be the same length; a false alpha gives that
        /// vertex a colour alpha of 0, and all normals face forward.
        /// </summary>
        public void SetMesh(float[] verticesX, float[] verticesY, bool[] vertexAlphas, int[] triangles)
        {
            var colors                  = new List<Color>();
            var normals                 = new List<Vector3>();
            var vertices                = new List<Vector3>();

            for (int i = 0; i < verticesX.Length; i++)
            {
                vertices.Add(GetDeformedPos(verticesX[i], verticesY[i]));
                colors.Add(new Color(1, 1, 1, vertexAlphas[i] ? 1 : 0));
                normals.Add(Vector3.forward);
            }

            var mesh = new Mesh();
            mesh.SetVertices(vertices);
            mesh.SetTriangles(triangles, 0);
            mesh.SetColors(colors);
            mesh.SetNormals(normals);

            meshImage.SetMesh(mesh);
        }

        /// <summary>
        /// y is applied along lineVector rotated 90 degrees counter-clockwise. Example with
        /// lineVector (100, 0) and routeLength 10: (x=5, y=1) gives zeroPos + (50, 10), which is
        /// then divided by the image's lossy x scale alone.
        /// </summary>
        private Vector3 GetDeformedPos(float x, float y)
        {
            var posX                    = lineVector * x * scale;
            var posY                    = new Vector3(-lineVector.y, lineVector.x) * y * scale;

            var totalPos                = zeroPos + posX + posY;
            var uiPos = totalPos / meshImage.transform.lossyScale.x;

            return uiPos;
        }
	}
}
