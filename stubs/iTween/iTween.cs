// Stand-in for the iTween plug-in (and its renamed copy NSObbeTorIAP.IAPiTween): MoveTo with the
// Hashtable options the game writes, read case-insensitively; ticks once a frame through
// Engine.OnAnimate; the completion callback is sent by name.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween
{
    public enum EaseType { linear, easeOutSine, easeInOutSine, easeOutExpo, easeInOutExpo }

    private class Tween
    {
        // The first tween, made by the first MoveTo, hooks the tick.
        static Tween() { Engine.OnAnimate += Tick; }

        public GameObject target;
        public bool isLocal;
        public Vector3 from, to;
        public float delay, time, elapsed;
        public EaseType ease;
        public string onComplete;
        public GameObject onCompleteTarget;
        public object onCompleteParams;
        public bool started;
    }

    private static readonly List<Tween> tweens = new List<Tween>();

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Hashtable a = new Hashtable(args, StringComparer.OrdinalIgnoreCase);
        Tween t = new Tween();
        t.target = target;
        t.isLocal = a["islocal"] is bool && (bool)a["islocal"];
        // Without a "position" key this unboxing cast throws, whereas iTween also accepts separate
        // x, y and z keys.
        t.to = a["position"] is Transform ? ((Transform)a["position"]).position : (Vector3)a["position"];
        t.time = a.ContainsKey("time") ? Convert.ToSingle(a["time"]) : 1f;
        t.delay = a.ContainsKey("delay") ? Convert.ToSingle(a["delay"]) : 0f;
        // An ease type given as a string falls back to easeOutExpo here, whereas iTween also
        // parses ease names given as strings.
        t.ease = a["easetype"] is EaseType ? (EaseType)a["easetype"] : EaseType.easeOutExpo;
        t.onComplete = a["oncomplete"] as string;
        t.onCompleteTarget = (a["oncompletetarget"] as GameObject) ?? target;
        t.onCompleteParams = a["oncompleteparams"];
        tweens.Add(t);
    }

    public static void Stop(GameObject target)
    {
        tweens.RemoveAll(t => t.target == target);
    }

    private static void Tick()
    {
        foreach (Tween t in tweens.ToArray())
        {
            if (t.target == null) { tweens.Remove(t); continue; }
            if (t.delay > 0f) { t.delay -= Time.deltaTime; continue; }
            if (!t.started)
            {
                t.started = true;
                t.from = t.isLocal ? t.target.transform.localPosition : t.target.transform.position;
            }
            t.elapsed += Time.deltaTime;
            float p = t.time <= 0f ? 1f : Mathf.Clamp01(t.elapsed / t.time);
            Vector3 pos = t.from + (t.to - t.from) * Ease(t.ease, p);
            if (t.isLocal) t.target.transform.localPosition = pos;
            else t.target.transform.position = pos;
            if (p < 1f) continue;
            tweens.Remove(t);
            if (t.onComplete != null && t.onCompleteTarget != null)
            {
                t.onCompleteTarget.SendMessage(t.onComplete, t.onCompleteParams, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    private static float Ease(EaseType type, float p)
    {
        switch (type)
        {
            case EaseType.easeOutSine: return Mathf.Sin(p * Mathf.PI / 2f);
            case EaseType.easeInOutSine: return (1f - Mathf.Cos(p * Mathf.PI)) / 2f;
            case EaseType.easeOutExpo: return p >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * p);
            case EaseType.easeInOutExpo:
                if (p <= 0f || p >= 1f) return p;
                return p < 0.5f ? Mathf.Pow(2f, 20f * p - 10f) / 2f : (2f - Mathf.Pow(2f, -20f * p + 10f)) / 2f;
            default: return p;
        }
    }
}

namespace NSObbeTorIAP
{
    /// <summary>iTween under the name the purchase module gives it.</summary>
    public class IAPiTween : iTween
    {
    }
}
