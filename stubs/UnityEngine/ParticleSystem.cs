// Stand-in for UnityEngine's ParticleSystem and its MainModule, EmissionModule, ShapeModule and MinMaxCurve
// (Unity is not available here). No particles: a system plays for main.duration, then stops unless it loops.
using System;

namespace UnityEngine
{
    public enum ParticleSystemShapeType { Sphere = 0, Mesh = 6 }

    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
        }

        // The modules are views of the system, as in Unity: setting a copy's property sets the system's.
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get => ps.duration; set => ps.duration = value; }
            public bool loop { get => ps.loop; set => ps.loop = value; }
            public bool playOnAwake { get => ps.playOnAwake; set => ps.playOnAwake = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve rateOverTime { get => ps.rateOverTime; set => ps.rateOverTime = value; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
            public ParticleSystemShapeType shapeType { get => ps.shapeType; set => ps.shapeType = value; }
            public Mesh mesh { get => ps.shapeMesh; set => ps.shapeMesh = value; }
        }

        float duration = 1;
        bool loop;
        bool playOnAwake = true;
        MinMaxCurve rateOverTime = new MinMaxCurve(10);
        ParticleSystemShapeType shapeType;
        Mesh shapeMesh;
        public Color startColor = Color.white;

        [NonSerialized] bool playing;
        [NonSerialized] float time;
        [NonSerialized] bool seen;
        [NonSerialized] int lastFrame;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);

        public bool isPlaying => playing;

        public void Play(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren)) { ps.playing = true; ps.time = 0; }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren)) ps.playing = false;
        }

        public void Clear(bool withChildren = true) { }

        /// <summary>Playing (this one, or with children any of them); there are no particles to outlive it.</summary>
        public bool IsAlive(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren)) if (ps.playing) return true;
            return false;
        }

        ParticleSystem[] Systems(bool withChildren)
        {
            if (!withChildren) return new[] { this };
            var all = new System.Collections.Generic.List<ParticleSystem> { this };
            foreach (var ps in GetComponentsInChildren<ParticleSystem>()) if (ps != this) all.Add(ps);
            return all.ToArray();
        }

        internal override void EngineUpdate()
        {
            // EngineUpdate runs every frame while active, so a gap means the system was just (re)activated.
            if ((!seen || lastFrame < Time.frameCount - 1) && playOnAwake) { playing = true; time = 0; }
            seen = true;
            lastFrame = Time.frameCount;
            if (!playing) return;
            time += Time.deltaTime;
            if (time >= duration)
            {
                if (loop) time %= Math.Max(duration, 1e-6f);
                else playing = false;
            }
        }
    }
}
