using System.Collections;
using TMPro;
using UnityEngine;

// Reveals the characters of a text one after another; the player's text speed setting scales the pace (0 shows all at once).
[RequireComponent(typeof(TMP_Text))]
public class TextMeshProRevealer : MonoBehaviour
{
	public float delayPerCharacter = 0.06f;

	private TMP_Text textMesh;

	public void Init()
	{
		textMesh = GetComponent<TMP_Text>();
		textMesh.maxVisibleCharacters = 0;
	}

	public void StartTextShow()
	{
		StopAllCoroutines();

		float delay = delayPerCharacter * PlayerPrefs.GetFloat("textRevealSpeed", 0.5f);
		if (delay <= 0f || !gameObject.activeInHierarchy)
		{
			textMesh.maxVisibleCharacters = textMesh.textInfo.characterCount;
			return;
		}

		StartCoroutine(DoReveal(delay));
	}

	private IEnumerator DoReveal(float delay)
	{
		int count = textMesh.textInfo.characterCount;
		float time = 0f;

		textMesh.maxVisibleCharacters = 0;
		while (textMesh.maxVisibleCharacters < count)
		{
			yield return null;
			time += Time.deltaTime;
			textMesh.maxVisibleCharacters = Mathf.Min(count, (int)(time / delay));
		}
	}
}
