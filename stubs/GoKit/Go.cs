// Stand-in for the GoKit tween plugin (Go, GoTween, GoTweenConfig): tweens a target's properties by
// name over the engine stand-in's frames with an ease curve, then calls onComplete.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Only three curves exist here; GoKit's GoEaseType also has the sine, cubic, elastic, bounce and
/// other families.
/// </summary>
public enum GoEaseType
{
    Linear, QuadInOut, Punch
}

public enum GoTweenState
{
    Running, Paused, Complete, Destroyed
}

public abstract class AbstractGoTween
{
    public GoTweenState state { get; protected set; }
}

public class GoTween : AbstractGoTween
{
    private readonly object target;
    private readonly float duration;
    private readonly GoTweenConfig config;
    private float elapsed;

    internal GoTween(object target, float duration, GoTweenConfig config)
    {
        this.target = target;
        this.duration = duration;
        this.config = config;
        foreach (var p in config.properties) p.Begin(target);
    }

    public void pause() { if (state == GoTweenState.Running) state = GoTweenState.Paused; }

    public void play() { if (state == GoTweenState.Paused) state = GoTweenState.Running; }

    public void destroy() { state = GoTweenState.Destroyed; }

    /// <summary>Jumps to the end and runs onComplete.</summary>
    public void complete()
    {
        if (state == GoTweenState.Complete || state == GoTweenState.Destroyed) return;
        elapsed = duration;
        Apply(1f);
        state = GoTweenState.Complete;
        config.onCompleteAction?.Invoke(this);
    }

    internal void Tick(float dt)
    {
        if (state != GoTweenState.Running) return;
        if (target is UnityEngine.Object o && o == null)
        {
            state = GoTweenState.Destroyed;
            return;
        }
        elapsed += dt;
        if (elapsed >= duration) complete();
        else Apply(elapsed / duration);
    }

    private void Apply(float t)
    {
        float eased = Ease(config.easeType, t);
        foreach (var p in config.properties) p.Apply(target, eased);
        config.onUpdateAction?.Invoke(this);
    }

    private static float Ease(GoEaseType type, float t)
    {
        switch (type)
        {
            case GoEaseType.QuadInOut:
                return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
            case GoEaseType.Punch:
                // Out to the end value and back, swinging less each time, ending where it began.
                return t >= 1f ? 0f : (float)(Math.Sin(t * Math.PI * 3) * (1 - t));
            default:
                return t;
        }
    }
}

/// <summary>
/// Only the property list, ease, onComplete and onUpdate are kept; GoKit's setDelay and
/// setIterations have no counterpart here.
/// </summary>
public class GoTweenConfig
{
    internal readonly List<TweenProperty> properties = new List<TweenProperty>();
    internal GoEaseType easeType = GoEaseType.Linear;
    internal Action<AbstractGoTween> onCompleteAction;
    internal Action<AbstractGoTween> onUpdateAction;

    internal class TweenProperty
    {
        public string name;
        public object end;
        public bool relative;
        public string materialProperty;
        private object start;

        public void Begin(object target)
        {
            start = Get(target);
            if (relative) end = Add(start, end);
        }

        private object Get(object target)
        {
            if (materialProperty != null) return ((Material)target).GetColor(materialProperty);
            var prop = target.GetType().GetProperty(name);
            return prop != null ? prop.GetValue(target) : target.GetType().GetField(name).GetValue(target);
        }

        public void Apply(object target, float t)
        {
            var v = Lerp(start, end, t);
            if (materialProperty != null)
            {
                ((Material)target).SetColor(materialProperty, (Color)v);
                return;
            }
            var prop = target.GetType().GetProperty(name);
            if (prop != null) prop.SetValue(target, v);
            else target.GetType().GetField(name).SetValue(target, v);
        }

        private static object Add(object a, object b)
        {
            switch (a)
            {
                case float f: return f + (float)b;
                case Vector2 v2: return v2 + (Vector2)b;
                case Vector3 v3: return v3 + (Vector3)b;
                case Color c: var d = (Color)b; return new Color(c.r + d.r, c.g + d.g, c.b + d.b, c.a + d.a);
                default: return b;
            }
        }

        private static object Lerp(object a, object b, float t)
        {
            switch (a)
            {
                case float f: return f + ((float)b - f) * t;
                case Vector2 v2: return Vector2.LerpUnclamped(v2, (Vector2)b, t);
                case Vector3 v3: return Vector3.LerpUnclamped(v3, (Vector3)b, t);
                case Quaternion q: return Quaternion.Lerp(q, (Quaternion)b, t);
                case Color c:
                    var e = (Color)b;
                    return new Color(c.r + (e.r - c.r) * t, c.g + (e.g - c.g) * t, c.b + (e.b - c.b) * t, c.a + (e.a - c.a) * t);
                default: return t >= 1f ? b : a;
            }
        }
    }

    private GoTweenConfig Prop(string name, object end, bool relative = false, string materialProperty = null)
    {
        properties.Add(new TweenProperty { name = name, end = end, relative = relative, materialProperty = materialProperty });
        return this;
    }

    public GoTweenConfig floatProp(string name, float end, bool isRelative = false) { return Prop(name, end, isRelative); }
    public GoTweenConfig vector2Prop(string name, Vector2 end, bool isRelative = false) { return Prop(name, end, isRelative); }
    public GoTweenConfig vector3Prop(string name, Vector3 end, bool isRelative = false) { return Prop(name, end, isRelative); }
    public GoTweenConfig colorProp(string name, Color end, bool isRelative = false) { return Prop(name, end, isRelative); }
    public GoTweenConfig localPosition(Vector3 end, bool isRelative = false) { return Prop("localPosition", end, isRelative); }
    public GoTweenConfig position(Vector3 end, bool isRelative = false) { return Prop("position", end, isRelative); }
    public GoTweenConfig localRotation(Quaternion end) { return Prop("localRotation", end); }
    public GoTweenConfig localEulerAngles(Vector3 end, bool isRelative = false) { return Prop("localEulerAngles", end, isRelative); }
    public GoTweenConfig scale(float end, bool isRelative = false) { return Prop("localScale", Vector3.one * end, isRelative); }
    public GoTweenConfig scale(Vector3 end, bool isRelative = false) { return Prop("localScale", end, isRelative); }
    public GoTweenConfig materialColor(Color end, string propertyName = "_Color", bool isRelative = false) { return Prop(null, end, isRelative, propertyName); }
    public GoTweenConfig setEaseType(GoEaseType type) { easeType = type; return this; }
    public GoTweenConfig onComplete(Action<AbstractGoTween> action) { onCompleteAction = action; return this; }
    public GoTweenConfig onUpdate(Action<AbstractGoTween> action) { onUpdateAction = action; return this; }
}

/// <summary>
/// Tweens here advance on the host's frame event, hooked on the first Go.to call, whereas GoKit
/// drives them from its own Go component's Update.
/// </summary>
public static class Go
{
    private static readonly List<GoTween> tweens = new List<GoTween>();
    private static bool hooked;

    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        if (!hooked)
        {
            hooked = true;
            Host.FrameUpdate += Update;
        }
        var tween = new GoTween(target, duration, config);
        tweens.Add(tween);
        return tween;
    }

    private static void Update()
    {
        foreach (var t in tweens.ToList()) t.Tick(Time.deltaTime);
        tweens.RemoveAll(t => t.state == GoTweenState.Complete || t.state == GoTweenState.Destroyed);
    }

    internal static void Reset()
    {
        tweens.Clear();
    }
}
