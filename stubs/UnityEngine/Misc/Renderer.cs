// Stand-in for UnityEngine.Renderer and TrailRenderer (Unity engine): draw nothing.
namespace UnityEngine
{
    public class Renderer : Component { }

    public class TrailRenderer : Renderer
    {
        /// <summary>
        /// Empty here; Unity's removes all points of the trail.
        /// </summary>
        public void Clear() { }
    }
}
