/*
 * Plays the intro movies one after another on startup, then loads the configured scene through the
 * loading screen. Awake first initialises the game services and stops at an error screen if that
 * fails; with no movies it loads the scene at once. StartMovie begins each movie, and a coroutine
 * polls it until it finishes, forwarding any input as a skip request before moving to the next
 * index.
 */
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Menu;
using Nortevik.ScriptableObjectDatabase;
using Nortevik.Stats;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using NowhereProphet.Progress;

namespace NowhereProphet.Views
{
	public class IntroVideoController : MonoBehaviour
	{
		public IntroVideoMovie[] movies;

		int currentNum;
		/// <summary>
		/// Valid only once StartMovie has set currentNum to an index inside movies.
		/// </summary>
		IntroVideoMovie currentMovie { get { return movies[currentNum]; } }

		public int sceneToLoad;
		public bool userCanSkipMovies = true;

		void Awake()
		{
			DebugVersion();

			bool canInitGameService = GameServiceHelper.InitServices();
			if ( !canInitGameService )
			{
				ErrorScreenController.DisplayError( "SAVEGAME_CANTLOAD" );
				// Returns without playing movies or loading a scene, so the error screen stays up.
				return;
			}

			if( movies.Length == 0 )
			{
				StartGame();
				return;
			}

			float soundVolume;
			// The saved sound volume, defaulting to full, is handed to each movie as the base for
			// its audio fade.
			if( PlayerPrefs.HasKey( "volumeSound" ) )
				soundVolume = PlayerPrefs.GetFloat( "volumeSound" );
			else
				soundVolume = 1f;

			for( int i = 0; i < movies.Length; i++ )
			{
				movies[i].Init( soundVolume );
			}

			StartMovie( 0 );
		}

		void StartMovie( int num )
		{
			// Running past the last movie ends the sequence and loads the scene.
			if( num >= movies.Length )
			{
				StartGame();
				return;
			}

			currentNum = num;
			StopAllCoroutines();
			StartCoroutine( ShowMovie( num ) );
		}

		IEnumerator ShowMovie( int num )
		{
			yield return null;

			currentMovie.Play();

			while( currentMovie.IsPlaying() )
			{
				// Input only requests a skip; the loop keeps waiting until the movie has faded out
				// and reports it is no longer playing.
				if( InputHelper.AnyInputDown )
					SkipMovie();

				yield return null;
			}

			StartMovie( currentNum + 1 );
		}

		void SkipMovie()
		{
			if( userCanSkipMovies && currentMovie != null && currentMovie.CanSkip() )
				currentMovie.Skip();
		}

		void StartGame()
		{
			// Stops the polling coroutine so no further movie is started while the scene loads.
			StopAllCoroutines();
			ShowMenu();
		}

        void ShowMenu()
        {
            LoadingScreenController.LoadScene( sceneToLoad );
        }

		void StartFirstGame()
		{
			SetDefaultConfig();

			DataTransfer.Set( "startLoadoutClass",
				DatabaseFactory.Instance.GetForGame<LoadoutClassDatabase>().GetDefault()
			);

			DataTransfer.Set( "startLoadoutConvoy",
				DatabaseFactory.Instance.GetForGame<LoadoutConvoyDatabase>().GetDefault()
			);

			DataTransfer.Set( "startDifficulty", 1 );

			PlayerPrefs.SetString( "lastUsedClass", DatabaseFactory.Instance.GetForGame<LoadoutClassDatabase>().GetDefault().unlockID );
			PlayerPrefs.SetString( "lastUsedConvoy", DatabaseFactory.Instance.GetForGame<LoadoutConvoyDatabase>().GetDefault().unlockID );

			GameStats.ClearScope( GameStatsScope.Game );
			GameStats.Increment( GameStatsScope.Total, "GamesStarted" );

			SceneManager.LoadScene( (int)Scene.Map );
		}

		void SetDefaultConfig()
		{
			if( !PlayerPrefs.HasKey( "textRevealSpeed" ) )
				PlayerPrefs.SetFloat( "textRevealSpeed", 0.5f );

			if( !PlayerPrefs.HasKey( "enemyCardSpeed" ) )
				PlayerPrefs.SetFloat( "enemyCardSpeed", 2 );

			if( !PlayerPrefs.HasKey( "tooltipDelay" ) )
			{
				PlayerPrefs.SetFloat( "tooltipDelay", 0.5f );
				TooltipManager.Instance.DelayTime = 0.5f;
			}
		}

		void DebugVersion()
		{
			// Logs the text of the "version" resource, adding a demo marker when
			// Config.conferenceVersion is set.
			TextAsset version = Resources.Load( "version" ) as TextAsset;
			if ( version == null )
				Debug.Log( "Starting Nowhere Prophet: Version Unknown" );
			else
				Debug.Log( "Starting Nowhere Prophet: v" + version.text + ( Config.conferenceVersion ? " (Demo)" : string.Empty ) );
		}

		void FixResolution()
		{
		}
	}
}
