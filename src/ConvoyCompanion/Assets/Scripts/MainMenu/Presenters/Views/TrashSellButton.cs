/*
 * Declares a MonoBehaviour type with no members of its own.
 */
using UnityEngine;
using NowhereProphet.Conflict;

namespace NowhereProphet.Convoy.Views
{
    public class TrashSellButton : MonoBehaviour
    {
    }
}
