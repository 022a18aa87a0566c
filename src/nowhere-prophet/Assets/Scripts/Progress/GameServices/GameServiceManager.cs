/*
 * Picks the platform service at start-up: Init tries the Steam API and, on success, creates a
 * SteamManager object and uses the Steam proxy; otherwise it falls back to GameServiceProxyNull.
 * Callers reach platform features through Service once Init has run.
 */
using UnityEngine;

namespace NowhereProphet.Progress
{
	public class GameServiceManager : SbAbstractManager
	{
		public enum GameService
		{
			Unknown,
			None,
			Steam,
			Itch,
		}

		public GameService CurrentGameService { get; private set; }
		public IGameServiceProxy Service { get; private set; }

		/// <summary>
		/// ConnectToService must run before GetGameService, which reads CurrentGameService to
		/// choose the proxy.
		/// </summary>
		public override void Init()
		{
			base.Init();
			CurrentGameService = ConnectToService();
			Service = GetGameService();

			// Run any initialization for the service
			Service.Init();
		}
		
		private IGameServiceProxy GetGameService()
		{
			// This will be set at this time
			if(CurrentGameService == GameService.Steam)
			{
				return new GameServiceProxySteam();
			}
			else
			{
				return new GameServiceProxyNull();
			}
		}
		
		private GameService ConnectToService()
		{
			if(CanRunSteam())
			{
				new GameObject("SteamManager").AddComponent<SteamManager>();
				return GameService.Steam;
			}

			// Fallback plan, Null service.
			Debug.LogWarning("SERVICE_STEAM is true but we can't launch the service!");
			return GameService.None;
		}

		/// <summary>
		/// An exception from SteamAPI.Init counts as Steam being unavailable, the same as a false
		/// return.
		/// </summary>
		private bool CanRunSteam()
		{
			try
			{
				return Steamworks.SteamAPI.Init();
			}
			catch(System.Exception e)
			{
				Debug.LogWarning("Not running on a legal platform. Exception:\n" + e.ToString());
				return false;
			}
		}
	}
}
