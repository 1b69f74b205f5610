// Stand-in for DOTween (DG.Tweening): only Transform.DOShakePosition(...).OnComplete(...), stepped on Engine.AfterUpdate.
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace DG.Tweening
{
    public class Tweener
    {
        static readonly List<Tweener> running = new List<Tweener>();

        static Tweener()
        {
            Engine.AfterUpdate += () => { foreach (var t in running.ToArray()) t.Step(); };
            Engine.Cleared += () => running.Clear();
        }

        readonly Transform target;
        readonly Vector3 origin, strength;
        readonly float duration;
        float elapsed;
        Action onComplete;

        internal Tweener(Transform target, float duration, Vector3 strength)
        {
            this.target = target;
            this.duration = duration;
            this.strength = strength;
            origin = target.localPosition;
            running.Add(this);
        }

        public Tweener OnComplete(Action action)
        {
            onComplete = action;
            return this;
        }

        void Step()
        {
            if (target == null)
            {
                running.Remove(this);
                return;
            }
            elapsed += Time.deltaTime;
            if (elapsed >= duration)
            {
                target.localPosition = origin;
                running.Remove(this);
                onComplete?.Invoke();
                return;
            }
            var fade = 1 - elapsed / duration;
            target.localPosition = origin + new Vector3(strength.x * Random.Range(-1f, 1f), strength.y * Random.Range(-1f, 1f), strength.z * Random.Range(-1f, 1f)) * fade;
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// This stub ignores vibrato and picks a fresh random offset each frame, fading linearly.
        /// DOTween uses vibrato to set how much the shake vibrates.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato) => new Tweener(target, duration, strength);
    }
}
