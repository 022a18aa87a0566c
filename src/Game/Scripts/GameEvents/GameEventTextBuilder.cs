/*
 * Turns a text node into the displayed string. Each replacement setting on the node picks a name,
 * which is registered with the localizer before the node's current description page is localized.
 * Names come from the operator, a random follower, a follower from the pending kill, wound or heal
 * lists, or one of the temp follower slots.
 */
using System.Collections.Generic;
using NowhereProphet.Convoy;
using NowhereProphet.GameEvents.Data;
using Nortevik.Localization;
using UnityEngine;

namespace NowhereProphet.GameEvents {
    // Builds the description of a text node: the first replacement fills the placeholder #name#, replacement i > 0 fills #name{i}#.
    public class GameEventTextBuilder : MonoBehaviour {
        public string BuildText(TextNodeData nodeData, GameEventControllerData data) {
            if (nodeData.TextReplacements != null) {
                for (int i = 0; i < nodeData.TextReplacements.Length; i++) {
                    // Replacements are registered before Localizer.Get so the lookup can fill them
                    // in.
                    Localizer.SetReplacement(i == 0 ? "name" : "name" + i, GetReplacement(nodeData.TextReplacements[i], data));
                }
            }

            // The page is chosen by data.currentTextIndex, which has to lie inside
            // DescriptionTexts.
            return Localizer.Get(nodeData.DescriptionTexts[data.currentTextIndex].text, true);
        }

        private string GetReplacement(TextNodeReplaceSetting setting, GameEventControllerData data) {
            // When a follower-based choice finds nobody, a random follower name is used instead,
            // so every placeholder gets some name. Example: FollowerDying with an empty
            // followersToKill list falls back to GetRandomFollowerName.
            Follower follower = null;
            switch (setting.type) {
            case TextNodeReplaceSetting.ReplaceType.ProphetName:
                return ConvoyHolder.Instance.GetOperatorName();
            case TextNodeReplaceSetting.ReplaceType.RandomName:
                return ConvoyHolder.Instance.GetRandomFollowerName();
            case TextNodeReplaceSetting.ReplaceType.RandomFollowerAlive:
                follower = GetRandomFollower(setting, true);
                break;
            case TextNodeReplaceSetting.ReplaceType.RandomFollowerDead:
                follower = GetRandomFollower(setting, false);
                break;
            case TextNodeReplaceSetting.ReplaceType.FollowerDying:
                follower = GetFirstFollower(data.followersToKill);
                break;
            case TextNodeReplaceSetting.ReplaceType.FollowerWounded:
                follower = GetFirstFollower(data.followersToWound);
                break;
            case TextNodeReplaceSetting.ReplaceType.FollowerHealed:
                follower = GetFirstFollower(data.followersToHeal);
                break;
            case TextNodeReplaceSetting.ReplaceType.TempFollower0:
                follower = data.GetTempFollower(0);
                break;
            case TextNodeReplaceSetting.ReplaceType.TempFollower1:
                follower = data.GetTempFollower(1);
                break;
            case TextNodeReplaceSetting.ReplaceType.TempFollower2:
                follower = data.GetTempFollower(2);
                break;
            }

            return follower != null ? follower.name : ConvoyHolder.Instance.GetRandomFollowerName();
        }

        private Follower GetRandomFollower(TextNodeReplaceSetting setting, bool isAlive) {
            // Draws from living and dead followers together, keeping those whose alive state
            // matches and, when the setting's filter is on, those with its flag. Returns null when
            // none match.
            List<Follower> followers = ConvoyHolder.Instance.GetLivingAndDeadFollowers().FindAll(f =>
                f.isAlive == isAlive && (!setting.useFilter || f.HasFlag(setting.followerFlag)));
            return followers.Count > 0 ? followers.GetRandom() : null;
        }

        private Follower GetFirstFollower(List<int> followerUIDs) {
            // Only the first UID in the list is named, looked up the same way as temp followers.
            if (followerUIDs.Count == 0) {
                return null;
            }
            return ConvoyHolder.Instance.GetFollowerByUID(followerUIDs[0], true);
        }
    }
}
