/*
 * Init registers the instance in a static field, wires the three buttons to travel screens and
 * subscribes the stat views to the convoy's change events. The static SetShowMode and
 * EnableInteraction let other code drive the bar without holding a reference. The mode is stored
 * statically, so a mode set while no bar exists is applied when the next bar runs Init.
 */
using UnityEngine;
using UnityEngine.UI;
using NowhereProphet.Convoy.Views;
using NowhereProphet.Travel;

namespace NowhereProphet.Views
{
    // Bar above the travel screens: the convoy's main stats and the buttons to the convoy, leader and cargo screens.
    public class TopBarView : MonoBehaviour
    {
        public enum ShowMode
        {
            Hidden,
            TopBarOnly,
            Full
        }

        static TopBarView _instance;
        /// <summary>
        /// Survives the bar itself, so the last requested mode carries over to a newly initialized
        /// bar.
        /// </summary>
        static ShowMode currentMode = ShowMode.Hidden;

        [SerializeField] GameObject topBar;
        [SerializeField] GameObject buttonBar;
        [SerializeField] ConvoyMainStatView foodView;
        [SerializeField] ConvoyMainStatView hopeView;
        [SerializeField] ConvoyMainStatView batteriesView;
        [SerializeField] ConvoyMainStatView followersView;
        [SerializeField] Button convoyButton;
        [SerializeField] Button leaderButton;
        [SerializeField] Button cargoButton;

        public void Init(TravelController controller, TravelData data)
        {
            _instance = this;

            convoyButton.onClick.AddListener(() => controller.ShowTravelScreen(TravelData.TravelScreen.Followers));
            leaderButton.onClick.AddListener(() => controller.ShowTravelScreen(TravelData.TravelScreen.OperatorDetails));
            cargoButton.onClick.AddListener(() => controller.ShowTravelScreen(TravelData.TravelScreen.Cargo));

            var convoy = ConvoyHolder.Instance;
            convoy.Food.onValueChanged += foodView.SetValue;
            convoy.Hope.onValueChanged += hopeView.SetValue;
            convoy.Batteries.onValueChanged += batteriesView.SetValue;
            convoy.onFollowersChanged += followersView.SetValue;

            // Pushes current values once, because the handlers above only run on later changes.
            foodView.SetValue(convoy.Food.Value, 0);
            hopeView.SetValue(convoy.Hope.Value, 0);
            batteriesView.SetValue(convoy.Batteries.Value, 0);
            followersView.SetValue(convoy.FollowerCount, 0);

            ApplyShowMode(currentMode);
        }

        void OnDestroy()
        {
            // Clears the static reference only if it still points here, so a newer bar that
            // already registered is kept.
            if (_instance == this)
                _instance = null;
        }

        public static void SetShowMode(ShowMode mode)
        {
            currentMode = mode;
            if (_instance != null)
                _instance.ApplyShowMode(mode);
        }

        public static void EnableInteraction(bool state)
        {
            // With no bar, nothing happens and, unlike the show mode, the state is not remembered.
            if (_instance == null)
                return;

            _instance.convoyButton.interactable = state;
            _instance.leaderButton.interactable = state;
            _instance.cargoButton.interactable = state;
        }

        void ApplyShowMode(ShowMode mode)
        {
            // Hidden turns both bars off, TopBarOnly shows only the stats bar, and Full shows the
            // stats and the buttons.
            topBar.SetActive(mode != ShowMode.Hidden);
            buttonBar.SetActive(mode == ShowMode.Full);
        }
    }
}
