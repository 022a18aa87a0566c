/*
 * Turns game values such as enum members, counts, stat changes and route data into player-facing
 * text. It does this by building localization keys and reading them through one private helper
 * over the localizer, and it holds the rich-text tag constants the results are styled with.
 * Properties repeat their lookup on every read, because nothing is cached here. Methods that take
 * a number or a name first set named replacements on the localizer and then read the key, and the
 * code keeps that order throughout. Many keys are built from enum names in capitals, so renaming
 * an enum member changes which key is read.
 */
using NowhereProphet.GameEvents.Data;
using Nortevik.Localization;
using System;
using System.Text;
using UnityEngine;

namespace NowhereProphet
{
    /// <summary>
    /// This is a faster way to access common localization strings.
    /// </summary>
    public static class LocaStrings
    {
        // Rich text tags
        public const string _boldOpen = "<b>";
        public const string _boldClose = "</b>";
        public const string _italicOpen = "<i>";
        public const string _italicClose = "</i>";
        public const string _alphaFull = "<alpha=#ff>";
        public const string _alphaHalf = "<alpha=#80>";
        /// <summary>
        /// Colour style openings. Each must be paired with _styleClose, which is a generic closing
        /// tag shared by every style opening in this class. GetRarityTextColor hands these openings
        /// to callers, so the caller is responsible for appending the close.
        /// </summary>
        public const string _styleRed = "<style=red>";
        public const string _styleBlue = "<style=blue>";
        public const string _styleGreen = "<style=green>";
        public const string _styleOrange = "<style=orange>";
        public const string _stylePurple = "<style=purple>";
        public const string _styleGrey = "<style=grey>";
        public const string _styleClose = "</style>";
        /// <summary>
        /// Icon markers are style openings with no closing tag of their own. Code that inlines one
        /// appends _styleClose right after it, as GetTravelResourceCost does. Without that close,
        /// any text that follows would take the icon style.
        /// </summary>
        public const string iconHealth = "<style=health>";
        public const string iconArmor = "<style=armor>";
        public const string iconMomentum = "<style=momentum>";
        public const string iconWounds = "<style=wounds>";
        public const string iconDamage = "<style=damage>";
        public const string iconHope = "<style=hope>";
        public const string iconFocus = "<style=focus>";
        public const string iconBatteries = "<style=batteries>";
        public const string iconFollowers = "<style=followers>";
        public const string iconValuables = "<style=valuables>";
        public const string iconEquipment = "<style=equipment>";
        public const string iconFood = "<style=food>";
        public const string iconComfort = "<style=comfort>";
        public const string iconAltruist = "<style=altruists>";
        public const string iconBeliever = "<style=believers>";
        public const string iconScholar = "<style=scholars>";
        /// <summary>
        /// Right alignment opening and its matching close. Nothing in this class emits them, so
        /// they are only offered to callers as building blocks.
        /// </summary>
        public const string _alignRight = "<align=right>";
        public const string _alignClose = "</align>";


        /// <summary>
        /// The single lookup path for nearly every member of this class. It always passes true as
        /// the localizer's second argument. The difficulty and mutator methods call Localizer.Get
        /// with the same arguments directly, so they behave the same as going through here.
        /// </summary>
        private static string Get(string key)
        {
            return Localizer.Get(key, true);
        }

        /// <summary>
        /// Picks between two keys that share a prefix: baseKey + "SINGULAR" or baseKey + "PLURAL".
        /// The signed number is stored as the replacement named num before the lookup. Callers
        /// therefore pass prefixes that end in an underscore, such as "STAT_NUM_FOOD_".
        /// </summary>
        private static string GetNumReplaced(string baseKey, int num)
        {
            // The replacement is set before the key is read, so the text that comes back can use
            // the number. Moving this line after the Get calls would break that order.
            Localizer.SetReplacement("num", num.ToString());
            // Only 1 and -1 count as singular, and 0 and every other value read the plural key.
            // For example, NumFood(3) reads "STAT_NUM_FOOD_PLURAL" with num "3". NumFood(-1) reads
            // "STAT_NUM_FOOD_SINGULAR" with num "-1", and the sign is kept in the text.
            if (num == 1 || num == -1)
            {
                return Get(baseKey + "SINGULAR");
            }
            return Get(baseKey + "PLURAL");
        }

        /// <summary>
        /// Same replacement step as GetNumReplaced, but the key is used as given, with no singular
        /// or plural suffix. This suits texts whose wording does not change with the count.
        /// </summary>
        private static string GetNumReplacedNoPlural(string key, int num)
        {
            Localizer.SetReplacement("num", num.ToString());
            return Get(key);
        }

        /// <summary>
        /// Each property runs a fresh lookup whenever it is read, so the returned string is never
        /// stored in this class.
        /// </summary>
        public static string close { get { return Get("BUTTON_CLOSE"); } }
        public static string accept { get { return Get("BUTTON_ACCEPT"); } }
        public static string back { get { return Get("BUTTON_BACK"); } }

        public static string textContinue { get { return Get("BUTTON_CONTINUE"); } }
        public static string cancel { get { return Get("BUTTON_CANCEL"); } }
        public static string quit { get { return Get("BUTTON_QUIT"); } }
        public static string returnToMenu { get { return Get("BUTTON_RETURN_TO_MENU"); } }
        public static string empty { get { return Get("TEXT_EMPTY"); } }
        public static string cost { get { return Get("TEXT_COST"); } }
        public static string requires { get { return Get("TEXT_REQUIRES"); } }
        public static string chance { get { return Get("TEXT_CHANCE"); } }
        public static string atMax { get { return Get("TEXT_MAX"); } }


        public static string positive { get { return Get("TEXT_POSITIVE"); } }
        public static string negative { get { return Get("TEXT_NEGATIVE"); } }
        public static string neutral { get { return Get("TEXT_NEUTRAL"); } }

        // OPERATOR
        public static string level { get { return Get("OPERATOR_LEVEL"); } }

        public static string health { get { return Get("OPERATOR_HEALTH"); } }
        public static string armor { get { return Get("OPERATOR_ARMOR"); } }

        public static string labelFor { get { return Get("TEXT_FOR"); } }

        public static string total { get { return Get("TEXT_TOTAL"); } }

        public static string sellValue { get { return Get("TEXT_SELLVALUE"); } }

        // GAME MODES
        public static string instant { get { return Get("TEXT_INSTANT"); } }

        public static string infinite { get { return Get("TEXT_INFINITE"); } }

        public static string faction { get { return Get("TEXT_FACTION"); } }

        // LOADING SCREEN
        public static string loading { get { return Get("LOADING_PROGRESS"); } }


        // CONFLICT
        public static string NumDamage(int num) { return GetNumReplaced("CONFLICT_NUM_DAMAGE_", num); }

        // STATS
        public static string NumFollowers(int num) { return GetNumReplaced("STAT_NUM_FOLLOWERS_", num); }

        public static string NumBatteries(int num) { return GetNumReplaced("STAT_NUM_BATTERIES_", num); }

        public static string NumHope(int num) { return GetNumReplaced("STAT_NUM_HOPE_", num); }

        public static string NumFood(int num) { return GetNumReplaced("STAT_NUM_FOOD_", num); }

        /// <summary>
        /// The three mindset counts use prefixes containing MINDSET_ALTRUIST_, MINDSET_BELIEVER_
        /// and MINDSET_SCHOLAR_, which differ from the pattern NumFollowersMindset builds. Changing
        /// one of these prefixes does not change the other path.
        /// </summary>
        public static string NumAltruists(int num) { return GetNumReplaced("STAT_NUM_MINDSET_ALTRUIST_", num); }

        public static string NumBelievers(int num) { return GetNumReplaced("STAT_NUM_MINDSET_BELIEVER_", num); }

        public static string NumScholars(int num) { return GetNumReplaced("STAT_NUM_MINDSET_SCHOLAR_", num); }

