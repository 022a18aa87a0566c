/*
 * Displays intro narration lines. Going from hidden to shown, or back, fades the whole canvas,
 * while replacing a shown line with another crossfades the text alpha out and in. Every new line
 * restarts the revealer.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace NowhereProphet.Intro
{
	public class IntroTextManager : MonoBehaviour
	{
		[SerializeField]
		private CanvasGroupFader canvasFader = null;
		[SerializeField]
		private TextMeshProUGUI textMesh = null;
		[SerializeField]
		private TextMeshProRevealer textRevealer = null;
		[SerializeField]
		private float textFadeDuration;
		[SerializeField]
		private Graphic continueBtn = null;

		private bool wasVisible = false;

		public void Init()
		{
			gameObject.SetActive(false);
			wasVisible = false;
			textRevealer.Init();
			continueBtn.gameObject.SetActive(false);
		}

		private void OnDisable()
		{
		}

		public void ShowText(string text)
		{
			// Null or empty text means hide.
			bool visible = string.IsNullOrEmpty(text) == false;

			// Stops a pending switch, so it cannot overwrite a newer line.
			StopAllCoroutines();

			// We only want to use the fader if we are going in or out
			if (visible != wasVisible)
			{
				if (visible)
				{
					canvasFader.Show(false);
					textMesh.text = text;
					textRevealer.StartTextShow();
				}
				else
				{
					canvasFader.Hide(false);
				}
			}
			else
			{
				// Swap text instead
				if (visible)
				{
					StartCoroutine(DoTextSwitch(text));
				}
			}

			wasVisible = visible;
		}

		private IEnumerator DoTextSwitch(string text)
		{
			// Fade out
			textMesh.canvasRenderer.SetAlpha(1);
			// Both the crossfade and the wait follow scaled time, so a time scale of 0 would stall
			// the switch.
			textMesh.CrossFadeAlpha(0, textFadeDuration, ignoreTimeScale: false);
			yield return new WaitForSeconds(textFadeDuration);

			// Swap text
			textMesh.text = text;
			// The revealer restarts while the text is still transparent.
			textRevealer.StartTextShow();

			// Fade in
			textMesh.CrossFadeAlpha(1, textFadeDuration, ignoreTimeScale: false);
			yield return new WaitForSeconds(textFadeDuration);
		}

		private void StopBusy()
		{
		}

		private void SetBusy(bool state)
		{
		}
	}
}
