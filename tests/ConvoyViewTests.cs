/*
 * Drives the convoy screens of a loaded game scene through their views and checks the convoy data
 * behind them. Each test loads a new game with StartGame, opens a screen from the RestView camp,
 * and runs frames so the screen's changes finish. It then calls the views' handlers directly
 * (OnPointerClick, onClick.Invoke, ChangePage), as player input would. Shown cards are found by
 * searching the scene for active card objects, and private view members are read through the
 * reflection helper Field. Results are compared against ConvoyHolder.Instance, the convoy state
 * that all the screens share.
 */
using System.Linq;
using NowhereProphet.Convoy;
using NowhereProphet.Convoy.Views;
using NowhereProphet.Travel.Views;
using NowhereProphet.Views;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace NowhereProphet.Tests
{
    // The convoy screens, opened from the camp as the player does in the game scene.
    public class ConvoyViewTests : EngineTestBase
    {
        /// <summary>
        /// Loads a new game through the base's LoadGameScene, which already runs its own frames,
        /// then returns the scene's first RestView as the camp the screens open from.
        /// </summary>
        static RestView StartGame()
        {
            LoadGameScene();
            return Object.FindObjectOfType<RestView>();
        }

        // The followers screen from the camp, its filter set to show the followers in the deck too (a new convoy's all are).
        static void OpenFollowersInDeck()
        {
            StartGame().OpenFollowers();
            // The screen needs frames to come up before its FollowerView can be found and given
            // the new filter.
            EngineHost.RunFrames(30);
            Object.FindObjectOfType<FollowerView>().FilterByCollectionState(true);
            EngineHost.RunFrames(60); // the page's change to the new filter
        }

        /// <summary>
        /// Cards inactive in the hierarchy, or whose follower UID is negative, are left out, so
        /// only filled and shown slots count; the order is whatever FindObjectsOfType returns, so
        /// callers sort or take any card.
        /// </summary>
        static CardFollowerViewInteractive[] ShownFollowerCards() =>
            Object.FindObjectsOfType<CardFollowerViewInteractive>().Where(v => v.gameObject.activeInHierarchy && v.GetFollowerUID() >= 0).ToArray();

        [Fact]
        public void TheFollowersScreenPagesThroughTheConvoysFollowers()
        {
            OpenFollowersInDeck();
            var followers = ConvoyHolder.Instance.GetLivingAndDeadFollowers();
            Assert.True(followers.Count > 6); // more than the scene's page of 3 x 2 cards
            var grid = Object.FindObjectOfType<PaginatedFollowerViewInteractive>();

            // The first page must show exactly six followers; after one page turn, the second
            // page's UIDs are appended to the same list.
            var seen = ShownFollowerCards().Select(v => v.GetFollowerUID()).ToList();
            Assert.Equal(6, seen.Count);
            // ChangePage returns true when the page turned; the test fails if the grid gives no
            // second page.
            Assert.True(grid.ChangePage(1));
            EngineHost.RunFrames(60);
            seen.AddRange(ShownFollowerCards().Select(v => v.GetFollowerUID()));

            // Sorted UID lists compare as sets that count duplicates: with 8 followers, page one
            // gives 6 and page two 2, and any missing or repeated UID makes the sequences differ.
            // Only two pages are read, so this holds for up to 12 followers.
            Assert.Equal(followers.Select(f => f.uid).OrderBy(u => u), seen.OrderBy(u => u));
        }

        [Fact]
        public void RenamingAFollowerThroughThePopupRenamesItInTheConvoy()
        {
            OpenFollowersInDeck();
            // Any shown card will do; its follower is looked up in the convoy so the change can be
            // checked on the model itself.
            CardFollowerViewInteractive card = ShownFollowerCards()[0];
            Follower follower = ConvoyHolder.Instance.GetFollowerByUID(card.GetFollowerUID());

            card.OnPointerEnter(null); // hovering shows the card's rename button
            // The first Button under the hovered card is clicked as the rename button; the popup
            // then needs frames to appear.
            card.GetComponentInChildren<Button>().onClick.Invoke();
            EngineHost.RunFrames(10);
            SimpleTextInputPopup popup = Object.FindObjectsOfType<SimpleTextInputPopup>().Single(p => p.name.EndsWith("(Clone)")); // the shown copy of the screen's popup
            // The popup opens with the follower's current name already filled in.
            Assert.Equal(follower.name, popup.GetTextInput());
            popup.SetInitialText("Nova"); // the player's typing
            popup.Confirm();
            EngineHost.RunFrames(30);

            // Confirming writes the new name onto the convoy's own Follower object and also marks
            // it as a favorite.
            Assert.Equal("Nova", follower.name);
            Assert.True(follower.isFavorite);
        }

        [Fact]
        public void TheCargoScreenListsTheConvoysCargo()
        {
            RestView camp = StartGame();
            // The new convoy's loadout must hold cargo, or there would be nothing to list.
            Assert.NotEmpty(ConvoyHolder.Instance.cargo);
            camp.OpenCargo();
            EngineHost.RunFrames(60);

            var grid = Object.FindObjectOfType<PaginatedCargoViewInteractive>();
            var shown = new System.Collections.Generic.List<Cargo>();
            while (true) // through the pages until they loop around
            {
                // Active cards with a linked Cargo are the current page's items; card slots with
                // no linked object are skipped.
                var page = Object.FindObjectsOfType<CargoCard>().Where(c => c.gameObject.activeInHierarchy && c.LinkedObject != null).Select(c => c.LinkedObject).ToList();
                // Any cargo already collected means the grid wrapped back to an earlier page, so
                // the walk stops; a grid that cannot turn (ChangePage false) stops it too.
                if (page.Any(shown.Contains)) break;
                shown.AddRange(page);
                if (!grid.ChangePage(1)) break;
                EngineHost.RunFrames(60);
            }

            // Both lists are sorted by hash code, so page order doesn't matter but each cargo item
            // must appear exactly once.
            Assert.Equal(ConvoyHolder.Instance.cargo.OrderBy(c => c.GetHashCode()), shown.OrderBy(c => c.GetHashCode()));
        }

        /// <summary>
        /// Reads a private instance field by name and casts it; for an unknown name GetField
        /// returns null and the call throws, so a renamed field fails the test here.
        /// </summary>
        static T Field<T>(object view, string name) =>
            (T)view.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(view);

        // Job: on the cargo screen a luxury is shared for hope; the next cargo chosen shows its details.
        [Fact]
        public void SharingALuxuryGivesHopeAndTheNextCargoIsSelected()
        {
            RestView camp = StartGame();
            ConvoyHolder convoy = ConvoyHolder.Instance;
            // A luxury made from the shipped Luxury_Idol template, worth 3, so the test knows
            // exactly how much hope sharing it should give.
            var idol = Resources.Load<NowhereProphet.AssetPrototypes.ValuableData>("Databases/ValuableData/Luxury_Idol");
            var luxury = new Valuable { value = 3, linkedTemplate = { Asset = idol } };
            convoy.AddCargo(luxury);
            // Hope starts at 1, so sharing the value-3 luxury should leave 1 + 3 = 4.
            convoy.Hope.Value = 1;
            camp.OpenCargo();
            EngineHost.RunFrames(60);

            CargoDetailsView details = SelectCargo(luxury);
            // The details view's private action button shares the selected luxury; frames let the
            // grid refresh without it.
            Field<Button>(details, "actionButton").onClick.Invoke();
            EngineHost.RunFrames(60);
            Assert.Equal(4, convoy.Hope.Value);
            Assert.DoesNotContain(luxury, convoy.cargo);

            // Any remaining shown card serves as the next cargo; clicking it must make it the
            // grid's selected card view.
            CargoCard next = ShownCargoCard(c => true);
            next.OnPointerClick(null);
            Assert.Same(next, Object.FindObjectOfType<PaginatedCargoViewInteractive>().GetCardView());
        }

        /// <summary>
        /// The cargo screen's private grid manager, looked up again on each access so it follows
        /// the CargoView currently in the scene.
        /// </summary>
        static CargoGridManager CargoGrid => Field<CargoGridManager>(Object.FindObjectOfType<CargoView>(), "cargoGrid");

        /// <summary>
        /// The first shown card whose linked cargo passes the match, or null when the current page
        /// holds none.
        /// </summary>
        static CargoCard ShownCargoCard(System.Func<Cargo, bool> match) =>
            CargoGrid.GetAllCargoCardViews().FirstOrDefault(c => c.gameObject.activeInHierarchy && c.LinkedObject != null && match(c.LinkedObject));

        // On the open cargo screen: the pages turned until the cargo's card shows, and the card clicked; its details.
        static CargoDetailsView SelectCargo(Cargo cargo)
        {
            // Allows at most one page turn per cargo item, enough to reach every page when each
            // page holds at least one item; if the card still isn't shown, the click below fails
            // on null.
            for (int page = 0; page < ConvoyHolder.Instance.cargo.Count && ShownCargoCard(c => c == cargo) == null; page++)
            {
                Object.FindObjectOfType<PaginatedCargoViewInteractive>().ChangePage(1);
                EngineHost.RunFrames(60);
            }
            ShownCargoCard(c => c == cargo).OnPointerClick(null);
            // The details view is read after the click, so it describes the cargo just selected.
            return Field<CargoDetailsView>(CargoGrid, "cargoDetails");
        }

        // Job: trashing a valuable on the cargo screen gives the convoy what the screen's offer shows.
        [Fact]
        public void TrashingAValuableGivesWhatTheCargoScreenOffers()
        {
            RestView camp = StartGame();
            ConvoyHolder convoy = ConvoyHolder.Instance;
            Valuable scrap = convoy.cargo.OfType<Valuable>().First(v => v.valuableType == Valuable.ValuableType.Trash); // the loadout's Trash_Scrap
            camp.OpenCargo();
            EngineHost.RunFrames(60);
            CargoDetailsView details = SelectCargo(scrap);
            // The offer is read before trashing; a hidden description counts as no offer (null).
            TextMeshProUGUI offer = Field<TextMeshProUGUI>(details, "valueDescription");
            string offered = offer.gameObject.activeSelf ? offer.text : null;
            int batteries = convoy.Batteries.Value;

            Field<Button>(details, "actionButton").OnPointerClick(new PointerEventData(EventSystem.current)); // a click: a button that is not interactable does nothing
            EngineHost.RunFrames(60);

            // The gain is formatted with the same LocaStrings call as a battery offer, so shown
            // and received must match. For example, an offer of 2 batteries passes only on a gain
            // of 2. When nothing was offered, the gain must be 0.
            int gained = convoy.Batteries.Value - batteries;
            Assert.Equal(offered, gained != 0 ? LocaStrings.GetNumIconForConvoyStatChange(ConvoyStat.Batteries, gained) : null);
        }

        // Job: the prophet screen's level-up: the player pays the batteries and learns a chosen talent; the prophet gains a level.
        [Fact]
        public void TheProphetLevelsUpWithTheChosenTalent()
        {
            StartGame().OpenProphet();
            EngineHost.RunFrames(30);
            Operator prophet = ConvoyHolder.Instance.prophet;
            // Experience is set exactly to the next level's threshold and batteries exactly to its
            // cost, so a level-up must spend the batteries down to 0.
            prophet.Experience.Value = Config.GetXpForLevel(prophet.Level.Value + 1);
            ConvoyHolder.Instance.Batteries.Value = Config.GetLevelUpBatteryCost(prophet.Level.Value + 1);
            // Level and leader-card count beforehand, to check that one of each is added.
            int level = prophet.Level.Value, cards = prophet.GetLeaderCards(0).Count;
            Object.FindObjectOfType<OperatorDetailsOverview>().ShowTalentSelection();
            EngineHost.RunFrames(30);
            var levelling = Object.FindObjectOfType<OperatorDetailsLevelling>();

            // Pressing level up brings out the talent options; the first active option is taken.
            Field<Button>(levelling, "btnLevelUp").onClick.Invoke();
            var talent = Field<TalentOptionButton[]>(Field<TalentOptionLayout>(levelling, "talentLayout"), "talentButtons").First(t => t.gameObject.activeSelf);
            var card = Field<NowhereProphet.Cards.CardViewButton>(talent, "cardButton");
            card.OnPointerClick(null); // turn over
            card.OnPointerClick(null); // select
            card.OnPointerClick(null); // accept

            Assert.Equal(level + 1, prophet.Level.Value);
            Assert.Equal(cards + 1, prophet.GetLeaderCards(0).Count);
            Assert.Equal(0, ConvoyHolder.Instance.Batteries.Value);
        }

        [Fact]
        public void TheProphetScreenShowsTheProphet()
        {
            StartGame().OpenProphet();
            EngineHost.RunFrames(30);

            Assert.True(Object.FindObjectOfType<OperatorDetailsOverview>().gameObject.activeInHierarchy);
            // The first TextMeshProUGUI under the stats view is read as the prophet's name label.
            Assert.Equal(ConvoyHolder.Instance.prophet.name, Object.FindObjectOfType<OperatorStatsView>().GetComponentInChildren<TextMeshProUGUI>().text);
        }
    }
}
