/*
 * Cycles which one of the fxs objects is active each time Space is pressed, so only one is shown
 * at a time.
 */
using UnityEngine;

public class WeatherFXToggler : MonoBehaviour
{
	public GameObject[] fxs;

	int active;

	void Start()
	{
		SetActive(active);
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Space))
		{
			SetActive(active + 1);
		}
	}

	/// <summary>
	/// Wraps indices that fall out of range. With three fxs, 3 becomes 0 and -1 becomes 2.
	/// </summary>
	void SetActive(int a)
	{
		active = a;
		if (active >= fxs.Length)
		{
			active = 0;
		}
		else if (active < 0)
		{
			active = fxs.Length-1;
		}

		for (int i = 0; i < fxs.Length; i++)
		{
			fxs[i].SetActive(i == active);
		}
	}
}
