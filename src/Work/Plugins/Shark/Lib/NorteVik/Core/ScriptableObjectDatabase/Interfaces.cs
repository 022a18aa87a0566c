/*
 * Identifies a database by its UID, the data type it stores and an entity name.
 */
using System;
using UnityEngine;

namespace Nortevik.ScriptableObjectDatabase
{
    public interface IDatabase
    {
        string UID { get; }
        Type DataType { get; }
        string EntityName { get; }
    }
}
