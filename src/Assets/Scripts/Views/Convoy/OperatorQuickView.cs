/*
 * Keeps a compact panel for the convoy's prophet (name, portrait, health and experience) in step
 * with that operator's observable values. Init reads the prophet from ConvoyHolder.Instance and
 * drops any earlier subscription. It then hooks the damage, experience, level and name change
 * events and calls UpdateLevel, which refreshes the level text and both bars together. A damage
 * change also flashes the portrait through a coroutine that tints it and swaps in a pain or act
 * sprite before fading back to black. OnDestroy unsubscribes so the operator's events stop calling
 * into a destroyed view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Nortevik;
using Nortevik.Localization;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Conflict.Views;
using NowhereProphet.Convoy.Views;

namespace NowhereProphet.Convoy.Views
{
	public class OperatorQuickView : MonoBehaviour
	{
        [SerializeField]
        private TextMeshProUGUI opsName;
        [SerializeField]
        private Image pogBackground;
        [SerializeField]
        private Image portrait;
        [SerializeField]
        private FillableBarView healthBar;
        [SerializeField]
        private TextMeshProUGUI healthText;
        [SerializeField]
        private FillableBarView experienceBar;
        [SerializeField]
        private TextMeshProUGUI experienceText;

        private const float animDuration = 0.4f;

        /// <summary>
        /// Remembers which operator the handlers were attached to, so Unsubscribe detaches from
        /// that one even if ConvoyHolder.Instance.prophet has changed since.
        /// </summary>
        private Operator subscribedProphet;

        /// <summary>
        /// Read from ConvoyHolder.Instance on every access, so the update handlers use the current
        /// prophet, which need not be subscribedProphet.
        /// </summary>
        private Operator prophet
        {
            get
            {
                return ConvoyHolder.Instance.prophet;
            }
        }

        public void Init()
        {
            SetName(prophet.name);
            portrait.sprite = prophet.GetPortrait(NowhereProphet.AssetPrototypes.PortraitData.Action.IDLE);
            // Unsubscribing first means a second call to Init does not attach each handler twice.
            Unsubscribe();
            subscribedProphet = prophet;
            prophet.Damage.onValueChanged += UpdateHealth;
            prophet.Experience.onValueChanged += UpdateExperience;
            prophet.Level.onValueChanged += UpdateLevel;
            prophet.onNameChanged += SetName;
            // A change of 0 refreshes the text and both bars without starting a portrait
            // animation.
            UpdateLevel(prophet.Level.Value, 0);
        }

        private void Unsubscribe()
        {
            if (subscribedProphet == null)
            {
                return;
            }
            subscribedProphet.Damage.onValueChanged -= UpdateHealth;
            subscribedProphet.Experience.onValueChanged -= UpdateExperience;
            subscribedProphet.Level.onValueChanged -= UpdateLevel;
            subscribedProphet.onNameChanged -= SetName;
            subscribedProphet = null;
        }

        void OnDestroy()
        {
            Unsubscribe();
        }

        private void SetName(string name)
        {
            opsName.text = name;
        }

        /// <summary>
        /// Health shown is hit points minus accumulated damage. For example, 20 hit points with 5
        /// damage gives 15 and a bar at 15/20. The damage argument is ignored in favour of
        /// prophet.Damage.Value.
        /// </summary>
        private void UpdateHealth(int damage, int dmgChange)
        {
            int max = prophet.GetHitpoints();
            int cur = max - prophet.Damage.Value;
            healthBar.SetBar(cur, max);
            healthText.text = cur.ToString();


            // A zero change is a plain refresh, and coroutines cannot start on an inactive object,
            // so both cases skip the flash.
            if (dmgChange == 0 || !gameObject.activeInHierarchy)
            {
                return;
            }

            // Stops any running flash so the new one starts from its own start colour instead of
            // two fades running at once.
            StopAllCoroutines();

            // A positive change means more damage taken (warning tint, pain portrait). A negative
            // change means healing (reward tint, act portrait).
            if (dmgChange > 0)
            {
                StartCoroutine(DoPortraitAnim(Config.warningColor, NowhereProphet.AssetPrototypes.PortraitData.Action.PAIN, animDuration));
            }
            else if (dmgChange < 0)
            {
                StartCoroutine(DoPortraitAnim(Config.rewardColor, NowhereProphet.AssetPrototypes.PortraitData.Action.ACT, animDuration));
            }
        }

        private void UpdateLevel(int level, int levelChange)
        {
            experienceText.text = level.ToString();
            UpdateExperience(prophet.Experience.Value, 0);

            // A level change also refreshes health, passing a zero change so no flash plays.
            UpdateHealth(prophet.Damage.Value, 0);
        }

        private void UpdateExperience(int xp, int xpChange)
        {
            // At level 10 the bar is shown full and no next-level threshold is looked up.
            if (prophet.Level.Value == 10)
            {
                experienceBar.SetBar(1f);
                return;
            }

            int curLvlXp = Config.GetXpForLevel(prophet.Level.Value);
            int nextLvlXp = Config.GetXpForLevel(prophet.Level.Value + 1);

            // The bar shows progress within the current level. For example, thresholds of 100 and
            // 250 with 175 XP give 75 of 150.
            experienceBar.SetBar(xp - curLvlXp, nextLvlXp - curLvlXp);
        }

        /// <summary>
        /// Shows the action sprite through overrideSprite, leaving the idle sprite set in Init
        /// untouched. Meanwhile the tint lerps from startColor to black over duration seconds.
        /// </summary>
        private System.Collections.IEnumerator DoPortraitAnim(Color startColor, NowhereProphet.AssetPrototypes.PortraitData.Action portraitAction, float duration)
        {
            float time = 0;
            portrait.color = startColor;
            portrait.overrideSprite = prophet.GetPortrait(portraitAction);
            while (time < duration)
            {
                yield return null;
                time += Time.deltaTime;
                portrait.color = Color.Lerp(startColor, Color.black, time / duration);
            }
            portrait.color = Color.black;
            portrait.overrideSprite = null;
        }

        /// <summary>
        /// Disabling the object halts its coroutines, so the tint and override sprite are reset
        /// here to keep the portrait from freezing mid-flash.
        /// </summary>
        void OnDisable()
        {
            portrait.color = Color.black;
            portrait.overrideSprite = null;
        }

    }
}
