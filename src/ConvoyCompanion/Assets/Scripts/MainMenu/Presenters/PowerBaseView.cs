/*
 * Defines the shared base for components that display a Power, so callers can fill any variant
 * through one SetPower call.
 */
using UnityEngine;
using Nortevik.Localization;
using NowhereProphet.Conflict.Views;
using NowhereProphet.Views;
using NowhereProphet.AssetPrototypes;
using Nortevik.Stats;

namespace NowhereProphet.Convoy.Views
{

    public abstract class PowerBaseView : MonoBehaviour
    {
        public abstract void SetPower(Power power, int ammo = 1);
    }
}
