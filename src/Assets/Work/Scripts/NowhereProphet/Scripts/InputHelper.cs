/*
 * Responders register together with the buttons they block. Each frame, the pressed keys become a
 * Button bitmask, which is passed to responders from the newest back to the oldest; each
 * responder's blocked buttons are removed from the mask before the next older one sees it. The
 * first registration creates a persistent InputHelper object whose Update drives this, while the
 * responder list is static. The mouse query and cheat-key query sit outside this chain, and cheat
 * keys only answer in debug builds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Turns key presses into game buttons and sends them to the registered responders, newest first.
// A responder keeps the buttons it registered with from the responders registered before it.
public class InputHelper : MonoBehaviour
{
    [Flags]
    public enum Button
    {
        None = 0,
        Accept = 1 << 0,
        Cancel = 1 << 1,
        Pause = 1 << 2,
        EndTurn = 1 << 3,
        Space = 1 << 4,
        NextPage = 1 << 5,
        PrevPage = 1 << 6,
        NextContext = 1 << 7,
        PrevContext = 1 << 8,
        ViewConvoy = 1 << 9,
        ViewLeader = 1 << 10,
        ViewCargo = 1 << 11,
        /// <summary>
        /// All button bits combined, for a responder that blocks every button.
        /// </summary>
        Input = Accept | Cancel | Pause | EndTurn | Space | NextPage | PrevPage | NextContext | PrevContext | ViewConvoy | ViewLeader | ViewCargo
    }

    private class Responder
    {
        public IInputResponder responder;
        /// <summary>
        /// Bits removed from the mask before older responders see it; Button.None passes everything
        /// through.
        /// </summary>
        public Button blockedButtons;
    }

    /// <summary>
    /// One key can raise several buttons: Space sets both Space and EndTurn. Unlisted keys raise
    /// nothing.
    /// </summary>
    private static readonly KeyValuePair<KeyCode, Button>[] keyMapping = new[]
    {
        new KeyValuePair<KeyCode, Button>(KeyCode.Return, Button.Accept),
        new KeyValuePair<KeyCode, Button>(KeyCode.Escape, Button.Cancel),
        new KeyValuePair<KeyCode, Button>(KeyCode.P, Button.Pause),
        new KeyValuePair<KeyCode, Button>(KeyCode.Space, Button.Space | Button.EndTurn),
        new KeyValuePair<KeyCode, Button>(KeyCode.RightArrow, Button.NextPage),
        new KeyValuePair<KeyCode, Button>(KeyCode.LeftArrow, Button.PrevPage),
        new KeyValuePair<KeyCode, Button>(KeyCode.E, Button.NextContext),
        new KeyValuePair<KeyCode, Button>(KeyCode.Q, Button.PrevContext),
        new KeyValuePair<KeyCode, Button>(KeyCode.C, Button.ViewConvoy),
        new KeyValuePair<KeyCode, Button>(KeyCode.L, Button.ViewLeader),
        new KeyValuePair<KeyCode, Button>(KeyCode.I, Button.ViewCargo)
    };

    private static InputHelper instance;
    private static readonly List<Responder> responders = new List<Responder>();

    public static bool AnyInputDown
    {
        get { return Input.anyKeyDown || Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1); }
    }

    public static bool GetCheatKeyDown(KeyCode key)
    {
        return Debug.isDebugBuild && Input.GetKeyDown(key);
    }

    public static void RegisterResponder(IInputResponder responder, Button blockedButtons)
    {
        if (instance == null)
        {
            instance = new GameObject("InputHelper").AddComponent<InputHelper>();
            DontDestroyOnLoad(instance.gameObject);
        }

        // Removing first means a repeat registration moves the responder to the newest slot with
        // its new blocked set, rather than adding a second entry.
        DeRegisterResponder(responder);
        responders.Add(new Responder { responder = responder, blockedButtons = blockedButtons });
    }

    public static void DeRegisterResponder(IInputResponder responder)
    {
        responders.RemoveAll(r => r.responder == responder);
    }

    private static Button GetButtonsDown()
    {
        Button buttons = Button.None;
        for (int i = 0; i < keyMapping.Length; i++)
        {
            if (Input.GetKeyDown(keyMapping[i].Key))
                buttons |= keyMapping[i].Value;
        }
        return buttons;
    }

    private void Update()
    {
        Button buttons = GetButtonsDown();
        if (buttons == Button.None)
            return;

        // responders may register or deregister while handling a button
        var current = responders.ToArray();
        // Stops early once every pressed bit is blocked. Example: pressing Space gives
        // Space|EndTurn; if the newest responder blocks EndTurn, the next one sees only Space.
        for (int i = current.Length - 1; i >= 0 && buttons != Button.None; i--)
        {
            // Each responder gets the whole remaining mask, including buttons it does not handle.
            current[i].responder.ButtonEvent(buttons);
            buttons &= ~current[i].blockedButtons;
        }
    }
}
