// Stand-in for UnityEngine.UI.LayoutGroup and GridLayoutGroup (Unity UI package): settings are kept; children are not laid out.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutGroup : UIBehaviour { }

    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] private int m_ConstraintCount = 2;

        public int constraintCount { get => m_ConstraintCount; set => m_ConstraintCount = Mathf.Max(1, value); }
    }
}
