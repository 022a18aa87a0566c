// Stand-in for UnityEngine.TextMesh (Unity engine): keeps its text; draws nothing.
namespace UnityEngine
{
    public class TextMesh : Component
    {
        [SerializeField] private string m_Text = "";

        public string text { get => m_Text; set => m_Text = value; }
    }
}