        /// <summary>
        /// Chooses the key by sign and keeps the sign in the num replacement. So -3 reads the LOSS
        /// key with num "-3", and 3 reads the GAIN key with num "3".
        /// </summary>
        public static string NumOperatorHealth(int num)
        {
            Localizer.SetReplacement("num", num.ToString());
            // Zero is not negative, so zero reads the GAIN key with num "0".
            if (num < 0)
            {
                return Get("STAT_NUM_OPERATORHEALTH_LOSS");
            }
            else
            {
                return Get("STAT_NUM_OPERATORHEALTH_GAIN");
            }
        }

        /// <summary>
        /// Unlike NumOperatorHealth, this strips the sign before storing num and lets the key alone
        /// carry the direction. For example, -2 reads "STAT_NUM_FOLLOWERWOUNDS_LOSS" with num "2",
        /// and 0 reads the GAIN key with num "0".
        /// </summary>
        public static string NumFollowerWounds(int num)
        {
            Localizer.SetReplacement("num", Mathf.Abs(num).ToString());
            if (num < 0)
            {
                return Get("STAT_NUM_FOLLOWERWOUNDS_LOSS");
            }
            else
            {
                return Get("STAT_NUM_FOLLOWERWOUNDS_GAIN");
            }
        }

        /// <summary>
        /// Maps a convoy stat to its localized name. Stats that have no case here, including
        /// Altruist, Believer and Scholar, fall back to the enum's own name.
        /// </summary>
        public static string GetNameForConvoyStat(Convoy.ConvoyStat stat)
        {
            switch (stat)
            {
                case Convoy.ConvoyStat.Batteries:
                    return Get("STAT_BATTERIES");
                case Convoy.ConvoyStat.FollowerBlessed:
                    return Get("STAT_BLESSED");
                case Convoy.ConvoyStat.Days:
                    return Get("STAT_DAYS");
                case Convoy.ConvoyStat.Experience:
                    return Get("STAT_EXPERIENCE");
                case Convoy.ConvoyStat.Focus:
                    return Get("STAT_FOCUS");
                case Convoy.ConvoyStat.Followers:
                    return Get("STAT_FOLLOWERS");
                case Convoy.ConvoyStat.Food:
                    return Get("STAT_FOOD");
                case Convoy.ConvoyStat.OperatorHealth:
                    return Get("STAT_HEALTH");
                case Convoy.ConvoyStat.Hope:
                    return Get("STAT_HOPE");
                case Convoy.ConvoyStat.Valuables:
                    return Get("STAT_VALUABLES");
                case Convoy.ConvoyStat.FollowerWounds:
                    return Get("STAT_WOUNDS");
                // This fallback returns the raw enum name and skips localization. For example,
                // Altruist returns "Altruist" in every language. GetIconForConvoyStat and
                // GetNumReplacedForConvoyStat reach this path for stats they also lack.
                default:
                    return stat.ToString();
            }
        }

        /// <summary>
        /// Returns an icon style opening for stats that have an icon. The switch lists Altruist,
        /// Believer and Scholar, which GetNameForConvoyStat does not. Days, Experience and
        /// FollowerBlessed have no icon here and get a text name instead.
        /// </summary>
        public static string GetIconForConvoyStat(Convoy.ConvoyStat stat)
        {
            switch (stat)
            {
                case Convoy.ConvoyStat.Batteries:
                    return iconBatteries;
                case Convoy.ConvoyStat.Followers:
                    return iconFollowers;
                case Convoy.ConvoyStat.Food:
                    return iconFood;
                case Convoy.ConvoyStat.Hope:
                    return iconHope;
                case Convoy.ConvoyStat.Focus:
                    return iconFocus;
                case Convoy.ConvoyStat.OperatorHealth:
                    return iconHealth;
                case Convoy.ConvoyStat.FollowerWounds:
                    return iconWounds;
                case Convoy.ConvoyStat.Valuables:
                    return iconValuables;
                case Convoy.ConvoyStat.Altruist:
                    return iconAltruist;
                case Convoy.ConvoyStat.Believer:
                    return iconBeliever;
                case Convoy.ConvoyStat.Scholar:
                    return iconScholar;
                // Stats without an icon get a leading space plus their name, so the result can
                // follow a number directly. For example, Days gives " " plus the text of
                // "STAT_DAYS".
                default:
                    return " " + GetNameForConvoyStat(stat);
            }
        }

        /// <summary>
        /// Sends each stat to its count formatter. Health and wounds use sign-dependent keys, and
        /// the others use singular or plural keys. Stats with no formatter, such as Focus,
        /// Valuables, Days or Experience, fall to the plain join below.
        /// </summary>
        public static string GetNumReplacedForConvoyStat(int amount, Convoy.ConvoyStat stat)
        {
            switch (stat)
            {
                case Convoy.ConvoyStat.Batteries:
                    return NumBatteries(amount);
                case Convoy.ConvoyStat.Food:
                    return NumFood(amount);
                case Convoy.ConvoyStat.Followers:
                    return NumFollowers(amount);
                case Convoy.ConvoyStat.Hope:
                    return NumHope(amount);
                case Convoy.ConvoyStat.OperatorHealth:
                    return NumOperatorHealth(amount);
                case Convoy.ConvoyStat.FollowerWounds:
                    return NumFollowerWounds(amount);
                case Convoy.ConvoyStat.Altruist:
                    return NumAltruists(amount);
                case Convoy.ConvoyStat.Believer:
                    return NumBelievers(amount);
                case Convoy.ConvoyStat.Scholar:
                    return NumScholars(amount);
                // Plain join of number, space and name, with no plural handling. For example,
                // amount 5 with Valuables gives "5 " plus the text of "STAT_VALUABLES".
                default:
                    return amount + " " + GetNameForConvoyStat(stat);
            }
        }

        /// <summary>
        /// Formats the number, then a space, then the icon; the number keeps its sign. For example,
        /// Food with change -2 gives "-2 &lt;style=food&gt;". The icon tag is not closed here, so
        /// the caller must add _styleClose if text follows.
        /// </summary>
        public static string GetNumIconForConvoyStatChange(Convoy.ConvoyStat stat, int change)
        {
            return change + " " + GetIconForConvoyStat(stat);
        }

        /// <summary>
        /// Same format as the overload above, taking the stat and change from a ConvoyStatChange.
        /// RestHintLeader and RestHintConvoy use this overload for their cost replacement.
        /// </summary>
        public static string GetNumIconForConvoyStatChange(Convoy.ConvoyStatChange statChange)
        {
            return statChange.change + " " + GetIconForConvoyStat(statChange.stat);
        }

        /// <summary>
        /// The key is "FOLLOWER_MINDSET_" plus the mindset's enum name in capitals. Renaming an
        /// enum member therefore needs a matching localization key.
        /// </summary>
        public static string GetNameForFollowerMindset(Convoy.FollowerMindset mindset)
        {
            return Get("FOLLOWER_MINDSET_" + mindset.ToString().ToUpper());
        }

        /// <summary>
        /// For None this reuses the plain follower count. Every other mindset builds its own prefix
        /// from the enum name.
        /// </summary>
        public static string NumFollowersMindset(int num, Convoy.FollowerMindset mindset)
        {
            if (mindset == Convoy.FollowerMindset.None)
            {
                return NumFollowers(num);
            }
            // The key ends up as "STAT_NUM_FOLLOWERS_MINDSET_" + NAME + "_SINGULAR" or "_PLURAL",
            // where NAME is the enum name in capitals. The trailing underscore is what lets
            // GetNumReplaced append the suffix.
            return GetNumReplaced("STAT_NUM_FOLLOWERS_MINDSET_" + mindset.ToString().ToUpper() + "_", num);
        }

        // CONVOY
        public static string valuablesHintFood { get { return Get("VALUABLE_FOOD_DESC"); } }

        public static string valuablesHintLuxury { get { return Get("VALUABLE_LUXURY_DESC"); } }

        public static string valuablesHintTrash { get { return Get("VALUABLE_TRASH_DESC"); } }

        public static string valuablesHintFollower { get { return Get("VALUABLE_FOLLOWER_DESC"); } }

