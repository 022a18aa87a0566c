/*
 * Route map harness. OnEnable loads the journey database, creates and initialises the factories,
 * subscribes to node clicks, initialises the revealer and generates a route. GenerateRoute picks a
 * config, builds a RouteGenerator and stores the Route it returns, and ShowMap passes that route
 * to the view. Cheat keys in Update regenerate and show the map, move to a random outgoing node,
 * or take a travel step.
 */
using System;
using UnityEngine;
using Nortevik.ScriptableObjectDatabase;

using NowhereProphet.AssetPrototypes;
using NowhereProphet.Travel.RouteGeneration;
using NowhereProphet.Travel.Views;

namespace NowhereProphet.Travel
{
	/// <summary>
	/// ExecuteInEditMode makes OnEnable, OnDisable and Update run in the editor as well as in play
	/// mode.
	/// </summary>
	[ExecuteInEditMode]
	public class TestMapController : MonoBehaviour
	{
		[Header("Viz")]
		public RoadMapView roadMapView;
		public RoadMapViewRevealer roadMapViewRevealer;

		[Header("Rnd")]
		public bool useRandomSeed;
		public int randomSeed;


		[Header("Cfg")]
		public int numJourney;
		public bool useCustomConfig;
		public JourneyData journeyConfig;
		public RouteMapConfig config;

		JourneyDatabase journeyDatabase;
		RewardFactory rewardFactory;
		EquipmentFactory equipmentFactory;
		FollowerFactory followerFactory;
		OperatorFactory operatorFactory;

		Route route;
		RouteGenerator generator;

		void OnEnable()
		{
			journeyDatabase = DatabaseFactory.Instance.GetForGame<JourneyDatabase>();
			
			rewardFactory = new RewardFactory();
			rewardFactory.Init();

			equipmentFactory = new EquipmentFactory();
			equipmentFactory.Init();

			followerFactory = new FollowerFactory();
			followerFactory.Init();

			operatorFactory = new OperatorFactory();
			operatorFactory.Init();

			// Subscribe to map events.
			roadMapView.onRouteNodeClicked += HandleOnRouteNodeClicked;

			// Reveal set-ups.
			roadMapViewRevealer.Init();

			GenerateRoute();
		}

		void OnDisable()
		{
			// Unsubscribe.
			roadMapView.onRouteNodeClicked -= HandleOnRouteNodeClicked;
		}

		public void GenerateRoute()
		{
			// Get config.
			RouteMapConfig r_config = null;
			// Config priority is as follows. Without useCustomConfig, the journey database entry
			// at numJourney is used. With it, journeyConfig's routeConfig is used, falling back to
			// the inline config.
			if (!useCustomConfig)
			{
				JourneyData jData = journeyDatabase.GetByIndex(numJourney);
				if (jData != null)
				{
					r_config = jData.routeConfig;
				}
			}
			else
			{
				if (journeyConfig != null)
				{
					r_config = journeyConfig.routeConfig;
				}
				else
				{
					r_config = config;
				}
			}

			// When no config is found, the method returns early and route keeps its previous
			// value.
			if (r_config == null)
			{
				return;
			}

			generator = new RouteGenerator();
			// When useRandomSeed is set, the generator receives a System.Random built from
			// randomSeed; otherwise it receives null.
			if (useRandomSeed)
			{
				generator.Init(new System.Random(randomSeed));
			}
			else
			{
				generator.Init(null);
			}

			route = generator.GenerateRoute(null, r_config);
		}

		public void ShowMap()
		{
			roadMapView.ShowRoute(route);	
		}

		void HandleOnRouteNodeClicked(RouteNode nodeClicked)
		{
			// Clicks are ignored until the route has a current node. A move happens only when that
			// node reports that it can travel to the clicked node.
			if (route.CurrentNode == null)
			{
				return;
			}
			
			if (route.CurrentNode.CanTravelTo(nodeClicked))
			{
				route.EnterRoadTo(nodeClicked);
			}
		}
		
		void Update()
		{
			if (InputHelper.GetCheatKeyDown(KeyCode.Escape))
			{
				GenerateRoute();
				ShowMap();
			}

			if (InputHelper.GetCheatKeyDown(KeyCode.G) && route.CurrentNode != null)
			{
				route.EnterRoadTo(route.CurrentNode.GetOutgoingNodes().GetRandom());
			}

			if (InputHelper.GetCheatKeyDown(KeyCode.H))
			{
				route.DoTravelStep();
				roadMapView.UpdateConvoyPos();

				RouteStep step = route.GetCurrentStep();
				if (step != null)
				{
					Debug.Log( "Hit Event Step: " + step.eventType);
				}
			}
		}
	}
}
