/*
 * Moves this object at Awake so it sits offsetX world units beyond the left or right edge of a
 * camera's view. The camera is the assigned one, else the object named referenceCameraName, else
 * the nearest ancestor carrying a Camera. When the ancestor search runs out, a warning is logged
 * and nothing moves. The edge's world x is written into localPosition.x, and y and z keep their
 * values.
 */
using UnityEngine;

public class CameraViewPositioned : MonoBehaviour
{
    public Camera referenceCamera;
    public string referenceCameraName;
    public Position position;
    public float offsetX = 3.5f;

    public enum Position
    {
        left,
        right
    }

    private void Awake()
    {
        // Attempt to find a suitable camera if none is assigned (uses name property as search string, if there is one, otherwise goes up parents)
        if (referenceCamera == null)
        {
            if (referenceCameraName != string.Empty)
            {
                GameObject cameraObject = GameObject.Find(referenceCameraName);

                if (cameraObject != null)
                { 
                    referenceCamera = cameraObject.GetComponent<Camera>();
                }
            }

            // Goes up parents until it finds a camera
            if (referenceCamera == null)
            {
                Transform parent = transform.parent;
                Camera parentCamera = null;

                // Checks the parent first, then each ancestor in turn, stopping at the first one
                // with a Camera.
                while (parentCamera == null)
                {
                    parentCamera = parent.gameObject.GetComponent<Camera>();

                    if (parentCamera)
                    {
                        referenceCamera = parentCamera;
                        break;
                    }
                    else
                    {
                        parent = parent.transform.parent;
                    }

                    if (parent == null)
                    {
                        Debug.LogWarning("Could not position GameObject " + gameObject.name + " to camera, no camera given and none found");
                        return;
                    }
                }
            }
        }

        float x = 0;

        switch (position)
        {
            case Position.left:
                // Viewport x 0 is the left edge; e.g. an edge at world x -8.9 with offsetX 3.5
                // gives -12.4.
                x = referenceCamera.ViewportToWorldPoint(new Vector2(0, 0)).x - offsetX;
                break;

            case Position.right:
                // Viewport x 1 is the right edge, so the offset is added outward.
                x = referenceCamera.ViewportToWorldPoint(new Vector2(1,1)).x + offsetX;
                break;
        }

        Vector3 localPosition = transform.localPosition;
        localPosition.x = x;
        transform.localPosition = localPosition;
    }
}
