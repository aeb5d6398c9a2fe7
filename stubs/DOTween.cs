// Stand-in for DOTween (namespace DG.Tweening): a plain stand-in so the project's code runs without the
// real library. Tweens advance by each frame's deltaTime (Host.Frame), end exactly on their end value,
// then call OnComplete; a tween whose target is destroyed stops.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only three eases exist in this stub; DOTween's real Ease enum has many more, Linear among
    /// them.
    /// </summary>
    public enum Ease { OutQuad, OutBack, InOutBounce }

    public class Tween
    {
        internal TweenCallback onComplete;
        internal Ease ease = Ease.OutQuad;
        internal bool killed, inSequence;

        /// <summary>
        /// Kill here takes no complete flag, unlike DOTween's Kill(bool complete = false), so a
        /// killed tween can never be made to snap to its end value.
        /// </summary>
        public void Kill() { killed = true; }

        /// <summary>Advances by dt; true once finished, with the time left over.</summary>
        internal virtual bool Advance(float dt, out float left) { left = dt; return true; }

        internal bool Complete()
        {
            if (onComplete != null) onComplete();
            return true;
        }
    }

    public class Tweener : Tween
    {
        internal UnityEngine.Object target;
        internal Func<Vector3> getter;
        internal Action<Vector3> setter;
        internal Vector3 start, end;
        internal float duration, elapsed;
        bool begun;

        internal override bool Advance(float dt, out float left)
        {
            left = 0f;
            if ((object)target != null && target == null) killed = true;
            if (killed) return true;
            if (!begun)
            {
                begun = true;
                start = getter();
            }
            elapsed += dt;
            if (elapsed < duration)
            {
                setter(Vector3.LerpUnclamped(start, end, Eased(elapsed / duration)));
                return false;
            }
            left = elapsed - duration;
            setter(end);
            return Complete();
        }

        float Eased(float t)
        {
            switch (ease)
            {
                case Ease.OutBack: t -= 1f; return 1f + 2.70158f * t * t * t + 1.70158f * t * t;
                case Ease.InOutBounce: return t < 0.5f ? (1f - OutBounce(1f - 2f * t)) / 2f : (1f + OutBounce(2f * t - 1f)) / 2f;
                default: return t * (2f - t);
            }
        }

        static float OutBounce(float t)
        {
            if (t < 1f / 2.75f) return 7.5625f * t * t;
            if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }

    /// <summary>
    /// Only Append, AppendInterval and AppendCallback exist here, and they run strictly one after
    /// another; DOTween's Join, Insert and Prepend are missing, so nothing in a sequence runs in
    /// parallel.
    /// </summary>
    public sealed class Sequence : Tween
    {
        readonly List<Tween> tweens = new List<Tween>();
        readonly List<float> intervals = new List<float>();
        readonly List<TweenCallback> callbacks = new List<TweenCallback>();
        int index;

        Sequence Add(Tween tween, float interval, TweenCallback callback)
        {
            if (tween != null) tween.inSequence = true;
            tweens.Add(tween);
            intervals.Add(interval);
            callbacks.Add(callback);
            return this;
        }

        public Sequence Append(Tween t) { return Add(t, 0f, null); }
        public Sequence AppendInterval(float interval) { return Add(null, interval, null); }
        public Sequence AppendCallback(TweenCallback callback) { return Add(null, 0f, callback); }

        /// <summary>
        /// SetEase on a Sequence has no effect in this stub, since this method never reads ease;
        /// DOTween eases a whole sequence's timeline.
        /// </summary>
        internal override bool Advance(float dt, out float left)
        {
            left = dt;
            for (; index < tweens.Count && !killed; index++)
            {
                if (callbacks[index] != null)
                {
                    callbacks[index]();
                }
                else if (tweens[index] != null)
                {
                    if (!tweens[index].Advance(left, out left)) return false;
                }
                else
                {
                    intervals[index] -= left;
                    if (intervals[index] > 0f)
                    {
                        left = 0f;
                        return false;
                    }
                    left = -intervals[index];
                }
            }
            return killed || Complete();
        }
    }

    public static class DOTween
    {
        static List<Tween> active = new List<Tween>();

        internal static T Add<T>(T tween) where T : Tween
        {
            active.Add(tween);
            return tween;
        }

        internal static void Clear() { active.Clear(); }

        internal static void Step(float dt)
        {
            int n = active.Count;
            for (int i = 0; i < n; i++)
            {
                Tween t = active[i];
                float left;
                try
                {
                    if (!t.killed && !t.inSequence && t.Advance(dt, out left)) t.killed = true;
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    t.killed = true;
                }
            }
            active.RemoveAll(t => t.killed || t.inSequence);
        }

        internal static Tweener To(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 end, float duration)
        {
            return Add(new Tweener { target = target, getter = getter, setter = setter, end = end, duration = duration });
        }

        public static Sequence Sequence() { return Add(new Sequence()); }

        public static Tweener To(Func<Vector2> getter, Action<Vector2> setter, Vector2 endValue, float duration)
        {
            return To(null, () => getter(), v => setter(v), endValue, duration);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(target, () => target.position, v => target.position = v, endValue, duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.To(target, () => new Vector3(target.position.y, 0f), v => target.position = new Vector3(target.position.x, v.x, target.position.z), new Vector3(endValue, 0f), duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return DOTween.To(target, () => new Vector3(target.localPosition.x, 0f), v => target.localPosition = new Vector3(v.x, target.localPosition.y, target.localPosition.z), new Vector3(endValue, 0f), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return DOTween.To(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration);
        }

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
        {
            return DOTween.To(target, () => new Vector3(target.orthographicSize, 0f), v => target.orthographicSize = v.x, new Vector3(endValue, 0f), duration);
        }
    }
}
