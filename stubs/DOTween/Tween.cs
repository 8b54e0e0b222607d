// Stand-in for DOTween (Demigiant's tween engine, not on any registry): tweens and sequences that a hidden runner advances by game time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal float delay;
        internal float duration;
        internal float clock;
        internal bool started;
        internal bool complete;
        internal bool killed;
        internal TweenCallback onComplete;

        // Top-level tweens only: the runner adds game time, the delay comes first.
        internal void Step(float dt)
        {
            clock += dt;
            GoTo(clock - delay);
        }

        // Puts the tween at time t after its delay (a sequence does this for its children).
        internal void GoTo(float t)
        {
            if (t < 0 || complete || killed)
            {
                return;
            }
            if (!started)
            {
                started = true;
                Begin();
            }
            Apply(t);
            if (t >= duration && !killed)
            {
                complete = true;
                Fire(onComplete);
            }
        }

        internal virtual void Begin()
        {
        }

        internal abstract void Apply(float t);

        internal static void Fire(TweenCallback callback)
        {
            try
            {
                callback?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    public class Tweener : Tween
    {
        readonly UnityEngine.Object target;
        readonly Action begin;
        readonly Action<float> set;

        internal Tweener(UnityEngine.Object target, float duration, Action begin, Action<float> set)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
            this.set = set;
        }

        internal override void Begin()
        {
            if (target == null)
            {
                killed = true;
                return;
            }
            begin();
        }

        // The default ease (OutQuad); a tween whose target was destroyed stops.
        internal override void Apply(float t)
        {
            if (target == null)
            {
                killed = true;
                return;
            }
            float x = duration <= 0 ? 1 : Mathf.Clamp01(t / duration);
            set(1 - (1 - x) * (1 - x));
        }
    }

    public class Sequence : Tween
    {
        readonly List<float> at = new List<float>();
        readonly List<Tween> tweens = new List<Tween>();
        readonly List<TweenCallback> callbacks = new List<TweenCallback>();
        readonly List<bool> fired = new List<bool>();

        internal void Add(float position, Tween tween, TweenCallback callback)
        {
            if (tween != null)
            {
                DOTweenRunner.live.Remove(tween);
            }
            at.Add(position);
            tweens.Add(tween);
            callbacks.Add(callback);
            fired.Add(false);
            duration = Math.Max(duration, position + (tween == null ? 0 : tween.delay + tween.duration));
        }

        internal override void Apply(float t)
        {
            for (int i = 0; i < at.Count; i++)
            {
                if (tweens[i] != null)
                {
                    tweens[i].GoTo(t - at[i] - tweens[i].delay);
                }
                else if (!fired[i] && t >= at[i])
                {
                    fired[i] = true;
                    Fire(callbacks[i]);
                }
            }
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            Sequence sequence = new Sequence();
            DOTweenRunner.Add(sequence);
            return sequence;
        }
    }

    class DOTweenRunner : MonoBehaviour
    {
        internal static readonly List<Tween> live = new List<Tween>();
        static DOTweenRunner instance;

        internal static void Add(Tween tween)
        {
            if (instance == null)
            {
                // A new runner (first tween, or the old one was destroyed by an engine reset) starts with no tweens.
                live.Clear();
                GameObject go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<DOTweenRunner>();
            }
            live.Add(tween);
        }

        void Update()
        {
            foreach (Tween tween in live.ToArray())
            {
                tween.Step(Time.deltaTime);
            }
            live.RemoveAll(tween => tween.complete || tween.killed);
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween tween, bool complete = false)
        {
            if (complete && !tween.killed)
            {
                tween.GoTo(Math.Max(tween.duration, 0));
            }
            tween.killed = true;
        }

        /// <summary>
        /// This stub's PlayForward does nothing, since a tween here starts on its own; in DOTween
        /// it plays the tween forwards.
        /// </summary>
        public static void PlayForward(this Tween tween)
        {
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }

        public static T SetDelay<T>(this T tween, float delay) where T : Tween
        {
            tween.delay = delay;
            return tween;
        }

        public static Sequence Insert(this Sequence sequence, float atPosition, Tween tween)
        {
            sequence.Add(atPosition, tween, null);
            return sequence;
        }

        public static Sequence InsertCallback(this Sequence sequence, float atPosition, TweenCallback callback)
        {
            sequence.Add(atPosition, null, callback);
            return sequence;
        }

        public static Sequence AppendCallback(this Sequence sequence, TweenCallback callback)
        {
            sequence.Add(sequence.duration, null, callback);
            return sequence;
        }
    }
}
