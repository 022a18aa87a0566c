/*
 * Draws one route map node as a clickable button: its fill colour, scale, debug text and context
 * icon all come from the linked RouteNode. A pulsing border shows that the node can be travelled
 * to. SetLinkedObject is the entry point: it hides the view unless the node exists and is known
 * (or debug display is on), then calls UpdateVisuals, which picks the colour through
 * GetColorOfNode and the icon through UpdateContextIcon. MarkAsTravellable starts or stops the
 * border coroutine and is reset to off on each new link and whenever the object is disabled.
 * Clicks and submit events forward the linked node through onNodeViewClicked.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using NowhereProphet.Views;

namespace NowhereProphet.Travel.Views
{
    public class RouteNodeView : LinkedObjectButton<RouteNode>
    {
        [SerializeField] private Button         button;
        [SerializeField] private Image          nodeImage;
        [SerializeField] private Image          borderImage;
        [SerializeField] private Image          contextImage;
        [SerializeField] private TextMeshProUGUI nodeText;

        /// <summary>
        /// Shared scales chosen by UpdateVisuals: milestones and strongholds are drawn larger,
        /// nodes with a location or a fortification at unit size, and all remaining nodes at the
        /// crossroad size.
        /// </summary>
        private static Vector3   milestoneScale                   = new Vector3(1.3f, 1.3f, 1.3f);
        private static Vector3   locationScale                    = new Vector3(1,    1,    1);
        private static Vector3   crossroadScale                   = new Vector3(0.8f, 0.8f, 0.8f);

        /// <summary>
        /// Icons returned by GetSpriteForRewardType for food and valuable-trash rewards; any other
        /// reward type gets no icon, which hides the context image.
        /// </summary>
        public Sprite iconFood;
        public Sprite iconValuables;

        /// <summary>
        /// When set, unknown nodes still show but faded, secret nodes turn black, and the node's
        /// level is printed in nodeText.
        /// </summary>
        public bool showDebug;

        /// <summary>
        /// Raised with the linked node on an accepted pointer click or a submit event; nothing
        /// happens when it has no subscribers.
        /// </summary>
        public event Action<RouteNode> onNodeViewClicked;

        public override void SetLinkedObject(RouteNode node)
        {
            base.SetLinkedObject(node);

            // Activation is decided before the null check so a null node still hides the view;
            // with a node, it is visible only if known or in debug mode.
            gameObject.SetActive(node != null && (showDebug || node.isKnown));

            if (node == null)
            {
                return;
            }

            // Renames the GameObject with the node guid so each view in the hierarchy carries its
            // node's id.
            name = "MapNode_" + node.guid;

            UpdateVisuals();

            // A freshly linked view starts with its border at rest.
            MarkAsTravellable(false);
        }

        private void OnDisable()
        {
            MarkAsTravellable(false);
        }

        public void UpdateVisuals()
        {
            // Precondition: LinkedObject is dereferenced below without a null check, so this may
            // only run after SetLinkedObject with a non-null node.
            nodeImage.color = GetColorOfNode(LinkedObject);
            // Button.colors is a struct, so it is copied, edited and assigned back for the
            // button's normal tint to match the node colour.
            var colors = button.colors;
            colors.normalColor = nodeImage.color;
            button.colors = colors;

            nodeText.gameObject.SetActive(showDebug);
            if(showDebug)
            {
                // Unknown nodes in debug mode drop to 20% alpha; the button tint was already set
                // above, so only the image fades.
                if(!LinkedObject.isKnown)
                {
                    nodeImage.color = new Color(nodeImage.color.r, nodeImage.color.g, nodeImage.color.b, 0.2f);
                }

                nodeText.text           = LinkedObject.level.ToString();
            }

            // Milestone and Stronghold share the large scale; any other location type falls to the
            // location/crossroad rule.
            switch(LinkedObject.GetLocationType())
            {
                case LocationType.Milestone:
                    transform.localScale = milestoneScale;
                    break;
                case LocationType.Stronghold:
                    transform.localScale = milestoneScale;
                    break;
                default:
                    if(LinkedObject.HasLocation() || LinkedObject.nodeType == RouteNodeType.Fortification)
                    {
                         transform.localScale = locationScale;
                    }
                    else
                    {
                        transform.localScale = crossroadScale;
                    }
                    break;
            }

            UpdateContextIcon(LinkedObject);
        }

        public void UncoverNode()
        {
            // Only quest nodes are repainted when uncovered; other node types keep the visuals set
            // at link time.
            if(LinkedObject.nodeType == RouteNodeType.Quest)
            {
                UpdateVisuals();
            }

            // In debug mode the node was already visible at 20% alpha, so uncovering restores full
            // opacity.
            if(showDebug)
            {
                nodeImage.color         = new Color(nodeImage.color.r, nodeImage.color.g, nodeImage.color.b, 1);
            }

            gameObject.SetActive(true);
        }

        /// <summary>
        /// Fill colour priority, first match wins: null node, secret (debug only), visited without
        /// a location, fortification, quest, reward, location type, then the default. Example: a
        /// visited fortification without a location gets the disabled colour, not the warning
        /// colour.
        /// </summary>
        private Color GetColorOfNode(RouteNode node)
        {
            if(node == null)
            {
                return Config.positiveColorDark;
            }

            if(showDebug && node.isSecret)
            {
                return Color.black;
            }

            if(node.isVisited && !node.HasLocation())
            {
                return Config.cardCostDisabled;
            }

            switch(node.nodeType)
            {
                case RouteNodeType.Fortification:
                    return Config.warningColor;
                case RouteNodeType.Quest:
                    return Config.xpColor;
            }

            if(node.IsReward())
            {
                return Config.rewardColor;
            }
            
            if(node.HasLocation())
            {
                return GetColorOfLocation(node.location);
            }

            return Config.positiveColorDark;
        }

        /// <summary>
        /// Same priority order as GetColorOfNode, but the visited state and the location type play
        /// no part.
        /// </summary>
        private Color GetColorOfOutline(RouteNode node)
        {
            if(node == null)
            {
                return Config.positiveColor;
            }

            if(showDebug && node.isSecret)
            {
                return Color.black;
            }

            switch(node.nodeType)
            {
                case RouteNodeType.Fortification:
                    return Config.warningColor;
                case RouteNodeType.Quest:
                    return Config.xpColor;
            }

            if(node.IsReward())
            {
                return Config.rewardColor;
            }

            return Config.positiveColor;
        }

        /// <summary>
        /// Milestones and strongholds get their own colours; every other location type uses the
        /// default background colour.
        /// </summary>
        private Color GetColorOfLocation(Location location)
        {
            switch(location.LocationType)
            {
                case LocationType.Milestone:
                    return Config.positiveColor;
                case LocationType.Stronghold:
                    return Config.warningColor;
                default:
                    return Config.pogDefaultBackgroundColor;

            }
        }

        private void UpdateContextIcon(RouteNode node)
        {
            // Icon priority is reward type, then location type, then node type; a null sprite
            // hides the context image.
            Sprite sprite;

            if(node.IsReward())
            {
                sprite = GetSpriteForRewardType(node.rewardType);
            }
            else if(node.IsLocationType())
            {
                sprite = SpriteDirectory.GetSpriteForLocationType(node.location.LocationType);
            }
            else
            {
                sprite = SpriteDirectory.GetSpriteForNodeType(node.nodeType);
            }

            contextImage.sprite = sprite;
            contextImage.gameObject.SetActive(sprite != null);
        }

        private Sprite GetSpriteForRewardType(RewardType type)
        {
            switch(type)
            {
                case RewardType.Food:
                    return iconFood;
                case RewardType.ValuableTrash:
                    return iconValuables;
                default:
                    return null;
            }
        }

        public void MarkAsTravellable(bool state)
        {
            // Any running pulse is stopped first, so repeated calls never stack animations.
            StopAllCoroutines();

            // StartCoroutine cannot run on an inactive object, so the pulse starts only when the
            // border is active in the hierarchy; otherwise the border returns to unit scale.
            if(state && borderImage.gameObject.activeInHierarchy)
            {
                StartCoroutine(DoTravellableAnim());
            }     
            else
            {
                borderImage.transform.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// Runs until stopped: scale = 1.15 - cos(t) * 0.15 with t advancing at twice real time. It
        /// starts at 1.0, peaks at 1.3 and repeats about every 3.14 seconds.
        /// </summary>
        private IEnumerator DoTravellableAnim()
        {
            var time = 0f;

            while(true)
            {
                time += Time.deltaTime * 2;
                var sinValue = 1.15f - Mathf.Cos(time) * 0.15f;

                borderImage.transform.localScale = new Vector3(sinValue, sinValue, sinValue);

                yield return null;
            }
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            // kMouseLeftId is -1 and the right and middle buttons use -2 and -3, so left clicks
            // and touches (ids 0 and up) are forwarded while right and middle clicks are ignored.
            if(onNodeViewClicked != null 
            && eventData.pointerId >= PointerInputModule.kMouseLeftId)
            {
                onNodeViewClicked(LinkedObject);
            }
        }

        public override void OnSubmit(BaseEventData eventData)
        {
            if(onNodeViewClicked != null)
            {
                onNodeViewClicked(LinkedObject);
            }
        }
    }
}
