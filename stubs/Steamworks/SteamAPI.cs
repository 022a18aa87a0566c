// Stand-in for Steamworks.SteamAPI and AppId_t (Steamworks.NET): no Steam client here, so every call answers "not available".
namespace Steamworks
{
    public struct AppId_t
    {
        public uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
    }

    public static class SteamAPI
    {
        public static bool RestartAppIfNecessary(AppId_t unOwnAppID) => false;
        /// <summary>
        /// Always fails here, unlike Steamworks.NET with Steam running.
        /// </summary>
        public static bool Init() => false;
        public static void RunCallbacks() { }
        public static void Shutdown() { }
    }
}
