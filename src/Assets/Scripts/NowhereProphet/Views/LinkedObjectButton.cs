/*
 * Generic base for a UI component linked to one reference-type object, which stays null until
 * SetLinkedObject is called. Click and submit handling are left to subclasses.
 */
namespace NowhereProphet.Views
{
    using UnityEngine;
    using UnityEngine.EventSystems;

    public abstract class LinkedObjectButton<T> : MonoBehaviour, IPointerClickHandler, ISubmitHandler where T : class
    {
        private T linkedObject;

        public T LinkedObject { get { return linkedObject; } }

        public virtual void SetLinkedObject(T newObject)
        {
            linkedObject = newObject;
        }

        public abstract void OnSubmit(BaseEventData eventData);
        public abstract void OnPointerClick(PointerEventData eventData);
    }
}
