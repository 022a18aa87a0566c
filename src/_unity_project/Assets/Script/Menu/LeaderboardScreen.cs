/*
 * Shows the daily challenge leaderboard for today or one of the ten previous days, as text columns
 * for score, rank, player, convoy and class. Init caches localized convoy and class names and
 * wires the paging buttons, and OnCreate resets to today's board. Paging clamps a day offset and
 * asks the game service for the board named after that server date. Its callback fills the columns
 * or shows a status hint.
 */
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Progress;
using Nortevik.ScriptableObjectDatabase;
using Nortevik.Localization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.Menu
{
	public class LeaderboardScreen : AbstractScreenController
	{
		//--- Title --------------------------------------------
		[SerializeField] TextMeshProUGUI leaderBoardName;

		//--- Paginate -------------------------------------------------
		[Header( "Control" )]
		[SerializeField] Button prevLeaderboard;
		[SerializeField] Button nextLeaderboard;

		//--- Result: None ---------------------------------------------
		[Header( "Loading" )]
		[SerializeField] TextMeshProUGUI statusHint;

		//--- Result(s) ------------------------------------------------
		[Header( "Results" )]
		[SerializeField] TextMeshProUGUI scoreText;
		[SerializeField] TextMeshProUGUI rankText;
		[SerializeField] TextMeshProUGUI playerText;
		[SerializeField] TextMeshProUGUI convoyText;
		[SerializeField] TextMeshProUGUI classText;

		/// <summary>
		/// Shown in the convoy or class column when a row's index has no cached name.
		/// </summary>
		private const string metaDataNotFound = "ERROR";

		DateTime date;

		/// <summary>
		/// Days relative to the server date, from -10 (ten days back) to 0 (today).
		/// </summary>
		int        currentOffset;
		const int  minOffset = -10;
		const int  maxOffset = 0;

		/// <summary>
		/// Indexed by the convoyIndex and classIndex of leaderboard rows, so their order is the
		/// order GetAll returns from each database.
		/// </summary>
		string[] convoyNames;
		string[] classNames;
		
		public void Init()
		{
			gameObject.SetActive( false );

			nextLeaderboard.onClick.AddListener( () => NextLeaderboard() );
			prevLeaderboard.onClick.AddListener( () => PrevLeaderboard() );

			convoyNames = GetLocalizedConvoyLoadoutNames();
			classNames  = GetLocalizedClassLoadoutNames();
		}

		private string[] GetLocalizedConvoyLoadoutNames()
		{
			LoadoutConvoyDatabase convoyDb = DatabaseFactory.Instance.GetForGame<LoadoutConvoyDatabase>();
			List<LoadoutConvoyData> convoys = convoyDb.GetAll();

			string[] meta = new string[ convoys.Count ];
			for( int i = 0; i < convoys.Count; i++ )
			{
				meta[i] = Localizer.Get( convoys[i].displayName );
			}

			return meta;
		}

		private string[] GetLocalizedClassLoadoutNames()
		{
			LoadoutClassDatabase classDb = DatabaseFactory.Instance.GetForGame<LoadoutClassDatabase>();
			List<LoadoutClassData> classes = classDb.GetAll();

			string[] meta = new string[ classes.Count ];
			for( int i = 0; i < classes.Count; i++ )
			{
				meta[i] = Localizer.Get( classes[i].displayName );
			}

			return meta;
		}
		
		public override void OnCreate( ScreenParams screenParams )
		{
			base.OnCreate( screenParams );

			SetLeaderboard( 0 );

			MenuBackgroundView.Show( true );
		}

		public override IEnumerator OnStartShow(
			ScreenParams screenParams,
			AnimationParams animParams )
		{
			ScreenManager.TriggerFadeFromBlack();
			yield return new WaitForSeconds( 0.3f );
		}

		#region Logic

		void NextLeaderboard()
		{
			SetLeaderboard( currentOffset + 1 );
		}

		void PrevLeaderboard()
		{
			SetLeaderboard( currentOffset - 1);
		}

		void SetLeaderboard( int boardOffset )
		{
			currentOffset = Mathf.Clamp( boardOffset, minOffset, maxOffset );

			// Buttons turn off at the ends of the range; e.g. at -10 only the next button stays
			// active.
			prevLeaderboard.interactable = currentOffset > minOffset;
			nextLeaderboard.interactable = currentOffset < maxOffset;

			LoadLeaderboard( currentOffset );
		}
		
		private void LoadLeaderboard( int dayOffset = 0 )
		{
			DateTime dateTime;
			GameServiceManager gameServiceManager = SbManagerProvider.Get<GameServiceManager>();
			// The date comes from the service's UTC server clock, not the device clock.
			bool hasDateTime = gameServiceManager.Service.GetServerTimeUTC( out dateTime );

			if( !hasDateTime )
			{
				// Without a server time no board can be named, so the error hint is shown.
				ShowLeaderboard( false, null );
				return;
			}

			// A second, wider clamp that keeps this method within 99 days back whatever offset it
			// receives.
			dayOffset = Mathf.Clamp( dayOffset, -99, 0 );
			dateTime = dateTime.AddDays( dayOffset );

			leaderBoardName.text = LocaStrings.GetLeaderboardName( GameMode.DailyChallenge, dateTime.ToLongDateString() );

			ShowHint( LocaStrings.loading );
			// Asynchronous; ShowLeaderboard runs when the service answers, and the loading hint
			// stays up until then.
			gameServiceManager.Service.GetLeaderboard( 
				Config.GetLeaderboardName( dateTime ),
				new Action<bool, Leaderboard>( ShowLeaderboard )
			);
		}
		
		private void ShowLeaderboard( bool success, Leaderboard leaderboard )
		{
			if( !success )
			{
				ShowHint( LocaStrings.leaderboardHintError );
			}
			else if( leaderboard.rows.Length == 0 )
			{
				ShowHint( LocaStrings.leaderboardHintNone );
			}
			else
			{
				statusHint.gameObject.SetActive( false );

				// Each row appends exactly one line to every builder, so line n of all five
				// columns belongs to the same entry.
				StringBuilder scoreBuilder  = new StringBuilder();
				StringBuilder rankBuilder   = new StringBuilder();
				StringBuilder nameBuilder   = new StringBuilder();
				StringBuilder convoyBuilder = new StringBuilder();
				StringBuilder classBuilder  = new StringBuilder();

				for( int entryIndex = 0; entryIndex < leaderboard.rows.Length; entryIndex++ )
				{
					// n0 adds group separators for the current culture, e.g. 12345 becomes
					// "12,345" in an English culture.
					scoreBuilder.AppendLine( string.Format( "{0:n0}", leaderboard.rows[entryIndex].score ) );
					rankBuilder.AppendLine( leaderboard.rows[entryIndex].rank.ToString() );
					convoyBuilder.AppendLine( GetConvoyName( leaderboard.rows[entryIndex].convoyIndex ) );
					classBuilder.AppendLine( GetClassName( leaderboard.rows[entryIndex].classIndex ) );

					// Friend rows are wrapped in the blue TextMeshPro style and rows of type
					// Player in orange; all other rows are plain.
					if( leaderboard.rows[entryIndex].type == Leaderboard.PlayerType.Friend )
					{
						nameBuilder.Append( "<style=blue>" );
						nameBuilder.Append( leaderboard.rows[entryIndex].player );
						nameBuilder.AppendLine( "</style>" );
					}
					else if( leaderboard.rows[entryIndex].type == Leaderboard.PlayerType.Player )
					{
						nameBuilder.Append( "<style=orange>" );
						nameBuilder.Append( leaderboard.rows[entryIndex].player );
						nameBuilder.AppendLine( "</style>" );
					}
					else
					{
						nameBuilder.AppendLine( leaderboard.rows[entryIndex].player );
					}
				}

				ShowScores(
					scoreBuilder.ToString(), 
					rankBuilder.ToString(), 
					nameBuilder.ToString(), 
					convoyBuilder.ToString(),
					classBuilder.ToString() 
				);
			}
		
		}
		
		private string GetConvoyName( int index )
		{
			if ( index < 0 || index >= convoyNames.Length )
				return metaDataNotFound;

			return convoyNames[index];
		}

		private string GetClassName( int index )
		{
			if( index < 0 || index >= classNames.Length )
				return metaDataNotFound;

			return classNames[index];
		}

		#endregion
		#region View

		void ShowHint( string hint )
		{
			statusHint.gameObject.SetActive( true );
			statusHint.text = hint;

			// The score column is hidden while a hint shows and is enabled again by ShowScores.
			scoreText.gameObject.SetActive( false );
		}

		void ShowScores( string scores, string ranks, string players, string convoys, string classes )
		{
			statusHint.gameObject.SetActive( false );

			scoreText.gameObject.SetActive( true );
			scoreText.text = scores;

			rankText.text  = ranks;

			playerText.text = players;

			convoyText.text = convoys;

			classText.text = classes;
		}
		#endregion
	}
}
