/*
 * Holds inspector references to a game controller and an input field, with no behaviour of its
 * own.
 */
using UnityEngine;
using UnityEngine.UI;

using NowhereProphet.GameEvents;

public class DebugStartEvent : MonoBehaviour
{
    public NowhereProphet.GameController gameController;
    public InputField inputField;
}
