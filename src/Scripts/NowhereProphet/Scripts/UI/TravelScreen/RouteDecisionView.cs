/*
 * Lets the player choose the next route on the minimap and commit to it. Init sets up the minimap,
 * subscribes to its selection event and the accept button, clears the selection and hides the
 * screen. A selection stores the edge id in selectedOption and fills the detail box from the
 * edge's route option and the target node's location asset. Accept passes that id to
 * controller.EnterRoute and then switches to the Road screen.
 */
using System;
using NowhereProphet.AssetPrototypes;
using TMPro;
using Nortevik.Localization;
using UnityEngine;
using UnityEngine.UI;
using System.Text;

namespace NowhereProphet.Travel.Views
{
	public class RouteDecisionView : AbstractScreenController
	{
		[SerializeField] private TravelMinimapView miniMapView = null;

		[Header("Selection Details")]
		[SerializeField] private GameObject detailBox = null;
		[SerializeField] private TextMeshProUGUI routeName = null;
		[SerializeField] private TextMeshProUGUI routeDescription = null;
		[SerializeField] private TextMeshProUGUI routeDescriptionValues = null;
		[SerializeField] private Graphic routeColor = null;
		[SerializeField] private TextMeshProUGUI targetName = null;
		[SerializeField] private TextMeshProUGUI targetDescription = null;
		[SerializeField] private Graphic targetColor = null;
		[SerializeField] private Button acceptButton = null;

		private TravelController controller;
		private TravelData data;
		/// <summary>
		/// -1 means nothing is selected; otherwise it holds the id of the selected edge, which is
		/// passed to EnterRoute.
		/// </summary>
		private int selectedOption = -1;

		#region Init

		public void Init(TravelController controller, TravelData data, Journey journey)
		{
			this.controller = controller;
			this.data = data;
			
			miniMapView.Init(data, journey);
			miniMapView.onRouteOptionSelected += HandleOnRouteSelected;
			acceptButton.onClick.AddListener(HandleAcceptRoute);

			// Starts with no selection, so the detail box is hidden until the minimap reports a
			// route.
			SetSelectedRoute(null, null, false);
			this.gameObject.SetActive(false);
		}

		public override void OnCreate(ScreenParams screenParams)
		{
			base.OnCreate(screenParams);

			// Refreshes the minimap from data each time the screen is created, after the base
			// setup.
			miniMapView.UpdateView(data);
		}

		#endregion

		#region Events

		private void HandleOnRouteSelected(Journey.Edge edge, Journey.Node targetNode, bool canTravel)
		{
			SetSelectedRoute(edge, targetNode, canTravel);
		}

		private void HandleAcceptRoute()
		{
			// The route is entered first and the Road screen is shown afterwards, using whatever
			// id was last selected.
			controller.EnterRoute(selectedOption);
			controller.ShowTravelScreen(TravelData.TravelScreen.Road);
		}

		#endregion

		#region View

		/// <summary>
		/// A null edge or target clears the selection and hides the box; an edge with a negative id
		/// is also treated as no selection. canTravel only decides whether the accept button works;
		/// details are shown either way.
		/// </summary>
		public void SetSelectedRoute(Journey.Edge edge, Journey.Node targetNode, bool canTravel)
		{
			if (edge == null || targetNode == null)
				selectedOption = -1;
			else
				selectedOption = edge.id;

			bool hasRoute = selectedOption >= 0;
			detailBox.SetActive(hasRoute);

			if (!hasRoute) return;

			string[] routeTexts = GetRouteTexts(edge, targetNode);

			routeName.text = LocaStrings.GetFactionName(edge.routeOption.faction);
			routeDescription.text = routeTexts[0];
			routeDescriptionValues.text = routeTexts[1];

			targetName.text = GetTargetHeaderText(targetNode.locationAsset.Asset);
			targetDescription.text = GetTargetHintText(targetNode.locationAsset.Asset, edge.routeOption.bossOverrideName);
			targetColor.color = GetColor(targetNode.locationAsset.Asset.locationType);

			acceptButton.interactable = canTravel;
		}

		/// <summary>
		/// Builds two parallel texts: labels in the first string and values in the second, placed
		/// side by side. Example: difficulty 2 and difficultyEnd 4 give the value line
		/// "&lt;level&gt; 2 - 4" next to the enemies label.
		/// </summary>
		private string[] GetRouteTexts(Journey.Edge edge, Journey.Node targetNode)
		{
			StringBuilder sbDesc = new StringBuilder();
			StringBuilder sbValues = new StringBuilder();

			bool printedValues = false;

			// Description
			// Enemies x1 - x3
			sbDesc.AppendLine(LocaStrings.routeOptionDescEnemies);
			sbValues.Append(LocaStrings.level);
			sbValues.Append(" ");
			sbValues.Append(edge.routeOption.difficulty);
			sbValues.Append(" - ");
			sbValues.AppendLine(edge.routeOption.difficultyEnd.ToString());

			// Description
			// Terrain:
			sbDesc.AppendLine(LocaStrings.routeOptionDescTerrain);
			sbValues.AppendLine(LocaStrings.GetTerrainName(edge.routeOption.difficultTerrain));

			// Description
			// Special:
			if (!string.IsNullOrEmpty(edge.routeOption.eventLocationDisplayName))
			{
				sbValues.AppendLine(Localizer.Get(edge.routeOption.eventLocationDisplayName, true));
				printedValues = true;
			}
			if (!edge.routeOption.isExplored)
			{
				sbValues.AppendLine(LocaStrings.routeOptionDescSpecialUnexplored);
				printedValues = true;
			}
			// The Special label is added only when at least one special value line was written;
			// with two values, it sits beside the first.
			if (printedValues)
				sbDesc.AppendLine(LocaStrings.routeOptionDescSpecial);


			return new string[] { sbDesc.ToString(), sbValues.ToString() };
		}

		/// <summary>
		/// Returns null for missing data; a blank or whitespace-only display name falls back to the
		/// localized location type.
		/// </summary>
		private string GetTargetHeaderText(LocationData data)
		{
			if (data == null)
				return null;

			// Use location type name as default
			if (data.displayName.Trim().Length == 0)
				return Localizer.Get(data.displayType, true);

			return Localizer.Get(data.displayName, true);
		}

		/// <summary>
		/// Type description first, then a blank line and the italic location hint if present, then
		/// a blank line and a bold boss line if a boss override exists.
		/// </summary>
		private string GetTargetHintText(LocationData data, string bossOverride)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(LocaStrings.GetRouteTargetDescription(data.locationType));

			// hint
			if (!string.IsNullOrEmpty(data.locationHint))
			{
				sb.AppendLine();
				sb.AppendLine();
				sb.Append("<i>");
				sb.Append(Localizer.Get(data.locationHint, true));
				sb.Append("</i>");
			}

			if (!string.IsNullOrEmpty(bossOverride))
			{
				sb.AppendLine();
				sb.AppendLine();
				sb.Append("<b>");
				sb.Append(LocaStrings.routeNodeHintBoss);
				sb.Append(" ");
				sb.Append(Localizer.Get(bossOverride, true));
				sb.Append("</b>");
			}

			return sb.ToString();
		}

		/// <summary>
		/// Strongholds use the warning colour; every other location type uses the positive colour.
		/// </summary>
		private Color GetColor(LocationType type)
		{
			switch (type)
			{
				case LocationType.Stronghold:
					return Config.warningColor;
				default:
					return Config.positiveColor;
			}
		}
		#endregion

	}
}
