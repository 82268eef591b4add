// Stand-in for the LeanTween tweening library (not its code), written from the game's callers:
// moveX/moveY of a RectTransform's anchored position, move of a GameObject's position and
// rotateAround of a GameObject about an axis, each going linearly from the value at its start to
// the end value over its time with the game clock, after an optional delay, repeated as asked
// (-1: forever). Tweens are stepped once per frame by a behaviour on a DontDestroyOnLoad
// GameObject; a tween whose object is destroyed is dropped. Cleared on EngineHost.Resetting.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LeanTween
{
    private static readonly List<LTDescr> _tweens = new List<LTDescr>();
    private static LeanTweenRunner _runner;

    static LeanTween()
    {
        EngineHost.Resetting += () => _tweens.Clear();
    }

    public static LTDescr moveX(RectTransform rectTrans, float to, float time)
    {
        return Add(new LTDescr(rectTrans, time,
            () => new Vector3(rectTrans.anchoredPosition.x, 0f, 0f),
            (from, t) => rectTrans.anchoredPosition = new Vector2(Mathf.LerpUnclamped(from.x, to, t), rectTrans.anchoredPosition.y)));
    }

    public static LTDescr moveY(RectTransform rectTrans, float to, float time)
    {
        return Add(new LTDescr(rectTrans, time,
            () => new Vector3(rectTrans.anchoredPosition.y, 0f, 0f),
            (from, t) => rectTrans.anchoredPosition = new Vector2(rectTrans.anchoredPosition.x, Mathf.LerpUnclamped(from.x, to, t))));
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Transform transform = gameObject.transform;
        return Add(new LTDescr(gameObject, time,
            () => transform.position,
            (from, t) => transform.position = Vector3.LerpUnclamped(from, to, t)));
    }

    // Turns the object by `add` degrees about `axis` (in its own space) over `time`.
    public static LTDescr rotateAround(GameObject gameObject, Vector3 axis, float add, float time)
    {
        Transform transform = gameObject.transform;
        Quaternion start = Quaternion.identity;
        return Add(new LTDescr(gameObject, time,
            () =>
            {
                start = transform.localRotation;
                return Vector3.zero;
            },
            (from, t) => transform.localRotation = start * Quaternion.AngleAxis(add * t, axis)));
    }

    private static LTDescr Add(LTDescr tween)
    {
        if (_runner == null)
        {
            var host = new GameObject("LeanTween");
            UnityEngine.Object.DontDestroyOnLoad(host);
            _runner = host.AddComponent<LeanTweenRunner>();
        }
        _tweens.Add(tween);
        return tween;
    }

    internal static void StepAll(float deltaTime)
    {
        foreach (LTDescr tween in _tweens.ToArray())
        {
            if (!tween.Step(deltaTime))
            {
                _tweens.Remove(tween);
            }
        }
    }
}

public class LTDescr
{
    private readonly UnityEngine.Object _target;
    private readonly float _time;
    private readonly Func<Vector3> _begin;
    private readonly Action<Vector3, float> _apply;
    private float _delay;
    private int _repeat = 1;
    private bool _started;
    private Vector3 _from;
    private float _passed;

    internal LTDescr(UnityEngine.Object target, float time, Func<Vector3> begin, Action<Vector3, float> apply)
    {
        _target = target;
        _time = time;
        _begin = begin;
        _apply = apply;
    }

    public LTDescr setDelay(float delay)
    {
        _delay = delay;
        return this;
    }

    // The number of runs; -1 repeats forever. Each run starts again from the value of the first start.
    public LTDescr setRepeat(int repeat)
    {
        _repeat = repeat;
        return this;
    }

    // Advances the tween; false once it has finished or its object is gone.
    internal bool Step(float deltaTime)
    {
        if (_target == null)
        {
            return false;
        }
        if (_delay > 0f)
        {
            _delay -= deltaTime;
            if (_delay > 0f)
            {
                return true;
            }
            deltaTime = -_delay;
        }
        if (!_started)
        {
            _started = true;
            _from = _begin();
        }
        _passed += deltaTime;
        if (_time <= 0f || _passed >= _time)
        {
            _apply(_from, 1f);
            if (_repeat > 0)
            {
                _repeat--;
            }
            if (_repeat == 0)
            {
                return false;
            }
            _passed = _time > 0f ? _passed % _time : 0f;
            _apply(_from, _time > 0f ? _passed / _time : 1f);
            return true;
        }
        _apply(_from, _passed / _time);
        return true;
    }
}

// Steps every tween once per frame with the game clock.
internal class LeanTweenRunner : MonoBehaviour
{
    private void Update()
    {
        LeanTween.StepAll(Time.deltaTime);
    }
}
