/*
 * Renders one logged conflict action as a row. It shows an action icon tinted by the acting side,
 * the actor's name and an optional target name, each with a tooltip linked to the underlying card.
 * SetAction picks the actor and target through overloads chosen by the action's type, colours
 * leader names by side, and skips redrawing when the same action is set again.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Serialization;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Views;

namespace NowhereProphet.Conflict.Views
{
  public class ConflictActionHistoryItem : MonoBehaviour
  {
    [SerializeField]
    private Image imgActionType = null;
    [SerializeField]
    private TextMeshProUGUI textActor = null;
    [SerializeField]
    private Image imgTargetType = null;
    [SerializeField]
    private TextMeshProUGUI textTarget = null;
    [SerializeField]
    private TooltipCardDirectTrigger tooltipActor = null;
    [SerializeField]
    private TooltipCardDirectTrigger tooltipTarget = null;

    /// <summary>
    /// Hash of the action last drawn. It is 0 after the row is cleared, so the next non-null action
    /// is drawn.
    /// </summary>
    private int currentActionHash;

    [Header("Sprite Referendes")]
    [SerializeField]
    private Sprite actionUnitAttack = null;
    [SerializeField]
    private Sprite actionUnitMove = null;
    [SerializeField]
    private Sprite actionCardPlay = null;
    [SerializeField]
    [FormerlySerializedAs("actionUseSkill")]
    private Sprite actionUsePower = null;
    [SerializeField]
    private Sprite actionTurnEnd = null;

    /// <summary>
    /// Null and None actions hide the row and unlink both tooltips.
    /// </summary>
    public void SetAction(ConflictAction action)
    {
      if (action == null || action.actionType == ConflictAction.ActionType.None)
      {
        gameObject.SetActive(false);
        tooltipActor.SetCardSource(null);
        tooltipTarget.SetCardSource(null);
        currentActionHash = 0;
        return;
      }

      // An action whose hash matches the one already shown returns without touching the row.
      var actionHash = action.GetHashCode();
      if (actionHash == currentActionHash)
      {
        return;
      }

      currentActionHash = actionHash;
      gameObject.SetActive(true);
      imgActionType.sprite = GetActionSprite(action);
      imgActionType.color = GetSideColor(action.GetSide());

      BoardToken firstToken;
      // End-turn actions have no actor token, so the row shows a fixed localized label in white
      // and the actor tooltip gets no card.
      if (action.actionType == ConflictAction.ActionType.EndTurn)
      {
        firstToken = null;
        textActor.text = LocaStrings.conflictLogEndTurn;
        textActor.color = Color.white;
        textActor.gameObject.SetActive(true);
      }
      else
      {
        firstToken = GetFirstToken(action);
        textActor.text = firstToken == null ? null : firstToken.GetDisplayName();
        textActor.color = GetColorFromToken(firstToken);
        textActor.gameObject.SetActive(firstToken != null);
      }
      tooltipActor.SetCardSource(GetCardFromToken(firstToken));

      var secondToken = GetSecondToken(action);
      textTarget.text = secondToken == null ? null : secondToken.GetDisplayName();
      textTarget.color = GetColorFromToken(secondToken);
      textTarget.gameObject.SetActive(secondToken != null);
      if (secondToken != null)
      {
        imgTargetType.gameObject.SetActive(true);
        tooltipTarget.SetCardSource(GetCardFromToken(secondToken));
      }
      else
      {
        imgTargetType.gameObject.SetActive(false);
        tooltipTarget.SetCardSource(GetCardFromToken(null));
      }
    }

    /// <summary>
    /// Side 0 maps to the positive colour, side 1 to the warning colour, and any other value to the
    /// default background colour.
    /// </summary>
    private Color GetSideColor(int side)
    {
      if (side == 0)
      {
        return Config.positiveColor;
      }
      else if (side == 1)
      {
        return Config.warningColor;
      }

      return Config.pogDefaultBackgroundColor;
    }

    /// <summary>
    /// Only leader names are tinted by side; every other token, and null, gets white.
    /// </summary>
    private Color GetColorFromToken(BoardToken token)
    {
      if (token is Leader)
      {
        return GetSideColor(token.ownerSide);
      }

      return Color.white;
    }

    /// <summary>
    /// A card links to itself and a follower to its board card. Leaders, powers, slots and null
    /// give no tooltip card.
    /// </summary>
    private BoardCard GetCardFromToken(BoardToken token)
    {
      var card = token as BoardCard;
      if (card != null)
      {
        return card;
      }

      var follower = token as BoardFollower;
      if (follower != null)
      {
        return follower.boardCard;
      }

      return null;
    }

    /// <summary>
    /// Dispatches on actionType to the overload for that action class; EndTurn and any type not
    /// listed yield null.
    /// </summary>
    private BoardToken GetFirstToken(ConflictAction action)
    {
      switch (action.actionType)
      {
        case ConflictAction.ActionType.FollowerAttack:
          return GetFirstToken(action as ConflictActionAttackFollower);
        case ConflictAction.ActionType.FollowerMove:
          return GetFirstToken(action as ConflictActionMoveFollower);
        case ConflictAction.ActionType.PlayCard:
          return GetFirstToken(action as ConflictActionPlayCard);
        case ConflictAction.ActionType.UsePower:
          return GetFirstToken(action as ConflictActionUsePower);
      }
      return null;
    }

    private BoardToken GetFirstToken(ConflictActionMoveFollower action)
    {
      return action.follower;
    }

    private BoardToken GetFirstToken(ConflictActionPlayCard action)
    {
      return action.card;
    }

    private BoardToken GetFirstToken(ConflictActionAttackFollower action)
    {
      return action.follower;
    }

    private BoardToken GetFirstToken(ConflictActionUsePower action)
    {
      return action.power;
    }

    /// <summary>
    /// FollowerMove has no case, so moves, like any other type not listed, show no target.
    /// </summary>
    private BoardToken GetSecondToken(ConflictAction action)
    {
      switch (action.actionType)
      {
        case ConflictAction.ActionType.FollowerAttack:
          return GetSecondToken(action as ConflictActionAttackFollower);
        case ConflictAction.ActionType.PlayCard:
          return GetSecondToken(action as ConflictActionPlayCard);
        case ConflictAction.ActionType.UsePower:
          return GetSecondToken(action as ConflictActionUsePower);
      }
      return null;
    }

    /// <summary>
    /// Follower cards show no target; other cards show whatever target the action holds.
    /// </summary>
    private BoardToken GetSecondToken(ConflictActionPlayCard action)
    {
      if (action.card.IsFollowerCard())
      {
        return null;
      }
      else
      {
        return action.target;
      }
    }

    private BoardToken GetSecondToken(ConflictActionAttackFollower action)
    {
      return action.target;
    }

    /// <summary>
    /// A power aimed at a grid slot shows no target name.
    /// </summary>
    private BoardToken GetSecondToken(ConflictActionUsePower action)
    {
      if (action.target is GridSlot)
      {
        return null;
      }

      return action.target;
    }

    private Sprite GetActionSprite(ConflictAction action)
    {
      switch (action.actionType)
      {
        case ConflictAction.ActionType.FollowerAttack:
          return actionUnitAttack;
        case ConflictAction.ActionType.FollowerMove:
          return actionUnitMove;
        case ConflictAction.ActionType.PlayCard:
          return actionCardPlay;
        case ConflictAction.ActionType.EndTurn:
          return actionTurnEnd;
        case ConflictAction.ActionType.UsePower:
          return actionUsePower;
        default:
          return null;
      }
    }
  }
}
