// Stand-in for UnityEngine.MonoBehaviour (Unity engine): coroutines and Invoke timers, run by EngineHost's player loop.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awakeCalled, enableDelivered, startCalled, held;

        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) => EngineHost.StopCoroutines(this, c => c == routine);
        public void StopAllCoroutines() => EngineHost.StopCoroutines(this, c => true);

        public void Invoke(string methodName, float time) => EngineHost.AddInvoke(this, methodName, time, -1f);
        public void CancelInvoke() => EngineHost.CancelInvokes(this, null);
    }
}
