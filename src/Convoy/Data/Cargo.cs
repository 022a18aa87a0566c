/*
 * Base for convoy cargo entries. Each getter returns an empty or neutral default; subclasses
 * override the getters they need and must implement RelinkAsset.
 */
using UnityEngine;
using NowhereProphet.AssetPrototypes;

namespace NowhereProphet.Convoy
{
    public abstract class Cargo
    {
        public int displayIndex;
        public bool isNew = true;

        public virtual string GetName()
        {
            return string.Empty;
        }

        public virtual string GetDescription()
        {
            return string.Empty;
        }

        public virtual string GetCargoTypeName()
        {
            return string.Empty;
        }

        public virtual bool CanBeRemoved()
        {
            // With the base GetValue of 0, cargo can be removed only when a subclass gives it a
            // positive value.
            return GetValue() > 0;
        }

        public virtual int GetValue()
        {
            return 0;
        }

        public virtual int GetTrashValue()
        {
            // Trash and sell values both default to GetValue.
            return GetValue();
        }

        public virtual int GetSellValue()
        {
            return GetValue();
        }

        public virtual Sprite GetImage()
        {
            return null;
        }

        public virtual Color GetHueColor()
        {
            return Color.white;
        }

        public virtual int GetSortPrio()
        {
            return 0;
        }

        public abstract bool RelinkAsset();
    }
}
