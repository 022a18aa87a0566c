/*
 * Blesses the convoy follower behind a board follower. The convoy Follower is looked up by UID
 * when the command is built, and only for a positive UID. The command refuses to run on simulated
 * copies, on dead units and on followers that are already blessed. ChangeState marks the follower
 * blessed and records a kill blessing. After the blessing effect resolves, the board follower's
 * stats are reset to base plus one attack at full health, and its wounds are set to -1.
 */
using NowhereProphet.Convoy;
using UnityEngine;

namespace NowhereProphet.Conflict.Commands
{
    public class ActionBlessFollower : TimedCommand
    {
        public readonly BoardFollower follower;
        public readonly Follower convoyFollower;

        public ActionBlessFollower(BoardFollower follower)
        {
            this.follower = follower;
            // Only positive UIDs are looked up; any other value leaves convoyFollower null, which
            // makes CanBeExecuted false.
            if (follower.followerUID > 0)
                convoyFollower = ConvoyHolder.Instance.GetFollowerByUID(follower.followerUID, false);
            else
                convoyFollower = null;
        }

        public override bool CanBeExecuted(ConflictData data)
        {
            // The convoy follower comes from ConvoyHolder rather than the conflict data, so the
            // isSimCopy check stops simulated copies from changing it.
            return follower != null && follower.IsAlive() && convoyFollower != null && !convoyFollower.IsBlessed() && !data.isSimCopy;
        }

        protected override void ChangeState(ConflictData data, CommandList commands)
        {
            convoyFollower.Bless(true);
            data.GainedKillBlessing();
        }

        protected override void ChangeView(ConflictData data)
        {
            if (follower.view == null)
                return;
            // The pooled particles are parented to the follower's view with local position and
            // scale reset, so they sit on the unit at normal size.
            var particles = PrefabPoolManager.Get(FXDictionary.FXname.FOLLOWER_BLESS, null);
            particles.transform.SetParent(follower.baseView.transform);
            particles.transform.localPosition = Vector3.zero;
            particles.transform.localScale = Vector3.one;
            AttachToFX(particles);
            particles.SetActive(true);
        }

        protected override void OnResolveFX()
        {
            // With base attack 2 and base health 3, the follower ends with attack 3, max health 3
            // and health 3, whatever buffs or damage it had before.
            follower.Attack = follower.boardCard.GetBaseAttack() + 1;
            follower.MaxHealth = follower.boardCard.GetBaseHealth();
            follower.Health = follower.MaxHealth;
            follower.followerWounds = -1;
            follower.boardCard.followerWounds = -1;
            follower.view.UpdateView(false);
        }
    }
}
