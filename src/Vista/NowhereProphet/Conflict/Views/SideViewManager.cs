/*
 * Builds and tears down the views for one side of a conflict: leader, grid followers, the two hand
 * decks and one view per board power. Init stores the data and side and links the leader back to
 * this manager. BuildStartingViews then fills every view from the data, and Cleanup removes the
 * link and empties the views. AddFollowerView is routed through each leader's sideView, so both
 * sides must be initialized before a follower standing on the other side's grid is added.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NowhereProphet.Conflict.Views {

  public class SideViewManager : MonoBehaviour {

    public GridViewManager gridView;
    public LeaderView leaderView;
    [NonSerialized]
    public BoardPowerView[] powerViews;

    [Header("Hands")]
    [SerializeField] private DeckView convoyHandView;
    [SerializeField] private DeckView leaderHandView;

    [Header("Powers")]
    [SerializeField] private RectTransform powerParent;
    [SerializeField] private BoardPowerView powerPrefab;

    [NonSerialized]
    private ConflictData state;
    private int side;

    public void Init(ConflictData data, int side) {
      state = data;
      this.side = side;

      Leader leader = data.GetLeader(side);
      leader.sideView = this;
      leaderView.Init();
    }

    public void BuildStartingViews(ConflictData data, int side) {
      Leader leader = data.GetLeader(side);
      leader.sideView = this;
      leaderView.SetLeader(leader);

      gridView.side = side;
      // Sets the grid and clears old followers before adding one view per follower on this grid
      // side.
      gridView.SetGrid(data.GetGrid(side));
      gridView.ClearFollowers();
      List<BoardFollower> followers = data.GetAllFollowersByGridSide(side);
      for(int i = 0; i < followers.Count; i++) {
        AddFollowerView(followers[i]);
      }

      BuildHandView(convoyHandView, leader, data.GetConvoyDeck(side));
      BuildHandView(leaderHandView, leader, data.GetLeaderDeck(side));

      BuildPowerViews(leader);
    }

    private void BuildHandView(DeckView handView, Leader leader, CardDeck deck) {
      handView.side = side;
      // Clears the hand with a null deck before setting the real one, then draws each card already
      // in hand into the view.
      handView.SetDeck(leader, null);
      handView.SetDeck(leader, deck);
      if(deck == null) {
        return;
      }

      for(int i = 0; i < deck.handCards.Count; i++) {
        handView.DrawCard(leader, deck.handCards[i], true);
      }
    }

    private void BuildPowerViews(Leader leader) {
      ClearPowerViews();
      if(leader.boardPowers == null) {
        return;
      }

      // One view per power, replacing any views from an earlier build.
      powerViews = new BoardPowerView[leader.boardPowers.Count];
      for(int i = 0; i < powerViews.Length; i++) {
        powerViews[i] = Instantiate(powerPrefab, powerParent);
        powerViews[i].Init();
        powerViews[i].SetPower(leader, leader.boardPowers[i]);
        // A lone power gets position -1, and several powers get their index 0, 1, 2 and so on.
        powerViews[i].SetPowerPosition(powerViews.Length == 1 ? -1 : i);
      }
    }

    private void ClearPowerViews() {
      if(powerViews == null) {
        return;
      }

      for(int i = 0; i < powerViews.Length; i++) {
        // Detaches the power from the view before destroying its object.
        powerViews[i].SetPower(null);
        Destroy(powerViews[i].gameObject);
      }
      powerViews = null;
    }

    public BoardFollowerView AddFollowerView(BoardFollower follower) {
      // The follower is shown on the grid it stands on
      if(follower.Pos.side != side) {
        // A follower on the other side's grid is handed to that side's manager, found through its
        // leader's sideView.
        return state.GetLeader(follower.Pos.side).sideView.AddFollowerView(follower);
      }

      BoardFollowerView followerView = gridView.AddFollowerView(follower);
      followerView.UpdateView(true);
      return followerView;
    }

    public void EnablePowers(bool enable) {
      powerParent.gameObject.SetActive(enable);
    }

    public DeckView GetHandView(DeckType deckType) {
      // Any deck type other than Leader maps to the convoy hand.
      return deckType == DeckType.Leader ? leaderHandView : convoyHandView;
    }

    public void Cleanup(ConflictData data) {
      Leader leader = data.GetLeader(side);
      // Unlinks only if the leader still points here, so a manager linked later is not cut off.
      if(leader != null && leader.sideView == this) {
        leader.sideView = null;
      }

      leaderView.SetLeader(null);
      gridView.SetGrid(null);
      convoyHandView.SetDeck(leader, null);
      leaderHandView.SetDeck(leader, null);
      ClearPowerViews();

      state = null;
    }
  }
}
