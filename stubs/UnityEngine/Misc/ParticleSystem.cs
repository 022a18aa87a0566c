// Stand-in for UnityEngine.ParticleSystem (Unity engine): keeps whether it plays and its main settings; emits nothing.
namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public class ParticleSystem : Component
    {
        [SerializeField] private MinMaxGradient m_StartColor = Color.white;
        private bool playing;

        public bool isPlaying => playing;

        // Like Unity's, the module is a handle: what is set on it goes to its particle system.
        public MainModule main => new MainModule(this);

        public struct MainModule
        {
            private readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }

            public MinMaxGradient startColor { get => system.m_StartColor; set => system.m_StartColor = value; }
        }

        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        public void Play(bool withChildren = true)
        {
            foreach (var system in Systems(withChildren)) system.playing = true;
        }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (var system in Systems(withChildren)) system.playing = false;
        }

        private ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
    }
}
