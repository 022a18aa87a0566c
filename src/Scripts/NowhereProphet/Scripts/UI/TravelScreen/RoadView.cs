/*
 * Shows the road map of the current route, lets the player inspect the next nodes and starts
 * travel along a chosen road. Init stores the shared controller and TravelData, subscribes to node
 * clicks, empty-map clicks and the detail box's travel event, then hides the screen. OnCreate
 * draws the route once, and OnShown either resumes an interrupted trip or marks the reachable
 * neighbours. A node click opens its details and cost, and a second click on the same node or the
 * detail button goes through HandleOnNodeTravelStarted, which enters the road on data.CurrentRoute
 * and calls controller.StartTravel. StartMovement and StopMovement switch the top bar, rest
 * button, indicators and sound at the start and end of a trip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NowhereProphet.Progress;
using NowhereProphet.Views;
using UnityEngine.EventSystems;
using Nortevik.Stats;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace NowhereProphet.Travel.Views
{
	/// <summary>Travel screen that displays the Road that leads to the current destination.</summary>
	public class RoadView : AbstractParentScreenController, IInputResponder
	{
		/// <summary>
		/// Both fields are set only in Init, and almost every other method dereferences them, so
		/// Init has to run before the screen is created or shown.
		/// </summary>
		private TravelController controller;
		private TravelData data;

		[SerializeField] private CampBackgroundView campBackgroundView = null;
		[SerializeField] private ScrollRectTweener scrollTweener = null;
		[SerializeField] private SinScale convoyIndicator = null;
		[SerializeField] private RoadMapView roadMapView = null;
		[SerializeField] private SimpleStaticClickView scrollViewClicker = null;
		[SerializeField] private RouteNodeDetailsView nodeDetailView = null;
		[SerializeField] private Button restButton = null;
		[SerializeField] private TextMeshProUGUI restButtonHint = null;
		[SerializeField] private SoftRotator travellingIndicator = null;
		[SerializeField] private ConstantSound travellingSound = null;

		[Header("Map Images")]
		[SerializeField] private Image mapImage = null;

		/// <summary>
		/// DrawRoute sets this to true the first time it runs, so ShowRoute is called once no
		/// matter how often OnCreate is repeated.
		/// </summary>
		[NonSerialized] public bool routeDrawn = false;
		/// <summary>
		/// The road currently drawn as hovered; HighlightRoad keeps it to at most one at a time.
		/// </summary>
		private RouteRoadView currentRoadView;

		/// <summary>
		/// Fraction of the shorter screen side used as the edge margin: on a 1920x1080 screen the
		/// margin is 1080 * 0.2 = 216 pixels.
		/// </summary>
		private const float screenPaddingFactor = 0.2f;

		#region Setup

		public void Init(TravelController controller, TravelData data, Journey journey)
		{
			this.controller = controller;
			this.data = data;

			// start inactive to preserve animation state
			this.campBackgroundView.Init();
			this.scrollTweener.Init();
			this.roadMapView.Init();

			this.roadMapView.onRouteNodeClicked += HandleOnRouteNodeClicked;
			this.scrollViewClicker.onClicked += HandleOnScrollViewClicked;
			this.nodeDetailView.onNodeTravelStarted += HandleOnNodeTravelStarted;
			// The object is deactivated only after the subscriptions above, so the handlers stay
			// attached while the screen is hidden.
			this.gameObject.SetActive(false);
			
			// Reads data.CurrentRoute.CurrentNode, so data must already hold a route when Init
			// runs.
			UpdateCampBackground();
		}
		protected override TopBarView.ShowMode GetTopBarViewMode()
		{
			// The full top bar appears once at least one conflict has been started across all
			// games; a total of zero keeps only the top bar.
			if (GameStats.GetInt(GameStatsScope.Total, "ConflictsStarted") == 0)
				return TopBarView.ShowMode.TopBarOnly;
			return TopBarView.ShowMode.Full;
		}
		#endregion

		public override void OnCreate(ScreenParams screenParams)
		{
			// The route is drawn before base.OnCreate so that node views exist when the base setup
			// and the convoy update run.
			DrawRoute();

			CampBackgroundView.Hide();

			nodeDetailView.gameObject.SetActive(false);
			// The rest button appears only once the total count of visited nodes is non-zero.
			restButton.gameObject.SetActive(GameStats.GetInt(GameStatsScope.Total, "NodesVisited") != 0);

			base.OnCreate(screenParams);

			UpdateConvoyPosition();
			
		}

		public override IEnumerator OnStartShow(ScreenParams screenParams, AnimationParams animParams)
		{
			
			// Needs an Animator on this same object; the "Open" flag is set before the base show
			// coroutine runs and is waited on.
			GetComponent<Animator>().SetBool("Open", true);
			yield return StartCoroutine(base.OnStartShow(screenParams, animParams));
		}

		public override void OnShown(ScreenParams screenParams)
		{
			// If the controller is not activated, nothing resumes, nothing is marked and no help
			// is shown.
			if (!controller.IsActivated()) return;
			if (data.isTravelling)
			{
				// resume travel that got interrupted by tutorial popup
				controller.ContinueTravel();
			}
			else if (data.CurrentRoute.CurrentNode != null)
			{
				// hightlight connected nodes
				MarkTravellableNodeViews(data.CurrentRoute.CurrentNode, true);
				// Restores the idle state for a convoy standing on a node: sound off, top bar and
				// rest button enabled, idle convoy animation.
				StopMovement();
			}

			ShowHelp();
		}

		/// <summary>
		/// Shows at most one help popup, chosen by priority: food or hope under 25 first, then no
		/// days travelled yet in total, then exactly one conflict started in this game.
		/// </summary>
		private void ShowHelp()
		{
			if (!TutorialManager.IsHelpEnabled())
				return;

			if (ConvoyHolder.Instance.Food.Value < 25 || ConvoyHolder.Instance.Hope.Value < 25)
				TutorialManager.ShowHelp("travel_drained", false);
			else if (GameStats.GetInt(GameStatsScope.Total, "DaysTravelled") == 0)
				TutorialManager.ShowHelp("travel_map", false);
			else if (GameStats.GetInt(GameStatsScope.Game, "ConflictsStarted") == 1)
				TutorialManager.ShowHelp("conflict_outcome", false);
		}

		public override void OnHidden(ScreenParams screenParams)
		{
			this.gameObject.SetActive(false);
		}

		public override void OnUncover(ScreenParams screenParams)
		{
			base.OnUncover(screenParams);
		}

		private void DrawRoute()
		{
			if (routeDrawn) return;
			
			routeDrawn = true;
			roadMapView.ShowRoute(data.CurrentRoute);

			// if we're located on a node, scroll to that and highlight node
			if (data.CurrentRoute.CurrentNode != null)
			{
				ScrollToNodePos(data.CurrentRoute.CurrentNode, true);
				// Neighbours are marked here only when the screen is already active; otherwise
				// OnShown marks them when it is shown.
				if (this.gameObject.activeInHierarchy)
					MarkTravellableNodeViews(data.CurrentRoute.CurrentNode, true);
			}

		}

		/// <summary>
		/// Scrolls so the node sits as near the middle of the viewport as the content allows.
		/// Example: content 2000 wide, viewport 1000 wide, node at local x 1000 gives (1000 - 500)
		/// / (2000 - 1000) = 0.5. With instant set the position jumps, otherwise it is tweened.
		/// </summary>
		private void ScrollToNodePos(RouteNode node, bool instant = false)
		{
			if (node == null) return;

			Vector3 localPos = node.view.transform.localPosition;
			Rect contentRect = scrollTweener.GetContentRect();
			Vector2 scrollViewSize = scrollTweener.GetComponent<RectTransform>().rect.size;
			Vector2 scrollViewOffset = scrollViewSize * 0.5f;

			// convert local pos into 0-1 progress in scroll view
			float x = (localPos.x - scrollViewOffset.x) / (contentRect.width - scrollViewSize.x);
			float y = (localPos.y - scrollViewOffset.y) / (contentRect.height - scrollViewSize.y);
			// Nodes close to the content border give values outside 0..1, so both axes are clamped
			// to the scroll limits.
			x = Mathf.Clamp01(x);
			y = Mathf.Clamp01(y);

			var normalizedPercentage = new Vector2(x, y);

			if (instant)
				scrollTweener.SetTo(normalizedPercentage);
			else
				scrollTweener.Scroll(normalizedPercentage);
		}

		/// <summary>
		/// True when the node's transform position lies within the padding margin of any screen
		/// border, measured in screen pixels.
		/// </summary>
		private bool IsNodeOnEdge(RouteNode node)
		{
			float paddingScreen = Mathf.Min(Screen.width, Screen.height) * screenPaddingFactor;
			if (node.view.transform.position.y <= paddingScreen) return true;
			if (node.view.transform.position.y >= Screen.height - paddingScreen) return true;
			if (node.view.transform.position.x <= paddingScreen) return true;
			if (node.view.transform.position.x >= Screen.width - paddingScreen) return true;

			return false;
		}

		/// <summary>
		/// Changes only the nodes connected to sourceNode, never sourceNode itself.
		/// </summary>
		public void MarkTravellableNodeViews(RouteNode sourceNode, bool state)
		{
			List<RouteNode> connectedNodes = sourceNode.GetConnectedNodes();
			for (int i = 0; i < connectedNodes.Count; i++)
			{
				connectedNodes[i].view.MarkAsTravellable(state);
			}
		}

		public void StartMovement()
		{
			// Locks the top bar and shows the travelling hint on the rest button until
			// StopMovement runs at a node.
			TopBarView.EnableInteraction(false);
			UpdateRestButton(false, false);
			travellingIndicator.gameObject.SetActive(true);
			travellingSound.PlaySound();
			convoyIndicator.StopAnim(true);
		}

		public void UpdateConvoyPosition()
		{
			roadMapView.UpdateConvoyPos();
		}

		public void UpdateCurrentNode()
		{
			if (data.CurrentRoute.CurrentNode != null && data.CurrentRoute.CurrentNode.view != null)
				data.CurrentRoute.CurrentNode.view.UpdateVisuals();
		}

		public void StopMovement()
		{
			// The sound stops in every case, but the remaining restore steps need a current node;
			// between nodes the travelling indicator stays on.
			travellingSound.StopSound();

			if (data.CurrentRoute.CurrentNode == null)
				return;

			TopBarView.EnableInteraction(true);
			// Resting is enabled only when the node can be entered.
			UpdateRestButton(true, data.CurrentRoute.CurrentNode.CanBeEntered());

			travellingIndicator.gameObject.SetActive(false);
			convoyIndicator.StartAnim();
		}

		private void UpdateRestButton(bool isAtNode, bool canEnterNode)
		{
			// Picks one of three hints: travelling when not at a node, no camp when the node
			// cannot be entered, resting otherwise.
			restButton.interactable = isAtNode && canEnterNode;

			if (!isAtNode)
				restButtonHint.SetText(LocaStrings.roadHintTravelling);
			else if (!canEnterNode)
				restButtonHint.SetText(LocaStrings.roadHintNoCamp);
			else
				restButtonHint.SetText(LocaStrings.roadHintResting);
		}

		public void UpdateCampBackground()
		{
			campBackgroundView.SetCampBackground(data.CurrentRoute.CurrentNode, ConvoyHolder.Instance.FollowerCount);
		}

		#region Events

		private void OnEnable()
		{
			// Input is registered only while this object is enabled, so hidden screens receive no
			// button events.
			InputHelper.RegisterResponder(this, default(InputHelper.Button));
		}
		private void OnDisable()
		{
			InputHelper.DeRegisterResponder(this);
		}

		/// <summary>
		/// Ignored while the screen manager is locked or an overlay is open. When several flags are
		/// set, the first match wins, in the order convoy, leader, cargo.
		/// </summary>
		public void ButtonEvent(InputHelper.Button buttons)
		{
			if (ScreenManager.IsLocked() || ScreenManager.Instance.HasActiveOverlay())
				return;

			if (buttons.HasFlag(InputHelper.Button.ViewConvoy))
			{
				controller.ShowTravelScreen(TravelData.TravelScreen.Followers);
			}
			else if (buttons.HasFlag(InputHelper.Button.ViewLeader))
			{
				controller.ShowTravelScreen(TravelData.TravelScreen.OperatorDetails);
			}
			else if (buttons.HasFlag(InputHelper.Button.ViewCargo))
			{
				controller.ShowTravelScreen(TravelData.TravelScreen.Cargo);
			}
		}
		#endregion

		#region View

		/// <summary>
		/// A click on empty map space closes the detail box and clears the road highlight, except
		/// during travel.
		/// </summary>
		private void HandleOnScrollViewClicked(PointerEventData eventData)
		{
			if (data.isTravelling)
				return;

			HideNodeDetails();
			HighlightRoad(null);
		}

		private void HandleOnRouteNodeClicked(RouteNode nodeClicked)
		{
			if (data.isTravelling)
				return;

			// if we're already showing details for this node
			// a second click means travel to it
			if (IsShowingNodeDetails() && nodeDetailView.IsNode(nodeClicked))
			{
				HandleOnNodeTravelStarted(nodeClicked);
				HideNodeDetails();
				return;
			}

			// Decides whether the detail box shows the cost and travel button and whether a road
			// is highlighted.
			bool canTravel = data.CurrentRoute.CurrentNode.CanTravelTo(nodeClicked);
			
			nodeDetailView.ShowNodeDetails(nodeClicked, canTravel);

			// Scrolls (tweened) only when the node lies near a screen edge, so central nodes keep
			// the map still.
			if (IsNodeOnEdge(nodeClicked))
				ScrollToNodePos(nodeClicked);


			if (canTravel)
			{
				var road = data.CurrentRoute.CurrentNode.GetRoadTo(nodeClicked);
				HighlightRoad(road.view);

				// Road to chapel and end of game are free
				if (road.terrainType != TerrainType.Crypt)
					nodeDetailView.ShowTravelCost(Config.GetFoodTravelCost(road.numSteps + 1), Config.GetHopeTravelCost(road.numSteps + 1));
				else
					nodeDetailView.ShowTravelCost(0, Config.GetHopeTravelCost(road.numSteps + 1));
			}
			else
			{
				// Clicking the node the convoy stands on replaces the hint with the
				// current-location hint.
				if (data.CurrentRoute.CurrentNode == nodeClicked)
					nodeDetailView.SetCurrentNodeHint();
				HighlightRoad(null);
			}
		}

		public bool IsShowingNodeDetails()
		{
			return nodeDetailView.gameObject.activeSelf;
		}

		public void HideNodeDetails()
		{
			nodeDetailView.gameObject.SetActive(false);
			nodeDetailView.Clear();
		}

		private void HighlightRoad(RouteRoadView view)
		{
			if (currentRoadView != null) currentRoadView.SetHovered(false);
			currentRoadView = view;
			if (currentRoadView != null) currentRoadView.SetHovered(true);
		}

		/// <summary>
		/// Shared by the detail box's travel event and by the second click on a node, so the
		/// reachability check is repeated here.
		/// </summary>
		private void HandleOnNodeTravelStarted(RouteNode nodeClicked)
		{
			// bail out of travelling animation is already in progress
			// user shouldn't be able to travel in this state anyways
			// but race conditions (mouse more vs bar increasing) are possible
			if (!data.CurrentRoute.CurrentNode.CanTravelTo(nodeClicked))
				return;

			// Runs before EnterRoadTo, while CurrentNode is still the node being departed from, so
			// its neighbours lose their travellable mark.
			MarkTravellableNodeViews(data.CurrentRoute.CurrentNode, false);

			nodeDetailView.gameObject.SetActive(false);
			
			data.CurrentRoute.EnterRoadTo(nodeClicked);
			controller.StartTravel();
		}

		/// <summary>
		/// Opens the rest screen, except during travel.
		/// </summary>
		public void LeaveRoad()
		{
			if (data.isTravelling)
				return;

			controller.ShowTravelScreen(TravelData.TravelScreen.Rest);
		}

		public void ShowCargo()
		{
			if (data.isTravelling)
				return;

			controller.ShowTravelScreen(TravelData.TravelScreen.Cargo);
		}

		#endregion

	}
}
