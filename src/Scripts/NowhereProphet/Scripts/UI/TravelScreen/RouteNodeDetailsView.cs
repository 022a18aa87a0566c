/*
 * Shows a box beside a clicked route node with its type, terrain, hints and travel cost, plus a
 * travel button. ShowNodeDetails stores the node, fills the texts, places the box on the screen
 * side that faces the centre and activates it. The stored node lasts until Clear, so callers can
 * use IsNode to detect a second click on the same node. The cost text is set separately through
 * ShowTravelCost, and StartTravel raises onNodeTravelStarted with the stored node.
 */
using System;
using System.Text;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Nortevik.Localization;

namespace NowhereProphet.Travel.Views
{
	/// <summary>
	/// Displays details about the next RouteNode the player is hovering over.
	/// </summary>
	public class RouteNodeDetailsView : MonoBehaviour
	{
		[SerializeField] private RectTransform posTransform = null;
		[SerializeField] private RectTransform boxTransform = null;
		[SerializeField] private RectTransform arrowTransform = null;
		[SerializeField] private TextMeshProUGUI nodeType = null;
		[SerializeField] private GameObject terrainHeader = null;
		[SerializeField] private TextMeshProUGUI terrainType = null;
		[SerializeField] private GameObject hintHeader = null;
		[SerializeField] private TextMeshProUGUI hints = null;
		[SerializeField] private TextMeshProUGUI cost = null;
		[SerializeField] private Button button = null;

		/// <summary>
		/// Set by ShowNodeDetails and cleared by Clear; StartTravel sends this node to subscribers.
		/// </summary>
		private RouteNode node;

		public event Action<RouteNode> onNodeTravelStarted;

		/// <summary>
		/// Reference comparison; after Clear it is false for every non-null node.
		/// </summary>
		public bool IsNode(RouteNode node) { return this.node == node; }

		public void Clear()
		{
			this.node = null;
		}

		public void ShowNodeDetails(RouteNode node, bool canTravel)
		{
			this.node = node;
			UpdateVisuals(canTravel);
			UpdatePosition(canTravel);
			this.gameObject.SetActive(true);
		}

		private void UpdateVisuals(bool canTravel)
		{
			// Node Type:
			// Enemies
			nodeType.text = GetNodeTypeText(node);
			// The type row hides itself when the text is null or empty.
			nodeType.gameObject.SetActive(!string.IsNullOrEmpty(nodeType.text));

			// Terrain:
			// Flatland
			// Dry
			bool hasTerrainType = node.terrainType != TerrainType.Savannah && node.terrainType != TerrainType.Crypt;
			terrainHeader.gameObject.SetActive(hasTerrainType);
			terrainType.gameObject.SetActive(hasTerrainType);
			if (hasTerrainType)
				terrainType.text = LocaStrings.GetTerrainName(node.terrainType);

			// Hint
			// Look keen!
			// this one will show
			hints.text = GetHintsText(node);
			hints.color = GetHintsColor(node);
			hints.gameObject.SetActive(!string.IsNullOrEmpty(hints.text));
			// The hint header follows the hint text, so it disappears together with an empty hint.
			hintHeader.gameObject.SetActive(hints.gameObject.activeSelf);

			// New nodes can show cost at time of hover
			cost.gameObject.SetActive(canTravel);

			// Show travel button after cost has been set (cost might overwrite button active state)
			button.gameObject.SetActive(canTravel);
		}

		/// <summary>
		/// Priority: the location name, then a faction fortification name, then camp, then the
		/// generic empty-node text.
		/// </summary>
		private string GetNodeTypeText(RouteNode node)
		{
			if (node.HasLocation())
				return Localizer.Get(node.location.LocationDataName, true);

			if (node.nodeType == RouteNodeType.Fortification)
				return LocaStrings.GetFortificationName(node.faction);
			if (node.nodeType == RouteNodeType.Camp)
				return LocaStrings.routeNodeCamp;
			return LocaStrings.routeNodeNothing;
		}

		/// <summary>
		/// Priority: visited, then milestone, then location hints, then an override hint, then a
		/// text by node type; other types get null, which hides the hint row.
		/// </summary>
		private string GetHintsText(RouteNode node)
		{
			// if visited, explain no further loot
			if (node.isVisited)
				return LocaStrings.routeNodeHintVisited;

			// ignore location hint if there's a more interesting hint
			if (node.nodeType == RouteNodeType.Milestone)
				return GetMilestoneHintText(node);

			if (node.HasLocation())
				return GetLocationHinttext(node);

			if (node.HasOverrideHint())
				return node.GetOverrideHint();

			switch (node.nodeType)
			{
				case RouteNodeType.Camp:
					return LocaStrings.routeNodeHintCamp;
				case RouteNodeType.Loot:
				case RouteNodeType.Food:
					return LocaStrings.GetNodeHintReward(node.rewardType);
				case RouteNodeType.Quest:
					return LocaStrings.routeNodeHintQuest;
				case RouteNodeType.Fortification:
					return LocaStrings.routeNodeHintFortification;
				default:
					return null;
			}
		}

