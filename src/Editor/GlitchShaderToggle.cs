/*
 * Drives glitch effects on this object's CanvasRenderer material through integer shader
 * properties. Update maps keys to effects: Space enables the glitch, Escape disables it, and E or
 * F trigger a 0.1 s displacement or colour pulse. Each trigger sets its flag to 1 and, for a
 * positive duration, schedules the matching Untrigger method. A zero or negative duration leaves
 * the flag set until the Untrigger method is called directly.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasRenderer))]
public class GlitchShaderToggle : MonoBehaviour
{
    private CanvasRenderer m_renderer;
    /// <summary>
    /// Looked up once and cached; RequireComponent keeps a CanvasRenderer on the object.
    /// </summary>
    private CanvasRenderer Renderer {
        get {
            if (m_renderer == null)
                m_renderer = this.GetComponent<CanvasRenderer>();
            return m_renderer;
        }
    }

    void Update () 
    {
        if (Input.GetKeyDown(KeyCode.Space))
            ToggleGlitch(true);

        if (Input.GetKeyDown(KeyCode.Escape))
            ToggleGlitch(false);

        if (Input.GetKeyDown(KeyCode.E))
            TriggerDisplacement(0.1f);

        if (Input.GetKeyDown(KeyCode.F))
            TriggerColor(0.1f);
    }

    public void ToggleGlitch(bool state)
    {
        Renderer.GetMaterial().SetInt("_GlitchEnabled", state ? 1 : 0);
    }

    public void TriggerDisplacement(float duration)
    {
        Renderer.GetMaterial().SetInt("_TriggerDisp", 1);
        if (duration > 0)
            Invoke("UntriggerDisplacement", duration);
    }

    public void UntriggerDisplacement()
    {
        Renderer.GetMaterial().SetInt("_TriggerDisp", 0);
    }

    public void TriggerColor(float duration)
    {
        Renderer.GetMaterial().SetInt("_TriggerColor", 1);
        if (duration > 0)
            Invoke("UntriggerColor", duration);
    }

    public void UntriggerColor()
    {
        Renderer.GetMaterial().SetInt("_TriggerColor", 0);
    }
} 
