/*
 * Serializable links that store a LinkableAsset by its path string and resolve the object lazily
 * through ResourceManager's shared path cache. Assigning Asset records the asset's path and
 * registers the asset in the cache. After Unity deserializes a link, only the cache is consulted,
 * and the first later read of Asset loads from Resources if the object is still missing. The
 * concrete subclasses fix the asset type and add a constructor that assigns through the Asset
 * setter.
 */
using System;
using NowhereProphet.AssetPrototypes;
using JsonFx.Json;
using UnityEngine;

namespace NowhereProphet
{
    [Serializable]
    public abstract class AssetLinkNew<T> : ISerializationCallbackReceiver where T : LinkableAsset
    {
        /// <summary>
        /// Holds the runtime reference only. Neither Unity nor JsonFx writes it, so it is rebuilt
        /// from assetPath.
        /// </summary>
        [NonSerialized][JsonIgnore] protected T asset;
        [SerializeField]
        public string assetPath = string.Empty;

        [JsonIgnore]
        public T Asset
        {
            get
            {
                // When the object is missing but a path is set, reading Asset reloads it. If the
                // load fails, null is returned and the next read tries again.
                if(CanRelink())
                {
                    RelinkAsset();
                }
                return asset;
            }
            set
            {
                asset = value;
                if(value != null)
                {
                    assetPath = Asset.path;
                }
                else
                {
                    assetPath = string.Empty;
                }

                if(value != null)
                {
                    // Registering the asset under its path lets other links with that path resolve
                    // to this object without loading it. If the path is already cached, the first
                    // object stored for it stays.
                    ResourceManager.AddObject(asset);
                }
            }
        }
        
        public void OnBeforeSerialize()
        {
        }

        public void OnAfterDeserialize()
        {
            if(!string.IsNullOrEmpty(assetPath))
            {
                // Passing false limits the lookup to the cache. A miss leaves asset null but still
                // reports success, and the getter loads the object later.
                RelinkAsset(false);
            }
        }

        public bool CanRelink()
        {
            return asset == null && !string.IsNullOrEmpty(assetPath);
        }

        public bool IsEmpty()
        {
            return asset == null && string.IsNullOrEmpty(assetPath);
        }

        /// <summary>
        /// Returns true at once when an object is already held. Returns false when there is no
        /// path, or when a requested load found nothing.
        /// </summary>
        public bool RelinkAsset(bool loadFromResources = true)
        {
            if(asset != null)
            {
                return true;
            }

            if(string.IsNullOrEmpty(assetPath))
            {
                Debug.LogWarning(this + ": Trying to relink but can't: Asset=" + asset + " and assetPath=" + assetPath + ".");
                return false;
            }
            asset = ResourceManager.GetObject<T>(assetPath, loadFromResources);

            if(asset == null && loadFromResources)
            {
                Debug.LogWarning(this + ": Have assetPath=" + assetPath + " but no asset returned."); 
                return false;
            }
            return true;
        }

        public override string ToString()
        {
            return "AssetLinkNew (" + typeof(T) + ", " + assetPath + ")";
        }
    }

    [Serializable]
    public class CardAssetLink : AssetLinkNew<Card>
    {
        public CardAssetLink(){}
        public CardAssetLink(Card asset)
        {
            Asset = asset;
        }
    }

    [Serializable]
    public class PowerAssetLink : AssetLinkNew<Power>
    {
        public PowerAssetLink(){}
        public PowerAssetLink(Power asset)
        {
            Asset = asset;
        }
    }
    
    [Serializable]
    public class CardAssetLinkBuyable : CardAssetLink
    {
        public Convoy.FollowerSpawnDefinition followerDef;
        public CardAssetLinkBuyable(){}
        public CardAssetLinkBuyable(Card asset)
        {
            Asset = asset;
        }
        public int cost;
    }

    [Serializable]
    public class BuffAssetLink : AssetLinkNew<Buff>
    {
        public BuffAssetLink(){}
        public BuffAssetLink(Buff asset)
        {
            Asset = asset;
        }
    }

    [Serializable]
    public class PortraitAssetLink : AssetLinkNew<PortraitData>
    {
        public PortraitAssetLink(){}
        public PortraitAssetLink(PortraitData asset)
        {
            Asset = asset;
        }
    }
}
