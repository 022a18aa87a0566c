/*
 * Follower card asset that reacts after a card is played. When the played card came from the
 * Leader deck and belongs to the owner's side, it evaluates its incite effect list into commands.
 * Any other event or card yields null, meaning no response.
 */
using System.Collections.Generic;
using NowhereProphet.AssetPrototypes.Effects;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;

namespace NowhereProphet.AssetPrototypes
{
    [UnityEngine.CreateAssetMenu(fileName = "New Card", menuName = "Cards/Follower Incite")]

    public class CardFollowerIncite : CardFollower, IResponderAsset
    {
        [UnityEngine.HideInInspector] public List<Effect> effectsOnIncite;

        public override CardFollower.TriggerType GetFollowerTriggerType()
        {
            return CardFollower.TriggerType.Incite;
        }

        public TriggerEvent[] GetTriggerEvents()
        {
            return new TriggerEvent[1] {new TriggerEvent(TriggerEventModifier.After, TriggerEventType.OnPlayCard)};
        }

        public List<Command> GetResponseCommands(ConflictData data, TriggerEvent eventToTrigger, Leader owner, IEffectSource source, BoardToken target)
        {
            // Only the single event this asset declares is handled; any other event returns null.
            if (GetTriggerEvents()[0] != eventToTrigger)
                return null;
            if (data.LastChangeSet == null || data.LastChangeSet.lastCard == null)
                return null;
            var lastCard = data.LastChangeSet.lastCard;
            // Both tests use the last played card, so a convoy card, or a card from the other
            // side, does not incite.
            if (lastCard == null || lastCard.deckType != DeckType.Leader || lastCard.ownerSide != owner.ownerSide)
                return null;

            return EffectStack.EvaluateEffectStack(data, effectsOnIncite, owner, source, target);
        }
    }
}
