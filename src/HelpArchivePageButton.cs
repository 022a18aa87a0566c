/*
 * Button for one help page: it shows the page title, hides itself when given no page, and reports
 * its stored index through onButtonHit when triggered.
 */
using UnityEngine;
using TMPro;
using Nortevik.Localization;
using UnityEngine.UI;
using NowhereProphet.AssetPrototypes;
using System;

namespace NowhereProphet.Help
{
	public class HelpArchivePageButton : MonoBehaviour
	{
		[SerializeField]
		private LocalizedTextMeshProUGUI text = null;
		public int btnIndex = 0;

		public event Action<int> onButtonHit;

		public void SetText(HelpArchivePage page)
		{
			bool hasText = page != null;

			gameObject.SetActive(hasText);

			if (hasText)
			{
				text.text = page.title;
			}
		}

		public void TriggerButton()
		{
			if (onButtonHit != null)
			{
				onButtonHit(btnIndex);
			}
		}
	}
}
