/*
 * Hides an indicator object, then asks the game service for a version check. When the callback
 * reports a newer version, it shows the object and points the optional webpage button at the
 * stored download address.
 */
using UnityEngine;

using NowhereProphet.Progress;

public class VersionCheck : MonoBehaviour
{
	private const string downloadURL = "https://store.example/nowhere-prophet";

	[SerializeField]
	private GameObject gameObjectToShow;
	[SerializeField]
	private WebpageButton webpageButton;

	public void DoVersionCheck()
	{
		gameObjectToShow.SetActive(false);

		GameServiceManager gsMgr = SbManagerProvider.Get<GameServiceManager>();
		gsMgr.Service.DoVersionCheck(ShowNewVersionVisuals);
	}

	private void ShowNewVersionVisuals(bool hasVersion)
	{
		// The object stays hidden unless the check reports a newer version.
		gameObjectToShow.SetActive(hasVersion);

		if (webpageButton != null)
		{
			webpageButton.url = downloadURL;
		}
	}

}
