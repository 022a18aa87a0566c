/*
 * Menu screen showing every unlocked card in a paginated grid: the starting decks of unlocked
 * classes plus the follower cards of unlocked convoys, each card once. It also shows counts of
 * unlocked against all classes and convoys. The menu controller calls Init to hide the screen and
 * set up the grid. Each OnCreate rebuilds the card list, OnStartShow fades in from black, and
 * OnHidden calls the grid's DeInit.
 */
using System.Collections;
using System.Collections.Generic;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Convoy.Views;
using NowhereProphet.Progress;
using Nortevik.ScriptableObjectDatabase;
using TMPro;
using UnityEngine;

namespace NowhereProphet.Menu
{
    public class CollectionScreen : AbstractScreenController
    {
        [SerializeField] private PaginatedCardView cardGrid;
        [SerializeField] private TextMeshProUGUI numClasses;
        [SerializeField] private TextMeshProUGUI numConvoys;

        public void Init(MenuController controller)
        {
            // Starts hidden; the base OnCreate activates the screen when it is shown.
            gameObject.SetActive(false);

            cardGrid.Init();
        }

        public override void OnCreate(ScreenParams screenParams)
        {
            base.OnCreate(screenParams);

            MenuBackgroundView.Show(true);

            UpdateView();
        }

        public override IEnumerator OnStartShow(ScreenParams screenParams, AnimationParams animParams)
        {
            ScreenManager.TriggerFadeFromBlack();
            // Holds the show step for 0.3 s while the fade from black runs.
            yield return new WaitForSeconds(0.3f);
        }

        public override void OnHidden(ScreenParams screenParams)
        {
            base.OnHidden(screenParams);
            cardGrid.DeInit();
        }

        private void UpdateView()
        {
            List<LoadoutClassData> classes = GameProgress.GetUnlockedClasses();
            List<LoadoutConvoyData> convoys = GameProgress.GetUnlockedConvoys();

            // Shows unlocked against all entries in the game database, for example "2 / 5".
            numClasses.text = classes.Count + " / " + DatabaseFactory.Instance.GetForGame<LoadoutClassDatabase>().GetAll().Count;
            numConvoys.text = convoys.Count + " / " + DatabaseFactory.Instance.GetForGame<LoadoutConvoyDatabase>().GetAll().Count;

            // Class deck cards come first, then convoy follower cards, each group in the order of
            // the unlocked lists.
            List<Card> cards = new List<Card>();
            for (int i = 0; i < classes.Count; i++) {
                AddCards(cards, classes[i].leader.startingDeck);
            }
            for (int i = 0; i < convoys.Count; i++) {
                AddCards(cards, convoys[i].GetFollowerCards());
            }

            cardGrid.SetData(cards.ToArray());
            cardGrid.UpdateView();
        }

        private void AddCards(List<Card> cards, Card[] toAdd)
        {
            for (int i = 0; i < toAdd.Length; i++) {
                // Skips null entries and keeps only the first copy of a card, so a card found in
                // two decks, or twice in one deck, shows once.
                if (toAdd[i] != null && !cards.Contains(toAdd[i])) {
                    cards.Add(toAdd[i]);
                }
            }
        }
    }
}
