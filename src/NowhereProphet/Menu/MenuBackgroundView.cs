/*
 * Gives static access to a single menu background. Init records the instance and hides everything.
 * Show and Hide do nothing while no instance exists. OnDestroy clears the reference.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.Menu
{
    public class MenuBackgroundView : MonoBehaviour
    {
        private static MenuBackgroundView _instance;

        [Header("Objects")]
        [SerializeField] private Image darken;
        [SerializeField] private GameObject blur;

        public void Init()
        {
            _instance = this;
            gameObject.SetActive(false);
            darken.gameObject.SetActive(false);
            blur.gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            _instance = null;
        }

        public static void Hide()
        {
            if (_instance != null) {
                _instance.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// isDarkened defaults to false, so a plain Show() gives the undimmed background.
        /// </summary>
        public static void Show(bool isDarkened = false)
        {
            if (_instance == null) {
                return;
            }
            _instance.ShowBackground(isDarkened);
        }

        private void ShowBackground(bool isDarkened)
        {
            gameObject.SetActive(true);
            // The darken layer and blur are always toggled together.
            darken.gameObject.SetActive(isDarkened);
            blur.gameObject.SetActive(isDarkened);
        }

    }
}
