// Stand-in for the iTween tween plug-in (outside code that no registry serves): each call adds a tween component to
// the target object, which moves, scales, punches or fades it from its value at the first step to the target over
// the given time, stepping once a frame in Update, then removes itself.

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear
    }

    private enum Kind
    {
        Move,
        MoveLocal,
        Scale,
        Punch,
        Fade
    }

    private static readonly List<iTween> running = new List<iTween>();

    private Kind kind;
    private Vector3 target;
    private float time;
    private float elapsed;
    private bool started;
    private Vector3 start;
    private float startAlpha;

    public static Hashtable Hash(params object[] args)
    {
        var hashtable = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            hashtable[args[i]] = args[i + 1];
        }
        return hashtable;
    }

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        Launch(target, Kind.Move, position, time);
    }

    /// <summary>
    /// Reads "position", "time" and "isLocal"; "easetype" may only be linear here.
    /// </summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        bool isLocal = args.ContainsKey("isLocal") && (bool)args["isLocal"];
        float time = args.ContainsKey("time") ? System.Convert.ToSingle(args["time"]) : 1f;
        Launch(target, isLocal ? Kind.MoveLocal : Kind.Move, (Vector3)args["position"], time);
    }

    public static void MoveToLocal(GameObject target, Vector3 position, float time)
    {
        Launch(target, Kind.MoveLocal, position, time);
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        Launch(target, Kind.Scale, scale, time);
    }

    /// <summary>
    /// Swings the scale out by amount and back to where it was.
    /// </summary>
    public static void PunchScale(GameObject target, Vector3 amount, float time)
    {
        Launch(target, Kind.Punch, amount, time);
    }

    /// <summary>
    /// Fades the alpha of the object's renderers' materials to alpha.
    /// </summary>
    public static void FadeTo(GameObject target, float alpha, float time)
    {
        Launch(target, Kind.Fade, new Vector3(alpha, 0, 0), time);
    }

    /// <summary>
    /// Puts every running tween at its end at once.
    /// </summary>
    public static void Complete()
    {
        foreach (var tween in running.ToArray())
        {
            if (tween != null)
            {
                tween.Step(float.MaxValue);
            }
        }
    }

    private static void Launch(GameObject target, Kind kind, Vector3 value, float time)
    {
        var tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.target = value;
        tween.time = time;
        running.Add(tween);
    }

    private void Update()
    {
        Step(Time.deltaTime);
    }

    private void OnDestroy()
    {
        running.Remove(this);
    }

    private void Step(float deltaTime)
    {
        if (!started)
        {
            started = true;
            start = kind == Kind.Move ? transform.position : kind == Kind.MoveLocal ? transform.localPosition : transform.localScale;
            startAlpha = Alpha();
        }
        elapsed += deltaTime;
        float t = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
        switch (kind)
        {
            case Kind.Move:
                transform.position = Vector3.Lerp(start, target, t);
                break;
            case Kind.MoveLocal:
                transform.localPosition = Vector3.Lerp(start, target, t);
                break;
            case Kind.Scale:
                transform.localScale = Vector3.Lerp(start, target, t);
                break;
            case Kind.Punch:
                transform.localScale = start + target * (Mathf.Sin(t * Mathf.PI) * (1f - t));
                break;
            case Kind.Fade:
                SetAlpha(Mathf.Lerp(startAlpha, target.x, t));
                break;
        }
        if (t >= 1f)
        {
            running.Remove(this);
            Destroy(this);
        }
    }

    private float Alpha()
    {
        foreach (var renderer in GetComponentsInChildren<Renderer>())
        {
            if (renderer.material != null)
            {
                return renderer.material.color.a;
            }
        }
        return 1f;
    }

    private void SetAlpha(float alpha)
    {
        foreach (var renderer in GetComponentsInChildren<Renderer>())
        {
            if (renderer.material != null)
            {
                Color color = renderer.material.color;
                color.a = alpha;
                renderer.material.color = color;
            }
        }
    }
}
