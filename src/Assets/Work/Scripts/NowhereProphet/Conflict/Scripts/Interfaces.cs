//  Library
using System;
using System.Collections.Generic;
using UnityEngine;
using csDelaunay;
using NowhereProphet;

using NowhereProphet.Conflict.AI;
using NowhereProphet.Conflict.Commands;

namespace NowhereProphet.Conflict
{
    /// <summary>
    /// Buff access for a board token. Data-side changes (AddBuff, RemoveBuff) and view-side changes
    /// (AddBuffView, RemoveBuffView) are separate members, and CanAddBuff is a separate query from
    /// AddBuff.
    /// </summary>
    public interface IBoardTokenBuffable
    {
        BoardToken GetBoardToken();

        List<BoardBuff> GetBuffs();

        bool CanAddBuff();

        void AddBuff(BoardBuff buff);

        bool HasBuff(BoardBuff buff);

        void RemoveBuff(BoardBuff buff);

        void AddBuffView(BoardBuff buff);

        void RemoveBuffView(BoardBuff buff);
    }

    /// <summary>
    /// Callers can set Armor and Health, while RetaliationDamage is read-only.
    /// </summary>
    public interface IBoardTokenDamageable
    {
        int Armor { get; set; }
        int Health { get; set; }
        int RetaliationDamage { get; }

        bool IsAlive();

        bool IsDamaged();

        void TriggerPainAnim(int amount);
    }
}

namespace NowhereProphet.Conflict.AI
{
    // AI

    [System.Serializable]
    public struct AIConfig
    {
        /// <summary>
        /// The Range attribute only limits the Unity inspector slider to -1 to 1, and code can
        /// still assign values outside that range.
        /// </summary>
        [Tooltip("How many iterations the AI will take to come up with a good result"), Range(-1f, 1f)]
        public float cleverness;
        [Tooltip("How much the AI values the enemy leader's face - higher value = more focus on face damage"), Range(-1f, 1f)]
        public float faceValue;
        [Tooltip("How much the AI values its followers - higher value = more efficient trades only"), Range(-1f, 1f)]
        public float followerValue;
        [Tooltip("How likely the AI is to put out more units if it already controls the board"), Range(-1f, 1f)]
        public float convoyRecklessness;
        [Tooltip("If enabled, then the AI will aim to improve its board state before landing the killing blow")]
        public bool isDick;
        /// <summary>
        /// Unlike the four float fields above, surrenderChance has no Range, so the inspector
        /// accepts any float.
        /// </summary>
        [Tooltip("Affects the likelyhood of a surrender")]
        public float surrenderChance;
    }
}
