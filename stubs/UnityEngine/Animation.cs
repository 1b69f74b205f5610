// Stand-in for Unity's Animator and Animation: a clip table the scene fills; state time advances and animation events reach their methods. Nothing moves.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // What Animator and Animation share: the clip table, the current clip and its time.
    public abstract class ClipPlayer : Behaviour
    {
        [Serializable]
        public class Clip
        {
            public string name;
            public float length = 1;
            public bool loop;
            public string on;   // trigger that enters this clip (or bool name, "!name" for false), besides its own name
            public string next; // clip that follows when this one ends (not looping)
            public List<(float time, string function)> events = new List<(float time, string function)>(); // function may be "Method:stringArg"
        }

        public List<Clip> clips = new List<Clip>();
        [NonSerialized] Clip cur;
        [NonSerialized] float time;
        [NonSerialized] int gen, lastFrame = -10;

        static ClipPlayer()
        {
            Engine.AfterUpdate += () =>
            {
                foreach (var p in Object.FindObjectsOfType<ClipPlayer>()) p.Tick();
            };
        }

        internal virtual float Speed => 1;

        // Plays the clip named or entered by key; a player that is inactive or disabled ignores it, as in Unity.
        internal void Go(string key)
        {
            var c = clips.Find(x => x.name == key) ?? clips.Find(x => x.on == key);
            if (c != null && isActiveAndEnabled) Go(c);
        }
        internal void Go(Clip c)
        {
            cur = c;
            time = 0;
            gen++;
            lastFrame = Time.frameCount;
        }

        void Tick()
        {
            // Not ticked last frame: the object was inactive, so it starts over in its default (first) clip.
            if (lastFrame < Time.frameCount - 1) Go(clips.Count > 0 ? clips[0] : null);
            lastFrame = Time.frameCount;
            if (!enabled || cur == null) return;
            var c = cur;
            int g = gen;
            float from = time;
            if (!c.loop && from >= c.length) return;
            time += Time.deltaTime * Speed;
            while (true)
            {
                bool end = time >= c.length;
                float to = MathF.Min(time, c.length);
                foreach (var e in c.events)
                    if (e.time >= from && (e.time < to || end && !c.loop && e.time == c.length))
                    {
                        int i = e.function.IndexOf(':');
                        gameObject.SendMessage(i < 0 ? e.function : e.function.Substring(0, i), i < 0 ? null : e.function.Substring(i + 1));
                        if (g != gen) return;
                    }
                if (!end) return;
                if (!c.loop)
                {
                    if (c.next != null) Go(c.next);
                    return;
                }
                time -= c.length;
                from = 0;
            }
        }
    }

    public class Animator : ClipPlayer
    {
        [NonSerialized] public float speed = 1;
        internal override float Speed => speed;
        public void Play(string stateName) => Go(stateName);
        public void SetTrigger(string name) => Go(name);
        public void SetBool(string name, bool value) => Go(value ? name : "!" + name);
        public void Rebind() => Go(clips.Count > 0 ? clips[0] : null);
    }

    public class Animation : ClipPlayer
    {
        public void Play() => Go(clips.Count > 0 ? clips[0] : null);
        public void Play(string animation) => Go(animation);
        public void Stop() => Go((Clip)null);
    }
}
