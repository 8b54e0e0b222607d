// Stand-in for UnityEngine's ParticleSystem (the engine is not rebuilt): play state and main-module values are kept; no particles.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private float duration = 5;
        private MinMaxGradient startColor;

        public bool isPlaying { get; private set; }
        public MainModule main => new MainModule(this);

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;

            public MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float duration
            {
                get { return system.duration; }
                set { system.duration = value; }
            }

            public MinMaxGradient startColor
            {
                get { return system.startColor; }
                set { system.startColor = value; }
            }
        }

        public struct MinMaxGradient
        {
            public Color color;

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient { color = color };
        }
    }
}
