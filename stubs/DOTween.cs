// A small working replacement for the DOTween tween library: sequences, float, fill and camera-shake
// tweens, played by id. A driver in the level advances them each frame and takes them when unloaded.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening;

public enum AutoPlay { None, All }

public enum ShakeRandomnessMode { Full, Harmonic }

public delegate void TweenCallback();

public static class DOTween
{
    public static AutoPlay defaultAutoPlay = AutoPlay.All;

    private static readonly List<Tween> _tweens = new List<Tween>();
    private static TweenDriver _driver;

    public static Sequence Sequence() => Add(new Sequence());

    public static void Pause(object id) => _tweens.FindAll(t => Equals(t.id, id)).ForEach(t => t.playing = false);

    /// <summary>
    /// Plays every tween with this id again from its start.
    /// </summary>
    public static void Restart(object id) => _tweens.FindAll(t => Equals(t.id, id)).ForEach(t => t.Restart());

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

    internal static void Remove(Tween tween) => _tweens.Remove(tween);

    internal static void Tick(float deltaTime)
    {
        foreach (Tween tween in _tweens.FindAll(t => t.playing))
        {
            if (tween.Advance(deltaTime))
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
    private void Update() => DOTween.Tick(Time.deltaTime);

    private void OnDestroy() => DOTween.Clear();
}

public abstract class Tween
{
    internal object id;
    internal bool autoKill = true, playing;
    internal float duration, elapsed;

    internal virtual void Rewind() => elapsed = 0f;

    /// <summary>
    /// Moves play on by deltaTime; true once the end is reached.
    /// </summary>
    internal bool Advance(float deltaTime)
    {
        elapsed = Math.Min(elapsed + deltaTime, duration);
        Goto(elapsed);
        return elapsed >= duration;
    }

    internal abstract void Goto(float time);
}

/// <summary>
/// Asks for its apply step when play first reaches it, then applies 0 to 1 over its duration.
/// </summary>
public class Tweener : Tween
{
    private readonly Func<Action<float>> _begin;
    private Action<float> _apply;

    internal Tweener(float duration, Func<Action<float>> begin) => (this.duration, _begin) = (duration, begin);

    internal override void Rewind()
    {
        base.Rewind();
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
    private readonly List<Item> _items = new List<Item>();
    private int _next;

    public Sequence AppendInterval(float interval)
    {
        duration += interval;
        return this;
    }

    public Sequence PrependInterval(float interval)
    {
        _items.ForEach(item => item.start += interval);
        return AppendInterval(interval);
    }

    public Sequence AppendCallback(TweenCallback callback)
    {
        _items.Add(new Item { start = duration, callback = callback });
        return this;
    }

    public Sequence Append(Tween tween)
    {
        DOTween.Remove(tween);
        _items.Add(new Item { start = duration, tween = tween });
        return AppendInterval(tween.duration);
    }

    internal override void Rewind()
    {
        base.Rewind();
        _next = 0;
        _items.ForEach(item => item.tween?.Rewind());
    }

    internal override void Goto(float time)
    {
        while (_next < _items.Count && _items[_next].start <= time)
        {
            Item item = _items[_next];
            if (item.tween == null)
            {
                item.callback();
            }
            else if (!item.tween.Advance(time - item.start - item.tween.elapsed))
            {
                return;
            }
            _next++;
        }
    }

    private class Item
    {
        public float start;
        public Tween tween;
        public TweenCallback callback;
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

    /// <summary>
    /// Plays this tween again from its start.
    /// </summary>
    public static void Restart(this Tween tween)
    {
        tween.Rewind();
        tween.playing = true;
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
        return To(() => target.GetFloat(property), value => target.SetFloat(property, value), endValue, duration);
    }

    public static Tweener DOFillAmount(this Image target, float endValue, float duration)
    {
        return To(() => target.fillAmount, value => target.fillAmount = value, endValue, duration);
    }

    /// <summary>
    /// Goes linearly from the value at the moment play reaches the tween to endValue.
    /// </summary>
    private static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
    {
        return DOTween.Add(new Tweener(duration, () =>
        {
            float from = getter();
            return t => setter(from + (endValue - from) * t);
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
