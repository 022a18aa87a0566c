// Stand-in for Unity's asset types TextAsset, Texture, Texture2D, Sprite and AudioClip (Unity engine): placeholders that carry a name and plain data.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
        public override string ToString() => text;
    }

    public class Texture : Object { }

    public class Texture2D : Texture { }

    public class Sprite : Object
    {
        internal Rect m_Rect;
        public Rect rect => m_Rect;
    }

    public class AudioClip : Object
    {
        public float length => 0f;
    }
}
