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
        if (tween.state == GoTweenState.Running && _tweens.Contains(tween))
        {
            return;
        }
        EnsureHost();
        tween.Begin();
        if (tween.state == GoTweenState.Running && !_tweens.Contains(tween))
        {
            _tweens.Add(tween);
        }
    }

    // Called by the hidden host component once a frame.
    internal static void Step(float deltaTime)
    {
        if (_tweens.Count == 0)
        {
            return;
        }
        // A handler may start new tweens while these advance; those begin on their own.
        var running = _tweens.ToArray();
        foreach (var tween in running)
        {
            if (tween.state == GoTweenState.Running)
            {
                tween.Advance(deltaTime);
            }
        }
        _tweens.RemoveAll(t => t.state != GoTweenState.Running);
    }

    private static void EnsureHost()
    {
        if (_hostObject == null)
        {
            _hostObject = new GameObject("Go (tween host)");
            _hostObject.AddComponent<GoTweenHost>();
        }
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
    internal readonly List<GoTweenProperty> Properties = new List<GoTweenProperty>();

    /// <summary>Tweens the target transform's localScale to endValue.</summary>
    public GoTweenConfig scale(Vector3 endValue)
    {
        Properties.Add(new GoScaleProperty(endValue));
        return this;
    }

    /// <summary>Tweens the target's Color property or field of this name to endValue.</summary>
    public GoTweenConfig colorProp(string propertyName, Color endValue)
    {
        Properties.Add(new GoColorProperty(propertyName, endValue));
        return this;
    }

    /// <summary>Tweens the target's float property or field of this name to endValue.</summary>
    public GoTweenConfig floatProp(string propertyName, float endValue)
    {
        Properties.Add(new GoFloatProperty(propertyName, endValue));
        return this;
    }
}

/// <summary>Base of tweens and chains.</summary>
public abstract class AbstractGoTween
{
    private GoTweenState _state = GoTweenState.Paused;

    /// <summary>Paused until it begins, Running while it plays, then Complete (or Destroyed when its target goes).</summary>
    public GoTweenState state
    {
        get { return _state; }
        protected set { _state = value; }
    }

    /// <summary>Length in seconds.</summary>
    public abstract float duration { get; }

    /// <summary>Whether Begin has run.</summary>
    internal bool HasBegun { get; private set; }

    // Starts the tween: called once, when it is played or when its chain reaches it.
    internal void Begin()
    {
        HasBegun = true;
        state = GoTweenState.Running;
        OnBegin();
    }

    protected abstract void OnBegin();

    // Advances a running tween by deltaTime seconds. Returns the time left over past its end
    // once it is no longer running (0 or more), or -1 while it still runs.
    internal abstract float Advance(float deltaTime);
}

/// <summary>A tween of one target's properties.</summary>
public class GoTween : AbstractGoTween
{
    private readonly object _target;
    private readonly float _duration;
    private readonly GoTweenProperty[] _properties;
    private Action<AbstractGoTween> _onBegin;
    private readonly List<Action<float>> _appliers = new List<Action<float>>();
    private float _elapsed;

    public GoTween(object target, float duration, GoTweenConfig config)
    {
        _target = target;
        _duration = duration;
        _properties = config != null ? config.Properties.ToArray() : new GoTweenProperty[0];
    }

    public override float duration
    {
        get { return _duration; }
    }

    /// <summary>Runs handler when the tween begins, before its first step.</summary>
    public GoTween setOnBeginHandler(Action<AbstractGoTween> handler)
    {
        _onBegin = handler;
        return this;
    }

    protected override void OnBegin()
    {
        _elapsed = 0f;
        _appliers.Clear();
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
        foreach (var property in _properties)
        {
            var apply = property.Prepare(_target);
            if (apply != null)
            {
                _appliers.Add(apply);
            }
        }
    }

