using System;
using System.Reflection;
using JsonFx.Json;

namespace NowhereProphet.Save
{
    // A save game (ISaveGame) of one object: written from it with the save game's own serialization
    // and loaded into it, from the save file or its backup, so that everyone holding it sees the loaded values.
    public abstract class SaveGame<T> : ISaveGame where T : class
    {
        public bool loadBackup;

        public T Data
        {
            get { return (T)saveObject; }
            set { saveObject = value; }
        }

        protected SaveGame()
        {
            encrypt = false;
        }

        protected override void Deserialize()
        {
            CopyValues(JsonReader.Deserialize<T>(decrypted), saveObject);
        }

        protected override string GetSavefileName()
        {
            return SaveFileWriter.GetFilePath(name, loadBackup);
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
