// Stand-in for UnityEngine.UIVertex and UnityEngine.Sprites.DataUtility (Unity engine): vertex data for UI meshes.
namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Color32 color;
        public Vector2 uv0;

        public static UIVertex simpleVert => new UIVertex
        {
            position = Vector3.zero,
            normal = new Vector3(0f, 0f, -1f),
            color = new Color32(255, 255, 255, 255),
            uv0 = Vector2.zero
        };
    }
}

namespace UnityEngine.Sprites
{
    public static class DataUtility
    {
        // A blank placeholder sprite fills its whole texture.
        public static Vector4 GetOuterUV(Sprite sprite) => new Vector4(0f, 0f, 1f, 1f);
    }
}
