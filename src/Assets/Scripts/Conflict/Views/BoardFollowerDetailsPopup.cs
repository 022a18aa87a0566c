/*
 * Fills a popup with one follower's portrait, names, description and buffs. Buff rows are pooled
 * across calls. SetFollower rewrites the existing rows, creates rows for extra buffs, and hides
 * rows left over from a follower that had more buffs.
 */
using System;
using System.Collections.Generic;
using NowhereProphet.Views;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using NowhereProphet.AssetPrototypes;
using Nortevik.Localization;

namespace NowhereProphet.Conflict.Views
{
  public class BoardFollowerDetailsPopup : ConflictPopup
  {
    [SerializeField]
    private Image portrait = null;
    [SerializeField]
    private TextMeshProUGUI championName = null;
    [SerializeField]
    private TextMeshProUGUI level = null;

    [SerializeField]
    private TextMeshProUGUI deckSize = null;
    [SerializeField]
    private TextMeshProUGUI handSize = null;
    [SerializeField]
    private TextMeshProUGUI discardSize = null;

    [SerializeField]
    private TextMeshProUGUI flavorText = null;

    [SerializeField]
    private RectTransform scrollContent = null;
    [SerializeField]
    private BuffDetailsView buffDetailsPrefab = null;

    private List<BuffDetailsView> buffDetailsViews = new List<BuffDetailsView>();

    public void SetFollower(BoardFollower follower)
    {
      portrait.sprite = follower.GetImage();
      championName.text = Localizer.Get(follower.GetDisplayName());
      level.text = follower.followerName;
      flavorText.text = follower.GetDescription();


      // Side 0 keeps the portrait's normal orientation; any other side mirrors it horizontally.
      if (follower.ownerSide == 0)
      {
        portrait.transform.localScale = Vector3.one;
      }
      else
      {
        portrait.transform.localScale = new Vector3(-1, 1, 1);
      }

      // The bound is recomputed on each pass and CreateBuffView grows the list, but each new row
      // is appended at the current index, so rows and buffs stay aligned. Example: 3 rows and 1
      // buff rewrite row 0 and hide rows 1 and 2; 1 row and 3 buffs rewrite row 0 and create rows
      // 1 and 2.
      for (int idx = 0; idx < Mathf.Max(buffDetailsViews.Count, follower.boardBuffs.Count); idx++)
      {
        if ((idx < buffDetailsViews.Count) && (idx < follower.boardBuffs.Count))
        {
          buffDetailsViews[idx].SetBuff(follower.boardBuffs[idx], Buff.Source.Innate);
        }
        else if (idx < follower.boardBuffs.Count)
        {
          AddBuffView(follower.boardBuffs[idx]);
        }
        else
        {
          //This item will be an overflow from a previous widow, so we want to hide it
          buffDetailsViews[idx].Hide();
        }
      }
    }

    /// <summary>
    /// Instantiates a row under the scroll content and resets its local position and scale after
    /// parenting. The row is added to the pool so later calls reuse it.
    /// </summary>
    private BuffDetailsView CreateBuffView        ()
    {
      BuffDetailsView newView = GameObject.Instantiate(buffDetailsPrefab);
      newView.transform.SetParent(scrollContent);
      newView.transform.localPosition = Vector3.zero;
      newView.transform.localScale = Vector3.one;
      buffDetailsViews.Add(newView);
      return newView;
    }

    private void AddBuffView(BoardBuff buff)
    {
      BuffDetailsView newView = CreateBuffView();
      newView.SetBuff(buff, Buff.Source.Innate);
    }

    /// <summary>
    /// Closes this popup by removing the top overlay through the screen manager.
    /// </summary>
    public void ClosePopup()
    {
      ScreenManager.TriggerRemoveTopOverlay();
    }
  }
}
