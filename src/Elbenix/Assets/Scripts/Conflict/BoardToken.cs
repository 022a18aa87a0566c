/*
 * Abstract base for every board token. It stores the owner side and a UID that defaults to -1, and
 * requires subclasses to supply grid membership, a position and a view. ToString defers to
 * GetDisplayName, which falls back to the type name and UID unless a subclass overrides it.
 */
using System;
using NowhereProphet.Conflict.Views;

namespace NowhereProphet.Conflict
{
    [Serializable]
    public abstract class BoardToken
    {
        public abstract bool isInGrid { get; }
        public abstract GridPos Pos { get; set; }

        public int ownerSide;

        public int UID = -1;

        public abstract BoardTokenView baseView { get; }

        protected BoardToken() { }

        public virtual string GetDisplayName()
        {
            return GetType() + " UID: " + UID;
        }

        public override string ToString()
        {
            return GetDisplayName();
        }
    }
}
