/*
 * Plays the show, reset or hide clip of a follower status icon, with a sound only for the animated
 * show and hide.
 */
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using UnityEngine;
using UnityEngine.UI;
using static ExtensionMethods;
using TMPro;

namespace NowhereProphet.FX
{
	/**
	 * Usage: Put on gameObjects for follower status visual
	 */
	public class FXFollowerStatus : MonoBehaviour
	{
        [SerializeField]
        private string sfxOnShow;
        [SerializeField]
        private string sfxOnHide;
        [SerializeField]
        private Animation anim;

		private const float duration = 2;
		private const float fadeDelay = 1.5f;

        /**
         * Called via Unity UI Event. 
         */
        public void Show(bool instant)
        {
			if (instant)
			{
                // The instant path plays the Reset clip and no sound; StopAll first cuts any
                // running Show or Hide clip.
                anim.Play("Reset", PlayMode.StopAll);
            }
			else
			{
                anim.Play("Show", PlayMode.StopAll);
                SoundManager.PlaySfx(sfxOnShow);
            }
		}

        /**
         * Called via Unity UI Event. 
         */
        public void Hide(bool instant)
        {
            if (instant)
            {
                // Deactivating skips the Hide clip and its sound altogether, while the animated
                // path leaves the object active.
                this.gameObject.SetActive(false);
            }
            else
            {
				anim.Play("Hide", PlayMode.StopAll);
                SoundManager.PlaySfx(sfxOnHide);
            }
        }
    }
}
