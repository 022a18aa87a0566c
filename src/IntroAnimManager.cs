/*
 * Plays the clips of one Animation component in order as a single intro scene. Frame events call
 * ShowNextAnim, ShowNextText and HideText, which only raise events. The listener replies with
 * TriggerNextAnim, which plays the next clip or, after the last one, raises onSceneDone.
 */
using System;
using UnityEngine;

namespace NowhereProphet.Intro
{
	[RequireComponent(typeof(Animation))]
	public class IntroAnimManager : MonoBehaviour
	{
		private Animation anim;
		private int currentAnim = 0;
		private string[] animNames;

		public event Action<bool> onNextText;
		public event Action onAnimDone;
		public event Action onSceneDone;

		public void Init()
		{
			anim = GetComponent<Animation>();

			// Names are stored in the order the Animation enumerates its states, and that order is
			// the play order.
			animNames = new string[anim.GetClipCount()];
			int i = 0;
			foreach (AnimationState state in anim)
			{
				animNames[i] = state.name;
				i++;
			}

			gameObject.SetActive(false);

			// The last child is switched on while this object is still inactive, so it shows once
			// the scene starts.
			Transform lastObject = transform.GetChild(transform.childCount - 1);
			lastObject.gameObject.SetActive(true);
		}

		public void StartScene()
		{
			gameObject.SetActive(true);
			PlayAnim(0);
		}

		public void StopScene()
		{
			gameObject.SetActive(false);
		}

		// Frame Events

		public void ShowNextAnim()
		{
			if (onAnimDone != null)
			{
				onAnimDone();
			}
		}

		public void ShowNextText()
		{
			if (onNextText != null)
			{
				onNextText(false);
			}
		}

		public void HideText()
		{
			if (onNextText != null)
			{
				onNextText(true);
			}
		}

		// Callbacks

		public void TriggerNextAnim()
		{
			// E.g. with 3 clips and currentAnim 2, the check 3 < 3 fails, so the scene ends
			// instead.
			if (currentAnim + 1 < animNames.Length)
			{
				PlayAnim(currentAnim + 1);
			}
			else if (onSceneDone != null)
			{
				onSceneDone();
			}
		}

		private void PlayAnim(int index)
		{
			currentAnim = index;

			if (currentAnim < animNames.Length)
			{
				anim.clip = anim.GetClip(animNames[currentAnim]);
				anim.Play();
			}
		}
	}
}
