// Stand-in for Unity's built-in components: Camera, Renderer, Material, ParticleSystem, Animator, AudioSource, colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5;
        public float fieldOfView { get; set; } = 60;
        public float farClipPlane { get; set; } = 1000;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        /// <summary>
        /// Always Screen.width / Screen.height here, with no setter, unlike Unity's Camera.aspect,
        /// which can be set to override the screen ratio.
        /// </summary>
        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>A screen pixel (z: distance in front of the camera) to world space.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float vx = p.x / Screen.width * 2 - 1, vy = p.y / Screen.height * 2 - 1;
            float half = orthographic ? orthographicSize : p.z * MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            var t = transform;
            return t.position + t.right * (vx * half * aspect) + t.up * (vy * half) + t.forward * p.z;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector4> mVectors = new Dictionary<string, Vector4>();
        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            foreach (var kv in source.mVectors) mVectors[kv.Key] = kv.Value;
        }
        public Color color { get; set; } = Color.white;
        public void SetVector(string propertyName, Vector4 value) => mVectors[propertyName] = value;
    }

    public class Renderer : Component
    {
        Material mMaterial;
        bool mInstanced;
        public int sortingOrder { get; set; }
        public Material sharedMaterial { get => mMaterial; set { mMaterial = value; mInstanced = false; } }
        /// <summary>This renderer's own copy of its material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!mInstanced)
                {
                    mMaterial = mMaterial == null ? new Material() : new Material(mMaterial) { name = mMaterial.name + " (Instance)" };
                    mInstanced = true;
                }
                return mMaterial;
            }
            set => sharedMaterial = value;
        }
    }

    public class MeshRenderer : Renderer { }

    /// <summary>Times the emission and the particles' lifetime in game time: a non-looping system ends by itself.</summary>
    public sealed class ParticleSystem : Component
    {
        float mDuration = 5, mStartLifetime = 5, mStartDelay, mSimulationSpeed = 1;
        bool mLoop = true, mPlayOnAwake = true;
        [NonSerialized] float? mStart, mStop;
        [NonSerialized] bool mWasActive;

        public struct MainModule
        {
            readonly ParticleSystem mSystem;
            internal MainModule(ParticleSystem system) { mSystem = system; }
            public bool loop { get => mSystem.mLoop; set => mSystem.mLoop = value; }
            public bool playOnAwake { get => mSystem.mPlayOnAwake; set => mSystem.mPlayOnAwake = value; }
            public float simulationSpeed { get => mSystem.mSimulationSpeed; set => mSystem.mSimulationSpeed = value; }
            public float startLifetimeMultiplier { get => mSystem.mStartLifetime; }
            public float startDelayMultiplier { get => mSystem.mStartDelay; }
        }

        public MainModule main => new MainModule(this);

        float Speed => mSimulationSpeed > 0 ? mSimulationSpeed : 1e-6f;
        /// <summary>When the last particle dies (infinity while a looping system emits).</summary>
        float End
        {
            get
            {
                float emitEnd = mLoop ? float.PositiveInfinity : mStart.Value + (mStartDelay + mDuration) / Speed;
                if (mStop.HasValue) emitEnd = Math.Min(emitEnd, mStop.Value);
                return emitEnd + mStartLifetime / Speed;
            }
        }
        public bool isPlaying => mStart.HasValue && !mStop.HasValue && Time.time < End;
        IEnumerable<ParticleSystem> Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        public void Play(bool withChildren)
        {
            foreach (var s in Systems(withChildren))
            {
                if (s.isPlaying) continue;
                s.mStart = Time.time;
                s.mStop = null;
            }
        }
        public void Stop(bool withChildren)
        {
            foreach (var s in Systems(withChildren)) if (s.isPlaying) s.mStop = Time.time;
        }

        /// <summary>Plays on activation when playOnAwake is set; deactivation stops and clears.</summary>
        internal override void Refresh()
        {
            bool active = mGameObject.IsLive && mGameObject.activeInHierarchy;
            if (active == mWasActive) return;
            mWasActive = active;
            if (!active) mStart = mStop = null;
            else if (mPlayOnAwake) Play(false);
        }
    }

    public class AnimationClip : Object
    {
        public float length;
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    /// <summary>Nothing is animated here: the controller's clips (name, length) are what callers read.</summary>
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public void Play(string stateName, int layer, float normalizedTime) { }
    }

    public sealed class AudioClip : Object
    {
        /// <summary>
        /// No constructor or setter gives length a value here, so it stays 0, and a non-looping
        /// AudioSource with such a clip reports isPlaying until Stop or Pause, unlike Unity, where
        /// playback ends when the clip does.
        /// </summary>
        public float length { get; }
    }

    /// <summary>No sound is made: only the playing state is kept (a clip of known length ends by itself).</summary>
    public sealed class AudioSource : Behaviour
    {
        [NonSerialized] float? mStarted;
        [NonSerialized] bool mPaused;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public bool isPlaying => mStarted.HasValue && !mPaused && (loop || clip == null || clip.length <= 0 || Time.time - mStarted < clip.length);
        public void Play() { mStarted = Time.time; mPaused = false; }
        public void Pause() { mPaused = mStarted.HasValue; }
        public void Stop() { mStarted = null; mPaused = false; }
    }

    public sealed class AudioListener : Behaviour { }

    public class Collider : Component { }

    public class Collision { }

    public class Collider2D : Behaviour
    {
        /// <summary>
        /// Always Vector2.zero here, with no setter, unlike Unity's Collider2D.offset, which can be
        /// set.
        /// </summary>
        public Vector2 offset { get; }
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = new Vector2[0];

        /// <summary>Whether a world point lies inside the polygon (even-odd rule, in the collider's local plane).</summary>
        public bool OverlapPoint(Vector2 point)
        {
            Vector2 p = (Vector2)transform.InverseTransformPoint(point) - offset;
            bool inside = false;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
            {
                Vector2 a = points[i], b = points[j];
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
            }
            return inside;
        }
    }
}
