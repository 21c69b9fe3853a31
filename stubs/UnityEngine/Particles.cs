// Stand-in for the Unity engine's particle systems: the modules keep what is set on them, and a
// played system is alive for its duration plus the longest particle lifetime.
namespace UnityEngine
{
    public enum ParticleSystemRenderMode
    {
        Billboard
    }

    public enum ParticleSystemRenderSpace
    {
        View,
        World
    }

    public enum ParticleSystemSortMode
    {
        None,
        OldestInFront
    }

    public enum ParticleSystemSimulationSpace
    {
        Local,
        World
    }

    public enum ParticleSystemShapeType
    {
        Sphere
    }

    public class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode { get; set; }

        public ParticleSystemRenderSpace alignment { get; set; }

        public ParticleSystemSortMode sortMode { get; set; }
    }

    /// <summary>A Behaviour here only so that adding one brings its renderer, as in Unity.</summary>
    public class ParticleSystem : Behaviour
    {
        private float? _playedAt;

        public MainModule main { get; } = new();

        public EmissionModule emission { get; } = new();

        public ShapeModule shape { get; } = new();

        public ColorOverLifetimeModule colorOverLifetime { get; } = new();

        public TrailModule trails { get; } = new();

        public VelocityOverLifetimeModule velocityOverLifetime { get; } = new();

        private void Awake()
        {
            if (GetComponent<ParticleSystemRenderer>() == null) gameObject.AddComponent<ParticleSystemRenderer>();
        }

        public void Play() => _playedAt = Time.time;

        /// <summary>
        /// Unlike Unity, which checks for live particles and, with withChildren, child systems too,
        /// this stub ignores withChildren and never counts particles.
        /// </summary>
        public bool IsAlive(bool withChildren) =>
            _playedAt is float start && (main.loop || Time.time < start + main.duration + main.startLifetime.constantMax);

        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant) : this(constant, constant)
            {
            }

            public MinMaxCurve(float min, float max)
            {
                constantMin = min;
                constantMax = max;
            }

            public float constantMin { get; }

            public float constantMax { get; }

            public static implicit operator MinMaxCurve(float constant) => new(constant);
        }

        public struct MinMaxGradient
        {
            public Color color { get; set; }

            public Gradient gradient { get; set; }

            public static implicit operator MinMaxGradient(Color color) => new() { color = color };

            public static implicit operator MinMaxGradient(Gradient gradient) => new() { gradient = gradient };
        }

        public struct Burst
        {
            /// <summary>
            /// Unlike Unity's Burst, the stub drops cycleCount and repeatInterval.
            /// </summary>
            public Burst(float time, short minCount, short maxCount, int cycleCount, float repeatInterval)
            {
                this.time = time;
                this.minCount = minCount;
                this.maxCount = maxCount;
            }

            public float time { get; }

            public short minCount { get; }

            public short maxCount { get; }
        }

        public class MainModule
        {
            public bool loop { get; set; } = true;

            public float duration { get; set; } = 5f;

            public MinMaxCurve startLifetime { get; set; } = 5f;

            public MinMaxCurve startSpeed { get; set; } = 5f;

            public MinMaxCurve startSize { get; set; } = 1f;

            public MinMaxGradient startColor { get; set; } = Color.white;

            public MinMaxCurve gravityModifier { get; set; }

            public ParticleSystemSimulationSpace simulationSpace { get; set; }

            public int maxParticles { get; set; } = 1000;
        }

        public class EmissionModule
        {
            public MinMaxCurve rateOverTime { get; set; } = 10f;

            public Burst[] bursts { get; private set; } = [];

            public void SetBursts(Burst[] bursts) => this.bursts = bursts;
        }

        public class ShapeModule
        {
            /// <summary>
            /// This starts as Sphere here, while a new system in Unity starts with a cone.
            /// </summary>
            public ParticleSystemShapeType shapeType { get; set; }

            public float radius { get; set; } = 1f;
        }

        public class ColorOverLifetimeModule
        {
            public bool enabled { get; set; }

            public MinMaxGradient color { get; set; }
        }

        /// <summary>
        /// Empty in this stub, unlike Unity's trail module, which has settings such as enabled.
        /// </summary>
        public class TrailModule
        {
        }

        public class VelocityOverLifetimeModule
        {
            public bool enabled { get; set; }

            public ParticleSystemSimulationSpace space { get; set; }

            public MinMaxCurve x { get; set; }

            public MinMaxCurve y { get; set; }

            public MinMaxCurve z { get; set; }
        }
    }

    public struct GradientColorKey
    {
        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }

        public Color color;
        public float time;
    }

    public struct GradientAlphaKey
    {
        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }

        public float alpha;
        public float time;
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys { get; private set; } = [];

        public GradientAlphaKey[] alphaKeys { get; private set; } = [];

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }
    }
}
