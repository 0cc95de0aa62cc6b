// Stand-in for DOTween: tweens of a float or a transform's local position that advance on the
// engine's frames, run by a hidden behaviour. Only the members that the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {

    public enum Ease { OutQuad, InBack }

    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public class Tween {
        static List<Tween> running = new List<Tween>();
        static GameObject runner;

        float duration, delay, elapsed;
        Ease ease = Ease.OutQuad;
        Func<Action<float>> begin;
        Action<float> apply;
        Action onComplete;

        /// <summary>begin reads the start values when the tween starts, after its delay.</summary>
        internal static Tween Run(float duration, Func<Action<float>> begin) {
            if (runner == null) {
                runner = new GameObject("DOTween");
                runner.AddComponent<Runner>();
            }
            var tween = new Tween { duration = duration, begin = begin };
            running.Add(tween);
            return tween;
        }

        public Tween SetEase(Ease ease) { this.ease = ease; return this; }
        public Tween SetDelay(float delay) { this.delay = delay; return this; }
        public Tween OnComplete(Action action) { onComplete = action; return this; }
        /// <summary>
        /// Unlike DOTween's Kill, this takes no complete flag, so killing never jumps to the end or
        /// runs OnComplete.
        /// </summary>
        public void Kill() { running.Remove(this); }

        void Advance(float dt) {
            elapsed += dt;
            if (elapsed < delay) return;
            if (apply == null) apply = begin();
            var k = duration <= 0 ? 1 : Mathf.Clamp01((elapsed - delay) / duration);
            const float c1 = 1.70158f;
            apply(ease == Ease.InBack ? (c1 + 1) * k * k * k - c1 * k * k : 1 - (1 - k) * (1 - k));
            if (k < 1) return;
            running.Remove(this);
            onComplete?.Invoke();
        }

        class Runner : MonoBehaviour {
            void Update() {
                foreach (var tween in running.ToArray()) {
                    if (running.Contains(tween)) tween.Advance(Time.deltaTime);
                }
            }
        }
    }

    public static class DOTween {
        public static Tween To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) {
            return Tween.Run(duration, () => {
                var from = getter();
                return k => setter(from + (endValue - from) * k);
            });
        }
    }

    public static class ShortcutExtensions {
        public static Tween DOLocalMove(this Transform target, Vector3 endValue, float duration) {
            return Move(target, duration, p => endValue);
        }

        public static Tween DOLocalMoveY(this Transform target, float endValue, float duration) {
            return Move(target, duration, p => new Vector3(p.x, endValue, p.z));
        }

        public static Tween DOLocalMoveZ(this Transform target, float endValue, float duration) {
            return Move(target, duration, p => new Vector3(p.x, p.y, endValue));
        }

        /// <summary>end gives the end position from the start position.</summary>
        static Tween Move(Transform target, float duration, Func<Vector3, Vector3> end) {
            return Tween.Run(duration, () => {
                var from = target.localPosition;
                var to = end(from);
                return k => target.localPosition = Vector3.LerpUnclamped(from, to, k);
            });
        }
    }
}
