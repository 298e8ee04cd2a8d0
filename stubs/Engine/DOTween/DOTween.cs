// Stand-in for DOTween (DG.Tweening) with its UI and Sprite modules: only the shortcuts, settings and Sequence
// members the game's scripts call. Tweens run on the engine's frame loop (a hidden "[DOTween]" runner object made on
// first use, made again once the scene was cleared), take their start values on their first frame, set their values
// with the ease applied each frame and call OnComplete when done. A tween whose target was destroyed stops quietly.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public enum Ease { Linear, InQuad, OutQuad, InOutQuart }

    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal float duration;
        internal int loops = 1;
        internal TweenCallback onComplete;
        float elapsed;
        int loop;

        // Sets the values for time t (0..duration) inside one loop.
        internal abstract void Goto(float t);
        internal abstract bool TargetGone { get; }
        internal virtual void Rewind() { }

        // Advances the tween by dt; false once it is done (completed or its target destroyed).
        internal bool Step(float dt)
        {
            if (TargetGone) return false;
            elapsed += dt;
            if (loops >= 0 && elapsed >= duration * loops) { Finish(); return false; }
            int now = duration > 0 ? (int)(elapsed / duration) : 0;
            for (; loop < now; loop++) { Goto(duration); Rewind(); }
            Goto(elapsed - loop * duration);
            return true;
        }

        internal void Finish()
        {
            Goto(duration);
            if (onComplete != null) onComplete();
        }
    }

    public class Tweener : Tween
    {
        internal Ease ease = Ease.OutQuad;
        readonly Object target;
        readonly Func<Action<float>> setup;
        Action<float> apply;

        // setup runs on the tween's first frame: it reads the start value and returns what sets the value for an
        // eased position 0..1.
        Tweener(Object target, float duration, Func<Action<float>> setup)
        {
            this.target = target;
            this.duration = duration;
            this.setup = setup;
        }

        internal static Tweener Make(Object target, float duration, Func<Action<float>> setup)
        {
            var t = new Tweener(target, duration, setup);
            DOTweenComponent.Add(t);
            return t;
        }

        internal override bool TargetGone { get { return !ReferenceEquals(target, null) && target == null; } }

        internal override void Goto(float t)
        {
            if (apply == null) apply = setup();
            apply(Eased(ease, duration > 0 ? Mathf.Clamp01(t / duration) : 1f));
        }

        static float Eased(Ease e, float t)
        {
            switch (e)
            {
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return t * (2f - t);
                case Ease.InOutQuart: return t < 0.5f ? 8f * t * t * t * t : 1f - 8f * (t - 1f) * (t - 1f) * (t - 1f) * (t - 1f);
                default: return t;
            }
        }
    }

    public sealed class Sequence : Tween
    {
        class Part { public float at; public Tween tween; public bool done; }
        readonly List<Part> parts = new List<Part>();

        public Sequence Append(Tween t) { return Insert(duration, t); }

        public Sequence Insert(float atPosition, Tween t)
        {
            DOTweenComponent.Remove(t);
            parts.Add(new Part { at = atPosition, tween = t });
            duration = Math.Max(duration, atPosition + t.duration * Math.Max(1, t.loops));
            return this;
        }

        internal override bool TargetGone { get { return parts.Exists(p => p.tween.TargetGone); } }

        internal override void Goto(float t)
        {
            foreach (var p in parts)
            {
                if (p.done || t < p.at) continue;
                float local = t - p.at;
                // A part here plays only one loop, ending after its single-loop duration, although
                // Insert reserved room in the sequence's length for all its loops. DOTween plays a
                // nested tween's loops inside the sequence.
                if (local >= p.tween.duration) { p.done = true; p.tween.Finish(); }
                else p.tween.Goto(local);
            }
        }

        // A new loop: the parts already played go back to where they started, the first part last.
        internal override void Rewind()
        {
            for (int i = parts.Count - 1; i >= 0; i--)
            {
                parts[i].done = false;
                parts[i].tween.Goto(0f);
            }
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            var s = new Sequence();
            DOTweenComponent.Add(s);
            return s;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Tweener.Make(null, duration, () => { float s = getter(); return p => setter(Mathf.LerpUnclamped(s, endValue, p)); });
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            // Only a Tweener takes the ease, so a Sequence keeps running its parts at their own
            // eases whatever is set on it. In DOTween, SetEase on a Sequence eases the whole
            // sequence timeline.
            if (t is Tweener tw) tw.ease = ease;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        /// <summary>loops -1 repeats for ever.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
    }

    public static class TweenExtensions
    {
        // Tweens play as soon as they are made.
        public static T Play<T>(this T t) where T : Tween { return t; }

        /// <summary>Sends the tween to its end and calls OnComplete; no effect on a tween that loops for ever.</summary>
        public static void Complete(this Tween t)
        {
            if (t.loops < 0 || !DOTweenComponent.Remove(t)) return;
            if (!t.TargetGone) t.Finish();
        }

        /// <summary>Stops the tween where it is.</summary>
        public static void Kill(this Tween t) { DOTweenComponent.Remove(t); }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Tweener.Make(target, duration, () => { float s = target.alpha; return p => target.alpha = Mathf.LerpUnclamped(s, endValue, p); });
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return Tweener.Make(target, duration, () =>
            {
                float s = target.color.a;
                return p => { var c = target.color; c.a = Mathf.LerpUnclamped(s, endValue, p); target.color = c; };
            });
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Tweener.Make(target, duration, () =>
            {
                float s = target.color.a;
                return p => target.color.a = Mathf.LerpUnclamped(s, endValue, p);
            });
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return Tweener.Make(target, duration, () => { var s = target.color; return p => target.color = s + (endValue - s) * p; });
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return Tweener.Make(target, duration, () =>
            {
                float s = target.position.x;
                return p => { var v = target.position; v.x = Mathf.LerpUnclamped(s, endValue, p); target.position = v; };
            });
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return Tweener.Make(target, duration, () =>
            {
                float s = target.position.y;
                return p => { var v = target.position; v.y = Mathf.LerpUnclamped(s, endValue, p); target.position = v; };
            });
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Tweener.Make(target, duration, () => { float s = target.localPosition.x; return p => target.localPosition.x = Mathf.LerpUnclamped(s, endValue, p); });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Tweener.Make(target, duration, () =>
            {
                float s = target.localPosition.y;
                return p => { float y = Mathf.LerpUnclamped(s, endValue, p); target.localPosition.y = snapping ? Mathf.Round(y) : y; };
            });
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return Tweener.Make(target, duration, () => { float s = target.localScale.x; return p => target.localScale.x = Mathf.LerpUnclamped(s, endValue, p); });
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Tweener.Make(target, duration, () => { float s = target.localScale.y; return p => target.localScale.y = Mathf.LerpUnclamped(s, endValue, p); });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Tweener.Make(target, duration, () => { var s = target.localScale; return p => target.localScale = Vector3.LerpUnclamped(s, endValue, p); });
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return Tweener.Make(target, duration, () =>
            {
                float s = target.anchoredPosition.x;
                return p => target.anchoredPosition = new Vector2(Mathf.LerpUnclamped(s, endValue, p), target.anchoredPosition.y);
            });
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return Tweener.Make(target, duration, () =>
            {
                float s = target.anchoredPosition.y;
                return p => target.anchoredPosition = new Vector2(target.anchoredPosition.x, Mathf.LerpUnclamped(s, endValue, p));
            });
        }
    }

    // The hidden runner: advances every live tween by Time.deltaTime each frame. Its tweens die with it.
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        static DOTweenComponent instance;
        readonly List<Tween> tweens = new List<Tween>();

        // The runner is made again when it or its object is gone (the scene was cleared).
        static bool Dead { get { return instance == null || instance.gameObject == null; } }

        internal static void Add(Tween t)
        {
            if (Dead)
            {
                var go = new GameObject("[DOTween]") { hideFlags = HideFlags.HideAndDontSave };
                DontDestroyOnLoad(go);
                instance = go.AddComponent<DOTweenComponent>();
            }
            instance.tweens.Add(t);
        }

        internal static bool Remove(Tween t) { return !Dead && instance.tweens.Remove(t); }

        void Update()
        {
            foreach (var t in tweens.ToArray())
            {
                if (!tweens.Contains(t)) continue;
                bool alive;
                try { alive = t.Step(Time.deltaTime); }
                catch (Exception e) { Debug.LogWarning("DOTween: a tween stopped on an error: " + e); alive = false; }
                if (!alive) tweens.Remove(t);
            }
        }
    }
}
