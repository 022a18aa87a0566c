/*
 * Reads and writes JSON save files in the application's persistent data folder. Each save name
 * maps to a .sav file, with a .bak backup beside it. Save serializes with JsonFx, and Load
 * deserializes the text returned by LoadRaw. BackupSave and RestoreBackup copy one file over the
 * other. IO failures are logged and reported as false or null instead of thrown.
 */
using System.IO;
using JsonFx.Json;
using UnityEngine;

namespace NowhereProphet.Save
{
    public static class SaveFileWriter
    {
        const string saveExtension = ".sav";
        const string backupExtension = ".bak";

        public static string GetFilePath(string saveName, bool backup)
        {
            // A save name journeyData with backup true gives the persistent path, then
            // /journeyData.bak.
            return Application.persistentDataPath + "/" + saveName + (backup ? backupExtension : saveExtension);
        }

        public static bool SaveFileExists(string saveName, bool backup = false)
        {
            return File.Exists(GetFilePath(saveName, backup));
        }

        public static bool Save(object data, string saveName)
        {
            string filename = GetFilePath(saveName, false);

            try
            {
                // Creates the folder if needed; a folder that already exists is not an error.
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllText(filename, JsonWriter.Serialize(data));
            }
            catch (IOException e)
            {
                Debug.LogError("[SaveFileWriter] Could not write " + filename + ":\n" + e.Message);
                return false;
            }

            return true;
        }

        public static bool Load<T>(ref T data, string saveName, bool loadBackup = false)
        {
            string json = LoadRaw(saveName, loadBackup);
            if (string.IsNullOrEmpty(json))
                return false;

            // Deserialization exceptions are not caught here and propagate to the caller.
            T loaded = JsonReader.Deserialize<T>(json);
            if (loaded == null)
                return false;

            // data keeps its old value on every false return, since it is only assigned here.
            data = loaded;
            return true;
        }

        public static string LoadRaw(string saveName, bool loadBackup = false)
        {
            string filename = GetFilePath(saveName, loadBackup);
            // A missing file returns null without logging.
            if (!File.Exists(filename))
                return null;

            try
            {
                return File.ReadAllText(filename);
            }
            catch (IOException e)
            {
                Debug.LogError("[SaveFileWriter] Could not read " + filename + ":\n" + e.Message);
                return null;
            }
        }

        public static bool DeleteSave(string saveName, bool backup = false, bool includeBackup = false)
        {
            try
            {
                // File.Delete does not throw for a missing file, so deleting a save that does not
                // exist returns true.
                File.Delete(GetFilePath(saveName, backup));
                if (includeBackup)
                    File.Delete(GetFilePath(saveName, true));
            }
            catch (IOException e)
            {
                Debug.LogError("[SaveFileWriter] Could not delete " + saveName + ":\n" + e.Message);
                return false;
            }

            return true;
        }

        public static bool BackupSave(string saveName)
        {
            return CopyFile(GetFilePath(saveName, false), GetFilePath(saveName, true));
        }

        public static bool RestoreBackup(string saveName)
        {
            return CopyFile(GetFilePath(saveName, true), GetFilePath(saveName, false));
        }

        static bool CopyFile(string from, string to)
        {
            // A missing source returns false without logging.
            if (!File.Exists(from))
                return false;

            try
            {
                // The true argument overwrites an existing target.
                File.Copy(from, to, true);
            }
            catch (IOException e)
            {
                Debug.LogError("[SaveFileWriter] Could not copy " + from + " to " + to + ":\n" + e.Message);
                return false;
            }

            return true;
        }
    }
}
