/*
 * On Start, fills the attached TextMeshPro text from the "version" text resource, prefixed with
 * "v" and followed by " (Demo)" when Config.conferenceVersion is set. If the resource is missing,
 * it shows a fallback message.
 */
using UnityEngine;

using TMPro;

namespace NowhereProphet.Menu
{
	[RequireComponent(typeof(TextMeshProUGUI))]
	public class VersionNumberView : MonoBehaviour
	{
		private void Start()
		{
			TextAsset versionJSon = Resources.Load("version") as TextAsset;

			//Done for safety
			if (versionJSon == null)
			{
				GetComponent<TextMeshProUGUI>().text = "Version Unknown!";
			}
			else
			{
				GetComponent<TextMeshProUGUI>().text = "v" + versionJSon.text + (Config.conferenceVersion ? " (Demo)" : string.Empty);
			}
		}
	}
}