        /// <summary>
        /// The key is "VALUABLE_TYPE_" plus the valuable type's enum name in capitals.
        /// EquipmentType below follows the same pattern with "EQUIPMENT_TYPE_".
        /// </summary>
        public static string ValuableType(NowhereProphet.Convoy.Valuable.ValuableType itemType)
        {
            return Get("VALUABLE_TYPE_" + itemType.ToString().ToUpper());
        }


        public static string batteryDetailsHint { get { return Get("VALUABLE_BATTERY_DETAILS_HINT"); } }

        public static string batteryDetailsFlavor { get { return Get("VALUABLE_BATTERY_DETAILS_FLAVOR"); } }


        public static string equipmentHint { get { return Get("OPERATOR_ITEM_DESC"); } }

        public static string EquipmentType(Convoy.Equipment.ItemType itemType)
        {
            return Get("EQUIPMENT_TYPE_" + itemType.ToString().ToUpper());
        }

        public static string itemActionShowDetails { get { return Get("ITEM_ACTION_VIEW_DETAILS"); } }

        public static string itemActionInspect { get { return Get("ITEM_ACTION_INSPECT"); } }

        // DECK

        public static string leaderDeck { get { return Get("DECK_LEADER"); } }
        public static string convoyDeck { get { return Get("DECK_CONVOY"); } }
        public static string cards { get { return Get("CARDLIST_CARDS"); } }

        /// <summary>
        /// Returns only the colour opening for a rarity, with no closing tag. Callers wrap the
        /// rarity text and add _styleClose themselves.
        /// </summary>
        public static string GetRarityTextColor(NowhereProphet.Rarity rarity)
        {
            switch (rarity)
            {
                case Rarity.Common:
                    return _styleGreen;
                case Rarity.Rare:
                    return _styleBlue;
                case Rarity.Legendary:
                    return _stylePurple;
                case Rarity.Mythic:
                    return _styleOrange;
                case Rarity.Impossible:
                    return _styleGrey;
                // Any rarity not listed, including values added to the enum later, gets the same
                // green as Common.
                default:
                    return _styleGreen;
            }
        }

        // CARD TEXT

        public static string GetDescriptionDamageReplaced(string description, int damageModifier, params int[] damages)
        {
            // The damages array must hold at least two entries, because index 0 fills dmg and
            // index 1 fills dmg2 in every branch. Only the sign of damageModifier matters here:
            // positive is green and bold, negative is red and bold, and zero is plain.
            if (damageModifier > 0)
            {
                // For example, damageModifier 1 with damages {4, 6} sets dmg to
                // "<style=green><b>4</b></style>" and dmg2 to the same markup around 6.
                Localizer.SetReplacement("dmg", "<style=green><b>" + damages[0] + "</b></style>");
                Localizer.SetReplacement("dmg2", "<style=green><b>" + damages[1] + "</b></style>");
            }
            else if (damageModifier < 0)
            {
                Localizer.SetReplacement("dmg", "<style=red><b>" + damages[0] + "</b></style>");
                Localizer.SetReplacement("dmg2", "<style=red><b>" + damages[1] + "</b></style>");
            }
            else
            {
                // With no modifier, the numbers are inserted as plain digits with no markup, so
                // the card text shows the base value unstyled.
                Localizer.SetReplacement("dmg", damages[0].ToString());
                Localizer.SetReplacement("dmg2", damages[1].ToString());
            }
            // Here description is a localization key, not finished text. It is looked up only
            // after both replacements are in place.
            return Localizer.Get(description, true);
        }

        // CHARACTER

        public static string operatorLevelMaxHint { get { return Get("OPERATOR_LEVEL_HINTMAX"); } }

        public static string operatorClass { get { return Get("OPERATOR_CLASS"); } }

        public static string operatorCurrentXP { get { return Get("OPERATOR_XP_CURRENT"); } }

        public static string operatorNextXP { get { return Get("OPERATOR_XP_NEXT"); } }

        public static string operatorLevellingDescription { get { return Get("OPERATOR_LEVELUP_DESCRIPTION"); } }

        public static string operatorLevellingDescriptionBlocked { get { return Get("OPERATOR_LEVELUP_DESCRIPTION_BLOCKED"); } }

        public static string teacherLevellingDescription { get { return Get("TEACHER_LEARNING_DESCRIPTION"); } }

        public static string teacherLevellingDescriptionBlocked { get { return Get("TEACHER_LEARNING_DESCRIPTION_BLOCKED"); } }

        public static string operatorLearnHintTurn { get { return Get("OPERATOR_HINT_LEARNING_TURN"); } }

        public static string operatorLearnHintSelectOrTurn { get { return Get("OPERATOR_HINT_LEARNING_TURNSELECT"); } }

        public static string operatorLearnHintSelect { get { return Get("OPERATOR_HINT_LEARNING_SELECT"); } }

        public static string operatorLearnHintDone { get { return Get("OPERATOR_HINT_LEARNING_DONE"); } }

        public static string operatorForgetHintSelect { get { return Get("OPERATOR_HINT_FORGET_SELECT"); } }

        public static string operatorForgetHintAccept { get { return Get("OPERATOR_HINT_FORGET_ACCEPT"); } }

        public static string operatorForgetHintAtCardLimit { get { return Get("OPERATOR_HINT_FORGET_ATCARDLIMIT"); } }

        public static string operatorForgetHintCantPay { get { return Get("OPERATOR_HINT_FORGET_CANTPAY"); } }

        public static string operatorRenameHeader { get { return Get("OPERATOR_RENAME_HEADER"); } }

        public static string operatorRenameDescription { get { return Get("OPERATOR_RENAME_DESCRIPTION"); } }

        public static string operatorRenamePlaceholder { get { return Get("OPERATOR_RENAME_PLACEHOLDER"); } }

        public static string operatorRenameConfirm { get { return Get("ACTION_RENAME"); } }

        /// <summary>
        /// Sets num to the starting armor and reads "OPERATOR_ARMOR_STARTING". This is the same
        /// pattern as GetNumReplacedNoPlural, written out inline.
        /// </summary>
        public static string GetNumStartingArmor(int armor)
        {
            Localizer.SetReplacement("num", armor.ToString());
            return Get("OPERATOR_ARMOR_STARTING");
        }

        /// <summary>
        /// The operator factory maps an asset name to a class-name key, and that key is then
        /// localized. The asset name itself is never shown to the player.
        /// </summary>
        public static string GetNameForOperatorClass(string assetName)
        {
            return Get(Factory<OperatorFactory>.Instance.GetOperatorClassName(assetName));
        }

        public static string GetNameForOperatorClassLong(string assetName)
        {
            // The class name is looked up first and then stored as the replacement named class.
            // The long-form key is read last so that it can include the name.
            string name = Get(Factory<OperatorFactory>.Instance.GetOperatorClassName(assetName));
            Localizer.SetReplacement("class", name);
            return Get("OPERATOR_CLASS_LONG");
        }

        // FOLLOWER CARD
        public static string followerRenameHeader { get { return Get("FOLLOWER_RENAME_HEADER"); } }

        public static string followerRenameDescription { get { return Get("FOLLOWER_RENAME_DESCRIPTION"); } }

        public static string followerRenamePlaceholder { get { return Get("FOLLOWER_RENAME_PLACEHOLDER"); } }

        public static string followerRenameConfirm { get { return Get("ACTION_RENAME"); } }

        /// <summary>
        /// The wound count is appended straight to the key, so wounds 2 reads
        /// "FOLLOWER_WOUNDCARD_WOUNDS_2". Each count that can occur needs its own key.
        /// FollowerWoundCardHeader below does the same with a different prefix.
        /// </summary>
        public static string FollowerWoundCardName(int wounds)
        {
            return Get("FOLLOWER_WOUNDCARD_WOUNDS_" + wounds);
        }

        public static string FollowerWoundCardHeader(int wounds)
        {
            return Get("FOLLOWER_WOUNDCARD_POPUPHEADER_WOUNDS_" + wounds);
        }

        public static string followerNone { get { return Get("FOLLOWER_NONE"); } }

