/// <summary>
/// Empty abstract base for the animation parameters that screen show and hide coroutines receive.
/// </summary>
public abstract class AnimationParams {
}
