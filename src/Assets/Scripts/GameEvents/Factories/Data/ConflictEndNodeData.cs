using System;
using NowhereProphet.Conflict;

namespace NowhereProphet.GameEvents.Data
{
    /// <summary>
    /// Information about a conflict end node.
    /// </summary>
    [Serializable()]
    public class ConflictEndNodeData : NodeData
    {
        /// <summary>
        /// Until it is set, this holds ConflictOutcome's zero value.
        /// </summary>
        public ConflictOutcome FightOutcome;

        public ConflictEndNodeData()
        {
            Name = "ConflictEnd";
        }
    }
}
