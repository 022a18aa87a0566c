/*
 * Base class for database assets; an asset's Uuid is its asset name.
 */
using UnityEngine;

namespace Nortevik.ScriptableObjectDatabase
{
    public abstract class BaseModel : ScriptableObject
    {
        public string Uuid
        {
            get { return name; }
        }
    }
}
