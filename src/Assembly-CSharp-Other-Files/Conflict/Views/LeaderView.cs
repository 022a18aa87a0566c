/*
 * Shows one Leader on the board: pog colors by side, the portrait, health, armor, momentum and a
 * row of buff icons. SetLeader links the view and the Leader both ways, moves the health and armor
 * change listeners from the old leader to the new one, rebuilds the buff icons and pushes the
 * current values through the same update methods the events call. Momentum is pushed from outside
 * through UpdateMomentum and UpdateMomentumCap. Portrait reactions run as coroutines that swap an
 * override sprite and tint, and each new reaction stops the one before it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Conflict.Commands;

namespace NowhereProphet.Conflict.Views
{
    public class LeaderView : BoardTokenView
    {
        /// <summary>
        /// Not serialized, so this link exists only at runtime, once SetLeader has set it.
        /// </summary>
        [System.NonSerialized]
        Leader data;
        public RectTransform pogRect;
        public Image pogBackground;
        public Image portrait;
        public Animation activeLeaderIndicator;
        [Header("Health")]
        public TextMeshProUGUI health;
        [Header("Armor")]
        public Image armorBG;
        public TextMeshProUGUI armor;
        [Header("Momentum")]
        public TextMeshProUGUI momentumText;
        public MomentumView momentum;
        [Header("Buffs")]
        [SerializeField] private LayoutGroup buffHolder = null;
        [SerializeField] private BoardBuffView buffPrefab = null;
        public override BoardToken baseData
        {
            get
            {
                return data;
            }
        }

        public override void Init()
        {
            // Points the base class rect at the pog rather than the view's own transform.
            rectTrans = pogRect;
            if (momentum != null)
                momentum.Init();
        }

        public void SetLeader(Leader leader)
        {
            // Same leader: the listeners and buffs are already in place, so nothing is redone.
            if (data == leader)
                return;

            // Must run while data still holds the old leader, because it unsubscribes from that
            // leader's containers.
            RemoveListeners();
            if (data != null)
            {
                // Breaks the old back-link and returns the old buff icons before switching.
                data.view = null;
                ClearBuffs();
            }

            data = leader;
            gameObject.SetActive(leader != null);
            if (data == null) return;

            data.view = this;
            AddListeners();

            // Buffs the leader already has appear at once, without the add animation.
            for (int i = 0; i < data.boardBuffs.Count; i++)
                AddBuff(data.boardBuffs[i], instant: true);

            UpdateView();            
            ShowAsInteractable(false);
        }

        private void RemoveListeners()
        {
            if (data == null)
                return;

            data._health.onValueChanged -= UpdateHealth;
            data._armor.onValueChanged -= UpdateArmor;
        }

        private void AddListeners()
        {
            if (data == null)
                return;

            data._health.onValueChanged += UpdateHealth;
            data._armor.onValueChanged += UpdateArmor;
        }

        private void UpdateView()
        {
            pogBackground.color = data.ownerSide == GameBoard.PLAYER_SIDE ? Config.positiveColorDark : Config.warningColorDark;
            outline.SetDefaultColor(data.ownerSide == GameBoard.PLAYER_SIDE ? Config.positiveColor : Config.warningColor);
            portrait.sprite = data.GetImage();
            portrait.overrideSprite = null;

            // Each update gets change 0; the momentum calls pass that on as a true third argument.
            UpdateArmor(data._armor.Value, 0);
            UpdateHealth(data._health.Value, 0);
            UpdateMomentumCap(data.MomentumCap, 0);
            UpdateMomentum(data.Momentum, 0);
        }

        public void UpdateMomentum(int value, int change)
        {
            if (momentum != null)
                momentum.UpdateMomentum(value, change, change == 0);
            // The text reads both numbers from data rather than from the argument, so it always
            // shows the current pair, for example "3/5".
            momentumText.text = data.Momentum + "/" + data.MomentumCap;
        }

        public void UpdateMomentumCap(int value, int change)
        {
            if (momentum != null)
                momentum.UpdateMomentumCap(value, change, change == 0);
            momentumText.text = data.Momentum + "/" + data.MomentumCap;
        }

        public void AlertMomentum()
        {
            // Snaps the text to the warning color, then fades it back to white over 0.4 s of
            // scaled time.
            momentumText.canvasRenderer.SetColor(Config.warningColor);
            momentumText.CrossFadeColor(Color.white, 0.4f, false, false);
            momentum.Alert();
        }

        private void UpdateArmor(int value, int change)
        {
            // Zero or negative armor hides both the badge and the number; the text keeps its old
            // value while hidden.
            armorBG.gameObject.SetActive(value > 0);
            armor.gameObject.SetActive(value > 0);
            if (value > 0)
                armor.text = value.ToString();
        }

        private void UpdateHealth(int value, int change)
        {
            health.text = value.ToString();
        }

        public void ShowAsActiveSide(bool active, bool showAnim = true)
        {
            // Already in the requested state: nothing is toggled and the animation is not
            // replayed.
            if (activeLeaderIndicator.gameObject.activeSelf == active)
                return;

            activeLeaderIndicator.gameObject.SetActive(active);
            if (active && showAnim)
                activeLeaderIndicator.Play();
        }

        #region buffs
        public void AddBuff(BoardBuff buff, bool instant = false)
        {
            // SetParent keeps the world transform by default, so scale and position are reset
            // afterward so the icon sits in the layout at normal size.
            BoardBuffView newBuff = Instantiate(buffPrefab);
            newBuff.transform.SetParent(buffHolder.transform);
            newBuff.transform.localScale = Vector3.one;
            newBuff.transform.localPosition = Vector3.zero;

            // Init runs before SetBuff; the add animation plays only when instant is false.
            newBuff.Init();
            newBuff.SetBuff(buff);

            newBuff.gameObject.SetActive(true);
            if (!instant)
                newBuff.StartAddAnim();
        }

        private void ClearBuffs()
        {
            FXCommunicator com;
            // Each child with an FXCommunicator is handed back through OnReturnToPool rather than
            // destroyed here; children without one stay in place.
            foreach (Transform child in buffHolder.transform)
            {
                com = child.GetComponent<FXCommunicator>();
                if (com != null)
                    com.OnReturnToPool();
            }
        }
        #endregion

        #region PORTRAITS
        public void ShowPortrait(PortraitData.Action action, float duration)
        {            
            // Stops any earlier portrait coroutines, so a new action cancels a pending sprite
            // reset or fade. IDLE clears the override at once.
            StopAllCoroutines();
            if (action == PortraitData.Action.IDLE)
            {
                portrait.overrideSprite = null;
                portrait.color = Color.black;
            }
            else if (action == PortraitData.Action.PAIN)
            {
                StartCoroutine(DoShowPortrait(action, duration));
                // Example: a duration of 1 shows the pain sprite for 1 s, but the warning tint
                // fades to black within 0.25 s.
                StartCoroutine(DoFadePortraitColor(Config.warningColor, duration: Mathf.Min(duration, 0.25f)));
            }
            else if (action == PortraitData.Action.ACT)
            {
                StartCoroutine(DoShowPortrait(action, duration));
                portrait.color = Color.black;
            }
        }

        /// <summary>
        /// Swaps in the sprite for the action, then restores the base portrait after duration
        /// seconds unless it is stopped first.
        /// </summary>
        IEnumerator DoShowPortrait(PortraitData.Action action, float duration)
        {
            portrait.overrideSprite = data.portraitData.Asset.GetPortrait(action);
            yield return new WaitForSeconds(duration);
            portrait.overrideSprite = null;
        }

        IEnumerator DoFadePortraitColor(Color color, float duration)
        {
            float time = 0;
            portrait.color = color;
            // The loop yields before each step, so the first faded frame uses time 0. The
            // assignment after the loop leaves the portrait exactly black.
            while (time < duration)
            {
                yield return null;
                portrait.color = Color.Lerp(color, Color.black, time / duration);
                time += Time.deltaTime;
            }
            portrait.color = Color.black;
        }
        #endregion
        public Vector3 GetShieldPos()
        {
            return armorBG.transform.position;
        }

        public void TriggerKillAnim()
        {
            // Shows the pain portrait and fades it to fully transparent over 0.5 s; nothing here
            // resets it.
            portrait.overrideSprite = data.portraitData.Asset.GetPortrait(PortraitData.Action.PAIN);
            portrait.CrossFadeColor(Color.clear, 0.5f, false, true);
        }
    }
}
