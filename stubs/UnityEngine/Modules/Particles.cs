// Stands in for the engine's particle module: the settings are kept; no particle is ever emitted.
namespace UnityEngine
{
    public enum ParticleSystemShapeType { Sphere = 0, Box = 5, Mesh = 6 }

    public class ParticleSystem : Component
    {
        // The modules are views: setting a value on one sets it on its particle system.
        public struct MinMaxCurve { public float constantMax { get; set; } }
        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public Gradient gradient { get; set; }
            public MinMaxGradient(Color color) { this.color = color; gradient = null; }
            public MinMaxGradient(Gradient gradient) { color = Color.white; this.gradient = gradient; }
        }
        public struct MainModule
        {
            internal ParticleSystem ps;
            public MinMaxGradient startColor { get => ps.m_startColor; set => ps.m_startColor = value; }
        }
        public struct EmissionModule
        {
            internal ParticleSystem ps;
            public bool enabled { get => ps.m_emissionEnabled; set => ps.m_emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => ps.m_rateOverTime; set => ps.m_rateOverTime = value; }
        }
        public struct ShapeModule
        {
            internal ParticleSystem ps;
            public ParticleSystemShapeType shapeType { get => ps.m_shapeType; set => ps.m_shapeType = value; }
            public Mesh mesh { get => ps.m_shapeMesh; set => ps.m_shapeMesh = value; }
        }
        public struct ColorOverLifetimeModule
        {
            internal ParticleSystem ps;
            public MinMaxGradient color { get => ps.m_colorOverLifetime; set => ps.m_colorOverLifetime = value; }
        }

        MinMaxGradient m_startColor = new MinMaxGradient(Color.white), m_colorOverLifetime = new MinMaxGradient(Color.white);
        bool m_emissionEnabled = true;
        MinMaxCurve m_rateOverTime = new MinMaxCurve { constantMax = 10f };
        /// <summary>
        /// Starts as a sphere; a new Unity particle system starts with a cone, which this enum
        /// lacks.
        /// </summary>
        ParticleSystemShapeType m_shapeType = ParticleSystemShapeType.Sphere;
        Mesh m_shapeMesh;

        public MainModule main => new MainModule { ps = this };
        public EmissionModule emission => new EmissionModule { ps = this };
        public ShapeModule shape => new ShapeModule { ps = this };
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule { ps = this };
        /// <summary>
        /// These three stay zero or false whatever the settings, where Unity reports the particles
        /// it simulates.
        /// </summary>
        public int particleCount => 0;
        public bool isEmitting => false;
        public bool IsAlive() => false;
    }
}
