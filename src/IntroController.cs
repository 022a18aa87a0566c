/*
 * Runs the intro. After a 2 second delay it plays each scene in order from startScene and shows
 * the next text line whenever a scene asks. A scene's events are subscribed only while that scene
 * plays. After the last scene, or after any input that fades the screen first, StartGame stops the
 * music and calls LoadingScreenController.LoadScene.
 */
using Nortevik.Localization;
using NowhereProphet.Menu;
using UnityEngine;

namespace NowhereProphet.Intro
{
	public class IntroController : MonoBehaviour
	{
		[SerializeField]
		private IntroAnimManager[] scenes = null;
		[SerializeField]
		private IntroTextManager text = null;
		[SerializeField]
		private CanvasGroupFader abortFader = null;
		[LocalizerKey(1)]
		[SerializeField]
		private string[] textLines = null;

		private int currentScene = -1;
		private int currentText = -1;
		public int startScene = 0;
		public int startText = 0;
		private bool isStarted = false;
		private bool isDone = false;
		private bool doAbort = false;

		private string musicTrack = "Intro";


		private void Start()
		{
			for (int i = 0; i < scenes.Length; i++)
			{
				scenes[i].Init();
			}
			text.Init();
			abortFader.gameObject.SetActive(false);
			MusicManager.StopMusic();

			Invoke("StartIntro", 2);
		}

		private void StartIntro()
		{
			isStarted = true;
			MusicManager.PlayMusic(musicTrack);
			StartScene(startScene);
			currentText = startText - 1;
		}

		private void StartScene(int index)
		{
			// Unsubscribe before stopping, so the old scene can no longer drive text or scene
			// changes.
			if (currentScene >= 0 && currentScene < scenes.Length)
			{
				scenes[currentScene].onAnimDone -= HandleAnimDone;
				scenes[currentScene].onSceneDone -= HandleSceneDone;
				scenes[currentScene].onNextText -= HandleNextText;
				scenes[currentScene].StopScene();
			}

			currentScene = index;

			if (currentScene < scenes.Length)
			{
				scenes[currentScene].onAnimDone += HandleAnimDone;
				scenes[currentScene].onSceneDone += HandleSceneDone;
				scenes[currentScene].onNextText += HandleNextText;
				scenes[currentScene].StartScene();
			}
			else
			{
				StartGame();
			}
		}

		private void HandleNextText(bool hide)
		{
			if (hide)
			{
				// Hiding leaves currentText unchanged, so the next request continues with the
				// following line.
				ShowText(-1);
			}
			else
			{
				ShowText(currentText + 1);
			}
		}

		private void HandleSceneDone()
		{
			if (!doAbort)
			{
				StartScene(currentScene + 1);
			}
		}

		private void HandleAnimDone()
		{
			if (!doAbort)
			{
				scenes[currentScene].TriggerNextAnim();
			}
		}

		private void ShowText(int index)
		{
			if (index >= 0 && index < textLines.Length)
			{
				currentText = index;
				text.ShowText(Localizer.Get(textLines[index]));
			}
			else
			{
				text.ShowText(null);
			}
		}

		private void StartGame()
		{
			// Both the last scene and the delayed abort call can reach this method; the guard
			// makes it load only once.
			if (isDone)
			{
				return;
			}
			isDone = true;

			MusicManager.StopMusic();

			currentScene = 0;
			currentText = 0;
			LoadingScreenController.LoadScene(2);
		}

		public void Update()
		{
			if (isDone || doAbort || !isStarted)
			{
				return;
			}

			// Input is taken only while scenes remain; doAbort then makes the handlers ignore the
			// running scene while the fader shows, and the game loads after the fader's turn-on
			// time.
			if (InputHelper.AnyInputDown && currentScene < scenes.Length)
			{
				currentScene = scenes.Length;
				doAbort = true;
				abortFader.Show();
				Invoke("StartGame", abortFader.durationTurnOn);
			}
		}
	}
}
