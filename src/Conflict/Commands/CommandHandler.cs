/*
 * Drives a CommandList against the conflict data and keeps the set of trigger responders, which
 * RegisterInitialResponders seeds from both leaders' buffs and from each follower with its buffs.
 * StartCommandHandler runs the list as a coroutine that pops one command at a time and, after
 * each, waits frame by frame for up to six seconds while the command asks it to.
 * StartInstantCommandHandler drains the list at once with views off. Both send each command
 * through RunCommand (Before responders, Execute, responder registration changes, After
 * responders) and fire onHandlerDone when finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace NowhereProphet.Conflict.Commands {
  public class CommandHandler : MonoBehaviour {
    /// <summary>
    /// Seconds a single command may hold the queue before its wait is forced off.
    /// </summary>
    private const float maxWaitTimePerCommand = 6f;
    public event System.Action onHandlerDone;

    /// <summary>
    /// Set by Abort and checked between commands and during waits, so the loop stops early and any
    /// remaining commands stay in the list.
    /// </summary>
    private bool abort;
    private bool handlerIsBusy;
    private float timeWaited;
    private Command currentCommand;
    private TriggerCaller triggerCaller;

    public void Init() {
      abort = false;
      handlerIsBusy = false;
      triggerCaller = new TriggerCaller();
    }

    public void ResetHandler() {
      triggerCaller.ClearAllClients();
      StopAllCoroutines();
      currentCommand = null;
      handlerIsBusy = false;
    }

    public void RegisterInitialResponders(ConflictData data) {
      triggerCaller.ClearAllClients();
      
      // Leader Buffs
      for (int i = 0; i < 2; i++) {
        // Sides 0 and 1 are the two leaders, and each leader's buffs are registered.
        Leader leader = data.GetLeader(i);
        for (int j = 0; j < leader.boardBuffs.Count; j++) RegisterInitialResponder(leader.boardBuffs[j]);
      }

      // Follower Buffs + Buffs
      List<BoardFollower> followers = data.GetAllFollowers();
      for (int i = 0; i < followers.Count; i++) {
        RegisterInitialResponder(followers[i]);
        for (int j = 0; j < followers[i].boardBuffs.Count; j++) RegisterInitialResponder(followers[i].boardBuffs[j]);
      }
    }

    private void RegisterInitialResponder(ICommandResponder responder) {
      if (responder == null) return;
      triggerCaller.ModifyClient(responder, TriggerCaller.Action.Register);
    }

    public bool IsBusy() {
      return handlerIsBusy;
    }

    public void Abort() {
      abort = true;
    }

    public void StartCommandHandler(ConflictData data, CommandList commandList) {
      // A start while busy is ignored, and so is an empty list.
      if (handlerIsBusy || commandList.Count == 0) return;
      abort = false;
      handlerIsBusy = true;

      StartCoroutine(DoCommandHandler(data, commandList));
    }

    IEnumerator DoCommandHandler(ConflictData data, CommandList commandList) {
      while (commandList.Count > 0 && !abort) {
        timeWaited = 0f;
        currentCommand = commandList.PopCommand();
        // A command that fails CanBeExecuted is dropped without running or calling any responders.
        if (!currentCommand.CanBeExecuted(data)) continue;

        RunCommand(data, commandList, currentCommand);

        // Wait if command wants to wait
        while (currentCommand.waitForCommandEnd && !abort) {
          timeWaited += Time.deltaTime;
          // At 60 frames per second, for example, the wait gives up after roughly 360 frames, logs
          // a warning and clears the flag so the queue moves on.
          if (timeWaited > maxWaitTimePerCommand) {
            Debug.LogWarning("Wait on Command exceeds maxWaitTimePerCommand: " + currentCommand.ToString());
            currentCommand.waitForCommandEnd = false;
          }
          yield return null;
        }
      }
      currentCommand = null;
      handlerIsBusy = false;
      if (onHandlerDone != null) onHandlerDone();
    }
    
    /// <summary>
    /// Runs synchronously without checking handlerIsBusy. With views off, TimedCommands never
    /// attach FX, and waitForCommandEnd is not awaited here anyway.
    /// </summary>
    public void StartInstantCommandHandler(ConflictData data, CommandList commandList)
    {
      abort = false;
      handlerIsBusy = true;

      while (commandList.Count > 0 && !abort)
      {
        currentCommand = commandList.PopCommand();
        if (!currentCommand.CanBeExecuted(data)) continue;

        RunCommand(data, commandList, currentCommand, false);
      }
      currentCommand = null;
      handlerIsBusy = false;
      if (onHandlerDone != null) onHandlerDone();
    }

    private void RunCommand(ConflictData data, CommandList commandList, Command command, bool showView=true)
    {
      // With SuppressTriggers set, the command runs without Before or After passes and leaves
      // LastTriggerCommand unchanged.
      ITriggerResponderCommand triggerCommand = (data.SuppressTriggers) ? null : command as ITriggerResponderCommand;

      // Let current committed responders do Before Stuff
      if (triggerCommand != null) {
        data.LastTriggerCommand = triggerCommand;
        // No command is popped between this pass, Execute and the After pass, so interrupt
        // commands added in all three share one insertion point and run in that order.
        TriggerResponders(data, TriggerEventModifier.Before, data.LastTriggerCommand, ref commandList);
      }

      // Do command (has to happen FIRST so modifiers are last)
      command.Execute(data, commandList, showView);

      // Register/Deregister for future trigger calls
      ModifyResponders(data, command);

      // Let current committed responders do After Stuff
      if (triggerCommand != null) {
        // Restored before the After pass because Execute may have changed it; the trigger
        // commands, for instance, assign their own triggering command.
        data.LastTriggerCommand = triggerCommand;
        TriggerResponders(data, TriggerEventModifier.After, data.LastTriggerCommand, ref commandList);
      }
    }

    private void ModifyResponders(ConflictData data, Command command) {
      IModifyResponderCommand modifierCommand = command as IModifyResponderCommand;
      if (modifierCommand != null) {
        // Applies the Register or Deregister action a command reports for its responder, before
        // the After pass runs.
        triggerCaller.ModifyClient(modifierCommand.GetResponder(), modifierCommand.GetModifyResponderAction());
      }
    }

    private void TriggerResponders(ConflictData data, TriggerEventModifier modifier, ITriggerResponderCommand responderCommand, ref CommandList commandList) {
      TriggerEvent triggerEvent = new TriggerEvent(modifier, responderCommand.GetTriggerEventType());
      triggerCaller.CallClients(triggerEvent, responderCommand, data, ref commandList);
    }
  }
}