        /// <summary>
        /// Human uses a FOLLOWER_TYPE key, Beast and Drone reuse the faction keys, and Construct
        /// and Obstacle reuse the card-tag descriptions. Any other type, including values not
        /// listed, reads "FOLLOWER_TYPE_ALL".
        /// </summary>
        public static string FollowerType(Convoy.FollowerType type)
        {
            switch (type)
            {
                case Convoy.FollowerType.Human:
                    return Get("FOLLOWER_TYPE_HUMAN");
                case Convoy.FollowerType.Beast:
                    return Get("FOLLOWER_FACTION_BEAST");
                case Convoy.FollowerType.Drone:
                    return Get("FOLLOWER_FACTION_DRONE");
                case Convoy.FollowerType.Construct:
                    // These go through CardTagDescription, so they return the same text as the
                    // CONSTRUCT and OBSTACLE card tags. Neither tag is None, so neither returns
                    // null.
                    return CardTagDescription(CardTag.CONSTRUCT);
                case Convoy.FollowerType.Obstacle:
                    return CardTagDescription(CardTag.OBSTACLE);
                default:
                    return Get("FOLLOWER_TYPE_ALL");
            }
        }

        public static string FollowerFaction(Faction faction)
        {
            return Get("FOLLOWER_FACTION_" + faction.ToString().ToUpper());
        }

        /// <summary>
        /// Valid tiers are 0, 1 and 2. Index 2 is reached by falling through both earlier checks.
        /// </summary>
        public static string GetLoadoutPerkUnlockStat(int index)
        {
            // Out-of-range indexes such as -1 or 3 return null rather than a string. Callers must
            // therefore handle null.
            if (index < 0 || index > 2)
            {
                return null;
            }
            if (index == 0)
            {
                return Get("TOOLTIP_LOADOUT_PERKUNLOCK_TIER0");
            }
            if (index == 1)
            {
                return Get("TOOLTIP_LOADOUT_PERKUNLOCK_TIER1");
            }
            return Get("TOOLTIP_LOADOUT_PERKUNLOCK_TIER2");
        }

        // BUFFS AND STATUSES
        public static string NumTurnsLeft(int num)
        {
            return GetNumReplaced("BUFF_DURATION_TURNS_LEFT_", num);
        }

        public static string NumTurnsTotal(int num)
        {
            return GetNumReplaced("BUFF_DURATION_TURNS_TOTAL_", num);
        }

        public static string NumUsesLeft(int num)
        {
            return GetNumReplaced("BUFF_DURATION_USES_LEFT_", num);
        }

        public static string NumUsesTotal(int num)
        {
            return GetNumReplaced("BUFF_DURATION_USES_TOTAL_", num);
        }

        public static string buffSourceHintTemporary { get { return Get("BUFFHINT_SOURCE_TEMPORARY"); } }

        public static string buffSourceHintScenario { get { return Get("BUFFHINT_SOURCE_SCENARIO"); } }

        public static string BuffSourceHintTriggersPerTurn(int numTriggers)
        {
            return Get("BUFFHINT_NUMTRIGGERS_" + numTriggers);
        }

        public static string conflictLogEndTurn { get { return Get("CONFLICT_ACTIONLOG_ENTRY_ENDTURN"); } }
        public static string mulliganHint { get { return Get("CONFLICT_MULLIGAN_SUBTITLE"); } }

        // First turn display
        public static string MulliganTurnStart(int activeSide)
        {
            // Side 0 means the player starts, and any other value, including 1 or a negative
            // number, shows the enemy text.
            if (activeSide == 0)
            {
                return Get("CONFLICT_MULLIGAN_FIRSTTURN_PLAYER");
            }
            return Get("CONFLICT_MULLIGAN_FIRSTTURN_ENEMY");
        }

        /// <summary>
        /// Boss and Elite have their own keys and every other enemy type reads the default. Elite
        /// is shown with the "ENEMYTYPE_FORTIFIED" key, so the label differs from the enum name.
        /// </summary>
        public static string GetEnemyType(Conflict.EnemyType enemyType)
        {
            if (enemyType == Conflict.EnemyType.Boss)
            {
                return Get("ENEMYTYPE_BOSS");
            }
            if (enemyType == Conflict.EnemyType.Elite)
            {
                return Get("ENEMYTYPE_FORTIFIED");
            }
            return Get("ENEMYTYPE_DEFAULT");
        }

        // CONFLICT OUTCOMES
        public static string conflictOutnumbered { get { return Get("CONFLICT_TEAM_OUTNUMBERED"); } }

        public static string conflictOutcomeWin { get { return Get("CONFLICT_OUTCOME_WIN"); } }

        public static string conflictOutcomeWinFull { get { return Get("CONFLICT_OUTCOME_WIN_DESC"); } }

        public static string conflictOutcomeSurrender { get { return Get("CONFLICT_OUTCOME_SURRENDER"); } }

        public static string conflictOutcomeSurrenderFull { get { return Get("CONFLICT_OUTCOME_SURRENDER_DESC"); } }

        public static string conflictOutcomeLose { get { return Get("CONFLICT_OUTCOME_LOSE"); } }

        public static string conflictOutcomeLoseFull { get { return Get("CONFLICT_OUTCOME_LOSE_DESC"); } }

        /// <summary>
        /// None returns null instead of reading "CARDTAG_NONE". Every other tag reads "CARDTAG_"
        /// plus its name in capitals.
        /// </summary>
        public static string CardTagDescription(CardTag tag)
        {
            if (tag == CardTag.None)
            {
                return null;
            }
            return Get("CARDTAG_" + tag.ToString().ToUpper());
        }

        public static string GetRarity(Rarity rarity)
        {
            return Get("TEXT_RARITY_" + rarity.ToString().ToUpper());
        }

        public static string GetKeyword(Conflict.Keywords keyword)
        {
            return Get("CARDTEXT_" + keyword.ToString().ToUpper());
        }

        // CARD POPUP
        public static string cardHelpTriggerFury { get { return Get("HELP_CARD_CARDTRIGGER_FURY"); } }

        public static string cardHelpTriggerRevenge { get { return Get("HELP_CARD_CARDTRIGGER_REVENGE"); } }

        public static string cardHelpTriggerIncite { get { return Get("HELP_CARD_CARDTRIGGER_INCITE"); } }

        public static string cardHelpKeywordBlackout { get { return Get("HELP_CARD_KEYWORD_BLACKOUT"); } }

        /// <summary>
        /// Unlike CardTagDescription, this has no None check, so None reads
        /// "HELP_CARD_CARDTAG_NONE". CardHelpKeyword and CardHelpRarity below build their keys the
        /// same way.
        /// </summary>
        public static string CardHelpTag(CardTag tag)
        {
            return Get("HELP_CARD_CARDTAG_" + tag.ToString().ToUpper());
        }

        public static string CardHelpKeyword(Conflict.Keywords keyword)
        {
            return Get("HELP_CARD_KEYWORD_" + keyword.ToString().ToUpper());
        }

        public static string CardHelpRarity(Rarity rarity)
        {
            return Get("HELP_CARD_RARITY_" + rarity.ToString().ToUpper());
        }

        // BATTLE UI
        public static string DrawPileTooltip(Conflict.DeckType type, int handCount, int drawCount, int discardCount, int maxHandSize)
        {
            // Joins the deck-type description, a blank line, and the shared stats line. The enemy
            // variant below differs only in its key prefix.
            return Get("TOOLTIP_CONFLICT_DECKPILE_SELF_" + type.ToString().ToUpper())
                + "\n\n" + DrawPileTooltipStats(type, handCount, drawCount, discardCount, maxHandSize);
        }

        public static string DrawPileTooltipEnemy(Conflict.DeckType type, int handCount, int drawCount, int discardCount, int maxHandSize)
        {
            return Get("TOOLTIP_CONFLICT_DECKPILE_ENEMY_" + type.ToString().ToUpper())
                + "\n\n" + DrawPileTooltipStats(type, handCount, drawCount, discardCount, maxHandSize);
        }

