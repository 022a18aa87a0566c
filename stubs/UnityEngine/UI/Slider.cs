// Stand-in for UnityEngine.UI.Slider (Unity UI package): value clamped to min..max (rounded with wholeNumbers); a change invokes onValueChanged and moves the fill/handle anchors (left to right).
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>
    /// Presses and drags do not move the value here as they do in Unity; the value changes only
    /// through value, normalizedValue or the bounds.
    /// </summary>
    public class Slider : Selectable
    {
        [System.Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private RectTransform m_FillRect;
        [SerializeField] private RectTransform m_HandleRect;
        [SerializeField] private float m_MinValue = 0f;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public RectTransform handleRect { get => m_HandleRect; set { m_HandleRect = value; UpdateVisuals(); } }
        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public float minValue { get => m_MinValue; set { if (m_MinValue == value) return; m_MinValue = value; Set(m_Value, true); UpdateVisuals(); } }
        public float maxValue { get => m_MaxValue; set { if (m_MaxValue == value) return; m_MaxValue = value; Set(m_Value, true); UpdateVisuals(); } }

        public virtual float value { get => m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; set => Set(value, true); }

        public float normalizedValue
        {
            // This uses exact equality where Unity uses Mathf.Approximately, so nearly equal
            // bounds divide here instead of giving 0.
            get => m_MaxValue == m_MinValue ? 0f : Mathf.Clamp01((value - m_MinValue) / (m_MaxValue - m_MinValue));
            set => this.value = m_MinValue + (m_MaxValue - m_MinValue) * Mathf.Clamp01(value);
        }

        private void Set(float input, bool notify)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            UpdateVisuals();
            if (notify) m_OnValueChanged.Invoke(v);
        }

        private void UpdateVisuals()
        {
            float n = normalizedValue;
            if (m_FillRect != null)
            {
                var min = m_FillRect.anchorMin; var max = m_FillRect.anchorMax;
                min.x = 0f; max.x = n;
                m_FillRect.anchorMin = min; m_FillRect.anchorMax = max;
            }
            if (m_HandleRect != null)
            {
                var min = m_HandleRect.anchorMin; var max = m_HandleRect.anchorMax;
                min.x = n; max.x = n;
                m_HandleRect.anchorMin = min; m_HandleRect.anchorMax = max;
            }
        }
    }
}
