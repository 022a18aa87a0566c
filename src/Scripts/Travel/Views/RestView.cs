/*
 * Drives the rest screen at a route node. Init must come first, since OnCreate bails out when no
 * TravelData is set. OnCreate shows the camp backdrop and fills the location labels, building
 * buttons and convoy buttons; on the very first visit it hides all actions in favour of
 * firstLeaveInfo. Backdrop pivot motion stops while the screen is covered and resumes when
 * uncovered, or when shown without an enter-location event. Heal buttons spend camp uses and stat
 * costs, building buttons open shop, teacher or recruiting screens or trigger events, and leaving
 * goes to route decision or road.
 */
using Nortevik.Localization;
using Nortevik.Stats;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.Travel.Views {

	public class RestView : AbstractParentScreenController, IInputResponder {
		TravelController controller = null;
		TravelData data = null;
		Animator anim;
		
		[Header("First View")]
		[SerializeField] GameObject firstLeaveInfo;

		[Header("Base New")]
		[SerializeField] TextMeshProUGUI locationNameLabel;

		[Header("Camp Buttons New")]
		[SerializeField] GameObject campButtonsParent;
		[SerializeField] TextMeshProUGUI campTypeLabel;
		[SerializeField] Button inspectConvoyButton;
		[SerializeField] GameObject newItemsMarker;
		[SerializeField] Button healLeaderButton;
		[SerializeField] Button healConvoyButton;
		[SerializeField] Image healLeaderIcon;
		[SerializeField] Image healConvoyIcon;
		[SerializeField] TextMeshProUGUI healLeaderLabel;
		[SerializeField] TextMeshProUGUI healConvoyLabel;
		[SerializeField] GameObject healUsesParent;
		[SerializeField] SegmentedBarView healUses;

		[Header("Location Buttons New")]
		[SerializeField] GameObject locationButtonsParent;
		[SerializeField] TextMeshProUGUI locationTypeLabel;
		[SerializeField] LayoutGroup buildingButtonParent;
		[SerializeField] BuildingButton buildingButtonPrefab;

		[Header("Leave Button")]
		[SerializeField] Button leaveButton;
		[SerializeField] TextMeshProUGUI leaveLabel;

		[Header("Buildings")]
		[SerializeField] BuildingScreenShop shopPopup;
		[SerializeField] BuildingScreenRecruiting recruitingPopup;
		[SerializeField] BuildingScreenTeacher teacherPopup;

		[Header("Cargo Details")]
		[SerializeField] Convoy.Views.EquipmentDetailsPopup equipmentDetailsPopup;
		[SerializeField] Convoy.Views.ValuablesDetailsView valuablesDetailsPopup;

		List<BuildingButton> buildingButtons = new List<BuildingButton>();
		public RouteNode CurrentNode { get {
				return data.CurrentRoute.CurrentNode;
			} }
		public Location CurrentLocation {  get {
				return data.CurrentRoute.CurrentLocation;
			}
		}

		public void Init(TravelController con, TravelData d) {
			controller = con;
			data = d;
			inspectConvoyButton.onClick.AddListener(OpenCargo);
			healLeaderButton.onClick.AddListener(HealProphet);
			healConvoyButton.onClick.AddListener(HealConvoy);
			healUses.SetMaxCount(Config.GetRestUses(true, true));
			
			anim = GetComponent<Animator>();
			gameObject.SetActive(false);
		}

		protected override NowhereProphet.Views.TopBarView.ShowMode GetTopBarViewMode() {
			// Before any node has been visited, only the top bar is shown, matching the stripped
			// first-visit layout in OnCreate.
			if(GameStats.GetInt(GameStatsScope.Total, "NodesVisited") == 0) {
				return NowhereProphet.Views.TopBarView.ShowMode.TopBarOnly;
			}

			return NowhereProphet.Views.TopBarView.ShowMode.Full;
		}
		public override void OnCreate(ScreenParams screenParams) {
			if(data == null) {
				Debug.LogWarning("Showing Rest View, but needed data isn't available!");
				return;
			}
			base.OnCreate(screenParams);
			CampBackgroundView.Show();
			CampBackgroundView.EnablePivot(false);
			UpdateLocationData();
			UpdateBuildingButtons();
			UpdateConvoyButtons();

			// On the first visit every action and the leave button are hidden. The else branch
			// does not re-show the location buttons because UpdateBuildingButtons already set them
			// from the building count.
			if (GameStats.GetInt(GameStatsScope.Total, "NodesVisited") == 0) {
				campButtonsParent.SetActive(false);
				locationButtonsParent.SetActive(false);
				leaveButton.gameObject.SetActive(false);

				firstLeaveInfo.SetActive(true);
			} else {
				campButtonsParent.SetActive(true);
				leaveButton.gameObject.SetActive(true);

				firstLeaveInfo.SetActive(false);
			}
		}

		public override void OnShown(ScreenParams screenParams) {
			// Pivot motion is re-enabled only when no enter-location event fired; otherwise it
			// stays off, as OnCreate left it.
			bool eventTriggered = controller.TriggerEnterLocationEvent(data.CurrentRoute.CurrentNode);
			if (!eventTriggered) {
				CampBackgroundView.EnablePivot(true);
			}
		}

		public override IEnumerator OnStartHiding(ScreenParams screenParams, AnimationParams animParams) {
			anim.SetBool("Open", false);
			yield return StartCoroutine(base.OnStartHiding(screenParams, animParams));
		}

		public override void OnHidden(ScreenParams screenParams) {
			// Deactivates the whole object once hiding finishes, matching the inactive state that
			// Init leaves it in.
			base.gameObject.SetActive(false);
		}

		public override void OnCover(ScreenParams screenParams) {
			base.OnCover(screenParams);
			CampBackgroundView.EnablePivot(false);
		}

		public override void OnUncover(ScreenParams screenParams) {
			base.OnUncover(screenParams);
			CampBackgroundView.EnablePivot(true);
			Progress.TutorialManager.ShowHelp("introduction", false);
		}

		TerrainType GetCurrentTerrainType() {
			return (CurrentNode != null) ? CurrentNode.terrainType : TerrainType.Savannah;
		}

		void UpdateLocationData() {
			campTypeLabel.text = LocaStrings.GetCampTypeName(CurrentNode);
			locationNameLabel.gameObject.SetActive(CurrentLocation != null);
			
			if(CurrentLocation != null) {
				// A whitespace-only name trims to empty and hides the label, overriding the
				// visibility set above; for example, a name of two spaces shows no label.
				string displayName = CurrentLocation.GetDisplayName().Trim();
				locationNameLabel.gameObject.SetActive(displayName != string.Empty);
				locationNameLabel.text = displayName;

				locationTypeLabel.text = CurrentLocation.GetDisplayType();
			} else {
				locationNameLabel.gameObject.SetActive(false);
			}
		}


		void UpdateBuildingButtons() {
			bool hasBuildings = (CurrentLocation != null && CurrentLocation.buildings.Count != 0);
			locationButtonsParent.gameObject.SetActive(hasBuildings);
			if (!hasBuildings) { return; }

			// Handlers are removed before FillList reuses the list and re-added afterwards, so a
			// reused button is subscribed only once. Buttons left inactive after the fill get no
			// handler.
			for(int i=0; i < buildingButtons.Count; ++i) {
				buildingButtons[i].onBuildingSelected -= HandleOnBuildingButtonClicked;
			}
			buildingButtonParent.FillList(ref buildingButtons, buildingButtonPrefab, data.CurrentRoute.CurrentLocation.buildings);
			for(int i=0; i < buildingButtons.Count; ++i) {
				if (buildingButtons[i].gameObject.activeSelf) {
					buildingButtons[i].onBuildingSelected += HandleOnBuildingButtonClicked;
				}
			}
		}

		public void UpdateBuildings() {
			for(int i=0; i < buildingButtons.Count; ++i) {
				if(buildingButtons[i].LinkedObject != null) {
					buildingButtons[i].UpdateView();
				}
			}
		}

		public void UpdateConvoyButtons() {
			UpdateCargoButton();
			UpdateRestButtons();
			UpdateLeaveButton();
		}

		void UpdateCargoButton() {
			newItemsMarker.gameObject.SetActive(ConvoyHolder.Instance.HasNewCargo());
		}

		void UpdateRestButtons() {
			// Without a camp, both damage flags are false and uses count as 0, so both buttons are
			// disabled. The icon still follows isMajorCamp.
			bool hasCamp = data.CurrentRoute.CurrentNode.hasCamp;
			bool prophetDamaged = hasCamp && ConvoyHolder.Instance.IsProphetDamaged();
			bool convoyDamaged = hasCamp && ConvoyHolder.Instance.HasWoundedFollowers();
			int uses = (hasCamp) ? data.CurrentRoute.CurrentNode.numCampUses : 0;

			healLeaderIcon.sprite = SpriteDirectory.GetSpriteForHealType(CurrentNode.isMajorCamp);
			healConvoyIcon.sprite = healLeaderIcon.sprite;

			healLeaderButton.interactable = prophetDamaged && uses > 0;
			healConvoyButton.interactable = convoyDamaged && uses > 0;
			healUses.SetCount(uses);
			// Label priority is no camp first, then remaining uses, then the no-rest-left hint.
			// For example, a camp with numCampUses 0 shows noRestLeftHint on both labels even when
			// someone is wounded.
			if (!hasCamp) {
				healLeaderLabel.text = LocaStrings.noSafeCampHint;
				healConvoyLabel.text = LocaStrings.noSafeCampHint;
			} else if(uses > 0) {
				if (prophetDamaged) {
					healLeaderLabel.text = LocaStrings.RestHintLeader(Config.GetRestCost(CurrentNode.isMajorCamp, true), Config.GetRestHealAmount(true));
				} else {
					healLeaderLabel.text = LocaStrings.fullyRestedHint;
				}
				if (convoyDamaged) {
					healConvoyLabel.text = LocaStrings.RestHintConvoy(Config.GetRestCost(CurrentNode.isMajorCamp, false), Config.GetRestHealAmount(false));
				} else {
					healConvoyLabel.text = LocaStrings.fullyRestedHint;
				}
			} else {
				healLeaderLabel.text = LocaStrings.noRestLeftHint;
				healConvoyLabel.text = LocaStrings.noRestLeftHint;
			}
		}
		void UpdateLeaveButton() {
			bool allowLeave = false;
			// Leaving is allowed at a plain camp with no location, or at a location whose canLeave
			// is set.
			if(data.CurrentRoute.CurrentLocation == null || data.CurrentRoute.CurrentLocation.canLeave) {
				allowLeave = true;
			}
			leaveButton.interactable = allowLeave;
			leaveLabel.text = allowLeave ? LocaStrings.canLeaveLocation : LocaStrings.cannotLeaveLocation;
		}

		#region Input
		void OnEnable() {
			InputHelper.RegisterResponder(this, default(InputHelper.Button));
		}

		void OnDisable() {
			InputHelper.DeRegisterResponder(this);
		}

		public void ButtonEvent(InputHelper.Button buttons) {
			if (ScreenManager.IsLocked()) {
				return;
			}
			if (ScreenManager.Instance.HasActiveOverlay()) {
				return;
			}
			// Only one action runs per event, checked in this order. If several flags are set,
			// ViewConvoy wins, then ViewLeader, then ViewCargo, then EndTurn.
			if (buttons.HasFlag(InputHelper.Button.ViewConvoy)) {
				OpenFollowers();
			} else if (buttons.HasFlag(InputHelper.Button.ViewLeader)) {
				OpenProphet();
			} else if (buttons.HasFlag(InputHelper.Button.ViewCargo)) {
				OpenCargo();
			} else if (buttons.HasFlag(InputHelper.Button.EndTurn)) {
				LeaveRest();
			}
		}
		#endregion
		#region Rest Button Calls
		void HealProphet() {
			// The guards repeat the button's interactable checks at call time and also refuse when
			// the cost cannot be paid. The cost is applied before the heal, and the use is spent
			// only after both. Example: with one use left, the heal takes it to 0 and
			// UpdateRestButtons disables both buttons.
			if (CurrentNode.numCampUses == 0) { return; }
			if (!ConvoyHolder.Instance.IsProphetDamaged()) { return; }
			Convoy.ConvoyStatChange cost = Config.GetRestCost(CurrentNode.isMajorCamp, true);
			if(!ConvoyHolder.Instance.CanPayStatCost(cost)) { return; }
			ConvoyHolder.Instance.ApplyStatCost(cost);
			ConvoyHolder.Instance.DoProphetHeal();

			ShowHealFX(healLeaderButton.transform);

			--CurrentNode.numCampUses;
			UpdateRestButtons();
		}

		void HealConvoy() {
			// Follows the same order as HealProphet but uses the convoy cost and the
			// wounded-followers check. Both heals draw from the node's single pool of camp uses.
			if (CurrentNode.numCampUses == 0) { return; }
			if (!ConvoyHolder.Instance.HasWoundedFollowers()) { return; }
			Convoy.ConvoyStatChange cost = Config.GetRestCost(CurrentNode.isMajorCamp, false);
			if (!ConvoyHolder.Instance.CanPayStatCost(cost)) { return; }
			ConvoyHolder.Instance.ApplyStatCost(cost);
			ConvoyHolder.Instance.DoFollowerHeal();

			ShowHealFX(healConvoyButton.transform);
			--CurrentNode.numCampUses;
			UpdateRestButtons();
		}

		void ShowHealFX(Transform parent) {
			SoundManager.PlaySfx("Heal");
			// The pooled effect is reparented onto the button with zero local position and unit
			// scale, so it plays centred on that button.
			GameObject healFx = PrefabPoolManager.Get(FXDictionary.FXname.HEX_BUTTON_TRIGGER);
			healFx.transform.SetParent(parent);
			healFx.transform.localPosition = Vector3.zero;
			healFx.transform.localScale = Vector3.one;
			healFx.gameObject.SetActive(true);
		}

		#endregion

		#region Button Calls
		void HandleOnBuildingButtonClicked(BuildingButton button) {
			Building building = button.LinkedObject;
			if (building == null || !building.CanBeUsed()) {
				return;
			}

			// The chosen building is recorded on TravelData before dispatch. Event buildings
			// trigger their event, every other type goes to ShowBuildingPopup, and the button
			// refreshes afterwards.
			data.CurrentBuilding = building;
			switch (building.buildingType) {
				case Building.BuildingType.Event:
					controller.TriggerEvent(building.GetEvent());
					break;
				default:
					ShowBuildingPopup(building);
					break;
			}

			button.UpdateView();
		}

		/// <summary>
		/// Each popup receives its building before its travel screen is shown; types without a
		/// popup here do nothing.
		/// </summary>
		void ShowBuildingPopup(Building building) {
			switch (building.buildingType) {
				case Building.BuildingType.Shop:
					shopPopup.SetBuilding(building);
					controller.ShowTravelScreen(TravelData.TravelScreen.Shop);
					break;
				case Building.BuildingType.Teacher:
					teacherPopup.SetBuilding(building);
					controller.ShowTravelScreen(TravelData.TravelScreen.Teacher);
					break;
				case Building.BuildingType.Recruiting:
					recruitingPopup.SetBuilding(building);
					controller.ShowTravelScreen(TravelData.TravelScreen.Recruiting);
					break;
				default:
					return;
			}
		}

		public void OpenProphet() {
			controller.ShowTravelScreen(TravelData.TravelScreen.OperatorDetails);
		}

		public void OpenFollowers() {
			controller.ShowTravelScreen(TravelData.TravelScreen.Followers);
		}

		public void OpenCargo() {
			controller.ShowTravelScreen(TravelData.TravelScreen.Cargo);
		}

		public void LeaveRest() {
			// The route decision screen opens only at the end of a route that has options;
			// otherwise travel continues on the road.
			if(data.CurrentRoute.HasReachedEndOfRoute() && controller.CurrentRouteHasOptions()) {
				controller.ShowTravelScreen(TravelData.TravelScreen.RouteDecision);
			} else {
				controller.ShowTravelScreen(TravelData.TravelScreen.Road);
			}
		}
		#endregion
	}
}
