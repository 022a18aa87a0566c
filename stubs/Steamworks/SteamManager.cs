// Stand-in for SteamManager (the MonoBehaviour Steamworks.NET ships for Unity): starts Steam if it can, which here it cannot.
using UnityEngine;
using Steamworks;

public class SteamManager : MonoBehaviour
{
    public static bool Initialized { get; private set; }

    private void Awake()
    {
        if (SteamAPI.RestartAppIfNecessary(new AppId_t(0)))
        {
            Application.Quit();
            return;
        }
        Initialized = SteamAPI.Init();
    }

    private void Update()
    {
        if (Initialized) SteamAPI.RunCallbacks();
    }

    private void OnDestroy()
    {
        if (!Initialized) return;
        SteamAPI.Shutdown();
        Initialized = false;
    }
}
