/*
 * Lets the player cycle through every GameMode value, showing the name, description, image and
 * page position of the selected one, and starts a run with the chosen mode and difficulty. Init
 * must run first: it loads the unlocked modes and saved choices, computes the daily challenge
 * countdown and mutators, and wires the buttons. Paging goes through ShiftMode, which saves the
 * new mode and runs an animated transition. That transition sets isBusy, so further paging and
 * Continue are ignored until it ends. Continue hands mode, mutators and difficulty to DataTransfer
 * and asks the MenuController for the loadout screen, while Update ticks the countdown shown for
 * the daily challenge.
 */
using NowhereProphet.Convoy;
using NowhereProphet.Convoy.Views;
using NowhereProphet.Progress;
using NowhereProphet.Views;
using Nortevik.Localization;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.Menu
{
	public class GameModeSelectScreen : AbstractScreenController, IInputResponder
	{
		MenuController controller;

		[Header( "Base Infos" )]
		[SerializeField] TextMeshProUGUI modeName;
		[SerializeField] TextMeshProUGUI modeDescription;
		[SerializeField] Image          modeImage;
		[SerializeField] Button         btnPrevMode;
		[SerializeField] Button         btnNextMode;
		[SerializeField] Button         btnContinue;
		[SerializeField] TextMeshProUGUI btnContinueText;
		[SerializeField] Sprite[]       gameModeImgs;

		[Header( "Pagination" )]
		[SerializeField] PaginatedViewAnimator pageAnimator;
		[SerializeField] PaginatedPageCount    pageCounter;

		[Header( "Daily Challenge" )]
		[SerializeField] GameObject mutatorParent;
		[SerializeField] MutatorView[] mutatorViews;
		[SerializeField] TextMeshProUGUI timeRemainingText;

		[Header( "Game Settings" )]
		[SerializeField] GameObject difficultyParent;
		[SerializeField] Button[]   difficultyBtns;
		[SerializeField] TextMeshProUGUI difficultyDesc;

		/// <summary>
		/// Can hold a locked mode; the view then disables the continue button instead of hiding the
		/// page.
		/// </summary>
		GameMode              gameMode;
		GameMode[]            allModes;
		/// <summary>
		/// Filled in Init from GameProgress and searched by IsModeUnlocked.
		/// </summary>
		List<GameMode> availableModes;
		Difficulty       difficulty;
		Mutator[]       mutators;

		/// <summary>
		/// Countdown to the next midnight as measured in InitTimedValues; timeInitOffset is the
		/// unscaled time of that measurement, so Update derives the current remainder from elapsed
		/// time without reading the date again.
		/// </summary>
		TimeSpan timeRemainingOnInit;
		TimeSpan timeRemainingNow;
		float    timeInitOffset;
		/// <summary>
		/// True while a page transition runs; ShiftMode and Continue return early while it is set.
		/// </summary>
		bool     isBusy;

		string timeRemainingLoca;

		public void Init( MenuController controller )
		{
			this.controller = controller;

			gameObject.SetActive( false );

			InitValues();
			InitTimedValues();

			btnPrevMode.onClick.AddListener( () => PrevMode() );
			btnNextMode.onClick.AddListener( () => NextMode() );
			btnContinue.onClick.AddListener( () => Continue() );

			pageAnimator.Init();
		}

		public override void OnCreate( ScreenParams screenParams )
		{
			base.OnCreate( screenParams );
			UpdateView();

			timeRemainingLoca = Localizer.Get( "MENU_GAMEMODE_TIME_REMAINING" );
			MenuBackgroundView.Show( true );
		}

		public override IEnumerator OnStartShow(
			ScreenParams screenParams,
			AnimationParams animParams )
		{
			ScreenManager.TriggerFadeFromBlack();
			yield return new WaitForSeconds( 0.3f );
		}

		#region Init

		private void InitValues()
		{
			allModes       = ( GameMode[] ) Enum.GetValues( typeof( GameMode ) );
			availableModes = GameProgress.GetUnlockedGameModes();

			// The saved mode is restored only when more than one mode is unlocked; with a single
			// unlocked mode the screen always opens on Campaign.
			if( availableModes.Count > 1 && PlayerPrefs.HasKey( "lastUsedGameMode" ) )
				gameMode = ( GameMode ) PlayerPrefs.GetInt( "lastUsedGameMode" );
			else
				gameMode = GameMode.Campaign;

			if( PlayerPrefs.HasKey( "lastUsedDifficulty" ) )
				difficulty = ( Difficulty ) PlayerPrefs.GetInt( "lastUsedDifficulty" );
			else
				difficulty = Difficulty.Easy;

			// Called with the loaded value so the description text, the button states and the
			// saved preference all match before the screen is first shown.
			SetDifficulty( difficulty );
		}

		private void InitTimedValues()
		{
			DateTime today   = TimeCheck.GetToday();
			DateTime nextDay = today.AddDays( 1 );
			// Drops the time of day, giving midnight at the start of tomorrow; e.g. today at
			// 21:30:00 leaves 2:30:00 remaining.
			nextDay = new DateTime( nextDay.Year, nextDay.Month, nextDay.Day );

			timeRemainingOnInit   = nextDay.Subtract( today );
			timeRemainingNow      = timeRemainingOnInit;
			timeInitOffset        = Time.unscaledTime;

			// The daily seed from Config selects the mutator set shown for the challenge.
			SetMutators( Config.DailyRandomSeed() );
		}

		private void SetMutators( int seed )
		{
			MutatorProvider provider = new MutatorProvider();
			mutators = provider.GetMutators( seed );
		}

		#endregion
		#region View

		private void UpdateView()
		{
			modeName.text = LocaStrings.GetGameMode( gameMode );
			modeDescription.text = LocaStrings.GetGameModeDescription( gameMode );
			modeImage.sprite = GetImage( gameMode );

			// Locked modes hide every extra panel and show a disabled continue button; only the
			// daily challenge shows mutators and the countdown.
			if( !IsModeUnlocked( gameMode ) )
			{
				ShowMutators( null );
				ShowDifficulty( false );
				ShowTimeRemaining( false );
				ShowButtonAsUnlocked( false );
			}
			else if( gameMode == GameMode.DailyChallenge )
			{
				ShowMutators( mutators );
				ShowDifficulty( true );
				ShowTimeRemaining( true );
				ShowButtonAsUnlocked( true );
			}
			else
			{
				ShowMutators( null );
				ShowDifficulty( true );
				ShowTimeRemaining( false );
				ShowButtonAsUnlocked( true );
			}

			// The page count covers all modes, not just the unlocked ones.
			pageCounter.ShowPage(
				GetIndexOfGameMode( gameMode ),
				allModes.Length
			);
		}

		Sprite GetImage( GameMode mode )
		{
			// The enum's numeric value indexes gameModeImgs, so the sprite array order must follow
			// the enum; a missing entry yields no sprite rather than an exception.
			int index = ( int ) mode;
			if( index < 0 || index >= gameModeImgs.Length )
				return null;

			return gameModeImgs[index];
		}

		void ShowButtonAsUnlocked( bool isUnlocked )
		{
			btnContinue.interactable = isUnlocked;
			btnContinueText.text = isUnlocked ? Localizer.Get( "ITEM_ACTION_SELECT" ) : Localizer.Get( "BUTTON_NOTUNLOCKED" );
		}

		private void ShowMutators( Mutator[] muts )
		{
			// Null hides the panel; otherwise the panel is filled from the mutators field.
			mutatorParent.gameObject.SetActive( muts != null );
			if( muts == null )
				return;

			if( mutators != null )
			{
				// Loops over the longer of the two arrays: views past the mutator count are hidden
				// and mutators past the view count are left out. Example: 3 views and 2 mutators
				// fill views 0 and 1 and hide view 2.
				int displayLen = Mathf.Max( mutatorViews.Length, mutators.Length );
				for( int i = 0; i < displayLen; i++ )
				{
					if( i < mutators.Length )
					{
						if( i >= mutatorViews.Length )
						{
							// for now ignore mutators out of ui range
							continue;
						}

						mutatorViews[i].SetMutator( mutators[i] );
					}
					else
					{
						mutatorViews[i].Hide();
					}
				}
			}
		}

		private void ShowDifficulty( bool show )
		{
			difficultyParent.gameObject.SetActive( show );
		}

		private void ShowTimeRemaining( bool show )
		{
			timeRemainingText.gameObject.SetActive( show );
		}

		private void Update()
		{
			// Once the countdown has reached zero it is no longer recomputed until InitTimedValues
			// resets it.
			if( timeRemainingNow.Ticks <= 0 )
				return;

			// Elapsed unscaled time, rounded to whole seconds, is subtracted from the initial
			// remainder, so a changed timeScale does not affect the countdown.
			timeRemainingNow = timeRemainingOnInit.Subtract(
				new TimeSpan( 0, 0, Mathf.RoundToInt( Time.unscaledTime - timeInitOffset ) )
			);

			// The remainder keeps being tracked while the text is hidden, because Continue checks
			// it for the daily challenge.
			if( !timeRemainingText.gameObject.activeSelf )
				return;

			if( timeRemainingNow.Ticks > 0 )
			{
				// Days are folded into hours; e.g. 1 day 2 h 5 min 7 s is shown as "26:05:07"
				// after the localized label.
				timeRemainingText.text = string.Format(
					"{0}: {1}:{2:00}:{3:00}",
					timeRemainingLoca,
					timeRemainingNow.Days * 24 + timeRemainingNow.Hours,
					timeRemainingNow.Minutes,
					timeRemainingNow.Seconds
				);
			}
			else
			{
				timeRemainingText.text = string.Format(
					"{0}: {1}",
					timeRemainingLoca,
					Localizer.Get( "MENU_GAMEMODE_TIME_EXPIRED" )
				);
			}
		}
		#endregion
		#region Screen Logic
		private void UpdateViewWithAnim(
			PaginatedViewAnimator.Direction hideTransition,
			PaginatedViewAnimator.Direction showTransition
		)
		{
			// Coroutines cannot start on an inactive object, so the view is refreshed immediately
			// instead.
			if( gameObject.activeInHierarchy )
			{
				StopAllCoroutines();
				StartCoroutine( DoPageTransition( hideTransition, showTransition ) );
			}
			else
			{
				UpdateView();
			}
		}

		private IEnumerator DoPageTransition(
			PaginatedViewAnimator.Direction hideTransition,
			PaginatedViewAnimator.Direction showTransition
		)
		{
			// The hide animation gets 0.3 s before the content is swapped and the show animation
			// another 0.3 s; input stays locked for the whole 0.6 s.
			isBusy = true;

			pageAnimator.StartHideAnim( hideTransition );
			yield return new WaitForSeconds( 0.3f );

			UpdateView();
			pageAnimator.StartShowAnim( showTransition );
			yield return new WaitForSeconds( 0.3f );

			isBusy = false;
		}

		void PrevMode()
		{
			ShiftMode( false );
		}
		void NextMode()
		{
			ShiftMode( true );
		}

		void ShiftMode( bool up )
		{
			// Returns during a transition, and also when the current mode is not found in
			// allModes.
			if( allModes.Length == 0 || isBusy )
				return;

			GameMode newMode = GameMode.Campaign;
			int      i       = GetIndexOfGameMode( gameMode );

			if( i < 0 )
			{
				return;
			}

			// Wraps at both ends; with three modes, going up from index 2 lands on 0 and going
			// down from index 0 lands on 2.
			if( up )
			{
				if( i + 1 < allModes.Length )
					newMode = allModes[i + 1];
				else
					newMode = allModes[0];
			}
			else
			{
				if( i - 1 >= 0 )
					newMode = allModes[i - 1];
				else
					newMode = allModes[allModes.Length - 1];
			}

			SetGameMode( newMode );

			// Going forward hides the old page to the left and brings the new one in from the
			// right; going back mirrors this.
			if( up )
				UpdateViewWithAnim( PaginatedViewAnimator.Direction.Left, PaginatedViewAnimator.Direction.Right );
			else
				UpdateViewWithAnim( PaginatedViewAnimator.Direction.Right, PaginatedViewAnimator.Direction.Left );
		}

		int GetIndexOfGameMode( GameMode mode )
		{
			for( int i = 0; i < allModes.Length; i++ )
				if( allModes[i] == mode )
					return i;

			return -1;
		}

		bool IsModeUnlocked( GameMode mode )
		{
			for( int i = 0; i < availableModes.Count; i++ )
				if( availableModes[i] == mode )
					return true;

			return false;
		}

		void SetGameMode( GameMode mode )
		{
			gameMode = mode;
			PlayerPrefs.SetInt( "lastUsedGameMode", ( int ) gameMode );
		}

		/// <summary>
		/// Truncates the float to a Difficulty and applies only 0 to 2; e.g. 1.7 becomes 1 and 3 is
		/// ignored.
		/// </summary>
		public void SetDifficulty( float diff )
		{
			var difficulty = (Difficulty)(int)diff;
			if( (int)difficulty >= 0 && (int)difficulty <= 2 )
			{
				SetDifficulty( difficulty );
			}

		}

		void SetDifficulty( Difficulty diff )
		{
			PlayerPrefs.SetInt( "lastUsedDifficulty", ( int ) diff );
			difficulty = diff;

			difficultyDesc.text = LocaStrings.GetDifficultyDesc( difficulty );

			for( int i = 0; i < difficultyBtns.Length; i++ )
			{
				// The button of the current difficulty is made non-interactable to mark it as
				// selected, so button order must match the Difficulty values.
				difficultyBtns[i].interactable = i == ( int ) diff ? false : true;
			}
		}

		void Continue()
		{
			if( isBusy )
				return;

			DataTransfer.Set( "startGameMode", ( int ) gameMode );
			// If the day ran out while the screen was open, the press recomputes the countdown and
			// mutators and refreshes the view instead of starting a run.
			if( gameMode == GameMode.DailyChallenge )
			{
				if( timeRemainingNow.Ticks <= 0 )
				{
					InitTimedValues();
					UpdateView();
					return;
				}

				DataTransfer.Set( "startMutators", mutators );
				DataTransfer.Set( "startDifficulty", ( int ) difficulty );
			}
			else
			{
				// Other modes pass null mutators; the difficulty is passed in both branches.
				DataTransfer.Set( "startMutators", null );
				DataTransfer.Set( "startDifficulty", ( int ) difficulty );
			}

			controller.ShowLoadout();
		}

		/// <summary>
		/// Replaces the mutators with a set from the seedless GetMutators overload and redraws the
		/// view.
		/// </summary>
		public void SetRandomMutators()
		{
			MutatorProvider provider = new MutatorProvider();
			mutators = provider.GetMutators();
			UpdateView();
		}
		#endregion
		#region Player Input
		void OnEnable()
		{
			// Registered only while enabled and removed in OnDisable, so the paging buttons act
			// only while the screen is active.
			InputHelper.RegisterResponder( this, default( InputHelper.Button ) );
		}

		void OnDisable()
		{
			InputHelper.DeRegisterResponder( this );
		}

		public void ButtonEvent( InputHelper.Button buttons )
		{
			// PrevPage wins when both flags are set.
			if( buttons.HasFlag( InputHelper.Button.PrevPage ) )
				PrevMode();
			else if( buttons.HasFlag( InputHelper.Button.NextPage ) )
				NextMode();
		}
		#endregion
	}
}
