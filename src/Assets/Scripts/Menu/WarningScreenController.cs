/*
 * Shows a warning screen. On Start the overlay is set fully black and fades in after 0.25 s, the
 * close button is wired, music starts and a stat records that the warning was seen. Closing waits
 * waitOnClick seconds, fades to black for the overlay's duration, then loads build scene 8.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.SceneManagement;

using Nortevik.Stats;

namespace NowhereProphet.Menu
{
	public class WarningScreenController : MonoBehaviour
	{
		public Views.BlackoutFader fadeOverlay;

		public Button closeButton;
		public float waitOnClick;

		private void Start()
		{
			fadeOverlay.SetAlpha(1.0f);
			Invoke("FadeIn", 0.25f);
			closeButton.onClick.AddListener(CloseScreen);
			MusicManager.PlayMusic(Config.musicCombatPre);

			GameStats.SetStat(GameStatsScope.Total, "SeenTutorial_FirstPlayWarning", true);
		}

		private void FadeIn()
		{
			fadeOverlay.FadeFromBlack();
		}

		public void CloseScreen()
		{
			// Disabling the button stops further clicks from starting a second fade coroutine.
			closeButton.interactable = false;
			SoundManager.PlaySfx("UIClickPositive");
			SoundManager.PlaySfx("EquipmentEquip");
			StartCoroutine(DoFadeOut());
		}

		private IEnumerator DoFadeOut()
		{
			yield return new WaitForSeconds(waitOnClick);

			fadeOverlay.FadeToBlack();
			yield return new WaitForSeconds(fadeOverlay.durationFadeToBlack);

			//Start the game normally
			SceneManager.LoadScene(8);
		}
	}
}
