// Stand-in for UnityEngine.Material (Unity engine): a named bag of shader property values; renders nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, int> m_Ints = new Dictionary<string, int>();

        private Material() { }
        internal Material(string name) { this.name = name; }
        public Material(Material source)
        {
            name = source.name;
            m_Ints = new Dictionary<string, int>(source.m_Ints);
        }

        public void SetInt(string name, int value) => m_Ints[name] = value;
        public int GetInt(string name) => m_Ints.TryGetValue(name, out var v) ? v : 0;
    }
}
