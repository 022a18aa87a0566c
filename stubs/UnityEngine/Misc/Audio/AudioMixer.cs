// Stand-in for UnityEngine.Audio.AudioMixer and AudioMixerGroup (Unity engine): exposed parameters are stored; nothing is mixed.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        /// <summary>
        /// Any name gives true here; Unity's SetFloat gives false for a parameter that is not
        /// exposed.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object { }
}
