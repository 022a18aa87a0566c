// Stand-in for UnityEngine.UI.InputField (Unity UI package): the type a field names; it keeps nothing of its own.
namespace UnityEngine.UI
{
    public class InputField : Selectable { }
}
