/*
 * Adds an update check on top of the null proxy: it asks the itch.io API for the latest build on
 * the win channel and compares it with the text of the Resources asset named version. The result
 * arrives asynchronously through the callback given to DoVersionCheck, which is held in a field
 * until the request completes.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace NowhereProphet.Progress
{
	public class GameServiceProxyItch : GameServiceProxyNull
	{
		class VersionData
		{
			public string latest;
		}
		
		const string apiString = "https://itch.io/api/1/x/wharf/latest?target=mimedor/nowhere-prophet&channel_name=";
		/// <summary>
		/// Version strings are split on dots and spaces, so "1.2.3" and "1.2.3 beta" both begin
		/// with the parts 1, 2 and 3.
		/// </summary>
		readonly char[] delimiters = { '.', ' ' };
		
		Action<bool> onResolve;
				
		/// <summary>
		/// A null URI resolves false immediately; otherwise the callback waits for the request's
		/// completed event.
		/// </summary>
		public override void DoVersionCheck(Action<bool> onResolve)
		{
			var apiUri = GetApiURI();
			if(apiUri == null)
			{
				if(onResolve != null)
				{
					onResolve(false);
				}
				return;
			}
			this.onResolve = onResolve;
			UnityWebRequest request = new UnityWebRequest(apiUri, "GET", new DownloadHandlerBuffer(), null);
			var downloadOp = request.SendWebRequest();
			downloadOp.completed += HandleVersionCheckDone;
		}
		
		/// <summary>
		/// Resolves true only when the remote version is newer; a network error resolves false. The
		/// callback is cleared after use so it fires once.
		/// </summary>
		void HandleVersionCheckDone(AsyncOperation async)
		{
			var downloadOp = async as UnityWebRequestAsyncOperation;
			bool versionCheckSuccessful = false;
			if(downloadOp.webRequest.isNetworkError)
			{
				Debug.LogWarning("No connection to webserver for version check");
			}
			else
			{
				var versionData = JsonUtility.FromJson<VersionData>(downloadOp.webRequest.downloadHandler.text);
				versionCheckSuccessful = HasNewVersion(versionData.latest);
			}
			if(onResolve != null)
			{
				onResolve(versionCheckSuccessful);
				onResolve = null;
			}
		}
		
		private string GetApiURI()
		{
			return apiString + "win";
		}
		
		/// <summary>
		/// Compares the first three numeric parts in order and lets the first differing one decide:
		/// local 1.2.3 against remote 1.3.0 ties at 1, then 3 &gt; 2 gives true. Equal versions,
		/// fewer than three parts, or a missing asset or remote value give false.
		/// </summary>
		private bool HasNewVersion(string remoteVersion)
		{
			if(remoteVersion == null)
				return false;
			var localVersionFile = Resources.Load("version") as TextAsset;
			if(localVersionFile == null)
				return false;
			
			var localVersion = localVersionFile.ToString();
			
			Debug.Log("Local version: " + localVersion + "Remote version: " + remoteVersion);

			var remoteVersionNums = remoteVersion.Split(delimiters);
			var localVersionNums = localVersion.Split(delimiters);
			
			if(remoteVersionNums.Length < 3 || localVersionNums.Length < 3)
				return false;
			
			for(int i = 0; i < 3; ++i)
			{
				var cmpResult = CompareToRemote(remoteVersionNums, localVersionNums, i);
				if(cmpResult.HasValue)
					return cmpResult.Value;
			}
			return false;
		}
		
		/// <summary>
		/// Null means the parts at index are equal, telling the caller to look at the next part.
		/// </summary>
		bool? CompareToRemote(string[] remote, string[] local, int index)
		{
			var remoteVersion = int.Parse(remote[index]);
			var localVersion = int.Parse(local[index]);
			if(remoteVersion > localVersion)
				return true;
			else if(remoteVersion < localVersion)
				return false;
			return null;
		}
	}
}