		/// <summary>
		/// The base hint is the milestone text; an override hint adds a red line with the boss
		/// label and the override text.
		/// </summary>
		private string GetMilestoneHintText(RouteNode node)
		{
			string hint;

			if (node.location.LocationDataHint.Trim().Length == 0)
				hint = LocaStrings.routeNodeHintMilestone;
			else
				hint = LocaStrings.routeNodeHintMilestone;

			if (node.HasOverrideHint())
				return hint + "\n" + "<style=red>" + LocaStrings.routeNodeHintBoss + " " + node.GetOverrideHint();

			return hint;
		}

		/// <summary>
		/// Adds lines in this order: override hint, location hint, camp (major or normal), then one
		/// line per building that has a hint. Buildings whose hint is null add nothing, and the
		/// result ends with a newline.
		/// </summary>
		private string GetLocationHinttext(RouteNode node)
		{
			if (!node.HasLocation())
				return null;

			StringBuilder sb = new StringBuilder();

			if (node.HasOverrideHint())
				sb.AppendLine(node.GetOverrideHint());

			if (node.location.LocationDataHint.Trim().Length > 0)
				sb.AppendLine(Localizer.Get(node.location.LocationDataHint, true));

			if (node.hasCamp)
				sb.AppendLine(node.isMajorCamp ? LocaStrings.routeNodeHintCampMajor : LocaStrings.routeNodeHintCamp);

			// detail choresposing to building action types
			string buildingHint;
			for (int i = 0; i < node.location.buildings.Count; i++)
			{
				buildingHint = LocaStrings.GetBuildingTypeHint(node.location.buildings[i]);
				if (buildingHint != null)
					sb.AppendLine(buildingHint);
			}


			return sb.ToString();
		}

		/// <summary>
		/// Called after ShowNodeDetails for the current node; it replaces the hint text and colour
		/// and forces the hint row on.
		/// </summary>
		public void SetCurrentNodeHint()
		{
			hints.text = LocaStrings.routeNodeHintCurrent;
			hints.color = Config.xpColor;
			hints.gameObject.SetActive(true);
			hintHeader.gameObject.SetActive(true);
		}

		/// <summary>
		/// The first match sets the colour: grey if visited, then reward, then quest or milestone,
		/// then location or camp, then fortification, else white.
		/// </summary>
		private Color GetHintsColor(RouteNode node)
		{
			if (node.isVisited)
				return Color.grey;

			if (node.IsReward())
				return Config.rewardColor;

			if (node.nodeType == RouteNodeType.Quest || node.nodeType == RouteNodeType.Milestone)
				return Config.xpColor;

			if (node.IsLocationType() || node.hasCamp)
				return Config.positiveColor;

			if (node.nodeType == RouteNodeType.Fortification)
				return Config.warningColor;

			return Color.white;
		}

		/// <summary>
		/// Places the box on the side facing the screen centre. Example: on a 1920-wide screen a
		/// node at x 1500 gives showRight, so the pivot sits on the box's right edge, the box is
		/// shifted 50 units left and the arrow is flipped. The vertical pivot is 0.7 in the upper
		/// half and 0.3 in the lower half, and 0.5 for untravellable empty nodes.
		/// </summary>
		private void UpdatePosition(bool canTravel)
		{
			posTransform.position = node.view.transform.position;
			bool showRight, showTop;
			bool showTopAlways = !canTravel && node.nodeType == RouteNodeType.None;

			// Choose order based on node position

			// Keep right and left positions swapped for now
			showRight = posTransform.position.x > Screen.width / 2f;
			showTop = posTransform.position.y > Screen.height / 2f;

			// Pivot
			boxTransform.pivot = new Vector2(showRight ? 1 : 0, showTopAlways ? 0.5f : showTop ? 0.7f : 0.3f);

			// Position
			boxTransform.anchoredPosition = new Vector2(showRight ? -50 : 50, 0);

			// Arrow pos
			arrowTransform.anchorMin = new Vector2(showRight ? 0 : 1, 0.5f);
			arrowTransform.anchorMax = arrowTransform.anchorMin;
			arrowTransform.anchoredPosition = new Vector2(showRight ? 16 : -16, 0);

			// Arrow direction
			arrowTransform.localScale = new Vector3(showRight ? 1 : -1, 1, 1);
		}

		public void ShowTravelCost(int foodCost, int hopeCost)
		{
			// Only visible when UpdateVisuals enabled the cost row, which it does only for
			// travellable nodes.
			cost.text = LocaStrings.GetTravelResourceCost(foodCost, hopeCost);
		}

		public void StartTravel()
		{
			// Does nothing when there are no subscribers; otherwise it passes the stored node,
			// which is null after Clear.
			if (onNodeTravelStarted != null) onNodeTravelStarted.Invoke(node);
		}
	}
}
