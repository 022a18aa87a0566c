using System;
using System.Reflection;
using JsonFx.Json;

namespace NowhereProphet.Save
{
    // A save game type (ISaveGame) names the file its data goes to; the data itself is written as JSON by the SaveFileWriter.
    public static class SaveManager
    {
        public static bool Save<TSave, TData>(TData data) where TSave : ISaveGame, new() where TData : class
        {
            return SaveFileWriter.Save(data, GetSaveName<TSave>());
        }

        // Loads into the given object, so that everyone holding it sees the loaded values.
        public static bool Load<TSave, TData>(TData data, bool loadBackup = false) where TSave : ISaveGame, new() where TData : class
        {
            string saveName = GetSaveName<TSave>();
            if (!SaveFileWriter.SaveFileExists(saveName, loadBackup))
                return false;

            TData loaded = null;
            try
            {
                if (!SaveFileWriter.Load(ref loaded, saveName, loadBackup))
                    return false;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogWarning("[SaveManager] Loading " + saveName + (loadBackup ? " (Backup)" : "") + " failed!\n" + e);
                return false;
            }

            CopyValues(loaded, data);
            return true;
        }

        public static bool Delete<TSave, TData>() where TSave : ISaveGame, new() where TData : class
        {
            return SaveFileWriter.DeleteSave(GetSaveName<TSave>(), false, true);
        }

        static string GetSaveName<TSave>() where TSave : ISaveGame, new()
        {
            return new TSave().name;
        }

        // Copies what JsonFx saves: public fields and public properties with a getter and a setter.
        static void CopyValues(object from, object to)
        {
            Type type = from.GetType();

            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (IsSaved(field))
                    field.SetValue(to, field.GetValue(from));
            }

            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanRead && property.CanWrite && property.GetSetMethod() != null
                    && property.GetIndexParameters().Length == 0 && IsSaved(property))
                    property.SetValue(to, property.GetValue(from));
            }
        }

        static bool IsSaved(MemberInfo member)
        {
            return !member.IsDefined(typeof(JsonIgnoreAttribute), true) && !member.IsDefined(typeof(NonSerializedAttribute), false);
        }
    }
}
