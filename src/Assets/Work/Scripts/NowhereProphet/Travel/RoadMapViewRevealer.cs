using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.Travel.Views
{
	// Uncovers the road map by filling its reveal mask over a short time.
	public class RoadMapViewRevealer : MonoBehaviour
	{
		[SerializeField] private Image revealMask;
		[SerializeField] private float revealDuration = 1.0f;

		private float revealTime;

		public void Init()
		{
			revealTime = 0.0f;
			revealMask.fillAmount = 0.0f;
		}

		private void Update()
		{
			if (revealTime >= revealDuration)
			{
				return;
			}

			revealTime += Time.deltaTime;
			revealMask.fillAmount = Mathf.Clamp01(revealTime / revealDuration);
		}
	}
}
