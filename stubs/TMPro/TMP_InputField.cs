// Stand-in for TMPro.TMP_InputField (TextMesh Pro package): keeps its text (cut to characterLimit) and content type, shows it on its text component; a change invokes onValueChanged. Characters are not validated by content type.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        /// <summary>
        /// Only Standard exists here, while the TextMesh Pro enum also has types such as
        /// IntegerNumber and Password.
        /// </summary>
        public enum ContentType { Standard }

        [System.Serializable] public class OnChangeEvent : UnityEvent<string> { }
        /// <summary>
        /// Nothing in this stub invokes onSubmit, whereas the real field invokes it when the user
        /// submits the text.
        /// </summary>
        [System.Serializable] public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] private TMP_Text m_TextComponent;
        [SerializeField] private Graphic m_Placeholder;
        [SerializeField] private ContentType m_ContentType = ContentType.Standard;
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private string m_Text = "";
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] private SubmitEvent m_OnSubmit = new SubmitEvent();

        public ContentType contentType { get => m_ContentType; set => m_ContentType = value; }
        public int characterLimit { get => m_CharacterLimit; set { m_CharacterLimit = value < 0 ? 0 : value; text = m_Text; } }
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public SubmitEvent onSubmit { get => m_OnSubmit; set => m_OnSubmit = value; }
        public bool isFocused { get; private set; }

        public string text
        {
            get => m_Text;
            set
            {
                var v = value ?? "";
                if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit) v = v.Substring(0, m_CharacterLimit);
                if (v == m_Text) return;
                m_Text = v;
                UpdateLabel();
                m_OnValueChanged.Invoke(v);
            }
        }

        public void ActivateInputField() => isFocused = true;

        public void DeactivateInputField()
        {
            if (!isFocused) return;
            isFocused = false;
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        private void UpdateLabel()
        {
            if (m_TextComponent != null) m_TextComponent.text = m_Text;
            if (m_Placeholder != null) m_Placeholder.enabled = m_Text.Length == 0;
        }
    }
}
