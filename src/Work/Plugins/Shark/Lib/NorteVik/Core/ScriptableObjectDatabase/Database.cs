/*
 * Loads every asset of type T from the Resources path Databases/ plus the type's name, once at
 * construction, and answers all lookups from that list. A type named Card, for example, loads from
 * Databases/Card.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Nortevik.ScriptableObjectDatabase
{
    public class Database<T> : IDatabase where T : BaseModel
    {
        private const string ResourcesFolder = "Databases/";

        protected List<T> data;

        public Database()
        {
            data = new List<T>(Resources.LoadAll<T>(UID));
        }

        public string UID
        {
            get { return ResourcesFolder + EntityName; }
        }

        public Type DataType
        {
            get { return typeof(T); }
        }

        public string EntityName
        {
            get { return typeof(T).Name; }
        }

        public List<T> GetAll()
        {
            // Returns the internal list itself, so changes by callers alter the database's
            // contents.
            return data;
        }

        public T GetByUuid(string uuid)
        {
            // A linear search by asset name that returns null when no name matches.
            return data.Find(item => item.Uuid == uuid);
        }
    }
}
