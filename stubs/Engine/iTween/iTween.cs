// Stand-in for iTween (the global tween class): ScaleTo, MoveBy and ValueTo driven by a Hashtable with the keys the
// game uses. As in the real one each tween is an iTween component on its target object that runs in Update: it waits
// while the object is inactive and dies with it. "onupdate"/"oncomplete" name methods called by SendMessage on the
// target object (or on "onupdatetarget"/"oncompletetarget"), with the current value / "oncompleteparams".
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { easeInQuad, easeOutQuad, easeOutExpo, easeInOutQuint, easeInElastic, linear }
    public enum LoopType { none, pingPong }

    string kind;
    Hashtable args;
    float time, delay, elapsed;
    EaseType ease;
    LoopType loopType;
    bool begun, reverse, stopped;
    Vector3 from, to, moved;

    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable(args.Length / 2);
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, "scale", args); }
    public static void MoveBy(GameObject target, Hashtable args) { Launch(target, "move", args); }
    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, "value", args); }

    static void Launch(GameObject target, string kind, Hashtable raw)
    {
        var a = new Hashtable();
        foreach (DictionaryEntry e in raw) a[e.Key.ToString().ToLowerInvariant()] = e.Value;
        // A new scale or move tween replaces the one of the same kind running on the object.
        if (kind != "value")
            foreach (var old in target.GetComponents<iTween>())
                if (old.kind == kind && !old.stopped) { old.stopped = true; Destroy(old); }
        var t = target.AddComponent<iTween>();
        t.kind = kind;
        t.args = a;
        t.time = a.Contains("time") ? Convert.ToSingle(a["time"]) : 1f;
        t.delay = a.Contains("delay") ? Convert.ToSingle(a["delay"]) : 0f;
        var ease = a["easetype"];
        t.ease = ease is EaseType et ? et : ease is string s ? (EaseType)Enum.Parse(typeof(EaseType), s, true) : EaseType.easeOutExpo;
        t.loopType = a["looptype"] is LoopType lt ? lt : LoopType.none;
    }

    float Float(string key) { return args.Contains(key) ? Convert.ToSingle(args[key]) : 0f; }

    void Begin()
    {
        if (kind == "scale") { from = transform.localScale; to = (Vector3)args["scale"]; }
        else if (kind == "move") to = new Vector3(Float("x"), Float("y"), Float("z"));
        else { from = new Vector3(Float("from"), 0f); to = new Vector3(Float("to"), 0f); }
    }

    void Update()
    {
        if (stopped) return;
        float dt = args.Contains("ignoretimescale") && (bool)args["ignoretimescale"] ? Time.unscaledDeltaTime : Time.deltaTime;
        if (delay > 0f) { delay -= dt; if (delay > 0f) return; dt = -delay; }
        if (!begun) { begun = true; Begin(); }
        elapsed += dt;
        float p = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
        Apply(Eased(ease, reverse ? 1f - p : p));
        if (p < 1f) return;
        if (loopType == LoopType.pingPong) { reverse = !reverse; elapsed = 0f; return; }
        stopped = true;
        Call("oncomplete", args["oncompleteparams"]);
        Destroy(this);
    }

    void Apply(float e)
    {
        if (kind == "scale") transform.localScale = Vector3.LerpUnclamped(from, to, e);
        else if (kind == "move") { var now = to * e; transform.position += now - moved; moved = now; }
        else Call("onupdate", Mathf.LerpUnclamped(from.x, to.x, e));
    }

    void Call(string key, object value)
    {
        if (!(args[key] is string method)) return;
        var receiver = args[key + "target"] as GameObject ?? gameObject;
        if (receiver == null) return;
        try { receiver.SendMessage(method, value, SendMessageOptions.DontRequireReceiver); }
        catch (Exception ex) { Debug.LogException(ex); }
    }

    static float Eased(EaseType e, float t)
    {
        switch (e)
        {
            case EaseType.linear: return t;
            case EaseType.easeInQuad: return t * t;
            case EaseType.easeOutQuad: return t * (2f - t);
            case EaseType.easeInOutQuint: return t < 0.5f ? 16f * t * t * t * t * t : 1f - Mathf.Pow(2f - 2f * t, 5f) / 2f;
            case EaseType.easeInElastic:
                if (t <= 0f || t >= 1f) return t;
                return -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1.075f) * 2f * Mathf.PI / 0.3f);
            default: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
        }
    }
}
