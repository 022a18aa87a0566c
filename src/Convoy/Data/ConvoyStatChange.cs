/*
 * Holds one convoy stat and a signed amount, and hands them to the ConvoyHolder singleton either
 * to check or pay as a cost or to apply as a plain change.
 */
using System;

namespace NowhereProphet.Convoy
{
    [Serializable]
    public class ConvoyStatChange
    {
        public ConvoyStat stat;
        public int change;

        public ConvoyStatChange() { }

        public ConvoyStatChange(ConvoyStat stat, int change)
        {
            this.stat = stat;
            this.change = change;
        }

        public bool CanPayCost()
        {
            return ConvoyHolder.Instance.CanPayStatCost(this);
        }

        public void ResolveAsCost()
        {
            ConvoyHolder.Instance.ApplyStatCost(this);
        }

        public void ResolveChange()
        {
            ConvoyHolder.Instance.ApplyStatChange(this);
        }

        public string GetIconDescription(bool showSign)
        {
            // A plus sign is added only when asked for and the change is positive; zero or
            // negative amounts get no prefix here.
            string sign = showSign && change > 0 ? "+" : string.Empty;
            return sign + LocaStrings.GetNumIconForConvoyStatChange(stat, change);
        }
    }
}
