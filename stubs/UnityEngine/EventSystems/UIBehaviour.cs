// Stand-in for UnityEngine.EventSystems.UIBehaviour (Unity UI package): base of UI components with overridable lifecycle methods.
namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnValidate() { }
        protected virtual void OnRectTransformDimensionsChange() { }

        public virtual bool IsActive() => isActiveAndEnabled;
    }
}
