// Stand-in for Unity's rendering and sound (ParticleSystem, AudioSource, SpriteRenderer, LineRenderer, Camera, Screen,
// Graphics, Gizmos, SortingGroup, PlayableDirector): state only, nothing drawn or heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps only the state that game code reads back, so Play and Stop just flip the flags that
    /// isPlaying reports.
    /// </summary>
    public class Sprite : Object { }
    public class AudioClip : Object { }
    public class Texture : Object { }
    public class Material : Object { public Texture mainTexture; }
    public class RenderTexture : Texture { }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public class ParticleSystem : Component
    {
        public struct MainModule
        {
            internal ParticleSystem ps;
            public Color startColor { get => ps.startColor; set => ps.startColor = value; }
        }

        internal Color startColor = Color.white;
        [NonSerialized] bool playing;
        public bool isPlaying => playing;
        public MainModule main => new MainModule { ps = this };
        public void Play() => playing = true;
        /// <summary>
        /// Both arguments are ignored in this stub, while in Unity StopEmittingAndClear also
        /// removes the particles already alive.
        /// </summary>
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting) => playing = false;
    }

    public class AudioSource : Behaviour
    {
        [NonSerialized] bool playing;
        public bool isPlaying => playing;
        public void Play() => playing = true;
        public void Stop() => playing = false;
        [NonSerialized] public AudioClip lastOneShot; // what it played last (nothing is heard)
        public void PlayOneShot(AudioClip clip, float volumeScale = 1) => lastOneShot = clip;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder, sortingLayerID;
    }

    public class SpriteRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];
        public int positionCount { get => positions.Length; set => Array.Resize(ref positions, value); }
        public void SetPositions(Vector3[] ps) => Array.Copy(ps, positions, Math.Min(ps.Length, positions.Length));
    }

    public static class SortingLayer
    {
        static readonly List<string> names = new List<string> { "Default" };
        public static int NameToID(string name)
        {
            if (!names.Contains(name)) names.Add(name);
            return names.IndexOf(name);
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public Color backgroundColor;

        // Orthographic: the screen's height spans 2 × orthographicSize world units around the camera.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            float k = 2 * orthographicSize / Screen.height;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * k, c.y + (p.y - Screen.height / 2f) * k, c.z + p.z);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1080 by 1920 in this stub, unlike Unity, which reports the current
        /// window or display size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class Graphics
    {
        // With a material, the source goes in as its _MainTex (mainTexture), as Unity's Blit does.
        public static void Blit(Texture source, RenderTexture dest, Material mat = null) { if (mat != null) mat.mainTexture = source; }
    }

    public static class Gizmos
    {
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        public int sortingOrder;
    }
}

namespace UnityEngine.Playables
{
    public enum DirectorWrapMode { Hold, Loop, None }
    public class PlayableAsset : ScriptableObject { }

    public class PlayableDirector : Behaviour
    {
        public DirectorWrapMode extrapolationMode;
        public void Play(PlayableAsset asset, DirectorWrapMode mode) => extrapolationMode = mode;
    }
}
