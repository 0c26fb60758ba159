// Stand-in for the GoKit tween library: Go.to, GoTweenConfig (scale, colorProp, floatProp),
// GoTween with an on-begin handler, GoTweenChain (appendDelay, append, play) and their base
// AbstractGoTween. Tweens are linear, from the value a property has when the tween begins to
// the end value over the duration, advanced by Time.deltaTime from a component on a hidden
// object made when the first tween plays (made again if it was destroyed, e.g. by a level
// load). Only the members the game's scripts call. The state enum GoTweenState is the game's
// (src/GoEnums.cs).

using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>Starts tweens and keeps the running ones.</summary>
public static class Go
{
    private static readonly List<AbstractGoTween> _tweens = new List<AbstractGoTween>();
    private static GameObject _hostObject;

    /// <summary>Tweens the target's properties named in config over duration seconds, starting now.</summary>
    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        var tween = new GoTween(target, duration, config);
        Play(tween);
        return tween;
    }

    // Begins a tween at once and has it advanced every frame until it completes.
    internal static void Play(AbstractGoTween tween)
    {
        if (_hostObject == null)
        {
            _hostObject = new GameObject("Go (tween host)");
            _hostObject.AddComponent<GoTweenHost>();
        }
        tween.Begin();
        _tweens.Add(tween);
    }

    // Called by the hidden host component once a frame.
    internal static void Step(float deltaTime)
    {
        // A copy, as a handler may start new tweens while these advance.
        foreach (var tween in _tweens.ToArray())
        {
            if (tween.state == GoTweenState.Running)
            {
                tween.Advance(deltaTime);
            }
        }
        _tweens.RemoveAll(t => t.state != GoTweenState.Running);
    }
}

/// <summary>The component on the hidden object that advances the running tweens.</summary>
internal sealed class GoTweenHost : MonoBehaviour
{
    private void Update()
    {
        Go.Step(Time.deltaTime);
    }
}

/// <summary>The properties a tween changes and their end values. One config may serve many tweens.</summary>
public class GoTweenConfig
{
    // Each reads the start value from a target and returns what sets the value at progress t (0..1).
    internal readonly List<Func<object, Action<float>>> Properties = new List<Func<object, Action<float>>>();

    /// <summary>Tweens the target transform's localScale to endValue.</summary>
    public GoTweenConfig scale(Vector3 endValue)
    {
        Properties.Add(target =>
        {
            Transform transform = ((Component)target).transform;
            Vector3 start = transform.localScale;
            return t => transform.localScale = Vector3.Lerp(start, endValue, t);
        });
        return this;
    }

    /// <summary>Tweens the target's Color property or field of this name to endValue.</summary>
    public GoTweenConfig colorProp(string propertyName, Color endValue)
    {
        return memberProp(propertyName, endValue, Color.Lerp);
    }

    /// <summary>Tweens the target's float property or field of this name to endValue.</summary>
    public GoTweenConfig floatProp(string propertyName, float endValue)
    {
        return memberProp(propertyName, endValue, Mathf.Lerp);
    }

    private GoTweenConfig memberProp<T>(string name, T endValue, Func<T, T, float, T> lerp)
    {
        Properties.Add(target =>
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            PropertyInfo property = target.GetType().GetProperty(name, flags);
            FieldInfo field = target.GetType().GetField(name, flags);
            T start = (T)(property != null ? property.GetValue(target, null) : field.GetValue(target));
            return t =>
            {
                if (property != null)
                {
                    property.SetValue(target, lerp(start, endValue, t), null);
                }
                else
                {
                    field.SetValue(target, lerp(start, endValue, t));
                }
            };
        });
        return this;
    }
}

/// <summary>Base of tweens and chains.</summary>
public abstract class AbstractGoTween
{
    /// <summary>Paused until it begins, Running while it plays, then Complete (or Destroyed when its target goes).</summary>
    public GoTweenState state { get; protected set; } = GoTweenState.Paused;

