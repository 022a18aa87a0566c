/*
 * Trigger timing (before or after) and the trigger event types that responders react to.
 */
namespace NowhereProphet.Conflict.Commands
{
    public enum TriggerEventModifier
    {
        Before = 0,
        After = 1
    }

    /// <summary>
    /// Each member has an explicit number from 0 to 23, so reordering the declarations leaves every
    /// stored value unchanged.
    /// </summary>
    public enum TriggerEventType
    {
        None = 0,
        OnTurnStart = 1,
        OnTurnEnd = 2,
        OnAttack = 3,
        OnDrawCard = 4,
        OnDiscardCard = 5,
        OnDestroyCard = 6,
        OnAddBuff = 7,
        OnRemoveBuff = 8,
        OnDoDamage = 9,
        OnChangeHealth = 10,
        OnChangeAttack = 11,
        OnChangeArmor = 12,
        OnChangeMomentum = 13,
        OnChangeMomentumCap = 14,
        OnKillFollower = 15,
        OnMoveFollower = 16,
        OnPlayCard = 17,
        OnScrapCard = 18,
        OnSpawnFollower = 19,
        OnChangeHealthMax = 20,
        OnDrawPain = 21,
        OnStartConflict = 22,
        OnBlackoutUnit = 23
    }
}
