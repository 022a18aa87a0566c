// Stand-in for UnityEngine.Animator (Unity engine): keeps the parameters set on it; plays nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        private readonly HashSet<int> triggers = new HashSet<int>();

        // FNV-1a over the name's characters: the same name always gives the same id.
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint hash = 2166136261;
                foreach (char c in name ?? "") hash = (hash ^ c) * 16777619;
                return (int)hash;
            }
        }

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => bools[id] = value;

        // A trigger stays set until reset (no state machine consumes it here).
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) => triggers.Add(id);
    }
}
