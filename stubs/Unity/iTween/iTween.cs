// Stands in for the iTween tweening plug-in (global class iTween): ScaleTo and MoveTo run over time in
// the player loop as a component on the target, and when done send the "oncomplete" message named in
// their hash to the target. Keys read: "time" (default 1 s), "delay", "scale", "position", "islocal",
// "easetype" (default easeOutExpo), "looptype" (default none), "oncomplete". A looping tween never
// completes; Stop removes the tween components.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear,
        easeOutExpo,
        easeInBack,
        easeOutBack,
    }

    public enum LoopType
    {
        none,
        loop,
        pingPong,
    }

    private enum Kind { Scale, Move }

    private Kind _kind;
    private Hashtable _args;
    private bool _stopped;
    private bool _started;
    private float _delayLeft;
    private float _time;
    private float _elapsed;
    private bool _backwards;
    private EaseType _ease;
    private LoopType _loop;
    private bool _local;
    private Vector3 _from;
    private Vector3 _to;

    /// <summary>A hash from key, value, key, value, ...</summary>
    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            hash[args[i]] = args[i + 1];
        }
        if (args.Length % 2 != 0)
        {
            Debug.LogError("iTween.Hash: an odd number of arguments; the last key has no value");
        }
        return hash;
    }

    /// <summary>Scales target to args["scale"].</summary>
    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Scale);
    }

    /// <summary>Moves target to args["position"], in local space if args["islocal"] is true.</summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Move);
    }

    public static void Stop(GameObject target)
    {
        Stop(target, false);
    }

    public static void Stop(GameObject target, bool includechildren)
    {
        if (!target)
        {
            return;
        }
        iTween[] tweens = includechildren ? target.GetComponentsInChildren<iTween>(true) : target.GetComponents<iTween>();
        foreach (iTween tween in tweens)
        {
            tween.Halt();
        }
    }

    private static void Launch(GameObject target, Hashtable args, Kind kind)
    {
        if (!target || args == null)
        {
            return;
        }
        // A tween of the same kind replaces the one running on the target, unless it asks for
        // exactly the same, in which case the running one goes on.
        foreach (iTween running in target.GetComponents<iTween>())
        {
            if (running._stopped || running._kind != kind)
            {
                continue;
            }
            if (SameArgs(running._args, args))
            {
                return;
            }
            running.Halt();
        }
        iTween tween = target.AddComponent<iTween>();
        tween.Setup(kind, args);
    }

    private static bool SameArgs(Hashtable a, Hashtable b)
    {
        if (a.Count != b.Count)
        {
            return false;
        }
        foreach (DictionaryEntry e in a)
        {
            if (!b.ContainsKey(e.Key) || !Equals(e.Value, b[e.Key]))
            {
                return false;
            }
        }
        return true;
    }

    private void Setup(Kind kind, Hashtable args)
    {
        _kind = kind;
        _args = new Hashtable(args);
        _time = args["time"] != null ? System.Convert.ToSingle(args["time"]) : 1f;
        _delayLeft = args["delay"] != null ? System.Convert.ToSingle(args["delay"]) : 0f;
        _ease = args["easetype"] is EaseType ease ? ease : EaseType.easeOutExpo;
        _loop = args["looptype"] is LoopType loop ? loop : LoopType.none;
        _local = args["islocal"] is bool local && local;
    }

    private void Halt()
    {
        _stopped = true;
        Destroy(this);
    }

    private void Update()
    {
        if (_stopped || _args == null)
        {
            return;
        }
        if (!_started)
        {
            if (_delayLeft > 0f)
            {
                _delayLeft -= Time.deltaTime;
                return;
            }
            _started = true;
            _from = Current();
            _to = Target();
        }

        _elapsed += Time.deltaTime;
        float t = _time > 0f ? Mathf.Clamp01(_elapsed / _time) : 1f;
        Apply(_backwards ? 1f - t : t);
        if (t < 1f)
        {
            return;
        }

        switch (_loop)
        {
            case LoopType.loop:
                _elapsed = 0f;
                break;
            case LoopType.pingPong:
                _elapsed = 0f;
                _backwards = !_backwards;
                break;
            default:
                Halt();
                string message = _args["oncomplete"] as string;
                if (!string.IsNullOrEmpty(message))
                {
                    gameObject.SendMessage(message);
                }
                break;
        }
    }

    private Vector3 Current()
    {
        if (_kind == Kind.Scale)
        {
            return transform.localScale;
        }
        return _local ? transform.localPosition : transform.position;
    }

    private Vector3 Target()
    {
        object to = _kind == Kind.Scale ? _args["scale"] : _args["position"];
        return to is Vector3 v ? v : Current();
    }

    private void Apply(float t)
    {
        Vector3 value = _from + (_to - _from) * Ease(_ease, t);
        if (_kind == Kind.Scale)
        {
            transform.localScale = value;
        }
        else if (_local)
        {
            transform.localPosition = value;
        }
        else
        {
            transform.position = value;
        }
    }

    /// <summary>Progress along the way for time fraction t (0..1); the "back" eases overshoot.</summary>
    private static float Ease(EaseType ease, float t)
    {
        const float overshoot = 1.70158f;
        switch (ease)
        {
            case EaseType.easeInBack:
                return t * t * ((overshoot + 1f) * t - overshoot);
            case EaseType.easeOutBack:
                t -= 1f;
                return t * t * ((overshoot + 1f) * t + overshoot) + 1f;
            case EaseType.easeOutExpo:
                return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            default:
                return t;
        }
    }
}
