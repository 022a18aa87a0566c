using UnityEngine;

/// <summary>
/// Base for data handed to screen callbacks. Those callbacks may receive null.
/// </summary>
public abstract class ScreenParams {
}
