/*
 * Pops up a value change: it activates itself and shows the number in red when negative and green
 * otherwise (zero counts as positive). It also sets the Animator's IsPositive flag to match, and
 * TurnOff hides it again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.Conflict.Views {
	public class DamageNumber : MonoBehaviour {
		[SerializeField]
		private Text damageText;
		[SerializeField]
		private Color colorPositive = Color.green;
		[SerializeField]
		private Color colorNegative = Color.red;

		public void ShowDamage(int change) {
			gameObject.SetActive(true);
			damageText.fontSize = 5;
			damageText.text = change.ToString();
			if (change < 0) {
				damageText.color = colorNegative;
				GetComponent<Animator>().SetBool("IsPositive", false);
			} else {
				damageText.color = colorPositive;
				GetComponent<Animator>().SetBool("IsPositive", true);
			}
		}

		public void TurnOff() {
			gameObject.SetActive(false);
		}
	}
}
