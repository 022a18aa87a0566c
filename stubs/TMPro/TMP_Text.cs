// Stand-in for TMPro TMP_Text, TextMeshProUGUI, TextMeshPro, TMP_TextInfo and FontStyles (TextMesh Pro package): text and its settings are kept; nothing is drawn.
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles
    {
        /// <summary>
        /// Only Normal and Bold exist here; TextMesh Pro also has Italic, Underline and others.
        /// </summary>
        Normal = 0, Bold = 1
    }

    public class TMP_TextInfo
    {
        public int characterCount;
    }

    public class TMP_Text : MaskableGraphic
    {
        /// <summary>
        /// Every &lt;...&gt; pair is removed, while TextMesh Pro strips only the tags it
        /// recognises.
        /// </summary>
        private static readonly Regex s_Tag = new Regex("<[^<>]*>");

        [SerializeField] protected string m_text = "";
        [SerializeField] protected FontStyles m_fontStyle = FontStyles.Normal;
        [SerializeField] protected bool m_enableWordWrapping = true;
        [SerializeField] protected Vector4 m_margin;
        [SerializeField] protected int m_maxVisibleCharacters = 99999;

        public virtual string text { get => m_text; set { m_text = value; SetVerticesDirty(); } }
        public FontStyles fontStyle { get => m_fontStyle; set => m_fontStyle = value; }
        public bool enableWordWrapping { get => m_enableWordWrapping; set => m_enableWordWrapping = value; }
        public virtual Vector4 margin { get => m_margin; set => m_margin = value; }
        public int maxVisibleCharacters { get => m_maxVisibleCharacters; set => m_maxVisibleCharacters = value; }

        public TMP_TextInfo textInfo => new TMP_TextInfo { characterCount = GetParsedText().Length };

        public void SetText(string sourceText) => text = sourceText ?? "";

        // The text without rich-text tags.
        public string GetParsedText() => s_Tag.Replace(m_text ?? "", "");
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
