/*
 * Command that adds cost, damage and health modifiers onto a card; they accumulate with earlier
 * modifiers instead of replacing them.
 */
namespace NowhereProphet.Conflict.Commands {

  // Changes the cost, damage and health modifiers of a card.
  public class ActionChangeCard : Command {

    public readonly BoardCard card;
    readonly int costModifier;
    readonly int damageModifier;
    readonly int healthModifier;

    public ActionChangeCard(BoardCard card, int costModifier, int damageModifier, int healthModifier) {
      this.card = card;
      this.costModifier = costModifier;
      this.damageModifier = damageModifier;
      this.healthModifier = healthModifier;
    }

    public override bool CanBeExecuted(ConflictData data) {
      // A command whose three modifiers are all 0 is not executed, since it would change nothing.
      return card != null && (costModifier != 0 || damageModifier != 0 || healthModifier != 0);
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
      card.costModifier += costModifier;
      // The damage modifier goes into the card's attackModifier field.
      card.attackModifier += damageModifier;
      card.healthModifier += healthModifier;
    }

    public override string ToString() {
      return string.Format("ActionChangeCard({0}, {1}, {2}, {3})", card.GetDisplayName(), costModifier, damageModifier, healthModifier);
    }
  }
}
