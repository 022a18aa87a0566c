/*
 * Scales this object at Awake to cover an orthographic camera's view, which is 2 ×
 * orthographicSize tall and that height × aspect wide. Without keepAspect, x and y become that
 * width and height. With it, the current x:y ratio is kept and the object is enlarged until both
 * axes cover the view.
 */
using UnityEngine;

public class ScalePlaneToScreen : MonoBehaviour
{
    public bool keepAspect;

    public Camera useCamera;

    private void Awake()
    {
        FindCam();

        float height = useCamera.orthographicSize*2;
        float width = height*useCamera.aspect;

        if (keepAspect)
        {
            float x = transform.localScale.x;
            float y = transform.localScale.y;

            float aspect = x/y;
            
            // e.g. view 17.78 × 10 with scale 1 × 1: this test fails (17.78 is not below 10), the
            // next one fits the width and yields 17.78 × 17.78.
            if (width / x * y < height)
            {
                // if it won't cover the screen even fully stretched, just stretch both dimensions
                transform.localScale = new Vector3(height*aspect, height, 1);
            }
            else if (height / y * x < width)
            {
                // if it won't cover the screen even fully stretched, just stretch both dimensions
                transform.localScale = new Vector3(width, width/aspect, 1);
            }
            else
            {
                // Reached only when the ratios match exactly; clearing the field sends it to the
                // plain stretch below.
                keepAspect = false;
            }
        }

        if (!keepAspect)
        {
            transform.localScale = new Vector3(width, height, 1);
        }
    }

    /// <summary>
    /// Keeps an assigned camera, else takes the nearest ancestor's Camera, else Camera.main.
    /// </summary>
    void FindCam()
    {
        if (useCamera != null)
            return;

        Transform parent = gameObject.transform.parent;

        while (parent != null)
        {
            useCamera = parent.GetComponent<Camera> ();
            
            if (useCamera != null)
                return;

            parent = parent.parent;
        }

        useCamera = Camera.main;
    }
}