        /// <summary>
        /// Sets four named replacements, then GetNumReplacedNoPlural sets num to drawCount. The
        /// stats text can therefore use either drawCount or num for the same value.
        /// </summary>
        public static string DrawPileTooltipStats(Conflict.DeckType type, int handCount, int drawCount, int discardCount, int maxHandSize)
        {
            Localizer.SetReplacement("drawCount", drawCount.ToString());
            Localizer.SetReplacement("handCount", handCount.ToString());
            Localizer.SetReplacement("handMax", maxHandSize.ToString());
            Localizer.SetReplacement("discardCount", discardCount.ToString());

            // This runs after the four replacements above, so all five values are in place when
            // the key is read.
            return GetNumReplacedNoPlural("TOOLTIP_CONFLICT_DECKPILE_STATS", drawCount);
        }

        // BUFF UI
        public static string permanent { get { return Get("BUFF_DURATION_PERMANENT"); } }

        /// <summary>
        /// Both values are stored before the key is chosen. The chosen text can therefore use
        /// whichever it needs, and the unused one is still set.
        /// </summary>
        public static string StaticBuffArmorHealthName(int armor, int health)
        {
            Localizer.SetReplacement("armor", armor.ToString());
            Localizer.SetReplacement("health", health.ToString());
            // Both nonzero reads the combined key and armor alone reads the armor key. Anything
            // else reads the health key, including armor 0 with health 0. For example, (2, 0)
            // reads "BUFF_STATS_ARMORX_NAME". StaticBuffArmorHealthDescription below uses the same
            // choice with _DESC keys.
            if (armor != 0 && health != 0)
            {
                return Get("BUFF_STATS_ARMORHEALTHX_NAME");
            }
            if (armor != 0)
            {
                return Get("BUFF_STATS_ARMORX_NAME");
            }
            return Get("BUFF_STATS_HEALTHX_NAME");
        }

        public static string StaticBuffArmorHealthDescription(int armor, int health)
        {
            Localizer.SetReplacement("armor", armor.ToString());
            Localizer.SetReplacement("health", health.ToString());
            if (armor != 0 && health != 0)
            {
                return Get("BUFF_STATS_ARMORHEALTHX_DESC");
            }
            if (armor != 0)
            {
                return Get("BUFF_STATS_ARMORX_DESC");
            }
            return Get("BUFF_STATS_HEALTHX_DESC");
        }


        //TRAVEL
        public static string routeNodeNothing { get { return Get("LOCATION_NOTHING"); } }

        public static string routeNodeCamp { get { return Get("LOCATION_CAMP"); } }

        public static string routeNodeHintCurrent { get { return Get("LOCATION_HINT_CURRENT"); } }

        public static string routeNodeHintVisited { get { return Get("LOCATION_HINT_VISITED"); } }

        public static string routeNodeHintCamp { get { return Get("LOCATION_HINT_CAMP"); } }

        public static string routeNodeHintCampMajor { get { return Get("LOCATION_HINT_HEAL"); } }

        public static string routeNodeHintFortification { get { return Get("LOCATION_HINT_ENCOUNTER_WARNING"); } }

        public static string routeNodeHintShop { get { return Get("LOCATION_HINT_SHOP"); } }

        public static string routeNodeHintTeacher { get { return Get("LOCATION_HINT_TEACHER"); } }

        public static string routeNodeHintRecruiting { get { return Get("LOCATION_HINT_RECRUITING"); } }

        public static string routeNodeHintQuest { get { return Get("LOCATION_HINT_QUEST"); } }

        public static string routeNodeHintMilestone { get { return Get("LOCATION_HINT_MILESTONE"); } }

        public static string routeNodeHintBoss { get { return Get("LOCATION_HINT_BOSS"); } }

        /// <summary>
        /// Building types other than Shop, Camp, Teacher and Recruiting return null.
        /// GetRouteOptionHint returns string.Empty for unknown values instead, so callers must
        /// handle both.
        /// </summary>
        public static string GetBuildingTypeHint(Travel.Building building)
        {
            switch (building.buildingType)
            {
                case Travel.Building.BuildingType.Shop:
                    return Get("LOCATION_HINT_SHOP");
                case Travel.Building.BuildingType.Camp:
                    // A camp building shares the healing hint used for major camps and heal route
                    // nodes.
                    return Get("LOCATION_HINT_HEAL");
                case Travel.Building.BuildingType.Teacher:
                    // The teacher's class name is itself a key, so it is localized before being
                    // stored as the replacement named class. The hint is read after that.
                    Localizer.SetReplacement("class", Get(building.operatorClass.Asset.className));
                    return Get("LOCATION_HINT_TEACHER");
                case Travel.Building.BuildingType.Recruiting:
                    // The faction name is resolved through GetFactionName and set before the hint
                    // is read. The hint can therefore name the faction the building recruits for.
                    Localizer.SetReplacement("faction", GetFactionName(building.faction));
                    return Get("LOCATION_HINT_RECRUITING");
            }
            return null;
        }

