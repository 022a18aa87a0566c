/*
 * Tweens numbers and GameObject world positions along 22 easing curves. Each float curve function
 * takes (currentTime, startValue, changeInValue, duration) and returns startValue at time 0 and
 * about startValue + changeInValue at time = duration. Ease and the two VectorTween overloads pick
 * a curve by Type and apply it to a float or to each vector component. StartLinear starts the
 * Tween coroutine with the linear curve. That coroutine moves a GameObject every frame, keyed by a
 * string id whose flag in coroutineRunning lets StopTween end it early, and then calls an optional
 * AfterEndDelegate. One instance sits on a GameObject named "_easingHolder", which Get finds or
 * creates.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

/// Use it to smoothly tween between A->B Vector3s or A->B floats. Simple example:
/// Easing.Get().StartLinear (yourObject, newPosition, 3.0f);
/// This will move your object to the new position returned in going in a Linear way for 3 seconds. For more
/// options and Easing types look to Easing.cs
public class Easing : MonoBehaviour
{
    /// <summary>
    /// Tween calls this when it ends. aborted is true when the loop left before its time passed
    /// duration, which happens after StopTween for that id. Tweens halted through StopAllTweens or
    /// by destroying the holder never call it.
    /// </summary>
    public delegate void AfterEndDelegate(string tweenId, bool aborted);

    /// <summary>
    /// Run flag per tween id. Tween sets its id to true on start and checks it every frame, and
    /// StopTween sets it to false. Calling StopTween before a tween has started has no effect,
    /// because Tween overwrites the flag with true.
    /// </summary>
    private Dictionary<string, bool> coroutineRunning = new Dictionary<string, bool>();

    /// <summary>
    /// The switches in Ease and in both VectorTween overloads map each member to its curve
    /// function. Members carry implicit integer values in declaration order, and Unity serializes
    /// enum fields such as ScaleInOut.easingIn by that integer. Inserting or reordering members
    /// therefore changes the curve picked by fields that are already saved.
    /// </summary>
    public enum Type {
        LINEAR,
        IN_QUAD,
        OUT_QUAD,
        INOUT_QUAD,
        IN_EXPO,
        OUT_EXPO,
        INOUT_EXPO,
        IN_SIN,
        OUT_SIN,
        INOUT_SIN,
        IN_CIRCULAR,
        OUT_CIRCULAR,
        INOUT_CIRCULAR,
        IN_ELASTIC,
        OUT_ELASTIC,
        INOUT_ELASTIC,
        IN_BACK,
        OUT_BACK,
        INOUT_BACK,
        IN_BOUNCE, 
        OUT_BOUNCE, 
        INOUT_BOUNCE
    };

    /// <summary>
    ///     Gets easy an instance of easing to tween. This will create an empty gameobject if you don't have it in your scene.
    /// </summary>
    /// <returns>An instance of easing to call StartLinear on.</returns>
    public static Easing Get() {
        // Lookup is by name only, so any GameObject called "_easingHolder" is taken as the holder.
        // GameObject.Find skips inactive objects, so when the holder is inactive a second one is
        // created.
        GameObject holder = GameObject.Find("_easingHolder");

        if(null == holder) {
            return new GameObject("_easingHolder").AddComponent<Easing>();
        } else {
            return holder.GetComponent<Easing>();
        }
    }

    /// <summary>
    /// Ends running tweens when the holder is destroyed; their AfterEndDelegate callbacks are not
    /// invoked.
    /// </summary>
    void OnDestroy() {
        StopAllTweens();
    }

    /// <summary>
    ///     Stops the tween by id.
    /// </summary>
    /// <param name="tweenId">Tween identifier.</param>
    public void StopTween(string tweenId) {
        // Only sets the flag. The Tween coroutine sees it on its next frame, leaves the object
        // where it is and reports aborted = true.
        coroutineRunning[tweenId] = false;
    }

    /// <summary>
    ///     Stops all tweens.
    /// </summary>
    public void StopAllTweens() {
        // Stops every coroutine on this component at once. No Tween then reaches its final snap or
        // its callback, and their ids stay flagged true.
        StopAllCoroutines();
    }

    /// <summary>
    ///     Tweens a gameobject from it's current position to a new position using linearmotion same as calling
    ///     Start(go, newPosition, duration, "", afterEnd).
    /// </summary>
    /// <param name="go">Go.</param>
    /// <param name="newPosition">New position.</param>
    /// <param name="duration">Duration.</param>
    /// <param name="tweenId">Tween identifier.</param>
    /// <param name="afterEnd">After end.</param>
    public void StartLinear(GameObject go, Vector3 newPosition, float duration, string tweenId, AfterEndDelegate afterEnd) {
        // An empty id is replaced by "_internal_" plus a random integer from 0 to 999998, so the
        // caller cannot address that tween through StopTween.
        if(tweenId == string.Empty) {
            tweenId = "_internal_" + UnityEngine.Random.Range(0, 999999);
        }

        // Tween runs synchronously up to its first yield, so the start position is read now, not
        // on the next frame.
        StartCoroutine(Tween(tweenId, Type.LINEAR, go, newPosition, duration, afterEnd));
    }

    /// <summary>
    ///     Tweens a gameobject from it's current position to a new position using linearmotion same as calling
    ///     Start(go, newPosition, duration, tweenId).
    /// </summary>
    /// <param name="go">Go.</param>
    /// <param name="newPosition">New position.</param>
    /// <param name="duration">Duration.</param>
    /// <param name="tweenId">Tween identifier.</param>
    public void StartLinear(GameObject go, Vector3 newPosition, float duration, string tweenId) {
        StartLinear(go, newPosition, duration, tweenId, null);
    }

    /// <summary>
    ///     Tweens a gameobject from it's current position to a new position using linearmotion same as calling
    ///     Start(go, newPosition, duration)
    /// </summary>
    /// <param name="go">Go.</param>
    /// <param name="newPosition">New position.</param>
    /// <param name="duration">Duration.</param>
    public void StartLinear(GameObject go, Vector3 newPosition, float duration) {
        StartLinear(go, newPosition, duration, string.Empty, null);
    }

    /// <summary>
    /// Applies the chosen curve to x, y and z independently with the same time and duration, so all
    /// components arrive together. Example: LINEAR at time 1 of 2, from (0,0,0) with change
    /// (4,2,0), gives (2,1,0). A value outside the enum returns Vector3.zero, unlike the float
    /// Ease, which returns startValue.
    /// </summary>
    public Vector3 VectorTween(Type type, float currentTime, Vector3 startValue, Vector3 changeInValue, float duration) {
        switch(type) {
            case Type.LINEAR:
                return(new Vector3(Linear(currentTime, startValue.x, changeInValue.x, duration), Linear(currentTime, startValue.y, changeInValue.y, duration), Linear(currentTime, startValue.z, changeInValue.z, duration)));

            case Type.IN_QUAD:
                return(new Vector3(InQuad(currentTime, startValue.x, changeInValue.x, duration), InQuad(currentTime, startValue.y, changeInValue.y, duration), InQuad(currentTime, startValue.z, changeInValue.z, duration)));

            case Type.OUT_QUAD:
                return(new Vector3(OutQuad(currentTime, startValue.x, changeInValue.x, duration), OutQuad(currentTime, startValue.y, changeInValue.y, duration), OutQuad(currentTime, startValue.z, changeInValue.z, duration)));

            case Type.INOUT_QUAD:
                return(new Vector3(InOutQuad(currentTime, startValue.x, changeInValue.x, duration), InOutQuad(currentTime, startValue.y, changeInValue.y, duration), InOutQuad(currentTime, startValue.z, changeInValue.z, duration)));

            case Type.IN_EXPO:
                return(new Vector3(InExpo(currentTime, startValue.x, changeInValue.x, duration), InExpo(currentTime, startValue.y, changeInValue.y, duration), InExpo(currentTime, startValue.z, changeInValue.z, duration)));

            case Type.OUT_EXPO:
                return(new Vector3(OutExpo(currentTime, startValue.x, changeInValue.x, duration), OutExpo(currentTime, startValue.y, changeInValue.y, duration), OutExpo(currentTime, startValue.z, changeInValue.z, duration)));

            case Type.INOUT_EXPO:
                return(new Vector3(InOutExpo(currentTime, startValue.x, changeInValue.x, duration), InOutExpo(currentTime, startValue.y, changeInValue.y, duration), InOutExpo(currentTime, startValue.z, changeInValue.z, duration)));

            case Type.IN_SIN:
                return(new Vector3(InSin(currentTime, startValue.x, changeInValue.x, duration), InSin(currentTime, startValue.y, changeInValue.y, duration), InSin(currentTime, startValue.z, changeInValue.z, duration)));

            case Type.OUT_SIN:
                return(new Vector3(OutSin(currentTime, startValue.x, changeInValue.x, duration), OutSin(currentTime, startValue.y, changeInValue.y, duration), OutSin(currentTime, startValue.z, changeInValue.z, duration)));

            case Type.INOUT_SIN:
                return(new Vector3(InOutSin(currentTime, startValue.x, changeInValue.x, duration), InOutSin(currentTime, startValue.y, changeInValue.y, duration), InOutSin(currentTime, startValue.z, changeInValue.z, duration)));

            case Type.IN_CIRCULAR:
                return(new Vector3(InCircular(currentTime, startValue.x, changeInValue.x, duration), InCircular(currentTime, startValue.y, changeInValue.y, duration), InCircular(currentTime, startValue.z, changeInValue.z, duration)));

            case Type.OUT_CIRCULAR:
                return(new Vector3(OutCircular(currentTime, startValue.x, changeInValue.x, duration), OutCircular(currentTime, startValue.y, changeInValue.y, duration), OutCircular(currentTime, startValue.z, changeInValue.z, duration)));

            case Type.INOUT_CIRCULAR:
                return(new Vector3(InOutCircular(currentTime, startValue.x, changeInValue.x, duration), InOutCircular(currentTime, startValue.y, changeInValue.y, duration), InOutCircular(currentTime, startValue.z, changeInValue.z, duration)));

            case Type.IN_ELASTIC:
                return(new Vector3(InElastic(currentTime, startValue.x, changeInValue.x, duration), InElastic(currentTime, startValue.y, changeInValue.y, duration), InElastic(currentTime, startValue.z, changeInValue.z, duration)));

            case Type.OUT_ELASTIC:
                return(new Vector3(OutElastic(currentTime, startValue.x, changeInValue.x, duration), OutElastic(currentTime, startValue.y, changeInValue.y, duration), OutElastic(currentTime, startValue.z, changeInValue.z, duration)));

            case Type.INOUT_ELASTIC:
                return(new Vector3(InOutElastic(currentTime, startValue.x, changeInValue.x, duration), InOutElastic(currentTime, startValue.y, changeInValue.y, duration), InOutElastic(currentTime, startValue.z, changeInValue.z, duration)));

            case Type.IN_BACK:
                return(new Vector3(InBack(currentTime, startValue.x, changeInValue.x, duration), InBack(currentTime, startValue.y, changeInValue.y, duration), InBack(currentTime, startValue.z, changeInValue.z, duration)));

            case Type.OUT_BACK:
                return(new Vector3(OutBack(currentTime, startValue.x, changeInValue.x, duration), OutBack(currentTime, startValue.y, changeInValue.y, duration), OutBack(currentTime, startValue.z, changeInValue.z, duration)));

            case Type.INOUT_BACK:
                return(new Vector3(InOutBack(currentTime, startValue.x, changeInValue.x, duration), InOutBack(currentTime, startValue.y, changeInValue.y, duration), InOutBack(currentTime, startValue.z, changeInValue.z, duration)));

            case Type.IN_BOUNCE:
                return(new Vector3(InBounce(currentTime, startValue.x, changeInValue.x, duration), InBounce(currentTime, startValue.y, changeInValue.y, duration), InBounce(currentTime, startValue.z, changeInValue.z, duration)));

            case Type.OUT_BOUNCE:
                return(new Vector3(OutBounce(currentTime, startValue.x, changeInValue.x, duration), OutBounce(currentTime, startValue.y, changeInValue.y, duration), OutBounce(currentTime, startValue.z, changeInValue.z, duration)));

            case Type.INOUT_BOUNCE:
                return(new Vector3(InOutBounce(currentTime, startValue.x, changeInValue.x, duration), InOutBounce(currentTime, startValue.y, changeInValue.y, duration), InOutBounce(currentTime, startValue.z, changeInValue.z, duration)));
        }

        return(Vector3.zero);
    }

    /// <summary>
    /// Two-component form of the Vector3 overload above; an unknown type returns Vector2.zero.
    /// </summary>
    public Vector2 VectorTween(Type type, float currentTime, Vector2 startValue, Vector2 changeInValue, float duration) {
        switch(type) {
            case Type.LINEAR:
                return(new Vector2(Linear(currentTime, startValue.x, changeInValue.x, duration), Linear(currentTime, startValue.y, changeInValue.y, duration)));

            case Type.IN_QUAD:
                return(new Vector2(InQuad(currentTime, startValue.x, changeInValue.x, duration), InQuad(currentTime, startValue.y, changeInValue.y, duration)));

            case Type.OUT_QUAD:
                return(new Vector2(OutQuad(currentTime, startValue.x, changeInValue.x, duration), OutQuad(currentTime, startValue.y, changeInValue.y, duration)));

            case Type.INOUT_QUAD:
                return(new Vector2(InOutQuad(currentTime, startValue.x, changeInValue.x, duration), InOutQuad(currentTime, startValue.y, changeInValue.y, duration)));

            case Type.IN_EXPO:
                return(new Vector2(InExpo(currentTime, startValue.x, changeInValue.x, duration), InExpo(currentTime, startValue.y, changeInValue.y, duration)));

            case Type.OUT_EXPO:
                return(new Vector2(OutExpo(currentTime, startValue.x, changeInValue.x, duration), OutExpo(currentTime, startValue.y, changeInValue.y, duration)));

            case Type.INOUT_EXPO:
                return(new Vector2(InOutExpo(currentTime, startValue.x, changeInValue.x, duration), InOutExpo(currentTime, startValue.y, changeInValue.y, duration)));

            case Type.IN_SIN:
                return(new Vector2(InSin(currentTime, startValue.x, changeInValue.x, duration), InSin(currentTime, startValue.y, changeInValue.y, duration)));

            case Type.OUT_SIN:
                return(new Vector2(OutSin(currentTime, startValue.x, changeInValue.x, duration), OutSin(currentTime, startValue.y, changeInValue.y, duration)));

            case Type.INOUT_SIN:
                return(new Vector2(InOutSin(currentTime, startValue.x, changeInValue.x, duration), InOutSin(currentTime, startValue.y, changeInValue.y, duration)));

            case Type.IN_CIRCULAR:
                return(new Vector2(InCircular(currentTime, startValue.x, changeInValue.x, duration), InCircular(currentTime, startValue.y, changeInValue.y, duration)));

            case Type.OUT_CIRCULAR:
                return(new Vector2(OutCircular(currentTime, startValue.x, changeInValue.x, duration), OutCircular(currentTime, startValue.y, changeInValue.y, duration)));

            case Type.INOUT_CIRCULAR:
                return(new Vector2(InOutCircular(currentTime, startValue.x, changeInValue.x, duration), InOutCircular(currentTime, startValue.y, changeInValue.y, duration)));

            case Type.IN_ELASTIC:
                return(new Vector2(InElastic(currentTime, startValue.x, changeInValue.x, duration), InElastic(currentTime, startValue.y, changeInValue.y, duration)));

            case Type.OUT_ELASTIC:
                return(new Vector2(OutElastic(currentTime, startValue.x, changeInValue.x, duration), OutElastic(currentTime, startValue.y, changeInValue.y, duration)));

            case Type.INOUT_ELASTIC:
                return(new Vector2(InOutElastic(currentTime, startValue.x, changeInValue.x, duration), InOutElastic(currentTime, startValue.y, changeInValue.y, duration)));

            case Type.IN_BACK:
                return(new Vector2(InBack(currentTime, startValue.x, changeInValue.x, duration), InBack(currentTime, startValue.y, changeInValue.y, duration)));

            case Type.OUT_BACK:
                return(new Vector2(OutBack(currentTime, startValue.x, changeInValue.x, duration), OutBack(currentTime, startValue.y, changeInValue.y, duration)));

            case Type.INOUT_BACK:
                return(new Vector2(InOutBack(currentTime, startValue.x, changeInValue.x, duration), InOutBack(currentTime, startValue.y, changeInValue.y, duration)));

            case Type.IN_BOUNCE:
                return(new Vector2(InBounce(currentTime, startValue.x, changeInValue.x, duration), InBounce(currentTime, startValue.y, changeInValue.y, duration)));

            case Type.OUT_BOUNCE:
                return(new Vector2(OutBounce(currentTime, startValue.x, changeInValue.x, duration), OutBounce(currentTime, startValue.y, changeInValue.y, duration)));

            case Type.INOUT_BOUNCE:
                return(new Vector2(InOutBounce(currentTime, startValue.x, changeInValue.x, duration), InOutBounce(currentTime, startValue.y, changeInValue.y, duration)));
        }

        return(Vector2.zero);
    }

    /// <summary>
    ///     Eases a value from 0 to 1 over the given duration.
    /// </summary>
    /// <returns>The eased value.</returns>
    /// <param name="type">Type.</param>
    /// <param name="time">Current time.</param>
    /// <param name="duration">Duration.</param>
    public float Ease(Type type, float time, float duration) {
        // With start 0 and change 1 the result is the bare curve progress. Example: OUT_QUAD at
        // time 1 of 2 gives 0.75.
        return(Ease(type, time, 0.0f, 1.0f, duration));
    }

    /// <summary>
    /// Ease the specified type, startValue, targetValue and lerp.
    /// </summary>
    /// <returns>The easing</returns>
    /// <param name="type">the Type of easing</param>
    /// <param name="startValue">the start value</param>
    /// <param name="targetValue">the value after the duration is over</param>
    /// <param name="lerp">the progress between start and target, used as the current time over a duration of 1.</param>
    public float Ease(Type type, float startValue, float targetValue, float lerp) {
        // Example: LINEAR from 10 to 20 at lerp 0.5 gives 15. lerp is not clamped, so values past
        // 1 continue the curve formula.
        return(Ease(type, lerp, startValue, targetValue - startValue, 1.0f));
    }
    
    /// <summary>
    /// The central dispatcher used by the other Ease overloads and by EaseWithEnd. Arguments pass
    /// through unchecked, so currentTime is not clamped to [0, duration].
    /// </summary>
    public float Ease(Type type, float currentTime, float startValue, float changeInValue, float duration) {
        switch(type) {
            case Type.LINEAR:
                return(Linear(currentTime, startValue, changeInValue, duration));

            case Type.IN_QUAD:
                return(InQuad(currentTime, startValue, changeInValue, duration));

            case Type.OUT_QUAD:
                return(OutQuad(currentTime, startValue, changeInValue, duration));

            case Type.INOUT_QUAD:
                return(InOutQuad(currentTime, startValue, changeInValue, duration));

            case Type.IN_EXPO:
                return(InExpo(currentTime, startValue, changeInValue, duration));

            case Type.OUT_EXPO:
                return(OutExpo(currentTime, startValue, changeInValue, duration));

            case Type.INOUT_EXPO:
                return(InOutExpo(currentTime, startValue, changeInValue, duration));

            case Type.IN_SIN:
                return(InSin(currentTime, startValue, changeInValue, duration));

            case Type.OUT_SIN:
                return(OutSin(currentTime, startValue, changeInValue, duration));

            case Type.INOUT_SIN:
                return(InOutSin(currentTime, startValue, changeInValue, duration));

            case Type.IN_CIRCULAR:
                return(InCircular(currentTime, startValue, changeInValue, duration));

            case Type.OUT_CIRCULAR:
                return(OutCircular(currentTime, startValue, changeInValue, duration));

            case Type.INOUT_CIRCULAR:
                return(InOutCircular(currentTime, startValue, changeInValue, duration));

            case Type.IN_ELASTIC:
                return(InElastic(currentTime, startValue, changeInValue, duration));

            case Type.OUT_ELASTIC:
                return(OutElastic(currentTime, startValue, changeInValue, duration));

            case Type.INOUT_ELASTIC:
                return(InOutElastic(currentTime, startValue, changeInValue, duration));

            case Type.IN_BACK:
                return(InBack(currentTime, startValue, changeInValue, duration));

            case Type.OUT_BACK:
                return(OutBack(currentTime, startValue, changeInValue, duration));

            case Type.INOUT_BACK:
                return(InOutBack(currentTime, startValue, changeInValue, duration));

            case Type.IN_BOUNCE:
                return(InBounce(currentTime, startValue, changeInValue, duration));

            case Type.OUT_BOUNCE:
                return(OutBounce(currentTime, startValue, changeInValue, duration));

            case Type.INOUT_BOUNCE:
                return(InOutBounce(currentTime, startValue, changeInValue, duration));
        }

        // Reached only for a value outside the enum; returning startValue keeps the value at its
        // origin.
        Debug.LogWarning("Unrecognized easing type...");
        return(startValue);
    }

    /// <summary>
    /// Example: start 2 and end 10 become a change of 8, so LINEAR at time 1 of 4 gives 4.
    /// </summary>
    public float EaseWithEnd(Type type, float currentTime, float startValue, float endValue, float duration) {
        return(Ease(type, currentTime, startValue, endValue - startValue, duration));
    }

    /// <summary>
    /// Example: time 1.5 of 3, start 2 and change 4 give 4*1.5/3 + 2 = 4.
    /// </summary>
    public float Linear(float currentTime, float startValue, float changeInValue, float duration) {
        return(changeInValue * currentTime / duration + startValue);
    }

    /// <summary>
    /// Progress u = time/duration is squared, so at u = 0.5 only 0.25 of the change is covered.
    /// </summary>
    public float InQuad(float currentTime, float startValue, float changeInValue, float duration) {
        currentTime /= duration;
        return(changeInValue * currentTime * currentTime + startValue);
    }

    /// <summary>
    /// Uses u(2 - u): at u = 0.5 it has already covered 0.75 of the change, then slows toward the
    /// end.
    /// </summary>
    public float OutQuad(float currentTime, float startValue, float changeInValue, float duration) {
        currentTime /= duration;
        return(-changeInValue * currentTime * (currentTime - 2) + startValue);
    }

    /// <summary>
    /// Time is measured in half-durations. Below 1 this is InQuad scaled by 1/2; otherwise it is
    /// the OutQuad shape shifted up by half the change.
    /// </summary>
    public float InOutQuad(float currentTime, float startValue, float changeInValue, float duration) {
        currentTime /= (duration / 2.0f);

        if(currentTime < 1) {
            return(changeInValue / 2.0f * currentTime * currentTime + startValue);
        }

        // Example with duration 2 and time 1.5: scaled time 1.5 drops to 0.5, and -c/2*(0.5*(-1.5)
        // - 1) = 0.875c.
        currentTime--;
		
        return(-changeInValue / 2.0f * (currentTime * (currentTime - 2) - 1) + startValue);
    }

    /// <summary>
    /// Uses 2^(10(u-1)). At u = 1 this gives the full change, but at u = 0 it gives change/1024, so
    /// the curve starts just above startValue rather than on it.
    /// </summary>
    public float InExpo(float currentTime, float startValue, float changeInValue, float duration) {
        return(changeInValue * Mathf.Pow(2, 10 * (currentTime / duration - 1)) + startValue);
    }

    /// <summary>
    /// Mirror of InExpo: exactly startValue at u = 0, and startValue plus 1023/1024 of the change
    /// at u = 1.
    /// </summary>
    public float OutExpo(float currentTime, float startValue, float changeInValue, float duration) {
        return(changeInValue * (-Mathf.Pow(2, -10 * currentTime / duration) + 1) + startValue);
    }

    /// <summary>
    /// At the midpoint (scaled time 1) the second branch yields exactly half the change, which
    /// matches the limit of the first branch.
    /// </summary>
    public float InOutExpo(float currentTime, float startValue, float changeInValue, float duration) {
        currentTime /= duration / 2;

        if(currentTime < 1) {
            return(changeInValue / 2 * Mathf.Pow(2, 10 * (currentTime - 1)) + startValue);
        }

        currentTime--;
		
        return(changeInValue / 2 * (-Mathf.Pow(2, -10 * currentTime) + 2) + startValue);
    }

    /// <summary>
    /// Uses 1 - cos(u*pi/2): exactly 0 at u = 0 and 1 at u = 1, slow at the start.
    /// </summary>
    public float InSin(float currentTime, float startValue, float changeInValue, float duration) {
        return(-changeInValue * Mathf.Cos(currentTime / duration * (Mathf.PI / 2)) + changeInValue + startValue);
    }

    /// <summary>
    /// Uses sin(u*pi/2): at u = 0.5 it gives about 0.707 of the change.
    /// </summary>
    public float OutSin(float currentTime, float startValue, float changeInValue, float duration) {
        return(changeInValue * Mathf.Sin(currentTime / duration * (Mathf.PI / 2)) + startValue);
    }

    /// <summary>
    /// Uses (1 - cos(pi*u))/2: half the change at u = 0.5, flat at both ends.
    /// </summary>
    public float InOutSin(float currentTime, float startValue, float changeInValue, float duration) {
        return(-changeInValue / 2 * (Mathf.Cos(Mathf.PI * currentTime / duration) - 1) + startValue);
    }

    /// <summary>
    /// Uses 1 - sqrt(1 - u²): at u = 0.6 the root is 0.8, giving 0.2 of the change. It expects 0 ≤
    /// u ≤ 1; above that the root argument is negative and Mathf.Sqrt returns NaN.
    /// </summary>
    public float InCircular(float currentTime, float startValue, float changeInValue, float duration) {
        currentTime /= duration;
        return(-changeInValue * (Mathf.Sqrt(1 - currentTime * currentTime) - 1) + startValue);
    }

    /// <summary>
    /// Shifted to x = u - 1 so the arc rises fast and then flattens. At u = 0.4, x = -0.6 and the
    /// root 0.8 gives 0.8 of the change.
    /// </summary>
    public float OutCircular(float currentTime, float startValue, float changeInValue, float duration) {
        currentTime /= duration;
        currentTime--;
        return(changeInValue * Mathf.Sqrt(1 - currentTime * currentTime) + startValue);
    }

    public float InOutCircular(float currentTime, float startValue, float changeInValue, float duration) {
        currentTime /= (duration / 2);

        if(currentTime < 1) {
            return(-changeInValue / 2 * (Mathf.Sqrt(1 - currentTime * currentTime) - 1) + startValue);
        }

        // The second half reuses the OutCircular arc on scaled time minus 2. At scaled 1.5, x =
        // -0.5 and the root is about 0.866, giving about 0.933 of the change.
        currentTime -= 2;
        return(changeInValue / 2 * (Mathf.Sqrt(1 - currentTime * currentTime) + 1) + startValue);
    }

    /// <summary>
    /// An exponentially growing sine wave that swings around startValue before landing on
    /// startValue + change at u = 1. s is the wave period in units of t, a is the exponent base and
    /// p is the growth rate.
    /// </summary>
    public float InElastic(float currentTime, float startValue, float changeInValue, float duration) {
        float s = 0.3f;
		float a = 2;
		float p = 10;
        // t runs from -1 to 0 over the tween. The phase shift of s/4 makes the factor -sin(-pi/2)
        // = 1 at t = 0, so the curve ends exactly on the target.
        float t = currentTime / duration - 1.0f;
        currentTime = t;
        // Example at u = 0.9: t = -0.1, 2^-1 = 0.5 and the sine term is 0.5, so f = -0.25 and the
        // value sits a quarter of the change below startValue.
        float f = -Mathf.Pow(a, p * t) * Mathf.Sin((currentTime - s/4.0f) * (2.0f * Mathf.PI) / s);
        Debug.Log ("returning: " + f);
		return(f * changeInValue + startValue);
    }

		/// <summary>
		/// A decaying wave that reaches the target early and then oscillates around it. At u = 0
		/// the sine is -1, which cancels the +1, so it starts exactly on startValue.
		/// </summary>
		public float OutElastic(float currentTime, float startValue, float changeInValue, float duration)
		{
			float s = 0.3f;
			currentTime /= duration;
			// Example at u = 0.1: 0.5 * sin(pi/6) + 1 = 1.25, an overshoot of a quarter of the
			// change past the target.
			return (Mathf.Pow (2, -10 * currentTime) * Mathf.Sin ((currentTime - s / 4) * (2 * Mathf.PI) / s) + 1) * changeInValue + startValue;
		}

    /// <summary>
    /// Each half runs its curve at double speed over the full duration with half the change. At
    /// exactly duration/2 the else branch gets OutElastic(0) = 0, so both halves meet at startValue
    /// + change/2.
    /// </summary>
    public float InOutElastic(float currentTime, float startValue, float changeInValue, float duration) {
        if(currentTime < duration / 2) {
            return(InElastic(currentTime * 2, 0, changeInValue, duration) * .5f + startValue);
        } else {
            return(OutElastic(currentTime * 2 - duration, 0, changeInValue, duration) * .5f + changeInValue * .5f + startValue);
        }
    }

    /// <summary>
    /// OutBounce reversed in time and flipped. At u = 0.5 it gives change - 0.766*change, about
    /// 0.234 of the change.
    /// </summary>
    public float InBounce(float currentTime, float startValue, float changeInValue, float duration) {
        return(changeInValue - OutBounce(duration - currentTime, 0, changeInValue, duration) + startValue);
    }
	
    /// <summary>
    /// Four parabolic arcs split at u = 1/2.75, 2/2.75 and 2.5/2.75. The first rises from 0 to 1,
    /// since 7.5625 * (1/2.75)² = 1. Each later arc is 1 at its ends and dips to 0.75, 0.9375 and
    /// 0.984375 at its centre, so every bounce is lower than the last. The assignment inside the
    /// first condition turns currentTime into u for all branches.
    /// </summary>
    public float OutBounce(float currentTime, float startValue, float changeInValue, float duration) {
        if((currentTime /= duration) < (1 / 2.75f)) {
            return(changeInValue * (7.5625f * currentTime * currentTime) + startValue);
        } else if(currentTime < (2 / 2.75f)) {
            // Example at u = 0.5: 0.5 - 1.5/2.75 ≈ -0.0455, which squared and times 7.5625 gives
            // 0.015625, plus 0.75 gives about 0.766.
            return(changeInValue * (7.5625f * (currentTime -= (1.5f / 2.75f)) * currentTime + .75f) + startValue);
        } else if(currentTime < (2.5f / 2.75f)) {
            return(changeInValue * (7.5625f * (currentTime -= (2.25f / 2.75f)) * currentTime + .9375f) + startValue);
        } else {
            return(changeInValue * (7.5625f * (currentTime -= (2.625f / 2.75f)) * currentTime + .984375f) + startValue);
        }
    }
	
    /// <summary>
    /// Same half-split as InOutElastic, running InBounce and then OutBounce.
    /// </summary>
    public float InOutBounce(float currentTime, float startValue, float changeInValue, float duration) {
        if(currentTime < duration / 2) {
            return(InBounce(currentTime * 2, 0, changeInValue, duration) * .5f + startValue);
        } else {
            return(OutBounce(currentTime * 2 - duration, 0, changeInValue, duration) * .5f + changeInValue * .5f + startValue);
        }
    }

    /// <summary>
    /// Uses u²((s+1)u - s), which first pulls back below startValue and then accelerates to the
    /// target. At u = 0.5 it gives 0.25*(2.7016*0.5 - 1.7016), about -0.088 of the change. A larger
    /// s deepens the pull-back.
    /// </summary>
    public float InBack(float currentTime, float startValue, float changeInValue, float duration) {
        float s = 1.70158f;
        return(changeInValue * (currentTime /= duration) * currentTime * ((s + 1) * currentTime - s) + startValue);
    }
	
    /// <summary>
    /// With x = u - 1 the curve is x²((s+1)x + s) + 1: exactly 0 at u = 0 and 1 at u = 1,
    /// overshooting past the target in between.
    /// </summary>
    public float OutBack(float currentTime, float startValue, float changeInValue, float duration) {
        float s = 1.70158f;
        return(changeInValue * ((currentTime = currentTime / duration - 1) * currentTime * ((s + 1) * currentTime + s) + 1) + startValue);
    }
	
    /// <summary>
    /// s is scaled by 1.525 to about 2.595 inside each branch. C# evaluates left to right, so the
    /// trailing s in the same expression already sees the scaled value.
    /// </summary>
    public float InOutBack(float currentTime, float startValue, float changeInValue, float duration) {
        float s = 1.70158f;

        if((currentTime = currentTime / (duration / 2)) < 1) {
            return(changeInValue / 2 * (currentTime * currentTime * (((s *= (1.525f)) + 1) * currentTime - s)) + startValue);
        } else {
            return(changeInValue / 2 * ((currentTime -= 2) * currentTime * (((s *= (1.525f)) + 1) * currentTime + s) + 2) + startValue);
        }
    }

    /// <summary>
    /// Moves go in world space (transform.position), from the object's position at call time to
    /// newPosition. Unless stopped through its id flag, the tween snaps exactly to newPosition and
    /// then calls afterEnd.
    /// </summary>
    IEnumerator Tween(string id, Type tweenType, GameObject go, Vector3 newPosition, float duration, AfterEndDelegate afterEnd) {
        // Set before the first yield, so a StopTween issued later in the same frame already ends
        // the tween. Tweens sharing an id share this flag, so stopping one stops all of them.
        coroutineRunning[id] = true;
        
        Transform objTransform = go.transform;
        // The change is computed once, so any move of the object by other code during the tween is
        // overwritten each frame.
        Vector3 positionChange = newPosition - objTransform.position;
        Vector3 startVector = objTransform.position;
        float time = 0f;
        
        // The first move happens one frame after the call.
        yield return null;

        // time advances before the position is set, so the first frame already shows progress. The
        // last frame can evaluate a time past duration, and the snap below then places the object
        // on the target.
        while(time <= duration && coroutineRunning[id]) {
			time += Time.deltaTime;
            objTransform.position = VectorTween(tweenType, time, startVector, positionChange, duration);

            yield return null;
        }

        // Only a tween that ran its full time snaps to the exact target; a stopped one stays where
        // the last frame put it.
        if(time > duration) {
            objTransform.position = newPosition;
        }

        if(afterEnd != null) {
            // The second argument is the aborted flag: true only when the loop ended through
            // StopTween before time passed duration.
            afterEnd(id, time <= duration);
        }
    }
}
