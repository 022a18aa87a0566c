// Stand-in for TMPro TMP_Text, TextMeshProUGUI, TextMeshPro, TMP_TextInfo and FontStyles (TextMesh Pro package): text and its settings are kept; nothing is drawn.
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles
    {
        Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64
    }

    public class TMP_TextInfo
    {
        public int characterCount;
    }

    public class TMP_Text : MaskableGraphic
    {
        private static readonly Regex s_Tag = new Regex("<[^<>]*>");
        private static readonly Regex s_Arg = new Regex(@"\{([0-2])(?::([^}]*))?\}");

        [SerializeField] protected string m_text = "";
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected FontStyles m_fontStyle = FontStyles.Normal;
        [SerializeField] protected bool m_enableWordWrapping = true;
        [SerializeField] protected Vector4 m_margin;
        [SerializeField] protected int m_maxVisibleCharacters = 99999;

        public virtual string text { get => m_text; set { m_text = value; SetVerticesDirty(); } }
        public TMP_FontAsset font { get => m_fontAsset; set => m_fontAsset = value; }
        public float fontSize { get => m_fontSize; set => m_fontSize = value; }
        public FontStyles fontStyle { get => m_fontStyle; set => m_fontStyle = value; }
        public bool enableWordWrapping { get => m_enableWordWrapping; set => m_enableWordWrapping = value; }
        public virtual Vector4 margin { get => m_margin; set => m_margin = value; }
        public int maxVisibleCharacters { get => m_maxVisibleCharacters; set => m_maxVisibleCharacters = value; }

        public TMP_TextInfo textInfo => new TMP_TextInfo { characterCount = GetParsedText().Length };

        public void SetText(string sourceText) => text = sourceText ?? "";

        // {0}..{2} take the values; {n:d} with a single digit d shows d decimals (TMP's rule), any other format is .NET's.
        public void SetText(string sourceText, float arg0, float arg1 = 0f, float arg2 = 0f)
        {
            var args = new[] { arg0, arg1, arg2 };
            text = s_Arg.Replace(sourceText ?? "", m =>
            {
                float v = args[m.Groups[1].Value[0] - '0'];
                string f = m.Groups[2].Success ? m.Groups[2].Value : "0";
                if (f.Length == 1 && char.IsDigit(f[0])) f = "F" + f;
                return v.ToString(f, CultureInfo.InvariantCulture);
            });
        }

        // The text without rich-text tags.
        public string GetParsedText() => s_Tag.Replace(m_text ?? "", "");

        public void ForceMeshUpdate() { }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
