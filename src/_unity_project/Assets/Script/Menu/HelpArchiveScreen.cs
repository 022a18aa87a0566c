/*
 * Screen for the help archive: Init prepares the archive and hides the screen, and each creation
 * resets the archive before the fade from black.
 */
using NowhereProphet.Help;
using System.Collections;
using UnityEngine;

namespace NowhereProphet.Menu
{
	public class HelpArchiveScreen : AbstractScreenController
	{
		[SerializeField] HelpArchiveManager archiveManager;

		public void Init()
		{
			archiveManager.Init();
			gameObject.SetActive( false );
		}

		public override void OnCreate( ScreenParams screenParams )
		{
			archiveManager.DoReset();
			base.OnCreate( screenParams );

			MenuBackgroundView.Show( true );
		}

		public override IEnumerator OnStartShow(
			ScreenParams screenParams,
			AnimationParams animParams )
		{
			ScreenManager.TriggerFadeFromBlack();
			yield return new WaitForSeconds( 0.3f );
		}
	}
}
