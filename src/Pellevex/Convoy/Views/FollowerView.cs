/*
 * Screen for managing the convoy's followers. It holds a paginated grid of living and dead
 * followers with filter toggles and a filter popup, a mini list of the current convoy deck, and a
 * rename popup. Clicking a grid card buries a dead follower or toggles a living one in or out of
 * the deck. Clicking a mini card takes that follower out of the deck. Both paths refresh the deck
 * through UpdateDeck, which also stores currentDeckSize for the size check. Init wires the events,
 * OnCreate fills the views, and OnHidden clears every follower's isNew flag.
 */
using NowhereProphet.Conflict;
using NowhereProphet.Progress;
using NowhereProphet.Travel.Views;
using NowhereProphet.Views;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.Convoy.Views {

    public class FollowerView : AbstractScreenController {

        [Space]
        [Header("Card Grid")]

        [SerializeField]
        PaginatedFollowerViewInteractive paginatedCards;
        [SerializeField]
        Toggle[] filterHexToggles;
        [SerializeField]
        FollowerFilterPopup followerFilterPopup;

        [Header("Filter")]
        [SerializeField]
        Image iconFilterCollection;
        [SerializeField]
        Image iconFilterDeck;
        [SerializeField]
        Image iconFilterNormal;
        [SerializeField]
        Image iconFilterFavorites;


        [Header("Deck")]
        [SerializeField]
        TextMeshProUGUI deckHeader;
        [SerializeField]
        ConflictCardMiniListViewClickable miniCardView;

        [Header("Renaming")]
        [SerializeField]
        SimpleTextInputPopup renamePopupPrefab;
        SimpleTextInputPopup popup;

        CardFollowerViewInteractive renameFollowerView;
        Follower renameFollower;
        int currentDeckSize;

        public void Init() {
            paginatedCards.Init();

            paginatedCards.onCardClicked += HandleOnFollowerClicked;
            paginatedCards.onCardRenameClicked += ShowRenamePopup;

            miniCardView.onCardClicked += HandleOnMiniFollowerClicked;

            gameObject.SetActive( false );
        }

        public override void OnCreate( ScreenParams screenParams ) {
            CampBackgroundView.Show( true );
            UpdateView();
            base.OnCreate( screenParams );
        }

        public override void OnShown( ScreenParams screenParams ) {
            base.OnShown( screenParams );
            ShowHelp();
        }

        /// <summary>
        /// Always asks for follower_basics, plus the wounds and blessed entries when such followers
        /// exist. follower_noaction is added only when basics is unseen, neither other entry was
        /// added and no follower is new. Example: a first visit with only healthy, unblessed, old
        /// followers yields follower_basics and follower_noaction.
        /// </summary>
        void ShowHelp() {
            var helpIds = new System.Collections.Generic.List<string>( 2 );
            helpIds.Add( "follower_basics" );
            if ( ConvoyHolder.Instance.HasWoundedFollowers() ) helpIds.Add( "follower_wounds" );
            if ( ConvoyHolder.Instance.HasBlessedFollowers() ) helpIds.Add( "follower_blessed" );
            if ( !TutorialManager.HasSeenTutorial( "follower_basics" ) && helpIds.Count == 1 && !ConvoyHolder.Instance.HasNewFollower() ) helpIds.Add( "follower_noaction" );
            TutorialManager.ShowHelp( helpIds.ToArray() );
        }

        public override void OnHidden( ScreenParams screenParams ) {
            base.OnHidden( screenParams );
            // Stops the grid, then clears isNew on every follower, so new markers last only until
            // the screen is left.
            paginatedCards.DeInit();
            var followers = ConvoyHolder.Instance.GetFollowers();
            for ( int i = 0; i < followers.Count; i++ ) {
                followers[i].isNew = false;
            }
        }

        #region Filter / Sort

        /// <summary>
        /// Sets showValaubleLuxury straight to the given state, whereas FilterByFavoriteState flips
        /// it.
        /// </summary>
        public void FilterInDeck( bool showCards ) {
            var filter = paginatedCards.GetFilter();
            filter.showValaubleLuxury = showCards;
            paginatedCards.SetFilter( filter, null );
        }

        public void FilterStringChanged( string text ) {
            Debug.Log( "Filtering names " + text );
            var filter = paginatedCards.GetFilter();
            // Empty input clears the text filter by storing null.
            filter.filterText = string.IsNullOrEmpty( text ) ? null : text;
            paginatedCards.SetFilter( filter, null );
        }

        /// <summary>
        /// Flips showKnownCards when inDeck is true, and showUnknownCards otherwise. If that leaves
        /// both off, the other flag is turned on instead. Example: with known on and unknown off, a
        /// call with inDeck true ends with known off and unknown on, so at least one stays shown.
        /// </summary>
        public void FilterByCollectionState( bool inDeck ) {
            var filter = paginatedCards.GetFilter();

            if ( inDeck ) {
                filter.showKnownCards = !filter.showKnownCards;
            }
            else {
                filter.showUnknownCards = !filter.showUnknownCards;
            }
            //If we end up with not card types we must toggle both either on or off?
            if ( !filter.showUnknownCards && !filter.showKnownCards ) {
                filter.showKnownCards = !inDeck;
                filter.showUnknownCards = inDeck;
            }
            UpdateFilterVisuals( filter );
            paginatedCards.SetFilter( filter, null );
        }

        /// <summary>
        /// Same rule as FilterByCollectionState, applied to the luxury and trash flags. favorite
        /// flips showValaubleLuxury, otherwise showValuableTrash flips, and turning off the last
        /// one turns the other on.
        /// </summary>
        public void FilterByFavoriteState( bool favorite ) {
            var filter = paginatedCards.GetFilter();

            if ( favorite ) {
                filter.showValaubleLuxury = !filter.showValaubleLuxury;
            } else {
                filter.showValuableTrash = !filter.showValuableTrash;
            }
            //If we end up with not card types we must toggle both either on or off?
            if ( !filter.showValuableTrash && !filter.showValaubleLuxury ) {
                filter.showValaubleLuxury = !favorite;
                filter.showValuableTrash = favorite;
            }
            UpdateFilterVisuals( filter );
            paginatedCards.SetFilter( filter, null );
        }

        public void ShowFilterPopup() {
            // This local popup is separate from the rename popup field.
            var popup = Instantiate( followerFilterPopup );

            // Seeded with the grid's current filter and sort, so the popup starts from the active
            // settings.
            popup.Init( paginatedCards.GetFilter(), paginatedCards.GetSortType() );
            popup.onFilterConfirmed += HandleOnFilterConfirmed;
            ScreenManager.TriggerShowOverlay( popup );
        }

        /// <summary>
        /// Applies both the filter and the sort chosen in the popup, then recolors the filter
        /// icons.
        /// </summary>
        void HandleOnFilterConfirmed( CardFilter filter, CardSortType sorting ) {
            paginatedCards.SetFilter( filter, sorting );
            UpdateFilterVisuals( filter );
        }

        #endregion

        #region Deck Selection

        /// <summary>
        /// Click on card in The convoy Deck
        /// </summary>
        /// <param name="cardView"></param>
        void HandleOnFollowerClicked( CardFollowerViewInteractive cardView ) {
            // Dead followers are buried rather than toggled; living ones flip their deck state.
            Follower follower = ConvoyHolder.Instance.GetFollowerByUID( cardView.GetFollowerUID(), true );
            if ( follower == null ) {
                return;
            }
            //Dead followers can be sacrificed to the gods, for adittional hope.
            if ( !follower.isAlive ) {
                BuryFollower( follower, cardView );
                //update after a frame
                paginatedCards.UpdateCurrentPageWithAnim();
                return;
            }
            else {
                //Check if we have max number of followers in the convoy
                if ( !follower.isInDeck && currentDeckSize == Config.GetMaxConvoyDeckSize() ) {
                    ScreenManager.ShowMessage( LocaStrings.messageDeckMaxConvoySizeReached );
                    return;
                }
            }

            //Mark follower as no longer new
            follower.isNew = false;
            //Apply the card change in the convoy
            follower.isInDeck = !follower.isInDeck;
            //Update cardview visuals
            cardView.ShowAsNew( false );
            cardView.ShowAsInDeck( follower.isInDeck, !follower.isAlive );
            //trigger transition animation
            cardView.TriggerDeckAnim( follower.isInDeck );

            // Refreshes the mini deck and currentDeckSize, so the next click sees the new count.
            UpdateDeck();

            //depending on the view settings, we must remove from the view, or keep it.
            if ( !paginatedCards.GetFilter().showKnownCards ) {
                // With showKnownCards off in the grid filter, the toggled card is hidden and the
                // page is laid out again.
                cardView.gameObject.SetActive( false );
                paginatedCards.UpdateCurrentPageWithAnim();
            }
        }

        /// <summary>
        /// Marks the follower discarded and grants a reward, checked in this order. A beast gives 2
        /// Food and a drone 2 Batteries. Any other follower gives 2 Food when the CANNIBAL event
        /// flag is set, and 1 Hope otherwise. A beast thus yields Food even without the flag.
        /// </summary>
        void BuryFollower( Follower follower, CardFollowerViewInteractive cardView ) {
            follower.isDiscarded = true;
            cardView.TriggerDeathAnim();
            if ( follower.IsBeast() ) {
                ConvoyHolder.Instance.Food.Value += 2;
            }
            else if ( follower.IsDrone() ) {
                ConvoyHolder.Instance.Batteries.Value += 2;
            }
            else if ( ConvoyHolder.Instance.HasEventFlag( "CANNIBAL" ) ) {
                ConvoyHolder.Instance.Food.Value += 2;
            }
            else {
                ConvoyHolder.Instance.Hope.Value += 1;
            }
        }

        /// <summary>
        /// Takes the matching follower out of the deck, then rebuilds both the deck and the grid
        /// through UpdateView.
        /// </summary>
        void HandleOnMiniFollowerClicked( ConflictCardMiniView miniView ) {
            var follower = GetFollowerMatchingMiniView( miniView );
            if ( follower == null ) {
                return;
            }
            follower.isInDeck = false;
            SpawnDeckMiniAnim( miniView.transform );
            UpdateView();
        }

        /// <summary>
        /// Searches only followers in the deck, matching card asset and wound count, and returns
        /// the first hit. Followers that share both therefore count as the same mini card. Returns
        /// null when none match.
        /// </summary>
        Follower GetFollowerMatchingMiniView( ConflictCardMiniView miniView ) {
            var confoyFollowers = ConvoyHolder.Instance.GetFollowers();
            for ( int i = 0; i < confoyFollowers.Count; i++ ) {
                if ( !confoyFollowers[i].isInDeck ) continue;
                if ( confoyFollowers[i].wounds == miniView.LinkedObject.wounds && confoyFollowers[i].cardLink.Asset == miniView.LinkedObject.card ) {
                    return confoyFollowers[i];
                }
            }
            return null;
        }

        void SpawnDeckMiniAnim( Transform miniView ) {
            var miniFX = PrefabPoolManager.Get( "FX/TravelFX/FXCardMiniPullFromDeck" );
            // The pool can return nothing, and then no effect plays.
            if ( miniFX != null ) {
                // Parented under the mini list but placed at the clicked view's world position.
                miniFX.transform.SetParent( miniCardView.transform );
                miniFX.transform.localScale = Vector3.one;
                miniFX.transform.position = miniView.position;
                miniFX.gameObject.SetActive( true );
            }
        }

        #endregion

        #region Rename

        void ShowRenamePopup( CardFollowerViewInteractive followerView ) {
            var follower = ConvoyHolder.Instance.GetFollowerByUID( followerView.GetFollowerUID() );
            if ( follower == null ) {
                return;
            }

            // Kept for the confirm and close handlers, which run later when the popup reports
            // back.
            renameFollower = follower;
            renameFollowerView = followerView;
            popup = Instantiate( renamePopupPrefab );
            // Empty text may be confirmed; HandleOnNameConfirmed then replaces it with a generated
            // name.
            popup.canConfirmEmptyText = true;
            ScreenManager.TriggerShowOverlay( popup );

            popup.SetHeader( LocaStrings.followerRenameHeader );
            popup.SetDescription( LocaStrings.followerRenameDescription );
            popup.SetInitialText( follower.name );
            popup.SetMaxChars( 16 );
            popup.SetContentType( TMP_InputField.ContentType.Standard );
            popup.SetPlaceholderText( LocaStrings.followerRenamePlaceholder );
            popup.SetButtonText( LocaStrings.followerRenameConfirm, LocaStrings.cancel );

            // Both handlers are removed again in HandleOnRenamePopupClosed.
            popup.onPopupConfirmed += HandleOnNameConfirmed;
            popup.onPopupClosed += HandleOnRenamePopupClosed;
        }

        void HandleOnNameConfirmed() {
            //Reset if name is empty
            string newName = popup.GetTextInput();
            // Input of only whitespace counts as empty. Example: "  " trims to length 0 and gets a
            // generated name.
            newName = newName.Trim();
            bool useRandomName = newName.Length == 0;

            if ( useRandomName ) {
                newName = NameGenerator.GetShameName( renameFollower.cardLink.Asset.cardTag );
            }

            // Nothing changes when the name stays the same. A typed name marks the follower as
            // favorite and unlocks the rename achievement. A generated name clears favorite and
            // unlocks nothing.
            if ( renameFollower.name != newName ) {
                renameFollower.name = newName;
                renameFollower.isFavorite = !useRandomName;
                renameFollowerView.UpdateFollowerName( renameFollower );
                if ( !useRandomName ) GameAchievements.UnlockAchievement( "follower_rename" );
            }
        }

        void HandleOnRenamePopupClosed() {
            popup.onPopupConfirmed -= HandleOnNameConfirmed;
            popup.onPopupClosed -= HandleOnRenamePopupClosed;

            // Sends the card view a pointer exit with no event data before the references are
            // dropped.
            renameFollowerView.OnPointerExit( null );
            popup = null;
            renameFollower = null;
            renameFollowerView = null;
        }
        #endregion

        #region Update Views

        void UpdateView() {
            UpdateDeck();
            //we sort in the pagination script.
            paginatedCards.SetData( ConvoyHolder.Instance.GetLivingAndDeadFollowers().ToArray() );
            paginatedCards.UpdateView();
            UpdateFilterVisuals( paginatedCards.GetFilter() );
        }

        void UpdateDeck() {
            var cards = ConvoyHolder.Instance.GetConvoyCards( Conflict.Side.Player );
            // The deck size is the count of player-side convoy cards, which
            // HandleOnFollowerClicked compares with the maximum.
            currentDeckSize = cards.Count;
            miniCardView.ShowDeck( cards );
            // The header reads as the convoyDeck label followed by, for example, "(7 / 12)" for 7
            // cards out of a 12-card maximum.
            deckHeader.text = LocaStrings.convoyDeck + " (" + currentDeckSize + " / " + Config.GetMaxConvoyDeckSize() + ")";
        }

        void UpdateFilterVisuals( CardFilter filter ) {
            // Each icon shows focusedColor when its flag is on and cardCostDisabled when it is
            // off.
            iconFilterCollection.color = filter.showUnknownCards ? Config.focusedColor : Config.cardCostDisabled;
            iconFilterDeck.color = filter.showKnownCards ? Config.focusedColor : Config.cardCostDisabled;
            iconFilterNormal.color = filter.showValuableTrash ? Config.focusedColor : Config.cardCostDisabled;
            iconFilterFavorites.color = filter.showValaubleLuxury ? Config.focusedColor : Config.cardCostDisabled;
        }
        #endregion
    }
}
