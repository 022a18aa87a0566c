/*
 * Maps effect names to prefab paths under the Resources folder and loads the prefab for a name on
 * request. Init must run once before lookups, because the table starts empty and GetFXPrefab then
 * only warns and returns null. A second Init throws, since Add rejects the duplicate keys.
 * GetNameForAttack picks an attack effect name from damage type and amount without needing the
 * table.
 */
using NowhereProphet.Conflict;
using System.Collections.Generic;
using UnityEngine;

namespace NowhereProphet
{
	/**
	 * Usage: Manage via ConflictManager
	 * Find GameObjects by keyPass
	 */
    public class FXDictionary
	{
		/// <summary>
		/// Unity stores serialized enum fields, such as the fxType of FXMultiFXSpawner, by integer
		/// value. Inserting or reordering members therefore changes which effect existing saved
		/// fields point to, so new members are safest added at the end.
		/// </summary>
		public enum FXname
        {
            NONE,
            /// <summary>
            /// None and none are aliases with the same value as NONE, which has no table entry, so
            /// looking up any of them logs the missing-key warning and returns null.
            /// </summary>
            None = NONE,
            none = NONE,
            CARD_DESTROY,
            CARD_TRIGGER_ACTIVE,
            CARD_CHANGE_COST,
            CARD_CHANGE_ATTACKSTATS,
            POG_KILL,
            NUMBER_HEAL,
            NUMBER_DAMAGE,
            NUMBER_DAMAGE_ARMORED,
            ATTACK_PROJECTILE,
            ATTACK_PROJECTILE_MEDIUM,
            ATTACK_BLADE,
            ATTACK_BLADE_MEDIUM,
            ATTACK_BEAM,
            ATTACK_BEAM_MEDIUM,
            ATTACK_BLAST,
            ATTACK_BLAST_MEDIUM,
            ATTACK_SHOCK,
            ATTACK_SHOCK_MEDIUM,
            ARMOR_IMPACT_BLOCK,
            ARMOR_IMPACT_BREAK,
            ARMOR_CREATE,
            ARMOR_REMOVE,
            FOLLOWER_HEAL,
            FOLLOWER_KILL_FINAL,
            CARD_DRAW_PAIN,
            LEADER_KILL,
            FOLLOWERTRIGGER_REGEN,
            CARD_SELECT_BIG,
            BUFF_SELECT_BIG,
            FOLLOWERTRIGGER_RAGE,
            FOLLOWERTRIGGER_POSION,
            HEX_BUTTON_TRIGGER,
            EMPTY_WAIT,
            ATTACK_BASIC,
            ATTACK_BASIC_MEDIUM,
            POG_SPAWN,
            FOLLOWER_BLESS,
            PROJECTILE_OVERWHELMING,
            FOLLOWERTRIGGER_STRAIN,
            UNIT_UNSUMMON,
        }

        /// <summary>
        /// These constants are full Resources paths that already start with "FX/", unlike the table
        /// values, which GetFXPrefab prefixes with "FX/" itself.
        /// </summary>
        public const string stunFX = "FX/StatusFX/Stun";
        public const string stealthFX = "FX/StatusFX/Stealth";
        public const string barrierFX = "FX/StatusFX/Barrier";
        public const string shieldedFX = "FX/StatusFX/Shielded";

        public const string followerResponderTriggerFX = "FX/FollowerResponderTriggerFX";

        public const string convoyStatFX = "FX/LootableFX/LootFXStat";
        public const string cargoVanishFXAdd = "FX/TravelFX/FXCargoVanishAdd";
        public const string cargoVanishFXRemove = "FX/TravelFX/FXCargoVanishRemove";

        private Dictionary<FXname, string> dictFX = new Dictionary<FXname, string>();

