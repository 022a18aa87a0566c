// Stand-in for UnityEngine.UI.Text (Unity UI package): keeps its text and font size; draws nothing.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = "";
        [SerializeField] private int m_FontSize = 14;

        /// <summary>
        /// Null is kept as given here; Unity's Text stores an empty string instead.
        /// </summary>
        public virtual string text { get => m_Text; set { m_Text = value; SetVerticesDirty(); } }
        public int fontSize { get => m_FontSize; set { m_FontSize = value; SetVerticesDirty(); } }
    }
}