        /// <summary>
        /// Maps route node types to hint keys. Unlike GetBuildingTypeHint, the teacher and
        /// recruiting hints here set no class or faction replacement before the lookup.
        /// </summary>
        public static string GetRouteOptionHint(Travel.RouteNodeType nodeType)
        {
            switch (nodeType)
            {
                case Travel.RouteNodeType.Shop:
                    return Get("LOCATION_HINT_SHOP");
                case Travel.RouteNodeType.Quest:
                    return Get("LOCATION_HINT_QUEST");
                case Travel.RouteNodeType.Recruiting:
                    return Get("LOCATION_HINT_RECRUITING");
                case Travel.RouteNodeType.Teacher:
                    return Get("LOCATION_HINT_TEACHER");
                case Travel.RouteNodeType.Fortification:
                    return Get("LOCATION_HINT_ENCOUNTER_WARNING");
                case Travel.RouteNodeType.Heal:
                    return Get("LOCATION_HINT_HEAL");
                // Any node type without a hint, for example a plain camp, gets an empty string
                // rather than null.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Builds a cost string such as "2&lt;style=food&gt;&lt;/style&gt;,
        /// 1&lt;style=hope&gt;&lt;/style&gt;". A part is shown only when its cost is above zero.
        /// Each part is wrapped in red when the convoy holds less than that cost.
        /// </summary>
        public static string GetTravelResourceCost(int foodCost, int hopeCost)
        {
            // Each check compares the convoy's current value with the cost. For example, a cost of
            // 3 food with 2 in stock turns the food part red, and a cost equal to the stock does
            // not.
            bool hasNoFood = ConvoyHolder.Instance.Food.Value < foodCost;
            bool hasNoHope = ConvoyHolder.Instance.Hope.Value < hopeCost;
            var sb = new StringBuilder();
            // A cost of zero or less omits its part entirely, so if both costs are zero the result
            // is an empty string.
            if (foodCost > 0)
            {
                if (hasNoFood)
                {
                    sb.Append(_styleRed);
                }
                sb.Append(foodCost);
                sb.Append(iconFood);
                // This closes the icon style. The second _styleClose below closes the red wrapper,
                // so the tags nest as red, icon, close icon, close red.
                sb.Append(_styleClose);
                if (hasNoFood)
                {
                    sb.Append(_styleClose);
                }
            }
            // The separator is only added when both parts are present, so a single cost never has
            // a stray comma.
            if (foodCost > 0 && hopeCost > 0)
            {
                sb.Append(", ");
            }
            if (hopeCost > 0)
            {
                if (hasNoHope)
                {
                    sb.Append(_styleRed);
                }
                sb.Append(hopeCost);
                sb.Append(iconHope);
                sb.Append(_styleClose);
                if (hasNoHope)
                {
                    sb.Append(_styleClose);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// The key is "LOCATION_HINT_REWARD_" plus the reward's enum name in capitals.
        /// GetFortificationName below uses "LOCATION_CAMP_" with the faction name.
        /// </summary>
        public static string GetNodeHintReward(RewardType reward)
        {
            return Get("LOCATION_HINT_REWARD_" + reward.ToString().ToUpper());
        }

        public static string GetFortificationName(Faction faction)
        {
            return Get("LOCATION_CAMP_" + faction.ToString().ToUpper());
        }

        // ROAD UI
        public static string roadHintTravelling { get { return Get("ROAD_HINT_TRAVELLING"); } }

        public static string roadHintResting { get { return Get("ROAD_HINT_RETURN_TO_CAMP"); } }

        public static string roadHintNoCamp { get { return Get("ROAD_HINT_NO_CAMP_POSSIBLE"); } }

        public static string GetTerrainName(Travel.TerrainType terrain)
        {
            switch (terrain)
            {
                case Travel.TerrainType.Savannah:
                    return Get("MAP_TERRAIN_SAVANNAH");
                case Travel.TerrainType.Desert:
                    return Get("MAP_TERRAIN_DESERT");
                case Travel.TerrainType.Mountains:
                    return Get("MAP_TERRAIN_MOUNTAINS");
                case Travel.TerrainType.Swamp:
                    return Get("MAP_TERRAIN_SWAMP");
                case Travel.TerrainType.Urban:
                    return Get("MAP_TERRAIN_URBAN");
                case Travel.TerrainType.Crypt:
                    return Get("MAP_TERRAIN_CRYPT");
                default:
                    return string.Empty;
            }
        }

        public static string GetFactionName(Faction faction)
        {
            return Get("FACTION_" + faction.ToString().ToUpper() + "_NAME");
        }

        public static string routeOptionDescFaction { get { return Get("TRAVEL_ROUTEOPTION_DESC_FACTION"); } }

        public static string routeOptionDescEnemies { get { return Get("TRAVEL_ROUTEOPTION_DESC_ENEMIES"); } }

        public static string routeOptionDescTerrain { get { return Get("TRAVEL_ROUTEOPTION_DESC_TERRAIN"); } }

        public static string routeOptionDescMilestone { get { return Get("TRAVEL_ROUTEOPTION_DESC_MILESTONE"); } }

        public static string routeOptionDescSpecial { get { return Get("TRAVEL_ROUTEOPTION_DESC_SPECIAL"); } }

        public static string routeOptionDescSpecialUnexplored { get { return Get("TRAVEL_ROUTEOPTION_DESC_SPECIAL_UNEXPLORED"); } }

        /// <summary>
        /// Resolves terrain, faction and special location text first, then sets them as three
        /// replacements and reads the template last. An unlisted terrain gives an empty terrain
        /// replacement.
        /// </summary>
        public static string GetRouteOptionDescription(Travel.RouteOption routeOption)
        {
            string terrain = GetTerrainName(routeOption.difficultTerrain);
            string faction = GetFactionName(routeOption.faction);
            string special;
            // The route's event location display name is a localization key. A null or empty key
            // falls back to the "TEXT_NOTHING" text.
            if (!string.IsNullOrEmpty(routeOption.eventLocationDisplayName))
            {
                special = Get(routeOption.eventLocationDisplayName);
            }
            else
            {
                special = Get("TEXT_NOTHING");
            }
            // All three replacements are set after the part lookups and before the template is
            // read, so the template sees the finished parts.
            Localizer.SetReplacement("terrain", terrain);
            Localizer.SetReplacement("faction", faction);
            Localizer.SetReplacement("special", special);
            return Get("TRAVEL_ROUTEOPTION_DESCRIPTION");
        }

        /// <summary>
        /// Only Stronghold reads the fight target text. Every other location type is described as a
        /// city.
        /// </summary>
        public static string GetRouteTargetDescription(Travel.LocationType milestoneLocationType)
        {
            if (milestoneLocationType == Travel.LocationType.Stronghold)
            {
                return Get("TRAVEL_ROUTEOPTION_DESCTARGET_FIGHT");
            }
            return Get("TRAVEL_ROUTEOPTION_DESCTARGET_CITY");
        }

        // REST SCREEN
        public static string canLeaveLocation { get { return Get("REST_HINT_LEAVE"); } }

        public static string cannotLeaveLocation { get { return Get("REST_HINT_LEAVE_DISABLED"); } }

        /// <summary>
        /// A null node, or a node without a camp, reads the "NONE" key. Otherwise the major flag
        /// picks between the major and minor camp names.
        /// </summary>
        public static string GetCampTypeName(Travel.RouteNode node)
        {
            if (node != null && node.hasCamp && node.isMajorCamp)
            {
                return Get("NODE_NAME_CAMP_MAJOR");
            }
            if (node != null && node.hasCamp && !node.isMajorCamp)
            {
                return Get("NODE_NAME_CAMP_MINOR");
            }
            return Get("NODE_NAME_CAMP_NONE");
        }

        /// <summary>
        /// The cost replacement is a signed number plus an icon opening from
        /// GetNumIconForConvoyStatChange, and heal is plain digits. RestHintConvoy below uses the
        /// same pair with the convoy key.
        /// </summary>
        public static string RestHintLeader(Convoy.ConvoyStatChange cost, int heal)
        {
            Localizer.SetReplacement("cost", GetNumIconForConvoyStatChange(cost));
            Localizer.SetReplacement("heal", heal.ToString());
            return Get("REST_HINT_RESTCOST_LEADER");
        }

        public static string RestHintConvoy(Convoy.ConvoyStatChange cost, int heal)
        {
            Localizer.SetReplacement("cost", GetNumIconForConvoyStatChange(cost));
            Localizer.SetReplacement("heal", heal.ToString());
            return Get("REST_HINT_RESTCOST_CONVOY");
        }

        public static string noSafeCampHint { get { return Get("REST_HINT_REST_NOCAMP"); } }

        public static string fullyRestedHint { get { return Get("REST_HINT_REST_FULL"); } }

        public static string noRestLeftHint { get { return Get("REST_HINT_REST_DEPLETED"); } }

        // RESTSTOP UI
        public static string nothingToSell { get { return Get("SHOP_NOTHING_TO_SELL"); } }

        public static string GetBuildingName(Travel.Building.BuildingType type)
        {
            switch (type)
            {
                case Travel.Building.BuildingType.Shop:
                    return Get("BUILDING_NAME_SHOP");
                case Travel.Building.BuildingType.Teacher:
                    return Get("BUILDING_NAME_TEACHER");
                case Travel.Building.BuildingType.Recruiting:
                    return Get("BUILDING_NAME_RECRUITING");
                case Travel.Building.BuildingType.Event:
                    return Get("BUILDING_NAME_EVENT");
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Unusable buildings read a depleted variant. For example, Shop with isUsable false reads
        /// "REST_HINT_BUILDING_SHOP_DEPLETED", and true reads "REST_HINT_BUILDING_SHOP".
        /// </summary>
        public static string GetBuildingDescription(Travel.Building.BuildingType type, bool isUsable)
        {
            return Get("REST_HINT_BUILDING_" + type.ToString().ToUpper() + (isUsable ? string.Empty : "_DEPLETED"));
        }

        // CARGO GRID
        public static string GetCargoActionButtonText(Convoy.Cargo cargo, Convoy.Views.CargoGridManager.CargoActionType actionType)
        {
            // Only Trash and Equip depend on the cargo itself. Buy, Sell and any other action
            // ignore it, and unlisted actions read "ITEM_ACTION_SELECT".
            switch (actionType)
            {
                case Convoy.Views.CargoGridManager.CargoActionType.Buy:
                    return Get("ITEM_ACTION_BUY");
                case Convoy.Views.CargoGridManager.CargoActionType.Sell:
                    return Get("ITEM_ACTION_SELL");
                case Convoy.Views.CargoGridManager.CargoActionType.Trash:
                    // Trashing equipment is labelled as dismantling and trashing a luxury valuable
                    // as sharing. Any other cargo, including null, is labelled as destroying.
                    if (cargo is Convoy.Equipment)
                    {
                        return Get("ITEM_ACTION_DISMANTLE");
                    }
                    var valuable = cargo as Convoy.Valuable;
                    if (valuable != null && valuable.valuableType == Convoy.Valuable.ValuableType.Luxury)
                    {
                        return Get("ITEM_ACTION_SHARE");
                    }
                    return Get("ITEM_ACTION_DESTROY");
                case Convoy.Views.CargoGridManager.CargoActionType.Equip:
                    // The label is unequip only when the cargo is equipment that is already
                    // equipped. Null or non-equipment cargo gets the equip label.
                    var equipment = cargo as Convoy.Equipment;
                    if (equipment != null && equipment.isEquipped)
                    {
                        return Get("ITEM_ACTION_UNEQUIP");
                    }
                    return Get("ITEM_ACTION_EQUIP");
                default:
                    return Get("ITEM_ACTION_SELECT");
            }
        }

        public static string noCargoActionButtonText { get { return Get("ITEM_ACTION_NONE"); } }

        // TEACHING UI
        public static string teacherClass { get { return Get("BUILDING_TEACHER_CLASS"); } }

        // RECRUITING UI
        public static string recruitingHintSelectCard { get { return Get("RECRUITING_HINT_SELECTCARD"); } }

        public static string recruitingHintAddCard { get { return Get("BUTTON_RECRUIT_ACCEPT"); } }

        // SMALL RANDOM EVENTS
        public static string GetEventOption(NowhereProphet.GameEvents.Data.TextNodeOptionData.BasicOptionNames optionName)
        {
            // The default case is listed first but only matches values without their own case. Any
            // option not named here shows the continue text.
            switch (optionName)
            {
                default:
                    return Get("EVENT_DEFAULTOPTION_CONTINUE");
                case TextNodeOptionData.BasicOptionNames.Attack:
                    return Get("EVENT_DEFAULTOPTION_ATTACK");
                case TextNodeOptionData.BasicOptionNames.MoveOn:
                    return Get("EVENT_DEFAULTOPTION_MOVEON");
                case TextNodeOptionData.BasicOptionNames.Purchase:
                    return Get("EVENT_DEFAULTOPTION_PURCHASE");
                case TextNodeOptionData.BasicOptionNames.Trade:
                    return Get("EVENT_DEFAULTOPTION_TRADE");
                case TextNodeOptionData.BasicOptionNames.Threaten:
                    return Get("EVENT_DEFAULTOPTION_THREATEN");
                case TextNodeOptionData.BasicOptionNames.Rest:
                    return Get("EVENT_DEFAULTOPTION_REST");
                case TextNodeOptionData.BasicOptionNames.Return:
                    return Get("EVENT_DEFAULTOPTION_RETURN");
                case TextNodeOptionData.BasicOptionNames.Leave:
                    return Get("EVENT_DEFAULTOPTION_LEAVE");
                case TextNodeOptionData.BasicOptionNames.Accept:
                    return Get("EVENT_DEFAULTOPTION_ACCEPT");
                case TextNodeOptionData.BasicOptionNames.Decline:
                    return Get("EVENT_DEFAULTOPTION_DECLINE");
                case TextNodeOptionData.BasicOptionNames.Enter:
                    return Get("EVENT_DEFAULTOPTION_ENTER");
                case TextNodeOptionData.BasicOptionNames.Investigate:
                    return Get("EVENT_DEFAULTOPTION_INVESTIGATE");
                case TextNodeOptionData.BasicOptionNames.Fight:
                    return Get("EVENT_DEFAULTOPTION_FIGHT");
            }
        }

        /// <summary>
        /// Thresholds are checked from highest to lowest, so the first match wins. For example,
        /// 0.75 gives RANDOMCHANCE_3, 0.1 gives RANDOMCHANCE_1, and 1.5 gives RANDOMCHANCE_6.
        /// </summary>
        public static string GetChanceWord(float chance)
        {
            if (chance >= 1f)
            {
                return Get("TEXT_RANDOMCHANCE_6");
            }
            if (chance >= 0.9f)
            {
                return Get("TEXT_RANDOMCHANCE_5");
            }
            if (chance >= 0.8f)
            {
                return Get("TEXT_RANDOMCHANCE_4");
            }
            if (chance >= 0.6f)
            {
                return Get("TEXT_RANDOMCHANCE_3");
            }
            if (chance >= 0.2f)
            {
                return Get("TEXT_RANDOMCHANCE_2");
            }
            // Any chance above zero but below 0.2 still reads RANDOMCHANCE_1, so only zero or less
            // reaches the lowest word.
            if (chance > 0f)
            {
                return Get("TEXT_RANDOMCHANCE_1");
            }
            // Zero, negative values and NaN end here, because every comparison above is false for
            // them.
            return Get("TEXT_RANDOMCHANCE_0");
        }

        public static string GetAchievementName(string id)
        {
            return Get("ACHIEVEMENT_" + id.ToUpper() + "_NAME");
        }

        /// <summary>
        /// The id is put in capitals, so "foo" and "FOO" read the same key. A null id would throw
        /// before any lookup.
        /// </summary>
        public static string GetAchievementDescription(string id, int targetValue = 0)
        {
            if (targetValue > 0)
            {
                // The target is formatted with digit grouping for the current culture, so 12000
                // becomes "12,000" under a culture that groups with commas. With a target of zero
                // or less, this method sets no num.
                Localizer.SetReplacement("num", string.Format("{0:n0}", targetValue));
            }
            return Get("ACHIEVEMENT_" + id.ToUpper() + "_DESC");
        }

        // MENU
        public static string menuReplaceSaveHeader { get { return Get("NEWGAME_HEADER"); } }

        public static string menuReplaceSaveDescription { get { return Get("NEWGAME_CONFIRM_SAVE_REPLACE"); } }

        public static string menuQuitGameHeader { get { return Get("QUIT_HEADER"); } }

        public static string menuQuitGameDescription { get { return Get("QUIT_CONFIRM"); } }

        public static string loadoutLocked { get { return Get("LOADOUT_BUTTON_LOCKED"); } }

        /// <summary>
        /// Sets num and total and then reads the key. GetPageCount below uses the same two
        /// replacement names for page numbers.
        /// </summary>
        public static string GetCardsKnown(int knownCards, int totalCards)
        {
            Localizer.SetReplacement("num", knownCards.ToString());
            Localizer.SetReplacement("total", totalCards.ToString());
            return Get("PROGRESS_CARDS_NUMCARDSKNOWN");
        }

        public static string GetPageCount(int currentPage, int numPages)
        {
            Localizer.SetReplacement("num", currentPage.ToString());
            Localizer.SetReplacement("total", numPages.ToString());
            return Get("LABEL_PAGECOUNT");
        }

        public static string leaderboardHintError { get { return Get("LEADERBOARD_HINT_LOADERROR"); } }

        public static string leaderboardHintNone { get { return Get("LEADERBOARD_HINT_NONEFOUND"); } }

        // LEADERBOARD
        public static string GetLeaderboardName(GameMode gameMode, string replacement)
        {
            // The caller's string is stored as the replacement named date with no formatting here,
            // and the key is chosen by game mode.
            Localizer.SetReplacement("date", replacement);
            return Get("LEADERBOARD_NAME_" + gameMode.ToString().ToUpper());
        }

        // PAUSE MENU
        public static string pauseHintSaveEnabled { get { return Get("MENU_PAUSE_SAVEHINT"); } }

        public static string pauseHintSaveDisabled { get { return Get("MENU_PAUSE_SAVEHINT_DISABLED"); } }

        public static string pausePopupRestartHeader { get { return Get("MENU_PAUSE_RESTART_HEADER"); } }

        public static string pausePopupRestartDescription { get { return Get("MENU_PAUSE_RESTART_DESCRIPTION"); } }

        // END GAME SCREEN
        public static string endGameHeaderLost { get { return Get("END_SCREEN_HEADER_LOST"); } }

        public static string endGameHeaderWon { get { return Get("END_SCREEN_HEADER_WON"); } }

        public static string loadoutsUnlockedHeader { get { return Get("END_SCREEN_UNLOCKS_HEADER"); } }

        /// <summary>
        /// num is set to the day count before either key is read, so both the won and lost
        /// subtitles can use it.
        /// </summary>
        public static string EndGameSubtitle(bool isVictory, int days)
        {
            Localizer.SetReplacement("num", days.ToString());
            if (isVictory)
            {
                return Get("END_SCREEN_SUBTITLE_WON");
            }
            return Get("END_SCREEN_SUBTITLE_LOST");
        }

        public static string EndGameScoreText(int score)
        {
            // The score is joined after a colon and space, not passed as a replacement, so the
            // word order is fixed. The score uses culture digit grouping, such as 1234567 to
            // "1,234,567".
            return Get("TEXT_YOURSCORE") + ": " + string.Format("{0:n0}", score);
        }

        // GAME MODES
        public static string GetGameMode(GameMode gameMode)
        {
            return Get("GAMEMODE_" + gameMode.ToString().ToUpper());
        }

        public static string GetGameModeDescription(GameMode gameMode)
        {
            return Get("GAMEMODE_" + gameMode.ToString().ToUpper() + "_DESC");
        }

        // DIFFICULTIES
        public static string GetDifficultyName(Difficulty diff)
        {
            // Only Easy, Normal and Hard build a key from their name, and any other difficulty
            // reads the UNKNOWN key. GetDifficultyDesc below does the same with the
            // DIFFICULTYDESC_ prefix.
            switch (diff)
            {
                case Difficulty.Easy:
                case Difficulty.Normal:
                case Difficulty.Hard:
                    return Localizer.Get("DIFFICULTY_" + diff.ToString().ToUpper(), true);
                default:
                    return Localizer.Get("DIFFICULTY_UNKNOWN", true);
            }
        }

        public static string GetDifficultyDesc(Difficulty diff)
        {
            switch (diff)
            {
                case Difficulty.Easy:
                case Difficulty.Normal:
                case Difficulty.Hard:
                    return Localizer.Get("DIFFICULTYDESC_" + diff.ToString().ToUpper(), true);
                default:
                    return Localizer.Get("DIFFICULTYDESC_UNKNOWN", true);
            }
        }

        // MUTATORS
        public static string GetMutatorName(Mutator mut)
        {
            // Mutator keys follow the same pattern as game modes: "MUTATOR_" plus the name in
            // capitals, and "_DESC" for the description.
            return Localizer.Get("MUTATOR_" + mut.ToString().ToUpper(), true);
        }

        public static string GetMutatorDescription(Mutator mut)
        {
            return Localizer.Get("MUTATOR_" + mut.ToString().ToUpper() + "_DESC", true);
        }

        // GAMESTATS UI
        public static string dailyChallengeGameExpired { get { return Get("GAMESTAT_DAILYCHALLENGE_EXPIRED"); } }

        /// <summary>
        /// The stat key is put in capitals and appended to "GAMESTAT_", so a null key would throw.
        /// </summary>
        public static string GetGameStatName(string statKey)
        {
            return Get("GAMESTAT_" + statKey.ToUpper());
        }

        // MESSAGES
        public static string messageNoHelp { get { return Get("MESSAGE_NO_HELP_AVAILABLE"); } }

        public static string messageConvoyOverburdened { get { return Get("MESSAGE_CONVOY_OVERBURDENED"); } }

        public static string messageConvoyNoShareMaxHope { get { return Get("MESSAGE_CONVOY_NOSHARE_MAXHOPE"); } }

        /// <summary>
        /// The deck size limit is read from Config on every access and set as num. The message
        /// therefore reflects the current configured value.
        /// </summary>
        public static string messageDeckMaxConvoySizeReached { get { return GetNumReplacedNoPlural("MESSAGE_DECK_MAXCONVOYSIZEREACHED", Config.GetMaxConvoyDeckSize()); } }

        public static string messageConflictMulliganNoCardsLeft { get { return Get("MESSAGE_CONFLICT_MULLIGAN_NOCARDSLEFT"); } }

        // UNIT ERRORS

        public static string messageConflictUnitIsObstacle { get { return Get("MESSAGE_CONFLICT_UNIT_ACT_OBSTACLE"); } }

        public static string messageConflictUnitIsStunned { get { return Get("MESSAGE_CONFLICT_UNIT_ACT_STUNNED"); } }

        public static string messageConflictUnitIsExhausted { get { return Get("MESSAGE_CONFLICT_UNIT_ACT_EXHAUSTED"); } }

        public static string messageConflictUnitIllegalTarget { get { return Get("MESSAGE_CONFLICT_UNIT_ILLEGALTARGET"); } }

        public static string messageConflictUnitMoveNone { get { return Get("MESSAGE_CONFLICT_UNIT_MOVE_NOMOVE"); } }

        public static string messageConflictUnitMoveEnemySlot { get { return Get("MESSAGE_CONFLICT_UNIT_MOVE_ENEMYSLOT"); } }

        public static string messageConflictUnitAttackNone { get { return Get("MESSAGE_CONFLICT_UNIT_ATTACK_NOATTACK"); } }

        public static string messageConflictUnitAttackNotFirst { get { return Get("MESSAGE_CONFLICT_UNIT_ATTACK_NOTFIRSTROW"); } }

        public static string messageConflictUnitAttackTauntLeader { get { return Get("MESSAGE_CONFLICT_UNIT_ATTACK_TAUNTLEADER"); } }

        public static string messageConflictUnitAttackTauntUnit { get { return Get("MESSAGE_CONFLICT_UNIT_ATTACK_TAUNTUNIT"); } }

        public static string messageConflictUnitAttackTargetStealth { get { return Get("MESSAGE_CONFLICT_UNIT_ATTACK_TARGETSTEALTH"); } }

        public static string messageConflictUnitAttackTargetNotFirst { get { return Get("MESSAGE_CONFLICT_UNIT_ATTACK_TARGETNOTFIRSTROW"); } }

        public static string messageConflictUnitAttackNotOwn { get { return Get("MESSAGE_CONFLICT_UNIT_ATTACK_NOTOWNUNITS"); } }

        public static string messageConflictUnitAttackNotSelf { get { return Get("MESSAGE_CONFLICT_UNIT_ATTACK_NOTSELF"); } }

        // CARD ERRORS
        public static string messageConflictCardNoMomentum { get { return Get("MESSAGE_CONFLICT_CARD_NOTENOUGHMOMENTUM"); } }

        public static string messageConflictCardIllegalTarget { get { return Get("MESSAGE_CONFLICT_CARD_ILLEGALTARGET"); } }

        // LEADER ERRORS
        public static string messageConflictPowerExhausted { get { return Get("MESSAGE_CONFLICT_POWER_EXHAUSTED"); } }

        public static string messageConflictLeaderExhausted { get { return Get("MESSAGE_CONFLICT_LEADER_EXHAUSTED"); } }

        public static string messageConflictAIError { get { return Get("MESSAGE_CONFLICT_AI_ERROR"); } }

        // MENU NOTIFICATION
        public static string MessageUnlockClass(NowhereProphet.AssetPrototypes.LoadoutClassData loadout)
        {
            // The loadout's display name is a key, localized before being stored as the
            // replacement named name. The message key is read after that. MessageUnlockConvoy
            // below follows the same order.
            Localizer.SetReplacement("name", Get(loadout.displayName));
            return Get("MESSAGE_UNLOCK_LOADOUT_CLASS");
        }

        public static string MessageUnlockConvoy(NowhereProphet.AssetPrototypes.LoadoutConvoyData loadout)
        {
            Localizer.SetReplacement("name", Get(loadout.displayName));
            return Get("MESSAGE_UNLOCK_LOADOUT_CONVOY");
        }

        public static string MessageUnlockGameMode(GameMode gameMode)
        {
            Localizer.SetReplacement("name", GetGameMode(gameMode));
            return Get("MESSAGE_UNLOCK_GAMEMODE");
        }

        public static string MessageUnlockAchievement(NowhereProphet.Progress.Achievement achievement)
        {
            // The achievement supplies its display name through GetDisplayName. Unlike the loadout
            // messages, that name is not passed through Get again here.
            Localizer.SetReplacement("name", achievement.GetDisplayName());
            return Get("MESSAGE_UNLOCK_ACHIEVEMENT");
        }
    }
}
