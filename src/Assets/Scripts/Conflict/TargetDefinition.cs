/*
 * Describes which board tokens an effect may target. Side selectors cover leaders, units, slots
 * and cards, and flag masks narrow the allowed unit, slot and deck types. A target pattern and a
 * TargetFilterList are attached, and the list combines its filters with ANY or ALL logic.
 */
using NowhereProphet.AssetPrototypes;
using System;
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;
using NowhereProphet.FX;

namespace NowhereProphet.Conflict
{
  // Defines the filters used to select valid targets for players
  [System.Serializable]
  public class TargetDefinition
  {
    [Flags]
    public enum SlotType
    {
      Empty = 1 << 0,
      Filled = 1 << 1
    }

    /// <summary>
    /// Self and Enemy are 1 and 2, and Both is 3, their numeric union; Neither is another name for
    /// None.
    /// </summary>
    public enum TargetSide
    {
      None = 0,
      Neither = None,
      Self = 1,
      Enemy = 2,
      Both = 3
    }

    /// <summary>
    /// True only when all four side selectors are None, so the definition names no leader, unit,
    /// slot or card target.
    /// </summary>
    public bool HasNoPrimaryTarget()
    {
      return targetLeaders == TargetSide.None &&
        targetUnits == TargetSide.None &&
        targetSlots == TargetSide.None &&
        targetCards == TargetSide.None;
    }

    [EnumFlags]
    public UnitType targetUnitTypes = UnitType.Followers | UnitType.Constructs | UnitType.Obstacles;
    [EnumFlags]
    public SlotType targetSlotTypes = SlotType.Empty;
    [EnumFlags]
    public DeckType targetDeckTypes = DeckType.Both;

    [Header("Target Pattern")]
    public TargetPattern targetPattern;
    [HideInInspector]
    public TargetFilterList filterList;

    [Space]
    public TargetSide targetLeaders;
    [Space]
    public TargetSide targetUnits;
    [Space]
    public TargetSide targetSlots;
    [Space]
    public TargetSide targetCards;
    public bool filterPrimaryTarget = true;
    public bool filterSecondaryTargets = true;
  }

  [Serializable]
  public class TargetFilterList
  {
    public enum ListType
    {
      ANY,
      ALL
    }

    public ListType listType;

    public List<TargetFilter> filters;

    /// <summary>
    /// ANY returns true at the first passing filter, and ALL returns false at the first failing
    /// one. Otherwise the last filter's result is returned. So an empty list yields true, and an
    /// ANY list whose filters all fail yields false.
    /// </summary>
    public bool Check(ConflictData state, BoardToken source, BoardToken token)
    {
      var isValid = true;

      for (int i = 0; i < filters.Count; i++)
      {
        isValid = filters[i].Check(state, source, token);

        if (listType == ListType.ANY && isValid)
        {
          return true;
        }
        else if (listType == ListType.ALL && !isValid)
        {
          return false;
        }
      }

      return isValid;
    }
  }
}
