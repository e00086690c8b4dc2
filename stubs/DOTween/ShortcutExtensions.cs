// Stand-in for DOTween's shortcut extension methods (DG.Tweening, a Unity tweening library, not available here): only the ones the game's scripts call.
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening.Core;
using Random = UnityEngine.Random;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        private static Tweener To<T>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            T start = default(T);
            return DOTween.Add(new Tweener(target, duration, () => start = get(), p => set(lerp(start, end, p))));
        }

        private static Tweener Fade(object target, Func<Color> get, Action<Color> set, float end, float duration)
        {
            return To(target, () => get().a, a => { Color c = get(); c.a = a; set(c); }, end, duration, EaseManager.Lerp);
        }

        /// <summary>
        /// snapping is ignored here; in DOTween, true rounds the moved values to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            return To(t, () => t.position, v => t.position = v, endValue, duration, EaseManager.Lerp);
        }

        public static Tweener DOMoveX(this Transform t, float endValue, float duration)
        {
            return To(t, () => t.position.x, x => t.position = new Vector3(x, t.position.y, t.position.z), endValue, duration, EaseManager.Lerp);
        }

        public static Tweener DOMoveY(this Transform t, float endValue, float duration)
        {
            return To(t, () => t.position.y, y => t.position = new Vector3(t.position.x, y, t.position.z), endValue, duration, EaseManager.Lerp);
        }

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration)
        {
            return To(t, () => t.localPosition, v => t.localPosition = v, endValue, duration, EaseManager.Lerp);
        }

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration)
        {
            return To(t, () => t.localPosition.x, x => t.localPosition = new Vector3(x, t.localPosition.y, t.localPosition.z), endValue, duration, EaseManager.Lerp);
        }

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration)
        {
            return To(t, () => t.localPosition.y, y => t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z), endValue, duration, EaseManager.Lerp);
        }

        public static Tweener DOScale(this Transform t, float endValue, float duration) { return t.DOScale(new Vector3(endValue, endValue, endValue), duration); }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return To(t, () => t.localScale, v => t.localScale = v, endValue, duration, EaseManager.Lerp);
        }

        // Fast: each Euler angle turns the short way round to its end value.
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode)
        {
            return To(t, () => t.localRotation.eulerAngles, v => t.localRotation = Quaternion.Euler(v), endValue, duration,
                (a, b, p) => p >= 1 ? b : EaseManager.Lerp(a, a + new Vector3(Turn(b.x - a.x), Turn(b.y - a.y), Turn(b.z - a.z)), p));
        }

        private static float Turn(float degrees)
        {
            degrees %= 360;
            return degrees > 180 ? degrees - 360 : degrees < -180 ? degrees + 360 : degrees;
        }

        // Moves the local position through vibrato random offsets a second in the x-y plane (shrinking when fadeOut), back to the start.
        public static Tweener DOShakePosition(this Transform t, float duration, float strength, int vibrato, float randomness, bool snapping, bool fadeOut = true)
        {
            // snapping is ignored here as well; in DOTween, true rounds the shaken position to
            // whole numbers.
            int n = Math.Max(2, (int)(vibrato * duration));
            Vector3 start = Vector3.zero;
            Vector3[] points = new Vector3[n + 1];
            Tweener tween = DOTween.Add(new Tweener(t, duration, () =>
            {
                start = t.localPosition;
                float angle = Random.Range(0f, 360f);
                for (int i = 1; i < n; i++)
                {
                    angle += 180 + Random.Range(-randomness, randomness);
                    float radius = strength * (fadeOut ? (n - i) / (float)n : 1);
                    points[i] = new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad)) * radius;
                }
            }, p =>
            {
                int i = Math.Min((int)(p * n), n - 1);
                t.localPosition = start + EaseManager.Lerp(points[i], points[i + 1], p * n - i);
            }));
            tween.ease = Ease.Linear;
            return tween;
        }

        // Oscillates the local scale vibrato times towards start + punch, going back past the start by elasticity, dying out.
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            Vector3 start = Vector3.zero;
            Tweener tween = DOTween.Add(new Tweener(t, duration, () => start = t.localScale, p =>
            {
                float s = (float)Math.Sin(p * Math.PI * 2 * vibrato);
                t.localScale = start + punch * ((s < 0 ? s * elasticity : s) * (1 - p));
            }));
            tween.ease = Ease.Linear;
            return tween;
        }

        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration)
        {
            return To(g, () => g.alpha, a => g.alpha = a, endValue, duration, EaseManager.Lerp);
        }

        public static Tweener DOFade(this AudioSource s, float endValue, float duration)
        {
            return To(s, () => s.volume, v => s.volume = v, endValue, duration, EaseManager.Lerp);
        }

        public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration) { return Fade(r, () => r.color, c => r.color = c, endValue, duration); }

        public static Tweener DOFade(this Image i, float endValue, float duration) { return Fade(i, () => i.color, c => i.color = c, endValue, duration); }

        public static Tweener DOFade(this Text t, float endValue, float duration) { return Fade(t, () => t.color, c => t.color = c, endValue, duration); }

        public static Tweener DOFade(this TMP_Text t, float endValue, float duration) { return Fade(t, () => t.color, c => t.color = c, endValue, duration); }

        public static Tweener DOColor(this SpriteRenderer r, Color endValue, float duration)
        {
            return To(r, () => r.color, c => r.color = c, endValue, duration, EaseManager.Lerp);
        }

        public static Tweener DOColor(this Image i, Color endValue, float duration)
        {
            return To(i, () => i.color, c => i.color = c, endValue, duration, EaseManager.Lerp);
        }

        public static Tweener DOColor(this Text t, Color endValue, float duration)
        {
            return To(t, () => t.color, c => t.color = c, endValue, duration, EaseManager.Lerp);
        }

        public static Tweener DOColor(this LineRenderer l, Color2 startValue, Color2 endValue, float duration)
        {
            return To(l, () => startValue, c => { l.startColor = c.ca; l.endColor = c.cb; }, endValue, duration,
                (a, b, p) => new Color2(EaseManager.Lerp(a.ca, b.ca, p), EaseManager.Lerp(a.cb, b.cb, p)));
        }

        public static Tweener DOFillAmount(this Image i, float endValue, float duration)
        {
            return To(i, () => i.fillAmount, f => i.fillAmount = f, endValue, duration, EaseManager.Lerp);
        }

        // The end text's characters replace the start text's from the left as the tween goes on.
        public static Tweener DOText(this Text t, string endValue, float duration)
        {
            return To(t, () => t.text ?? "", s => t.text = s, endValue, duration, (a, b, p) =>
            {
                int n = p >= 1 ? b.Length : (int)(b.Length * p);
                return p >= 1 ? b : b.Substring(0, n) + (a.Length > n ? a.Substring(n) : "");
            });
        }

        /// <summary>
        /// Returns nothing and takes no complete flag, unlike DOTween's DOKill, which returns the
        /// number of tweens killed and can complete them first.
        /// </summary>
        public static void DOKill(this Component target) { DOTween.Kill(target); }

        public static void DORestart(this Component target) { DOTween.Restart(target); }

        public static void DOPause(this Component target) { DOTween.Pause(target); }
    }
}
