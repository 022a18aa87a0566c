/*
 * Command that changes a leader's armor in one of three ways (add, set, or scale and then add),
 * caps it at 99 and reports the real change to OnChangeArmor triggers.
 */
namespace NowhereProphet.Conflict.Commands {

  // Adds to, sets or multiplies a leader's armor, never below 0.
  public class ActionChangeArmor : Command, ITriggerResponderCommand {

    public readonly Leader leader;
    readonly int value;
    readonly bool setToValue;
    /// <summary>
    /// Stays 1 for the add and set constructors, so those never scale the current armor.
    /// </summary>
    readonly float multiplier = 1f;
    int delta;

    public ActionChangeArmor(Leader leader, int value, bool setToValue = false) {
      this.leader = leader;
      this.value = value;
      this.setToValue = setToValue;
      // Before the command runs, the reported delta is only an estimate: the added value, or 0
      // when setting.
      this.delta = setToValue ? 0 : value;
    }

    public ActionChangeArmor(Leader leader, int value, float multiplier) {
      this.leader = leader;
      this.value = value;
      this.multiplier = multiplier;
    }

    public override bool CanBeExecuted(ConflictData data) {
      return leader != null && leader.IsAlive();
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
      // Armor 5, multiplier 2 and value 1 give 11; armor 5 and value -8 give -3, which is clamped
      // to 0, so the delta becomes -5.
      int newArmor = setToValue ? value : UnityEngine.Mathf.RoundToInt(leader.Armor * multiplier) + value;
      newArmor = UnityEngine.Mathf.Clamp(newArmor, 0, 99);
      // The delta is taken after clamping, so triggers see the change that really happened.
      delta = newArmor - leader.Armor;
      leader.Armor = newArmor;
    }

    public override string ToString() {
      return string.Format("ActionChangeArmor({0}, {1})", leader.GetDisplayName(), value);
    }

    #region ITriggerResponderCommand implementation

    public TriggerEventType GetTriggerEventType() {
      return TriggerEventType.OnChangeArmor;
    }

    public CommandChangeSet GetCommandChangeSet() {
      return new CommandChangeSet() {
        lastOwner = leader,
        lastActor = null,
        lastTarget = leader,
        lastChangedDelta = delta
      };
    }
    #endregion
  }
}
