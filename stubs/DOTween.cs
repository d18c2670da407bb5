// A small working replacement for the DOTween tween library: sequences of intervals, callbacks and
// tweens, a float, fill and camera-shake tween, played by ids. Tweens advance by Time.deltaTime each
// frame through a driver that lives in the level and takes every tween with it when unloaded.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum AutoPlay
    {
        None,
        All
    }

    public enum ShakeRandomnessMode
    {
        Full,
        Harmonic
    }

    public delegate void TweenCallback();

    public static class DOTween
    {
        public static AutoPlay defaultAutoPlay = AutoPlay.All;

        private static readonly List<Tween> _tweens = new List<Tween>();
        private static TweenDriver _driver;

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        public static void Pause(object id)
        {
            _tweens.FindAll(t => Equals(t.id, id)).ForEach(t => t.playing = false);
        }

        /// <summary>
        /// Plays every tween with this id again from its start.
        /// </summary>
        public static void Restart(object id)
        {
            _tweens.FindAll(t => Equals(t.id, id)).ForEach(t =>
            {
                t.Rewind();
                t.playing = true;
            });
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            if (_driver == null)
            {
                _driver = new GameObject("[DOTween]").AddComponent<TweenDriver>();
            }
            tween.playing = defaultAutoPlay != AutoPlay.None;
            _tweens.Add(tween);
            return tween;
        }

        internal static void Remove(Tween tween)
        {
            _tweens.Remove(tween);
        }

        internal static void Tick(float deltaTime)
        {
            foreach (Tween tween in _tweens.ToArray())
            {
                if (tween.playing && tween.Advance(deltaTime))
                {
                    tween.playing = false;
                    if (tween.autoKill)
                    {
                        _tweens.Remove(tween);
                    }
                }
            }
        }

        internal static void Clear()
        {
            _tweens.Clear();
            _driver = null;
        }
    }

    internal class TweenDriver : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Tick(Time.deltaTime);
        }

        private void OnDestroy()
        {
            DOTween.Clear();
        }
    }

    public abstract class Tween
    {
        internal object id;
        internal bool autoKill = true;
        internal bool playing;
        internal float duration;
        internal float elapsed;

        internal void Rewind()
        {
            elapsed = 0f;
            Reset();
        }

        /// <summary>
        /// Moves play on by deltaTime; true once the end is reached.
        /// </summary>
        internal bool Advance(float deltaTime)
        {
            elapsed = Math.Min(elapsed + deltaTime, duration);
            Goto(elapsed);
            return elapsed >= duration;
        }

        internal abstract void Reset();

        internal abstract void Goto(float time);
    }

    /// <summary>
    /// Takes its start value when play first reaches it, then goes to the end value over its
    /// duration.
    /// </summary>
    public class Tweener : Tween
    {
        private readonly Func<Action<float>> _begin;
        private Action<float> _apply;

        internal Tweener(float duration, Func<Action<float>> begin)
        {
            this.duration = duration;
            _begin = begin;
        }

        internal override void Reset()
        {
            _apply = null;
        }

        internal override void Goto(float time)
        {
            _apply ??= _begin();
            _apply(duration > 0f ? Math.Min(time / duration, 1f) : 1f);
        }
    }

    /// <summary>
    /// A timeline: intervals take time, a callback fires once when play passes it, an appended tween
    /// runs in its slot.
    /// </summary>
    public class Sequence : Tween
    {
        private readonly List<(float start, Tween tween, TweenCallback callback)> _items = new List<(float, Tween, TweenCallback)>();
        private int _next;

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence PrependInterval(float interval)
        {
            for (int i = 0; i < _items.Count; i++)
            {
                _items[i] = (_items[i].start + interval, _items[i].tween, _items[i].callback);
            }
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            _items.Add((duration, null, callback));
            return this;
        }

        public Sequence Append(Tween tween)
        {
            DOTween.Remove(tween);
            _items.Add((duration, tween, null));
            duration += tween.duration;
            return this;
        }

        internal override void Reset()
        {
            _next = 0;
            _items.ForEach(item => item.tween?.Rewind());
        }

        internal override void Goto(float time)
        {
            while (_next < _items.Count && _items[_next].start <= time)
            {
                (float start, Tween tween, TweenCallback callback) = _items[_next];
                if (tween == null)
                {
                    callback();
                }
                else if (!tween.Advance(time - start - tween.elapsed))
                {
                    return;
                }
                _next++;
            }
        }
    }

    public static class TweenExtensions
    {
        public static T SetAutoKill<T>(this T tween, bool autoKillOnCompletion) where T : Tween
        {
            tween.autoKill = autoKillOnCompletion;
            return tween;
        }

        public static T SetId<T>(this T tween, object id) where T : Tween
        {
            tween.id = id;
            return tween;
        }

        public static T Play<T>(this T tween) where T : Tween
        {
            tween.playing = true;
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        private static readonly System.Random _random = new System.Random();

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
        {
            return DOTween.Add(new Tweener(duration, () =>
            {
                float from = target.GetFloat(property);
                return t => target.SetFloat(property, from + (endValue - from) * t);
            }));
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return DOTween.Add(new Tweener(duration, () =>
            {
                float from = target.fillAmount;
                return t => target.fillAmount = from + (endValue - from) * t;
            }));
        }

        /// <summary>
        /// Moves the camera by random offsets up to strength on each axis, and ends where it stood
        /// when the shake was made. Vibrato and randomness are not modelled.
        /// </summary>
        public static Tweener DOShakePosition(this Camera target, float duration, float strength, int vibrato, float randomness, bool fadeOut, ShakeRandomnessMode randomnessMode)
        {
            Transform transform = target.transform;
            Vector3 home = transform.localPosition;
            return DOTween.Add(new Tweener(duration, () => t =>
            {
                float reach = t >= 1f ? 0f : strength * (fadeOut ? 1f - t : 1f);
                transform.localPosition = home + new Vector3(Offset(), Offset(), Offset()) * reach;
            }));
        }

        private static float Offset()
        {
            return (float)(_random.NextDouble() * 2.0 - 1.0);
        }
    }
}
