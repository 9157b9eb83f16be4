// Stand-in for GoKit's Transform extensions (outside code that no registry serves): each call
// starts a tween of the Transform on Go and returns it, so the caller can set its easeType.

using UnityEngine;

public static class GoKitTweenExtensions
{
    /// <summary>
    /// Moves the world position to endValue over duration seconds.
    /// </summary>
    public static GoTween positionTo(this Transform self, float duration, Vector3 endValue)
    {
        return Start(new GoTween(self, GoTween.Property.Position, duration, endValue));
    }

    /// <summary>
    /// Scales the local scale to endValue over duration seconds.
    /// </summary>
    public static GoTween scaleTo(this Transform self, float duration, Vector3 endValue)
    {
        return Start(new GoTween(self, GoTween.Property.Scale, duration, endValue));
    }

    private static GoTween Start(GoTween tween)
    {
        Go.instance.AddTween(tween);
        return tween;
    }
}
