/*
 * Keeps a serializable reference to a ScriptableObject by name, and reloads the object from
 * Resources when no object is cached. This covers links restored from JSON, where the object field
 * is ignored and only the name is written. The Asset setter keeps the name in step with the object
 * it is given. The getter falls back to RelinkAsset, which loads from a folder chosen by
 * GetAssetPath from the type argument, followed by the stored name. Two subclasses fix the type
 * argument for valuables and equipment.
 */
using System;
using Debug = UnityEngine.Debug;
using UnityEngine;
using JsonFx.Json;

using NowhereProphet.Conflict;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.GameEvents;

namespace NowhereProphet
{
	[Serializable]
	public class AssetLink<T> where T : ScriptableObject
	{
		[JsonIgnore]
		protected T asset;
		[SerializeField]
		public string assetName = string.Empty;

		public AssetLink(){ }
		public AssetLink(T asset){
			Asset = asset;
		}

		[JsonIgnore]
		public T Asset
		{
			get
			{
				if(asset != null) return asset;
				// A null or empty name returns null without logging, so from the getter
				// RelinkAsset's missing-name warning is never reached.
				if( string.IsNullOrEmpty(assetName)) return null;

				RelinkAsset();
				return asset;
			}
			set
			{
				asset = value;
				// Setting null also clears the name, so later reads return null without trying a
				// load.
				if(value != null) assetName = value.name;
				else assetName = null;
			}
		}

		public bool RelinkAsset(){
			if(assetName != null) {
				// Example: an EquipmentAssetLink with assetName "Sword" loads
				// "EquipmentTemplates/Sword".
				asset = UnityEngine.Resources.Load<T>( GetAssetPath() + this.assetName );
				if(asset == null){
					Debug.LogWarning("AssetLink: Have path " + GetAssetPath() + this.assetName + " but no asset returned.");
					// The cached field stays null on failure, so the next read of Asset tries the
					// load again.
					return false;
				}
			} else {
				Debug.LogWarning("AssetLink: Trying to return a " + typeof(T) + " but there is no assetname saved");
				return false;
			}

			return true;
		}

		private string GetAssetPath(){
			if(typeof(T) == typeof(OperatorClass)) return "Classes/";
			if(typeof(T) == typeof(EquipmentTemplate)) return "EquipmentTemplates/";
			if(typeof(T) == typeof(GameEvent)) return "Databases/GameEvent/";
			if(typeof(T) == typeof(JourneyData)) return "Databases/JourneyData/";
			if(typeof(T) == typeof(ValuableData)) return "Databases/ValuableData/";
			if(typeof(T) == typeof(LocationData)) return "Databases/LocationData/";

			Debug.LogWarning("AssetLink: Trying to getAssetpath for " + assetName + " but the type " + typeof(T) + " has no given path!");
			// For any unlisted type the prefix is empty, so the name is looked up at the Resources
			// root.
			return string.Empty;
		}
	}

	[Serializable]
	public class ValuableAssetLink : AssetLink<ValuableData>
	{
		public ValuableAssetLink():base() {}
		public ValuableAssetLink(ValuableData asset):base(asset){}
	}

	[Serializable]
	public class EquipmentAssetLink : AssetLink<EquipmentTemplate>
	{
		public EquipmentAssetLink():base(){}
		public EquipmentAssetLink(EquipmentTemplate asset):base(asset){}
	}
}
