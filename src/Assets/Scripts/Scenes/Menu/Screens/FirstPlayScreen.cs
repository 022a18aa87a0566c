/*
 * Menu screen for a first play. Init links it to the MenuController, hides it and caches the
 * animator trigger hash, so Init must run before the screen hides. Opening the screen hides the
 * menu background. Hiding fires the Toggle trigger and waits 0.25 s. StartNewGameInstant starts a
 * Medium game.
 */
using Nortevik.Localization;
using Nortevik.Stats;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.Menu
{
    public class FirstPlayScreen : AbstractScreenController
    {

        private MenuController controller;

        [SerializeField] private Button quitButtonTiny = null;

        [SerializeField] private Animator anim = null;
        private int toggleHash;

        public void Init(MenuController controller)
        {
            this.controller = controller;

            gameObject.SetActive(false);
            toggleHash = Animator.StringToHash("Toggle");

            // The tiny quit button is visible only when Config.conferenceVersion is true.
            quitButtonTiny.gameObject.SetActive(Config.conferenceVersion);
        }

        public override void OnCreate(ScreenParams screenParams)
        {
            base.OnCreate(screenParams);
            MenuBackgroundView.Show(false);
        }

        public override IEnumerator OnStartHiding(ScreenParams screenParams, AnimationParams animParams)
        {
            anim.SetTrigger(toggleHash);

            yield return new WaitForSeconds(0.25f);
        }

        public void StartNewGameInstant()
        {
            // The difficulty is stored in DataTransfer before StartNewGame runs, so it is already
            // set when the game starts.
            DataTransfer.Set("startDifficulty", (int)Difficulty.Medium);

            controller.StartNewGame(true);
        }
    }
}
