using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Tints a graphic with the hover colour while the pointer is over it, and with its start colour otherwise.
public class HoverButtonGraphicColor : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private Graphic graphic;
    [SerializeField] private Color hoverColor = Color.white;

    private Color startColor = Color.white;
    private bool isHovered;

    public void SetStartColor(Color color)
    {
        startColor = color;
        UpdateColor();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        isHovered = true;
        UpdateColor();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isHovered = false;
        UpdateColor();
    }

    private void OnDisable()
    {
        isHovered = false;
        graphic.color = startColor;
    }

    private void UpdateColor()
    {
        graphic.color = isHovered && enabled ? hoverColor : startColor;
    }
}