        /// <summary>
        /// Every enum member except NONE and its aliases gets exactly one entry. Values are
        /// relative to the FX folder and may include subfolders, as the PROJECTILE_OVERWHELMING
        /// entry does.
        /// </summary>
        public void Init()
        {
            dictFX.Add(FXname.CARD_DESTROY, "CardDestroy");
            dictFX.Add(FXname.CARD_TRIGGER_ACTIVE, "CardTriggerActive");
            dictFX.Add(FXname.CARD_CHANGE_COST, "CardChangeCostFX");
            dictFX.Add(FXname.CARD_CHANGE_ATTACKSTATS, "CardChangeStatsFX");
            dictFX.Add(FXname.CARD_SELECT_BIG, "SelectCard");
            dictFX.Add(FXname.BUFF_SELECT_BIG, "SelectBuffBig");
            dictFX.Add(FXname.POG_KILL, "KillPog");
            dictFX.Add(FXname.POG_SPAWN, "SpawnPog");

            dictFX.Add(FXname.NUMBER_HEAL, "HealNumber");
            dictFX.Add(FXname.NUMBER_DAMAGE, "DamageNumber");
            dictFX.Add(FXname.NUMBER_DAMAGE_ARMORED, "DamageNumberArmored");

            dictFX.Add(FXname.ATTACK_BASIC, "AttackBasic");
            dictFX.Add(FXname.ATTACK_BASIC_MEDIUM, "AttackBasicMedium");

            dictFX.Add(FXname.ATTACK_BLADE, "AttackBlade");
            dictFX.Add(FXname.ATTACK_BLADE_MEDIUM, "AttackBladeMedium");
            dictFX.Add(FXname.ATTACK_BEAM, "AttackBeam");
            dictFX.Add(FXname.ATTACK_BEAM_MEDIUM, "AttackBeamMedium");
            dictFX.Add(FXname.ATTACK_BLAST, "AttackBlast");
            dictFX.Add(FXname.ATTACK_BLAST_MEDIUM, "AttackBlastMedium");
            dictFX.Add(FXname.ATTACK_SHOCK, "AttackShock");
            dictFX.Add(FXname.ATTACK_SHOCK_MEDIUM, "AttackShockMedium");
            dictFX.Add(FXname.ATTACK_PROJECTILE, "AttackProjectile");
            dictFX.Add(FXname.ATTACK_PROJECTILE_MEDIUM, "AttackProjectileMedium");
            dictFX.Add(FXname.ARMOR_IMPACT_BLOCK, "ArmorImpactBlock");
            dictFX.Add(FXname.ARMOR_IMPACT_BREAK, "ArmorImpactBreak");
            dictFX.Add(FXname.ARMOR_CREATE, "ArmorCreate");
            dictFX.Add(FXname.ARMOR_REMOVE, "ArmorRemove");
            dictFX.Add(FXname.FOLLOWER_KILL_FINAL, "KillFollowerFinal");

            dictFX.Add(FXname.FOLLOWER_HEAL, "BuffSimple_Health");
            dictFX.Add(FXname.CARD_DRAW_PAIN, "CardDrawPain");
            dictFX.Add(FXname.LEADER_KILL, "KillLeaderQuick");
            dictFX.Add(FXname.FOLLOWERTRIGGER_REGEN, "RegenTriggerFX");
            dictFX.Add(FXname.FOLLOWERTRIGGER_RAGE, "RageTriggerFX");
            dictFX.Add(FXname.FOLLOWERTRIGGER_POSION, "PoisonFX");
            dictFX.Add(FXname.FOLLOWERTRIGGER_STRAIN, "StrainTriggerFX");
            dictFX.Add(FXname.FOLLOWER_BLESS, "FollowerBlessed");
            dictFX.Add(FXname.HEX_BUTTON_TRIGGER, "HexButtonTriggered");
            dictFX.Add(FXname.EMPTY_WAIT, "EmptyWait");

            dictFX.Add(FXname.PROJECTILE_OVERWHELMING, "ProjectileFX/ProjectileOverwhelming");
            dictFX.Add(FXname.UNIT_UNSUMMON, "UnsummonUnit");
        }

        /// <summary>
        /// Damage below 5 picks the small variant and 5 or more the medium one, so Blade with 4
        /// gives ATTACK_BLADE and with 5 gives ATTACK_BLADE_MEDIUM; zero and negative damage count
        /// as small. Any damage type without its own case falls back to the basic pair.
        /// </summary>
        public static FXname GetNameForAttack(DamageType damageType, int damage)
        {
            switch (damageType)
            {
                case DamageType.Blade:
                    return damage < 5 ? FXname.ATTACK_BLADE : FXname.ATTACK_BLADE_MEDIUM;
                case DamageType.Beam:
                    return damage < 5 ? FXname.ATTACK_BEAM : FXname.ATTACK_BEAM_MEDIUM;
                case DamageType.Blast:
                    return damage < 5 ? FXname.ATTACK_BLAST : FXname.ATTACK_BLAST_MEDIUM;
                case DamageType.Shock:
                    return damage < 5 ? FXname.ATTACK_SHOCK : FXname.ATTACK_SHOCK_MEDIUM;
                case DamageType.Projectile:
                    return damage < 5 ? FXname.ATTACK_PROJECTILE : FXname.ATTACK_PROJECTILE_MEDIUM;
                default:
                    return damage < 5 ? FXname.ATTACK_BASIC : FXname.ATTACK_BASIC_MEDIUM;
            }
        }
        /// <summary>
        /// Returns null in two cases, each with its own warning: the key has no table entry, or the
        /// path has no loadable GameObject. Resources.Load runs on every call, with no caching
        /// here.
        /// </summary>
        public GameObject GetFXPrefab(FXname key)
        {
            string path;
            if (dictFX.TryGetValue(key, out path))
            {
                // The as cast also yields null when the asset at that path exists but is not a
                // GameObject, and that is reported like a missing asset.
                GameObject result = Resources.Load("FX/" + path) as GameObject;

                if (result == null)
                {
                    Debug.LogWarning("[FXDictionary] Can't find FX for name " + path + ".");
                }
                return result;
            }
            else
            {
                Debug.LogWarning("[FXDictionary] Can't find key " + key + " in Dictionary.");
                return null;
            }
        }
    }
}
