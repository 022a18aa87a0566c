// Stand-in for UnityEngine.Animation, AnimationState, AnimationClip and PlayMode (Unity engine): clips play for their length in scaled time; nothing moves.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public class AnimationClip : Object
    {
        [SerializeField] private float m_Length;
        [SerializeField] private bool m_Loop;

        /// <summary>
        /// Both length and isLooping can be set here; in Unity they are read-only.
        /// </summary>
        public float length { get => m_Length; set => m_Length = value; }
        public bool isLooping { get => m_Loop; set => m_Loop = value; }
    }

    public class AnimationState
    {
        private bool playing;
        private float startTime;

        internal AnimationState(string name, AnimationClip clip) { this.name = name; this.clip = clip; }

        public string name { get; }
        public AnimationClip clip { get; }
        public float length => clip != null ? clip.length : 0f;
        public float speed { get; set; } = 1f;
        public float time => playing ? (Time.time - startTime) * speed : 0f;

        internal void Start() { playing = true; startTime = Time.time; }
        internal void Stop() => playing = false;

        // A looping clip runs until stopped; another ends once its length has passed.
        internal bool Running => playing && (clip == null || clip.isLooping || time < length);
    }

    public class Animation : Behaviour, IEnumerable
    {
        [SerializeField] private AnimationClip m_Animation;
        [SerializeField] private List<string> m_Names = new List<string>();
        [SerializeField] private List<AnimationClip> m_Clips = new List<AnimationClip>();
        private readonly List<AnimationState> states = new List<AnimationState>();

        public AnimationClip clip { get => m_Animation; set => m_Animation = value; }

        public AnimationState this[string name] => States.Find(s => s.name == name);

        // The clips are the serialized part; their play states are made from them (again after a copy or a change).
        private List<AnimationState> States
        {
            get
            {
                if (states.Count != m_Clips.Count)
                {
                    states.Clear();
                    for (int i = 0; i < m_Clips.Count; i++) states.Add(new AnimationState(m_Names[i], m_Clips[i]));
                }
                return states;
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            int i = m_Names.IndexOf(newName);
            if (i >= 0) { m_Names.RemoveAt(i); m_Clips.RemoveAt(i); }
            m_Names.Add(newName);
            m_Clips.Add(clip);
            states.Clear();
        }

        public int GetClipCount() => m_Clips.Count;
        public AnimationClip GetClip(string name) => this[name]?.clip;

        public bool Play(PlayMode mode = PlayMode.StopSameLayer)
        {
            if (clip == null) return false;
            if (!m_Clips.Contains(clip)) AddClip(clip, clip.name);
            return Play(States.Find(s => s.clip == clip));
        }

        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer) => Play(this[animation]);

        private bool Play(AnimationState state)
        {
            if (state == null) return false;
            // The mode argument is ignored and every state stops, as with StopAll; Unity's default
            // StopSameLayer stops only the states on the same layer.
            foreach (var s in States) s.Stop();
            state.Start();
            return true;
        }

        public bool IsPlaying(string name) => this[name]?.Running == true;

        public IEnumerator GetEnumerator() => States.GetEnumerator();
    }
}
