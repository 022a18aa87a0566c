/*
 * Renders a list of rows as two parallel TextMeshPro blocks, one for labels and one for values,
 * with exactly one line per row in each so the columns stay aligned. A row is a blank spacer when
 * both fields are null, a section header when only the value is null, and a stat line otherwise.
 * Row constructors localize labels and format numbers; UpdateStats turns the list into the two
 * strings.
 */
namespace NowhereProphet.Views
{
    using System.Collections.Generic;
    using System.Text;
    using Nortevik.Localization;
    using Nortevik.Stats;
    using TMPro;
    using UnityEngine;

    public class GameStatsView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI labels;
        [SerializeField] private TextMeshProUGUI values;

        /// <summary>
        /// The kind of row is chosen by which fields a constructor leaves null.
        /// </summary>
        public struct Row
        {
            public string label;
            public string value;

            /// <summary>
            /// The bool argument is ignored; any value yields a blank spacer row.
            /// </summary>
            public Row(bool empty)
            {
                label = null;
                value = null;
            }

            public Row(string label)
            {
                this.label = Localizer.Get(label, true);
                value = null;
            }

            public Row(string label, string value)
            {
                this.label = Localizer.Get(label, true);
                this.value = value;
            }

            /// <summary>
            /// "n0" adds group separators and no decimals, e.g. 12345 becomes "12,345" under an
            /// English culture; the separator follows the current culture.
            /// </summary>
            public Row(string label, int value)
            {
                this.label = Localizer.Get(label, true);
                this.value = string.Format("{0:n0}", value);
            }

            /// <summary>
            /// The label comes from the stat key's display name, and the value is read from
            /// GameStats in the given scope.
            /// </summary>
            public Row(GameStatsScope scope, string statKey)
            {
                label = LocaStrings.GetGameStatName(statKey);
                this.value = string.Format("{0:n0}", GameStats.GetInt(scope, statKey));
            }
        }

        /// <summary>
        /// Builds both blocks in one pass. For rows [header "A", stat ("B", 5)], labels become
        /// "&lt;b&gt;&lt;style=blue&gt;A&lt;/style&gt;&lt;/b&gt;" then "B", and values become an
        /// empty line then "5".
        /// </summary>
        public void UpdateStats(List<Row> rows)
        {
            StringBuilder allLabels = new StringBuilder();
            StringBuilder allValues = new StringBuilder();

            for (int i = 0; i < rows.Count; i++)
            {
                // Spacer row: an empty line in both columns keeps them aligned.
                if (rows[i].value == null && rows[i].label == null)
                {
                    allLabels.AppendLine(string.Empty);
                    allValues.AppendLine(string.Empty);
                    continue;
                }

                if (rows[i].value == null)
                {
                    // Headers after the first get an extra blank line above them; the first row is
                    // skipped so the block doesn't start empty.
                    if (i > 0)
                    {
                        allLabels.AppendLine(string.Empty);
                        allValues.AppendLine(string.Empty);
                    }

                    allLabels.Append("<b>");
                    allLabels.Append("<style=blue>");
                    allLabels.Append(rows[i].label);
                    allLabels.Append("</style>");
                    allLabels.AppendLine("</b>");
                    // Headers have no value, but the value column still needs a line to stay in
                    // step.
                    allValues.AppendLine(string.Empty);
                    continue;
                }

                allLabels.AppendLine(rows[i].label);
                allValues.AppendLine(rows[i].value);
            }

            labels.text = allLabels.ToString();
            values.text = allValues.ToString();
        }
    }
}
