/*
 * An ordered queue of commands with three insertion modes. Interrupt commands go to the front,
 * each chained after the previous interrupt so a batch keeps its order. New action commands chain
 * after each other at the end, but ahead of a final command if one was added. Plain commands
 * simply append. PopCommand removes the head and resets the interrupt chain, so the interrupts
 * each executed command adds start a new batch at the front.
 */
using System.Collections.Generic;

namespace NowhereProphet.Conflict.Commands {
  public class CommandList {
    private LinkedList<Command> commands = new LinkedList<Command>();
    private LinkedListNode<Command> interruptPoint;

    // Have to do this in case conflict has added new actions again
    private LinkedListNode<Command> newActionPoint;
    private bool hasFinalCommand = false;

    public CommandList() { }
    public CommandList(Command newCommand) {
      commands.AddFirst(newCommand);
    }
    public CommandList(List<Command> newCommands) {
      for (int i = 0; i < newCommands.Count; i++) commands.AddLast(newCommands[i]);
    }

    public int Count { get { return commands.Count; } }

    public Command PopCommand() {
      if (commands.Count == 0) return null;
      // The new-action anchor is dropped when it is the node being removed, so later additions
      // never chain after a node outside the list.
      if (newActionPoint != null && newActionPoint == commands.First) newActionPoint = null;
      // Example: with the queue [X, Y], a popped command that adds A then B as interrupts gives
      // [A, B, X, Y].
      interruptPoint = null;
      Command poppedCommand = commands.First.Value;
      commands.RemoveFirst();
      return poppedCommand;
    }

    public void ClearList() {
      commands.Clear();
      interruptPoint = null;
      newActionPoint = null;
      hasFinalCommand = false;
    }

    public void AddCommands(List<Command> commandsToAdd) {
      if (commandsToAdd.Count == 0) return;

      for (int i = 0; i < commandsToAdd.Count; i++) {
        AddCommand(commandsToAdd[i]);
      }
    }

    public void AddCommand(Command commandToAdd) {
      if (commandToAdd == null) return;
      commands.AddLast(commandToAdd);
    }

    public void AddInterruptCommands(List<Command> commandsToAdd) {
      if (commandsToAdd.Count == 0) return;

      for (int i = 0; i < commandsToAdd.Count; i++) {
        AddInterruptCommand(commandsToAdd[i]);
      }
    }

    public void AddInterruptCommand(Command commandToAdd) {
      if (commandToAdd == null) return;

      if (interruptPoint == null) {
        interruptPoint = commands.AddFirst(commandToAdd);
      } else {
        interruptPoint = commands.AddAfter(interruptPoint, commandToAdd);
      }
    }

    public void AddNewActionCommands(List<Command> commandsToAdd) {
      if (commandsToAdd.Count == 0) return;

      for (int i = 0; i < commandsToAdd.Count; i++) {
        AddNewActionCommand(commandsToAdd[i]);
      }
    }

    public void AddNewActionCommand(Command commandToAdd) {
      if (commandToAdd == null) return;

      if (newActionPoint != null) {
        newActionPoint = commands.AddAfter(newActionPoint, commandToAdd);
      } else if (hasFinalCommand && commands.Count > 0) {
        // Example: with [A, F] and F final, adding N1 then N2 gives [A, N1, N2, F].
        newActionPoint = commands.AddBefore(commands.Last, commandToAdd);
      } else {
        newActionPoint = commands.AddLast(commandToAdd);
      }
    }

    public void AddFinalCommand(Command commandToAdd) {
      if (commandToAdd == null) return;
      commands.AddLast(commandToAdd);
      hasFinalCommand = true;
    }
  }
}
