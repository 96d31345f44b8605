// Stand-in for the LeanTween plug-in, its old Hashtable API: tweens of scale, position and a float
// value, eased, ticked once a frame through Engine.OnAnimate; callbacks by method name on a target.
// Options (from the game's LeanTweenParams.ToHash): "ease" (a LeanTweenType or an AnimationCurve),
// "delay", "onComplete"/"onCompleteTarget", "onUpdate"/"onUpdateTarget". As in LeanTween, a punch
// takes its end as an amount added to the start, and swings out by it and back.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType { linear, easeOutQuad, easeInOutQuad, easeOutCubic, easeInOutCubic, easeOutSine, easeOutElastic, punch }

public static class LeanTween
{
	private class Tween
	{
		public int id;
		public GameObject target;
		public float delay, time, passed;
		public bool begun;
		public Hashtable options;
		public Action begin;
		public Action<float> apply;
	}

	private static readonly List<Tween> tweens = new List<Tween>();
	private static int nextId;

	static LeanTween()
	{
		Engine.OnAnimate += Tick;
	}

	public static int scale(GameObject gameObject, Vector3 to, float time) { return scale(gameObject, to, time, null); }
	public static int scale(GameObject gameObject, Vector3 to, float time, Hashtable options)
	{
		Vector3 from = Vector3.zero;
		Transform t = gameObject.transform;
		return Add(gameObject, time, options, () => { from = t.localScale; if (IsPunch(options)) to += from; }, e => t.localScale = from + (to - from) * e);
	}

	public static int move(GameObject gameObject, Vector3 to, float time, Hashtable options)
	{
		Vector3 from = Vector3.zero;
		Transform t = gameObject.transform;
		return Add(gameObject, time, options, () => { from = t.position; if (IsPunch(options)) to += from; }, e => t.position = from + (to - from) * e);
	}

	public static int moveLocal(GameObject gameObject, Vector3 to, float time, Hashtable options)
	{
		Vector3 from = Vector3.zero;
		Transform t = gameObject.transform;
		return Add(gameObject, time, options, () => { from = t.localPosition; if (IsPunch(options)) to += from; }, e => t.localPosition = from + (to - from) * e);
	}

	public static int value(GameObject gameObject, Action<float> callback, float from, float to, float time) { return value(gameObject, callback, from, to, time, null); }
	/// <summary>As LeanTween, the callback is the tween's "onUpdate": a method named there is not sent
	/// the eased value as well.</summary>
	public static int value(GameObject gameObject, Action<float> callback, float from, float to, float time, Hashtable options)
	{
		if (options == null) options = new Hashtable();
		if (IsPunch(options)) to += from;
		options["onUpdate"] = callback;
		return Add(gameObject, time, options, null, e => callback(from + (to - from) * e));
	}

	/// <summary>Stops every tween on the object, without their callbacks.</summary>
	public static void cancel(GameObject gameObject)
	{
		tweens.RemoveAll(t => t.target == gameObject);
	}

	/// <summary>Stops the tween of that id if it runs on the object; an unknown id (-1) does nothing.</summary>
	public static void cancel(GameObject gameObject, int id)
	{
		tweens.RemoveAll(t => t.id == id && t.target == gameObject);
	}

	public static float easeInOutCubic(float start, float end, float t)
	{
		return start + (end - start) * Ease(LeanTweenType.easeInOutCubic, t);
	}

	private static int Add(GameObject gameObject, float time, Hashtable options, Action begin, Action<float> apply)
	{
		Tween tween = new Tween();
		tween.id = nextId++;
		tween.target = gameObject;
		tween.time = time;
		tween.options = options ?? new Hashtable();
		tween.delay = tween.options.ContainsKey("delay") ? Convert.ToSingle(tween.options["delay"]) : 0f;
		tween.begin = begin;
		tween.apply = apply;
		tweens.Add(tween);
		return tween.id;
	}

	private static void Tick()
	{
		foreach (Tween tween in tweens.ToArray())
		{
			if (!tweens.Contains(tween)) continue;
			if (tween.target == null) { tweens.Remove(tween); continue; }
			tween.passed += Time.deltaTime;
			if (tween.passed < tween.delay) continue;
			if (!tween.begun)
			{
				tween.begun = true;
				if (tween.begin != null) tween.begin();
			}
			float t = tween.time > 0f ? Mathf.Clamp01((tween.passed - tween.delay) / tween.time) : 1f;
			object ease = tween.options["ease"];
			AnimationCurve curve = ease as AnimationCurve;
			float e = curve != null ? curve.Evaluate(t) : Ease(ease is LeanTweenType ? (LeanTweenType)ease : LeanTweenType.linear, t);
			tween.apply(e);
			Callback(tween, "onUpdate", e);
			if (t >= 1f)
			{
				tweens.Remove(tween);
				Callback(tween, "onComplete", null);
			}
		}
	}

	private static void Callback(Tween tween, string key, object arg)
	{
		string method = tween.options[key] as string;
		if (method == null) return;
		GameObject target = tween.options[key + "Target"] as GameObject ?? tween.target;
		if (target != null) target.SendMessage(method, arg);
	}

	private static bool IsPunch(Hashtable options)
	{
		return options != null && options["ease"] is LeanTweenType && (LeanTweenType)options["ease"] == LeanTweenType.punch;
	}

	private static float Ease(LeanTweenType type, float t)
	{
		switch (type)
		{
			case LeanTweenType.easeOutQuad: return 1f - (1f - t) * (1f - t);
			case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
			case LeanTweenType.easeOutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
			case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - 4f * (1f - t) * (1f - t) * (1f - t);
			case LeanTweenType.easeOutSine: return Mathf.Sin(t * Mathf.PI * 0.5f);
			case LeanTweenType.easeOutElastic:
				return t <= 0f || t >= 1f ? t : Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * (2f * Mathf.PI / 3f)) + 1f;
			case LeanTweenType.punch: return Mathf.Sin(t * Mathf.PI * 3f) * (1f - t);
			default: return t;
		}
	}
}
