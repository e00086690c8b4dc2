// Stand-in for DOTween (DG.Tweening, a Unity tweening library, not available here): only the members the game's scripts call.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, OutQuad }

    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { Fast }

    public struct Color2
    {
        internal Color ca, cb;

        public Color2(Color ca, Color cb)
        {
            this.ca = ca;
            this.cb = cb;
        }
    }

    // Runs the tweens that are not inside a sequence, once a frame after the scripts' Update.
    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            Host.AfterUpdate += Update;
            Host.ResetHooks += tweens.Clear;
        }

        /// <summary>
        /// Does nothing in this stub, unlike DOTween's Init, which sets up the tween engine; here
        /// tweens start running once this class is first used.
        /// </summary>
        public static void Init() { }

        public static Sequence Sequence() { return Add(new Sequence()); }

        /// <summary>
        /// Returns nothing here, unlike DOTween's Kill, which returns how many tweens it killed and
        /// can complete them first.
        /// </summary>
        public static void Kill(object target) { foreach (Tween t in On(target)) t.Kill(); }

        public static bool IsTweening(object target) { return On(target).Any(); }

        public static void Restart(object target) { foreach (Tween t in On(target)) t.Restart(); }

        internal static void Pause(object target) { foreach (Tween t in On(target)) t.playing = false; }

        private static List<Tween> On(object target) { return tweens.Where(t => ReferenceEquals(t.target, target)).ToList(); }

        internal static T Add<T>(T t) where T : Tween
        {
            tweens.Add(t);
            return t;
        }

        private static void Update()
        {
            foreach (Tween t in tweens.ToList())
            {
                if (!t.active) continue;
                if (t.Dead()) { t.Kill(); continue; }
                if (!t.playing) continue;
                t.elapsed = Math.Min(t.elapsed + (t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime), t.Full);
                t.Goto(t.elapsed);
                if (t.active && t.elapsed >= t.Full) t.Kill();
            }
        }
    }

    public abstract class Tween
    {
        internal object target;
        internal float duration, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool active = true, playing = true, unscaled, started, complete;
        internal Sequence parent;
        internal TweenCallback onStart, onComplete;

        internal float Full { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }

        internal virtual bool Dead() { return target is UnityEngine.Object o && o == null; }

        internal void Kill()
        {
            active = false;
            DOTween.tweens.Remove(this);
        }

        internal virtual void Restart()
        {
            elapsed = 0;
            playing = true;
            Goto(0);
        }

        // Moves to t seconds after the start (loops included), as a sequence or the player loop asks.
        internal void Goto(float t)
        {
            if (!started)
            {
                started = true;
                Startup();
                Call(onStart);
            }
            int loop = duration > 0 ? (int)(t / duration) : 0;
            if (loops > 0 && loop >= loops) loop = loops - 1;
            float inLoop = duration > 0 ? Math.Min(t - loop * duration, duration) : 0;
            Render(loop, inLoop, loopType == LoopType.Yoyo && loop % 2 == 1);
            if (!active) return;
            if (loops > 0 && t >= Full)
            {
                if (!complete) { complete = true; Call(onComplete); }
            }
            else complete = false;
        }

        internal static void Call(TweenCallback callback) { if (callback != null) Host.Guard(() => callback()); }

        internal virtual void Startup() { }

        internal abstract void Render(int loop, float inLoop, bool backwards);
    }

    // Takes its start value when first reached, then sets eased values between start and end.
    public class Tweener : Tween
    {
        private readonly Action startup;
        private readonly Action<float> apply;

        internal Tweener(object target, float duration, Action startup, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
            this.apply = apply;
        }

        internal override void Startup() { startup(); }

        internal override void Render(int loop, float inLoop, bool backwards)
        {
            float p = duration > 0 ? inLoop / duration : 1;
            apply(EaseManager.Evaluate(ease, backwards ? 1 - p : p));
        }
    }

    // A timeline of nested tweens and callbacks; nested tweens are run by it, not by the player loop.
    public class Sequence : Tween
    {
        private class Item
        {
            internal float at;
            internal Tween tween;
            internal TweenCallback callback;
            internal float End { get { return at + (tween == null ? 0 : tween.Full); } }
        }

        private readonly List<Item> items = new List<Item>();
        private int currentLoop = -1;
        private float position;

        internal Sequence() { }

        public Sequence Append(Tween t) { return Insert(duration, t); }

        public Sequence Insert(float atPosition, Tween t)
        {
            if (!active || !t.active || t.parent != null) return this;
            DOTween.tweens.Remove(t);
            t.parent = this;
            if (t.loops < 0) t.loops = 1;
            return Add(new Item { at = atPosition, tween = t });
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence PrependInterval(float interval)
        {
            foreach (Item i in items) i.at += interval;
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback) { return InsertCallback(duration, callback); }

        public Sequence InsertCallback(float atPosition, TweenCallback callback) { return Add(new Item { at = atPosition, callback = callback }); }

        private Sequence Add(Item item)
        {
            if (!active) return this;
            items.Insert(items.FindLastIndex(i => i.at <= item.at) + 1, item);
            duration = Math.Max(duration, item.End);
            return this;
        }

        internal override bool Dead() { return items.Any(i => i.tween != null && i.tween.Dead()); }

        internal override void Restart()
        {
            currentLoop = -1;
            base.Restart();
        }

        /// <summary>
        /// The sequence's own ease is never applied, so SetEase on a Sequence has no effect in this
        /// stub, unlike DOTween, which eases the whole sequence's timeline.
        /// </summary>
        internal override void Render(int loop, float inLoop, bool backwards)
        {
            if (loop != currentLoop)
            {
                bool wasBackwards = loopType == LoopType.Yoyo && currentLoop % 2 == 1;
                if (currentLoop >= 0) Sweep(position, wasBackwards ? 0 : duration, wasBackwards);
                if (!active) return;
                currentLoop = loop;
                position = backwards ? duration + 1 : -1;
            }
            Sweep(position, inLoop, backwards);
            position = inLoop;
        }

        // Updates the items whose time span meets the stretch from `from` (excluded) to `to`; callbacks fire going forward.
        private void Sweep(float from, float to, bool backwards)
        {
            foreach (Item i in backwards ? Enumerable.Reverse(items).ToList() : items.ToList())
            {
                if (backwards ? i.at >= from || i.End < to : i.at > to || i.End <= from) continue;
                if (i.tween != null) i.tween.Goto(Math.Max(0, Math.Min(to - i.at, i.tween.Full)));
                else if (!backwards) Call(i.callback);
                if (!active) return;
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loopType = loopType;
            return t.SetLoops(loops);
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.unscaled = isIndependentUpdate;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            t.playing = true;
            return t;
        }
    }
}

namespace DG.Tweening.Core
{
    internal static class EaseManager
    {
        internal static float Evaluate(Ease ease, float p) { return ease == Ease.Linear ? p : p * (2 - p); }

        // Exact at both ends.
        internal static float Lerp(float a, float b, float p) { return a * (1 - p) + b * p; }

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float p) { return new Vector3(Lerp(a.x, b.x, p), Lerp(a.y, b.y, p), Lerp(a.z, b.z, p)); }

        internal static Color Lerp(Color a, Color b, float p) { return new Color(Lerp(a.r, b.r, p), Lerp(a.g, b.g, p), Lerp(a.b, b.b, p), Lerp(a.a, b.a, p)); }
    }
}
