/*
 * Sets the portrait image to the idle portrait of the given operator class, which must not be
 * null.
 */
using NowhereProphet.AssetPrototypes;
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.Menu
{
    public class LoadoutClassOperatorView : MonoBehaviour
    {
        [SerializeField] private Image portrait;

        public void SetOperatorClass(OperatorClass operatorClass)
        {
            portrait.sprite = operatorClass.portraitData.GetPortrait(PortraitData.Action.IDLE);
        }
    }
}
