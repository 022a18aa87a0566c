/*
 * When the attached Button is clicked, opens the `url` field with Application.OpenURL. The click
 * listener is added in Start.
 */
using UnityEngine;

using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class WebpageButton : MonoBehaviour
{
	public string url = "http://";

	public void VisitStore()
	{
		Application.OpenURL(url);
	}

	private void Start()
	{
		Button b = GetComponent<Button>();
		b.onClick.AddListener(VisitStore);
	}
}
