using System;
using NowhereProphet.Convoy;

namespace NowhereProphet.GameEvents.Data
{
    /// <summary>
    /// Information about a change follower node.
    /// </summary>
    [Serializable()]
    public class ChangeFollowerNodeData : NodeData
    {
        // What action is being executed?
        public enum NodeAction
        {
            /// <summary>
            /// Unity serializes enums as integers, so reordering these changes the meaning of
            /// existing data.
            /// </summary>
            SetTempFollower,
            ChangeTempFollower,
            ClearTempFollower
        }

        // What will happen to the follower once one is found?
        public enum FollowerAction
        {
            None,
            Heal,
            Bless,
            Wound,
            Kill
        }

        public NodeAction nodeAction;
        public int slotToSet;
        public FollowerFilter followerFilter;
        public bool setFollowerFlag;
        public string followerFlag = string.Empty;
        public FollowerAction followerAction;
        
        

        public ChangeFollowerNodeData()
        {
            Name = "Change Follower";
        }

        public bool ChangesFollowers()
        {
            // Always true for this node type.
            return true;
        }

        public string GetNode(bool hadSuccess)
        {
            // Index 0 is the success branch and index 1 the failure branch, so at least two
            // outgoing nodes are required.
            return hadSuccess ? OutGoingNodes[0] : OutGoingNodes[1];
        }

    }
}
