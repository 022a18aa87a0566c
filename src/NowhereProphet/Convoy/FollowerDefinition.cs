/*
 * A serializable follower filter: a non-empty followerFlag makes it active, and a follower matches
 * when it has that flag.
 */
using System;

namespace NowhereProphet.Convoy
{
    [Serializable]
    public class FollowerDefinition
    {
        public string followerFlag;

        public bool HasActiveFilter()
        {
            return !string.IsNullOrEmpty(followerFlag);
        }

        public bool Matches(Follower follower)
        {
            return follower.HasFlag(followerFlag);
        }
    }
}
