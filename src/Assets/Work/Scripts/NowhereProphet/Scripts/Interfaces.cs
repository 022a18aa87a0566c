// Library.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;

namespace NowhereProphet
{
    /// <summary>
    /// Lifecycle of a game sub-controller: Init, InitView, Activate and Deactivate. It also exposes
    /// events for ending the game, sending state commands and saving the full game.
    /// </summary>
    public interface IGameSubController
    {
        event Action<GameOverReason> onEndGame;

        event Action<NowhereProphet.StateMachine.GameStateCommand, NowhereProphet.StateMachine.GameStateParams> onSentStateCommand;

        event Action<bool> onSaveFullGame;

        void Init();

        void InitView();

        void Activate();

        void Deactivate();
    }
}

/// <summary>
/// Declared outside any namespace.
/// </summary>
public interface IInputResponder
{
    void ButtonEvent(InputHelper.Button buttons);
}
