/*
 * An int kept at or above minValue and, when useMaxValue is set, at or below maxValue. Writes
 * through Value are clamped and raise onValueChanged with the new value and the signed change, but
 * only when the stored number moves.
 */
using System;
using UnityEngine;

namespace NowhereProphet
{
    [Serializable]
    public class IntContainer
    {
        [SerializeField]
        private int value;
        public int minValue = int.MinValue;
        public int maxValue;
        public bool useMaxValue;

        [field: NonSerialized]
        public event Action<int, int> onValueChanged;

        public IntContainer() { }

        public IntContainer(int val, int min, int max)
        {
            minValue = min;
            maxValue = max;
            useMaxValue = true;
            value = Clamp(val);
        }

        public int Value
        {
            get { return value; }
            // Example: min 0, max 10, stored 8; setting 15 stores 10 and reports (10, 2).
            set
            {
                int newValue = Clamp(value);
                int change = newValue - this.value;
                this.value = newValue;

                if (change != 0 && onValueChanged != null)
                    onValueChanged(newValue, change);
            }
        }

        public void SetMaxValue(int max)
        {
            maxValue = max;
            useMaxValue = true;
            // Reassigning through Value clamps the stored number at once when the max is lowered,
            // and fires the event if it moves.
            Value = value;
        }

        public bool IsAtMax()
        {
            return useMaxValue && value >= maxValue;
        }

        /// <summary>
        /// The max is applied first and the min last, so when min exceeds max the result is min.
        /// </summary>
        private int Clamp(int val)
        {
            if (useMaxValue && val > maxValue)
                val = maxValue;

            return Mathf.Max(minValue, val);
        }
    }
}
