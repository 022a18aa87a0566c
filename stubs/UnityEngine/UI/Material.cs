// Stand-in for UnityEngine.Material (Unity engine): a named bag of shader property values; renders nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, int> m_Ints = new Dictionary<string, int>();

        private Material() { }
        internal Material(string name) { this.name = name; }

        public void SetInt(string name, int value) => m_Ints[name] = value;
    }
}