    // Starts the tween: called once, when it is played or when its chain reaches it.
    internal virtual void Begin()
    {
        state = GoTweenState.Running;
    }

    // Advances a running tween by deltaTime seconds. Returns the time left over past its end
    // once it is no longer running (0 or more), or -1 while it still runs.
    internal abstract float Advance(float deltaTime);
}

/// <summary>A tween of one target's properties.</summary>
public class GoTween : AbstractGoTween
{
    private readonly object _target;
    private readonly float _duration;
    private readonly GoTweenConfig _config;
    private Action<AbstractGoTween> _onBegin;
    private readonly List<Action<float>> _appliers = new List<Action<float>>();
    private float _elapsed;

    public GoTween(object target, float duration, GoTweenConfig config)
    {
        _target = target;
        _duration = duration;
        _config = config;
    }

    /// <summary>Runs handler when the tween begins, before its first step.</summary>
    public GoTween setOnBeginHandler(Action<AbstractGoTween> handler)
    {
        _onBegin = handler;
        return this;
    }

    internal override void Begin()
    {
        base.Begin();
        if (TargetIsGone())
        {
            state = GoTweenState.Destroyed;
            return;
        }
        if (_onBegin != null)
        {
            _onBegin(this);
        }
        // Start values are read after the handler, so a value the handler sets is the start.
        foreach (var property in _config.Properties)
        {
            _appliers.Add(property(_target));
        }
    }

    internal override float Advance(float deltaTime)
    {
        if (TargetIsGone())
        {
            state = GoTweenState.Destroyed;
            return deltaTime;
        }
        _elapsed += deltaTime;
        float t = _duration > 0f ? _elapsed / _duration : 1f;
        foreach (var apply in _appliers)
        {
            apply(t);
        }
        if (_elapsed >= _duration)
        {
            state = GoTweenState.Complete;
            return _elapsed - _duration;
        }
        return -1f;
    }

    private bool TargetIsGone()
    {
        var unityObject = _target as UnityEngine.Object;
        return _target == null || (unityObject != null && unityObject == null);
    }
}

/// <summary>Delays and tweens played one after another.</summary>
public class GoTweenChain : AbstractGoTween
{
    private readonly List<AbstractGoTween> _items = new List<AbstractGoTween>();
    private int _index;

    /// <summary>Adds a wait of this many seconds at the end of the chain.</summary>
    public GoTweenChain appendDelay(float delay)
    {
        _items.Add(new GoDelay(delay));
        return this;
    }

    /// <summary>Adds a tween at the end of the chain; it begins when the chain reaches it.</summary>
    public GoTweenChain append(AbstractGoTween tween)
    {
        _items.Add(tween);
        return this;
    }

    /// <summary>Starts the chain now.</summary>
    public void play()
    {
        Go.Play(this);
    }

    internal override void Begin()
    {
        base.Begin();
        if (_items.Count > 0)
        {
            _items[0].Begin();
        }
    }

    internal override float Advance(float deltaTime)
    {
        float left = deltaTime;
        while (_index < _items.Count)
        {
            var item = _items[_index];
            if (item.state == GoTweenState.Paused)
            {
                item.Begin();
            }
            float over = item.state == GoTweenState.Running ? item.Advance(left) : left;
            if (over < 0f)
            {
                return -1f;
            }
            // The time past this item's end goes to the next one, so the chain keeps time.
            left = over;
            _index++;
        }
        state = GoTweenState.Complete;
        return left;
    }
}

/// <summary>A wait inside a chain.</summary>
internal sealed class GoDelay : AbstractGoTween
{
    private readonly float _delay;
    private float _elapsed;

    public GoDelay(float delay)
    {
        _delay = delay;
    }

    internal override float Advance(float deltaTime)
    {
        _elapsed += deltaTime;
        if (_elapsed >= _delay)
        {
            state = GoTweenState.Complete;
            return _elapsed - _delay;
        }
        return -1f;
    }
}
