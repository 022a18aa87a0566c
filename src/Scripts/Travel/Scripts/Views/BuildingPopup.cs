/*
 * Base popup screen for a building: Init hides it, and SetBuilding shows the building's name when
 * a name label is assigned and keeps the building for subclasses.
 */
using Nortevik.Localization;
using UnityEngine;

namespace NowhereProphet.Travel.Views
{
    public class BuildingPopup : AbstractScreenController
    {
        [SerializeField] LocalizedTextMeshProUGUI buildingName;
        protected Building building;
        protected bool isBusy = false;

        public virtual void Init()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// The building must not be null when a name label is assigned, because its name is read
        /// before it is stored.
        /// </summary>
        public virtual void SetBuilding(Building building)
        {
            UpdateBuildingStats(building);
            this.building = building;
        }

        private void UpdateBuildingStats(Building building)
        {
            if (buildingName != null)
            {
                buildingName.text = building.GetName();
            }
            
        }
    }
}
