/*
 * Activates, deactivates or destroys this object at Start according to rules matched against the
 * running platform. Rules run in array order, so a later match overrides an earlier SetActive, and
 * a Remove ends the loop.
 */
using UnityEngine;

public class PlatformDependent : MonoBehaviour
{
    public ApplyAction[] actions;

    public enum Action
    {
        Deactivate,
        Activate,
        Remove
    };

	// Use this for initialization
	void Start ()
	{
	    for (int i = 0; i < actions.Length; i ++)
	    {
            if (DoAction(actions[i]))
                return;
	    }
	}

    bool DoAction(ApplyAction action)
    {
        // Matches when the platform test and applyToAllExceptAbove differ, e.g. Android with the
        // flag set applies on every platform but Android.
        bool apply = (action.onPlatform == Application.platform && !action.applyToAllExceptAbove) ||
                     (action.onPlatform != Application.platform && action.applyToAllExceptAbove);

        if (!apply)
            return false;

        switch (action.applyAction)
        {
            case Action.Remove:
                Destroy(gameObject);
                return true;

            case Action.Activate:
                gameObject.SetActive(true);
                break;

            case Action.Deactivate:
                gameObject.SetActive(false);
                break;
        }
        return false;
    }


    [System.Serializable]
    public class ApplyAction
    {
        public RuntimePlatform onPlatform;
        public bool applyToAllExceptAbove;
        public Action applyAction;
    }
}
