// Stand-in for DOTween's shortcut extensions (ShortcutExtensions, ShortcutExtensions46): each starts a tween from the current value of the property to the end value.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        internal static Tweener To<T>(UnityEngine.Object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            T start = default(T);
            Tweener tweener = new Tweener(target, duration, () => start = get(), k => set(lerp(start, end, k)));
            DOTweenRunner.Add(tweener);
            return tweener;
        }

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float k)
        {
            return a + (b - a) * k;
        }

        internal static Vector2 Lerp(Vector2 a, Vector2 b, float k)
        {
            return a + (b - a) * k;
        }

        internal static float Lerp(float a, float b, float k)
        {
            return a + (b - a) * k;
        }

        internal static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
        }

        internal static Vector2 Snap(Vector2 v, bool snapping)
        {
            return snapping ? new Vector2(Mathf.Round(v.x), Mathf.Round(v.y)) : v;
        }

        // RotateMode.Fast: each angle turns the short way round.
        static Vector3 LerpAngles(Vector3 a, Vector3 b, float k)
        {
            return new Vector3(LerpAngle(a.x, b.x, k), LerpAngle(a.y, b.y, k), LerpAngle(a.z, b.z, k));
        }

        static float LerpAngle(float a, float b, float k)
        {
            float delta = ((b - a) % 360 + 540) % 360 - 180;
            return a + delta * k;
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, () => target.localScale, v => target.localScale = v, endValue, duration, Lerp);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return To(target, () => target.position, v => target.position = Snap(v, snapping), endValue, duration, Lerp);
        }

        /// <summary>
        /// DOTween's DOLocalMove also takes an optional snapping argument; this stub has none, so
        /// local moves are never rounded.
        /// </summary>
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, Lerp);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return To(target, () => target.localPosition.x, x => target.localPosition = new Vector3(x, target.localPosition.y, target.localPosition.z), endValue, duration, Lerp);
        }

        /// <summary>
        /// DOTween's DORotate and DOLocalRotate also take a RotateMode defaulting to Fast; this
        /// stub has no such argument, so every call turns each angle the short way.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, LerpAngles);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration, LerpAngles);
        }
    }

    public static class ShortcutExtensions46
    {
        static Color Lerp(Color a, Color b, float k)
        {
            return new Color(a.r + (b.r - a.r) * k, a.g + (b.g - a.g) * k, a.b + (b.b - a.b) * k, a.a + (b.a - a.a) * k);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return ShortcutExtensions.To(target, () => target.color, c => target.color = c, endValue, duration, Lerp);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return ShortcutExtensions.To(target, () => target.color.a, a => target.color = new Color(target.color.r, target.color.g, target.color.b, a), endValue, duration, ShortcutExtensions.Lerp);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return ShortcutExtensions.To(target, () => target.alpha, a => target.alpha = a, endValue, duration, ShortcutExtensions.Lerp);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return ShortcutExtensions.To(target, () => target.anchoredPosition, v => target.anchoredPosition = ShortcutExtensions.Snap(v, snapping), endValue, duration, ShortcutExtensions.Lerp);
        }

        /// <summary>
        /// Unlike DOTween's DOAnchorPosY, this stub takes no snapping argument.
        /// </summary>
        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return ShortcutExtensions.To(target, () => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration, ShortcutExtensions.Lerp);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return ShortcutExtensions.To(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, ShortcutExtensions.Lerp);
        }
    }
}
