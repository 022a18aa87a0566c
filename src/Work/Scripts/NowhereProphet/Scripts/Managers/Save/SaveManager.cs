using System;

namespace NowhereProphet.Save
{
    // A save game type (SaveGame) names the file its data goes to and writes and reads it with its own serialization.
    public static class SaveManager
    {
        public static bool Save<TSave, TData>(TData data) where TSave : SaveGame<TData>, new() where TData : class
        {
            return new TSave { Data = data }.Save();
        }

        // Loads into the given object, so that everyone holding it sees the loaded values.
        public static bool Load<TSave, TData>(TData data, bool loadBackup = false) where TSave : SaveGame<TData>, new() where TData : class
        {
            TSave save = new TSave { Data = data, loadBackup = loadBackup };
            try
            {
                return save.Load();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogWarning("[SaveManager] Loading " + save.name + (loadBackup ? " (Backup)" : "") + " failed!\n" + e);
                return false;
            }
        }

        public static bool Delete<TSave, TData>() where TSave : SaveGame<TData>, new() where TData : class
        {
            return SaveFileWriter.DeleteSave(new TSave().name, false, true);
        }
    }
}
