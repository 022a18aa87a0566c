/*
 * Holds the last owner, actor, target, card and changed amount as optional fields. Every
 * constructor argument defaults to null, so callers set only what applies.
 */
namespace NowhereProphet.Conflict.Commands {
  public class CommandChangeSet {
    public Leader lastOwner = null;
    public BoardToken lastActor = null;
    public BoardToken lastTarget = null;
    public BoardCard lastCard = null;
    public int? lastChangedDelta = null;

    public CommandChangeSet(Leader lastOwner = null, BoardToken lastActor = null, BoardToken lastTarget = null, BoardCard lastCard = null, int? lastChangedDelta = null) {
      this.lastOwner = lastOwner;
      this.lastActor = lastActor;
      this.lastTarget = lastTarget;
      this.lastCard = lastCard;
      this.lastChangedDelta = lastChangedDelta;
    }
  }
}
