// Stand-in for UnityEngine.ParticleSystem (Unity engine): keeps its main settings; emits nothing.
namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmitting = 1 }

    public class ParticleSystem : Component
    {
        [SerializeField] private MinMaxGradient m_StartColor = Color.white;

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

        /// <summary>
        /// Play and Stop do nothing here; Unity's start and stop emission.
        /// </summary>
        public void Play(bool withChildren = true) { }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting) { }
    }
}
