/*
 * Plays UI sounds for the Selectable on the same object. A hover sound plays on pointer enter or
 * selection, and a click sound, chosen by SfxSet, plays on click or submit. Each sound plays only
 * while the Selectable is interactable. The component disables itself in Awake when both hover and
 * click sounds are turned off.
 */
using NowhereProphet;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Selectable))] // force Selectable to be on
public class SelectableSFX : MonoBehaviour, IPointerClickHandler, ISubmitHandler, IPointerEnterHandler, ISelectHandler
{
    private const string hoverSFX = "UIHover";
    private const string clickBasicSFX = "UIClickPositive";
    private const string clickHeavySFX = "EquipmentEquip";
    private const string clickNegativeSFX = "UIClickNegative";
    private const string clickBackFX = "UIClickBack";
    private Selectable selectable;

    /// <summary>
    /// Unity serializes enum fields by their integer value, so renumbering these would change
    /// sounds already chosen in the inspector.
    /// </summary>
    public enum SfxSet
    {
        None = 0,
        Basic = 1,
        HeavyEquip = 2,
        Back = 3,
        Negative = 4,
    }
    [SerializeField] private bool hasHover = true;
    [SerializeField] private SfxSet clickSound = SfxSet.Basic;

    /// <summary>
    /// The early return leaves selectable uncached because the component has just been disabled.
    /// RequireComponent guarantees GetComponent finds a Selectable otherwise.
    /// </summary>
    private void Awake()
    {
        if (!hasHover && clickSound == SfxSet.None)
        {
            // No need for this logic
            enabled = false;
            return;
        }

        selectable = GetComponent<Selectable>();
    }

    /// <summary>
    /// Basic, and any value not listed, falls through to the default positive click.
    /// </summary>
    private string GetClickSFX()
    {
        switch (clickSound)
        {
            case SfxSet.None:
                return null;
            case SfxSet.HeavyEquip:
                return clickHeavySFX;
            case SfxSet.Negative:
                return clickNegativeSFX;
            case SfxSet.Back:
                return clickBackFX;
            default:
                return clickBasicSFX;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (selectable.IsInteractable())
            SoundManager.PlaySfx(GetClickSFX());
    }

    public void OnSubmit(BaseEventData eventData)
    {
        if (selectable.IsInteractable())
            SoundManager.PlaySfx(GetClickSFX());
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (hasHover && selectable.IsInteractable())
            SoundManager.PlaySfx(hoverSFX);
    }

    /// <summary>
    /// While the left mouse button is held, selection is caused by a click, so the hover sound is
    /// skipped on top of the click sound. Keyboard or gamepad selection still plays it.
    /// </summary>
    public void OnSelect(BaseEventData eventData)
    {
        if (hasHover && selectable.IsInteractable() && !Input.GetMouseButton(0))
            SoundManager.PlaySfx(hoverSFX);
    }
}
