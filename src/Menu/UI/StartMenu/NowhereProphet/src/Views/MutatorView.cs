/*
 * Shows one Mutator through whichever optional parts are assigned: name text, description text,
 * icon and tooltip. Name and description are looked up only when some assigned part needs them.
 * SetMutator also activates the object; Hide deactivates it.
 */
namespace NowhereProphet.Views
{
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public class MutatorView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI mutName;
        [SerializeField] private TextMeshProUGUI mutDesc;
        [SerializeField] private Image icon;
        [SerializeField] private TooltipTrigger tooltip;

        public void SetMutator(Mutator mut)
        {
            // The tooltip shows both name and description, so an assigned tooltip alone triggers
            // both lookups.
            bool hasName = (mutName != null) || (tooltip != null);
            bool hasDesc = (mutDesc != null) || (tooltip != null);

            string name = hasName ? LocaStrings.GetMutatorName(mut) : null;
            string desc = hasDesc ? LocaStrings.GetMutatorDescription(mut) : null;

            if (mutName != null)
                mutName.text = name;

            if (mutDesc != null)
                mutDesc.text = desc;

            if (icon != null)
                icon.sprite = SpriteDirectory.GetSpriteForMutator(mut);

            if (tooltip != null)
                tooltip.text = "<b>" + name + "</b>\n" + desc;

            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
