/*
 * Fills the class page of the loadout selection from the selected entry. It shows the localized
 * name and description of the leader's operator class, its portrait, and the leader's starting
 * deck as a mini card list. LastUsedKey gives the base select screen the key "lastUsedClass".
 */
using System.Collections.Generic;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Convoy.Views;
using Nortevik.Localization;
using TMPro;
using UnityEngine;

namespace NowhereProphet.Menu
{
    public class LoadoutClassScreen : LoadoutSelectScreen<LoadoutClassData, LoadoutClassDatabase>
    {
        [SerializeField] private TextMeshProUGUI className;
        [SerializeField] private TextMeshProUGUI classDescription;
        [SerializeField] private LoadoutClassOperatorView classPog;
        [SerializeField] private ConflictCardMiniListView classCardList;

        protected override string LastUsedKey => "lastUsedClass";

        protected override void ShowSelected()
        {
            OperatorClass opsClass = selected.leader.opsClass;

            className.text = Localizer.Get(opsClass.className);
            classDescription.text = Localizer.Get(opsClass.description);
            classPog.SetOperatorClass(opsClass);
            // Copies the deck array into a new list for ShowDeck.
            classCardList.ShowDeck(new List<Card>(selected.leader.startingDeck));
        }
    }
}
