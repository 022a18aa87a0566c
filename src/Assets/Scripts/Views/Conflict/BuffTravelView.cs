/*
 * Abstract base that lets callers show a buff, show an armor/health summary or hide, without
 * knowing the concrete view.
 */
using NowhereProphet.AssetPrototypes;
using UnityEngine;

namespace NowhereProphet.Conflict.Views
{
    public abstract class BuffTravelView : MonoBehaviour
    {
        public abstract void SetBuff(BoardBuff buff, Buff.Source source = Buff.Source.Innate);
        public abstract void SetAsArmorHealthBuff(int numArmor, int numHealth);
        public abstract void Hide();
    }
}
