using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Groups objects that are hidden or shown together by key. The first instance to Start creates a
/// separate coordinator object with its own ToggleOnKeypress, stored in the static mainCheck. Every
/// other instance, including that first one, registers itself in the static list. Only the
/// coordinator reacts in Update: Z deactivates every registered object and U reactivates them.
/// Because the coordinator sits on its own object, it keeps running while the others are hidden.
/// </summary>
public class ToggleOnKeypress : MonoBehaviour
{
    void Start()
    {
        if (mainCheck == null)
        {
            var mainObj = new GameObject();
            mainObj.name = "ToggleOnKeyPress";
            mainCheck = mainObj.AddComponent<ToggleOnKeypress>();
        }

        // The coordinator itself is kept out of the list, and the Contains check stops an instance
        // from being added twice.
        if (mainCheck != null && mainCheck != this && !allObjects.Contains(this))
        {
            allObjects.Add(this);
        }
    }

    void Update()
    {
        if (this != mainCheck)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Z))
        {
            SetObjects(false);
        }
        else if (Input.GetKeyDown(KeyCode.U))
        {
            SetObjects(true);
        }
    }

    static ToggleOnKeypress mainCheck;
    static List<ToggleOnKeypress> allObjects = new List<ToggleOnKeypress>();

    void SetObjects(bool state) {
        for (int i = 0; i < allObjects.Count; i++) {
            allObjects[i].gameObject.SetActive(state);
        }
    }

    void AddDeactivated(ToggleOnKeypress obj) {
        allObjects.Add(obj);
    }

    /// <summary>
    /// Removing destroyed instances keeps SetObjects from touching objects that no longer exist.
    /// </summary>
    void OnDestroy()
    {
        if (allObjects.Contains(this))
        {
            allObjects.Remove(this);
        }
    }
}
