// Stand-in for the DOTween tween library (DG.Tweening): tweens move their target from its value at
// their first run to the end value over their duration in game time, end exactly on it, then call
// OnComplete; sequences run their tweens at their insert or append times. Only what src/ calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Holds a type so that the namespace exists for the code that imports it.
namespace DG.Tweening.Plugins.Options {
    public struct FloatOptions { }
}

namespace DG.Tweening {
    public delegate void TweenCallback();
    public delegate T DOGetter<T>();
    public delegate void DOSetter<T>(T pNewValue);

    public enum Ease { OutQuad, InSine, OutSine, InOutSine, OutBounce }

    public enum RotateMode { Fast, LocalAxisAdd }

    public abstract class Tween {
        internal float duration;
        internal int loops = 1;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal float elapsed;
        internal bool completed;
        internal bool killed;

        internal float Length { get { return duration * Math.Max(loops, 1); } }

        // Moves to the given time since this tween's start; sets completed at the end.
        internal abstract void GoTo(float t);

        internal void Complete() {
            completed = true;
            if (onComplete == null) return;
            try {
                onComplete();
            } catch (Exception e) {
                Host.LogException(e);
            }
        }
    }

    public class Tweener : Tween {
        internal readonly UnityEngine.Object target;
        readonly Func<Action<float>> begin;
        Action<float> apply;

        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> begin) {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
        }

        internal override void GoTo(float t) {
            if (completed) return;
            if (!ReferenceEquals(target, null) && target == null) {
                completed = killed = true; // the target was destroyed: stop quietly
                return;
            }
            if (apply == null) apply = begin();
            if (loops >= 0 && t >= Length) {
                apply(1f);
                Complete();
                return;
            }
            float local = duration <= 0 ? 1f : (t % duration) / duration;
            apply(Eased(ease, local));
        }

        static float Eased(Ease e, float f) {
            switch (e) {
                case Ease.InSine: return 1f - (float)Math.Cos(f * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(f * Math.PI / 2);
                case Ease.InOutSine: return (float)(1 - Math.Cos(f * Math.PI)) / 2;
                case Ease.OutBounce: return OutBounce(f);
                default: return 1 - (1 - f) * (1 - f);
            }
        }

        static float OutBounce(float f) {
            if (f < 1 / 2.75f) return 7.5625f * f * f;
            if (f < 2 / 2.75f) { f -= 1.5f / 2.75f; return 7.5625f * f * f + 0.75f; }
            if (f < 2.5f / 2.75f) { f -= 2.25f / 2.75f; return 7.5625f * f * f + 0.9375f; }
            f -= 2.625f / 2.75f;
            return 7.5625f * f * f + 0.984375f;
        }
    }

    public class Sequence : Tween {
        readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();

        public Sequence Insert(float atPosition, Tween t) {
            DOTween.active.Remove(t);
            items.Add(new KeyValuePair<float, Tween>(atPosition, t));
            duration = Math.Max(duration, atPosition + t.Length);
            return this;
        }

        public Sequence Append(Tween t) { return Insert(duration, t); }

        internal override void GoTo(float t) {
            if (completed) return;
            foreach (KeyValuePair<float, Tween> item in items.ToArray()) {
                if (t >= item.Key) item.Value.GoTo(t - item.Key);
                if (item.Value.killed) {
                    completed = killed = true; // as the sequence of a destroyed target: stop quietly
                    return;
                }
            }
            if (t >= duration && items.TrueForAll(i => i.Value.completed)) Complete();
        }
    }

    public static class DOTween {
        internal static readonly List<Tween> active = new List<Tween>();

        internal static T Add<T>(T t) where T : Tween {
            active.Add(t);
            return t;
        }

        public static Sequence Sequence() { return Add(new Sequence()); }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) {
            return Add(new Tweener(null, duration, () => {
                int from = getter();
                return f => setter(f >= 1f ? endValue : (int)Math.Round(from + (endValue - from) * f));
            }));
        }

        internal static void Update(float deltaTime) {
            foreach (Tween t in active.ToArray()) {
                t.elapsed += deltaTime;
                t.GoTo(t.elapsed);
                if (t.completed) active.Remove(t);
            }
        }
    }

    public static class TweenSettingsExtensions {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions {
        static Vector3 Lerp(Vector3 a, Vector3 b, float f) { return f >= 1f ? b : a + (b - a) * f; }
        static float Lerp(float a, float b, float f) { return f >= 1f ? b : a + (b - a) * f; }

        static Tweener Make(UnityEngine.Object target, float duration, Func<Action<float>> begin) {
            return DOTween.Add(new Tweener(target, duration, begin));
        }

        // Stops the running tweens of the target where they stand.
        public static int DOKill(this Component target) {
            return DOTween.active.RemoveAll(t => t is Tweener && ((Tweener)t).target == (UnityEngine.Object)target);
        }

        /// <summary>
        /// snapping is ignored in this stub; in DOTween, true rounds the moved values to whole
        /// numbers.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) {
            return Make(target, duration, () => { Vector3 from = target.position; return f => target.position = Lerp(from, endValue, f); });
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration) {
            return Make(target, duration, () => {
                float from = target.position.x;
                return f => { Vector3 p = target.position; target.position = new Vector3(Lerp(from, endValue, f), p.y, p.z); };
            });
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration) {
            return Make(target, duration, () => {
                float from = target.position.y;
                return f => { Vector3 p = target.position; target.position = new Vector3(p.x, Lerp(from, endValue, f), p.z); };
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) {
            return Make(target, duration, () => { Vector3 from = target.localScale; return f => target.localScale = Lerp(from, endValue, f); });
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration) {
            return Make(target, duration, () => {
                float from = target.localScale.y;
                return f => { Vector3 s = target.localScale; target.localScale = new Vector3(s.x, Lerp(from, endValue, f), s.z); };
            });
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) {
            return Make(target, duration, () => {
                Vector3 from = target.localEulerAngles;
                Vector3 to = mode == RotateMode.LocalAxisAdd ? from + endValue : endValue;
                return f => target.localEulerAngles = Lerp(from, to, f);
            });
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration) {
            return Make(target, duration, () => {
                float from = target.color.a;
                return f => { Color c = target.color; target.color = new Color(c.r, c.g, c.b, Lerp(from, endValue, f)); };
            });
        }

        // Types the text in from empty, one character at a time.
        public static Tweener DOText(this Text target, string endValue, float duration) {
            // This stub types from an empty string, unlike DOTween, whose DOText starts from the
            // text already on the target and replaces it toward endValue.
            return Make(target, duration, () => f => target.text = f >= 1f ? endValue : endValue.Substring(0, (int)(endValue.Length * f)));
        }
    }
}
