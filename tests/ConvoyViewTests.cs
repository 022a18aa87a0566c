using System.Linq;
using NowhereProphet.Convoy;
using NowhereProphet.Convoy.Views;
using NowhereProphet.Travel.Views;
using NowhereProphet.Views;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace NowhereProphet.Tests
{
    // The convoy screens, opened from the camp as the player does in the game scene.
    public class ConvoyViewTests : EngineTestBase
    {
        static RestView StartGame()
        {
            Program.RegisterScenes();
            PlayerPrefs.SetInt("helpDisabled", 1);
            DataTransfer.Set("loadGame", false);
            SceneManager.LoadScene(2);
            EngineHost.RunFrames(120);
            return Object.FindObjectOfType<RestView>();
        }

        // The followers screen from the camp, its filter set to show the followers in the deck too (a new convoy's all are).
        static void OpenFollowersInDeck()
        {
            StartGame().OpenFollowers();
            EngineHost.RunFrames(30);
            Object.FindObjectOfType<FollowerView>().FilterByCollectionState(true);
            EngineHost.RunFrames(60); // the page's change to the new filter
        }

        static CardFollowerViewInteractive[] ShownFollowerCards() =>
            Object.FindObjectsOfType<CardFollowerViewInteractive>().Where(v => v.gameObject.activeInHierarchy && v.GetFollowerUID() >= 0).ToArray();

        [Fact]
        public void TheFollowersScreenPagesThroughTheConvoysFollowers()
        {
            OpenFollowersInDeck();
            var followers = ConvoyHolder.Instance.GetLivingAndDeadFollowers();
            Assert.True(followers.Count > 6); // more than the scene's page of 3 x 2 cards
            var grid = Object.FindObjectOfType<PaginatedFollowerViewInteractive>();

            var seen = ShownFollowerCards().Select(v => v.GetFollowerUID()).ToList();
            Assert.Equal(6, seen.Count);
            Assert.True(grid.ChangePage(1));
            EngineHost.RunFrames(60);
            seen.AddRange(ShownFollowerCards().Select(v => v.GetFollowerUID()));

            Assert.Equal(followers.Select(f => f.uid).OrderBy(u => u), seen.OrderBy(u => u));
        }

        [Fact]
        public void RenamingAFollowerThroughThePopupRenamesItInTheConvoy()
        {
            OpenFollowersInDeck();
            CardFollowerViewInteractive card = ShownFollowerCards()[0];
            Follower follower = ConvoyHolder.Instance.GetFollowerByUID(card.GetFollowerUID());

            card.OnPointerEnter(null); // hovering shows the card's rename button
            card.GetComponentInChildren<Button>().onClick.Invoke();
            EngineHost.RunFrames(10);
            SimpleTextInputPopup popup = Object.FindObjectsOfType<SimpleTextInputPopup>().Single(p => p.name.EndsWith("(Clone)")); // the shown copy of the screen's popup
            Assert.Equal(follower.name, popup.GetTextInput());
            popup.SetInitialText("Nova"); // the player's typing
            popup.Confirm();
            EngineHost.RunFrames(30);

            Assert.Equal("Nova", follower.name);
            Assert.True(follower.isFavorite);
        }

        [Fact]
        public void TheCargoScreenListsTheConvoysCargo()
        {
            RestView camp = StartGame();
            Assert.NotEmpty(ConvoyHolder.Instance.cargo);
            camp.OpenCargo();
            EngineHost.RunFrames(60);

            var grid = Object.FindObjectOfType<PaginatedCargoViewInteractive>();
            var shown = new System.Collections.Generic.List<Cargo>();
            while (true) // through the pages until they loop around
            {
                var page = Object.FindObjectsOfType<CargoCard>().Where(c => c.gameObject.activeInHierarchy && c.LinkedObject != null).Select(c => c.LinkedObject).ToList();
                if (page.Any(shown.Contains)) break;
                shown.AddRange(page);
                if (!grid.ChangePage(1)) break;
                EngineHost.RunFrames(60);
            }

            Assert.Equal(ConvoyHolder.Instance.cargo.OrderBy(c => c.GetHashCode()), shown.OrderBy(c => c.GetHashCode()));
        }

        [Fact]
        public void TheProphetScreenShowsTheProphet()
        {
            StartGame().OpenProphet();
            EngineHost.RunFrames(30);

            Assert.True(Object.FindObjectOfType<OperatorDetailsOverview>().gameObject.activeInHierarchy);
            Assert.Equal(ConvoyHolder.Instance.prophet.name, Object.FindObjectOfType<OperatorStatsView>().GetComponentInChildren<TextMeshProUGUI>().text);
        }
    }
}
