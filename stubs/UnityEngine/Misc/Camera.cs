// Stand-in for UnityEngine.Camera (Unity engine): an orthographic view whose values are kept; renders nothing.
namespace UnityEngine
{
    /// <summary>
    /// Camera.main here ignores the MainCamera tag, which Unity's requires.
    /// </summary>
    public class Camera : Behaviour
    {
        [SerializeField] private float m_OrthographicSize = 5f;
        private float? m_Aspect;

        // The first enabled camera on an active object.
        public static Camera main => System.Array.Find(FindObjectsOfType<Camera>(), cam => cam.enabled);

        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public float aspect { get => m_Aspect ?? (float)Screen.width / Screen.height; set => m_Aspect = value; }

        // Viewport (0..1) to world through an orthographic view centred on the camera.
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var centre = transform.position;
            float halfHeight = orthographicSize, halfWidth = orthographicSize * aspect;
            return new Vector3(centre.x + (position.x * 2f - 1f) * halfWidth, centre.y + (position.y * 2f - 1f) * halfHeight, centre.z + position.z);
        }
    }
}
