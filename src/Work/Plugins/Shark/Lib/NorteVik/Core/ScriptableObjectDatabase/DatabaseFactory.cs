/*
 * A lazily created singleton that caches one database per game ID and type, so each database loads
 * its assets only once.
 */
using System.Collections.Generic;

namespace Nortevik.ScriptableObjectDatabase
{
    public class DatabaseFactory
    {
        private static DatabaseFactory instance;

        private Dictionary<string, IDatabase> databases = new Dictionary<string, IDatabase>();

        public static DatabaseFactory Instance
        {
            get
            {
                if (instance == null)
                    instance = new DatabaseFactory();
                return instance;
            }
        }

        public T GetForGame<T>() where T : IDatabase, new()
        {
            return GetForGame<T>(string.Empty);
        }

        public T GetForGame<T>(string gameID) where T : IDatabase, new()
        {
            // The key joins the ID and the type's full name; an empty ID gives "/" followed by the
            // full name.
            string key = gameID + "/" + typeof(T).FullName;
            IDatabase database;
            if (!databases.TryGetValue(key, out database))
            {
                // The first request constructs the database, which runs its load.
                database = new T();
                databases.Add(key, database);
            }
            return (T)database;
        }
    }
}
