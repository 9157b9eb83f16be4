// Stand-in for GoKit's GoTween (outside code that no registry serves): moves one property of a
// Transform from its value when the tween starts to a target value over a duration, along its
// ease curve. Go steps it once a frame.

using UnityEngine;

public class GoTween
{
    internal enum Property
    {
        Position,
        Scale
    }

    /// <summary>
    /// May be set after the tween is made: the curve is read on every step.
    /// </summary>
    public GoEaseType easeType = GoEaseType.Linear;

    private readonly Transform target;
    private readonly Property property;
    private readonly float duration;
    private readonly Vector3 endValue;
    private Vector3 startValue;
    private float elapsed;
    private bool started;

    internal GoTween(Transform target, Property property, float duration, Vector3 endValue)
    {
        this.target = target;
        this.property = property;
        this.duration = duration;
        this.endValue = endValue;
    }

    /// <summary>
    /// Advances the tween by deltaTime; returns false once it has reached its end, or when its
    /// target is gone.
    /// </summary>
    internal bool Step(float deltaTime)
    {
        if (target == null)
        {
            return false;
        }
        if (!started)
        {
            startValue = Read();
            started = true;
        }

        elapsed += deltaTime;
        float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
        Write(startValue + (endValue - startValue) * Ease(t));
        return t < 1f;
    }

    private float Ease(float t)
    {
        switch (easeType)
        {
            case GoEaseType.ExpoIn:
                return t == 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
            case GoEaseType.ExpoOut:
                return t == 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            default:
                return t;
        }
    }

    private Vector3 Read()
    {
        return property == Property.Position ? target.position : target.localScale;
    }

    private void Write(Vector3 value)
    {
        if (property == Property.Position)
        {
            target.position = value;
        }
        else
        {
            target.localScale = value;
        }
    }
}