    internal override float Advance(float deltaTime)
    {
        if (state != GoTweenState.Running)
        {
            return System.Math.Max(0f, deltaTime);
        }
        if (TargetIsGone())
        {
            state = GoTweenState.Destroyed;
            return System.Math.Max(0f, deltaTime);
        }

        _elapsed += deltaTime;
        float t = _duration > 0f ? _elapsed / _duration : 1f;
        if (t > 1f)
        {
            t = 1f;
        }
        else if (t < 0f)
        {
            t = 0f;
        }
        foreach (var apply in _appliers)
        {
            apply(t);
        }

        if (_elapsed >= _duration)
        {
            state = GoTweenState.Complete;
            return System.Math.Max(0f, _elapsed - System.Math.Max(0f, _duration));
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

    public override float duration
    {
        get
        {
            float total = 0f;
            foreach (var item in _items)
            {
                total += item.duration;
            }
            return total;
        }
    }

    /// <summary>Adds a wait of this many seconds at the end of the chain.</summary>
    public GoTweenChain appendDelay(float delay)
    {
        _items.Add(new GoDelay(delay));
        return this;
    }

    /// <summary>Adds a tween at the end of the chain; it begins when the chain reaches it.</summary>
    public GoTweenChain append(AbstractGoTween tween)
    {
        if (tween != null)
        {
            _items.Add(tween);
        }
        return this;
    }

    /// <summary>Starts the chain now.</summary>
    public void play()
    {
        Go.Play(this);
    }

    protected override void OnBegin()
    {
        _index = 0;
        if (_items.Count > 0)
        {
            _items[0].Begin();
        }
    }

    internal override float Advance(float deltaTime)
    {
        if (state != GoTweenState.Running)
        {
            return System.Math.Max(0f, deltaTime);
        }
        float left = deltaTime;
        while (_index < _items.Count)
        {
            var item = _items[_index];
            if (!item.HasBegun)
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
        return System.Math.Max(0f, left);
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

    public override float duration
    {
        get { return _delay; }
    }

    protected override void OnBegin()
    {
        _elapsed = 0f;
    }

    internal override float Advance(float deltaTime)
    {
        if (state != GoTweenState.Running)
        {
            return System.Math.Max(0f, deltaTime);
        }
        _elapsed += deltaTime;
        if (_elapsed >= _delay)
        {
            state = GoTweenState.Complete;
            return System.Math.Max(0f, _elapsed - System.Math.Max(0f, _delay));
        }
        return -1f;
    }
}

/// <summary>One property of a config: its end value and how to reach it on a target.</summary>
internal abstract class GoTweenProperty
{
    // Reads the start value from target and returns what sets the value at progress t (0..1),
    // or null when target has no such property.
    internal abstract Action<float> Prepare(object target);
}

internal sealed class GoScaleProperty : GoTweenProperty
{
    private readonly Vector3 _end;

    internal GoScaleProperty(Vector3 end)
    {
        _end = end;
    }

    internal override Action<float> Prepare(object target)
    {
        Transform transform = null;
        if (target is Transform)
        {
            transform = (Transform)target;
        }
        else if (target is Component)
        {
            transform = ((Component)target).transform;
        }
        else if (target is GameObject)
        {
            transform = ((GameObject)target).transform;
        }
        if (transform == null)
        {
            Debug.LogError("GoTweenConfig.scale: the tween target has no transform: " + target);
            return null;
        }

        Vector3 start = transform.localScale;
        Vector3 end = _end;
        return t =>
        {
            if (transform == null)
            {
                return;
            }
            transform.localScale = new Vector3(
                start.x + (end.x - start.x) * t,
                start.y + (end.y - start.y) * t,
                start.z + (end.z - start.z) * t);
        };
    }
}

internal sealed class GoColorProperty : GoTweenProperty
{
    private readonly string _name;
    private readonly Color _end;

    internal GoColorProperty(string name, Color end)
    {
        _name = name;
        _end = end;
    }

    internal override Action<float> Prepare(object target)
    {
        var member = GoMemberAccess.Find(target, _name, typeof(Color), "colorProp");
        if (member == null)
        {
            return null;
        }
        Color start = (Color)member.Get(target);
        Color end = _end;
        return t => member.Set(target, new Color(
            start.r + (end.r - start.r) * t,
            start.g + (end.g - start.g) * t,
            start.b + (end.b - start.b) * t,
            start.a + (end.a - start.a) * t));
    }
}

internal sealed class GoFloatProperty : GoTweenProperty
{
    private readonly string _name;
    private readonly float _end;

    internal GoFloatProperty(string name, float end)
    {
        _name = name;
        _end = end;
    }

    internal override Action<float> Prepare(object target)
    {
        var member = GoMemberAccess.Find(target, _name, typeof(float), "floatProp");
        if (member == null)
        {
            return null;
        }
        float start = (float)member.Get(target);
        float end = _end;
        return t => member.Set(target, start + (end - start) * t);
    }
}

/// <summary>A readable and writable property or field of some type, found by name at any access level.</summary>
internal sealed class GoMemberAccess
{
    private readonly PropertyInfo _property;
    private readonly FieldInfo _field;

    private GoMemberAccess(PropertyInfo property, FieldInfo field)
    {
        _property = property;
        _field = field;
    }

    internal object Get(object target)
    {
        return _property != null ? _property.GetValue(target, null) : _field.GetValue(target);
    }

    internal void Set(object target, object value)
    {
        var unityObject = target as UnityEngine.Object;
        if (unityObject != null && unityObject == null)
        {
            return;
        }
        if (_property != null)
        {
            _property.SetValue(target, value, null);
        }
        else
        {
            _field.SetValue(target, value);
        }
    }

    // Looks through the target's type and its base types; logs an error and gives null when
    // there is no readable and writable member of that name and type.
    internal static GoMemberAccess Find(object target, string name, Type valueType, string caller)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        if (target != null && !string.IsNullOrEmpty(name))
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var property = type.GetProperty(name, flags);
                if (property != null && property.PropertyType == valueType && property.CanRead && property.CanWrite
                    && property.GetIndexParameters().Length == 0)
                {
                    return new GoMemberAccess(property, null);
                }
                var field = type.GetField(name, flags);
                if (field != null && field.FieldType == valueType && !field.IsInitOnly)
                {
                    return new GoMemberAccess(null, field);
                }
            }
        }
        Debug.LogError("GoTweenConfig." + caller + ": " + (target == null ? "null" : target.GetType().Name)
            + " has no " + valueType.Name + " property or field named \"" + name + "\"");
        return null;
    }
}
