// Replacement for the iTween library, written from the game's calls (not the maker's code): Hash-driven MoveTo, ScaleTo, RotateTo, RotateBy, PunchScale, ShakeRotation and FadeTo, run as a component on the target (linear motion), with delay, speed, loops, unscaled time and the oncomplete message.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// An easeType passed in the Hash is stored but never read, so every tween moves at a constant
/// rate, whereas iTween itself shapes the motion with the named easing curve (easeOutExpo when none
/// is given); likewise only oncomplete is sent here, while iTween also sends onstart and onupdate.
/// </summary>
public class iTween : MonoBehaviour {
	public enum EaseType { linear, easeInCirc, easeInOutQuad, easeOutBounce, easeOutQuad }
	public enum LoopType { none, loop, pingPong }

	enum Kind { Move, Scale, Rotate, RotateBy, Punch, Shake, Fade }
	Kind kind;
	Hashtable args;
	LoopType loopType;
	bool local, unscaled, started, stopped;
	float delay, duration, elapsed;
	Vector3 from, to;

	// Keys are matched without case ("islocal"/"isLocal", "easeType"/"EaseType").
	public static Hashtable Hash(params object[] args) {
		Hashtable h = new Hashtable(StringComparer.OrdinalIgnoreCase);
		for (int i = 0; i + 1 < args.Length; i += 2)
			h[args[i]] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Rotate); }
	public static void RotateBy(GameObject target, Hashtable args) { Launch(target, args, Kind.RotateBy); }
	public static void PunchScale(GameObject target, Hashtable args) { Launch(target, args, Kind.Punch); }
	public static void ShakeRotation(GameObject target, Hashtable args) { Launch(target, args, Kind.Shake); }
	public static void FadeTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Fade); }

	// Ends the target's tweens (and its children's) where they are, without their callbacks.
	public static void Stop(GameObject target) { Stop(target, false); }
	public static void Stop(GameObject target, bool includechildren) {
		foreach (iTween t in includechildren ? target.GetComponentsInChildren<iTween>(true) : target.GetComponents<iTween>()) {
			t.stopped = true;
			Destroy(t);
		}
	}

	static void Launch(GameObject target, Hashtable args, Kind kind) {
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.args = args;
		t.local = args["islocal"] is bool l && l;
		t.unscaled = args["ignoretimescale"] is bool u && u;
		t.delay = Num("delay", args, 0f);
		object loop = args["loopType"];
		if (loop != null)
			t.loopType = loop is LoopType lt ? lt : (LoopType)Enum.Parse(typeof(LoopType), loop.ToString(), true);
	}

	static float Num(string key, Hashtable args, float fallback) {
		return args[key] == null ? fallback : Convert.ToSingle(args[key]);
	}

	void Update() {
		if (stopped)
			return;
		float dt = unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!started) {
			delay -= dt;
			if (delay > 0f)
				return;
			started = true;
			Begin();
			elapsed = -delay;
		} else {
			elapsed += dt;
		}
		if (loopType == LoopType.none) {
			if (elapsed < duration) {
				Apply(elapsed / duration);
				return;
			}
			Apply(1f);
			stopped = true;
			Destroy(this);
			Complete();
		} else if (duration > 0f) {
			float c = elapsed % (loopType == LoopType.loop ? duration : 2f * duration) / duration;
			Apply(c <= 1f ? c : 2f - c);
		} else {
			Apply(1f);
		}
	}

	// Start and end values are taken when the tween starts, after its delay.
	void Begin() {
		from = Current();
		// A punch or shake over one still running swings around (and returns to) that one's start.
		foreach (iTween o in GetComponents<iTween>())
			if (o != this && o.started && !o.stopped && o.kind == kind && (kind == Kind.Punch || kind == Kind.Shake))
				from = o.from;
		Vector3 amount = new Vector3(Num("x", args, 0f), Num("y", args, 0f), Num("z", args, 0f));
		switch (kind) {
			case Kind.RotateBy: to = from + amount * 360f; break;
			case Kind.Punch: case Kind.Shake: to = amount; break;
			case Kind.Fade: to = new Vector3(Num("alpha", args, Num("a", args, 0f)), 0f, 0f); break;
			default: to = new Vector3(Num("x", args, from.x), Num("y", args, from.y), Num("z", args, from.z)); break;
		}
		duration = Num("time", args, 1f);
		if (args["speed"] != null)
			duration = Vector3.Distance(from, to) / Num("speed", args, 1f);
	}

	Vector3 Current() {
		switch (kind) {
			case Kind.Move: return local ? transform.localPosition : transform.position;
			case Kind.Scale: case Kind.Punch: return transform.localScale;
			case Kind.Fade:
				Renderer r = GetComponentInChildren<Renderer>();
				return new Vector3(r != null ? r.material.color.a : 1f, 0f, 0f);
			default: return local ? transform.localEulerAngles : transform.eulerAngles;
		}
	}

	// Punch and shake swing around the start value with a fading sine and end on it.
	void Apply(float t) {
		Vector3 v = kind == Kind.Punch || kind == Kind.Shake ? from + to * (Mathf.Sin(t * 6f * Mathf.PI) * (1f - t)) : from + (to - from) * t;
		switch (kind) {
			case Kind.Move:
				if (local) transform.localPosition = v; else transform.position = v;
				break;
			case Kind.Scale: case Kind.Punch:
				transform.localScale = v;
				break;
			case Kind.Fade:
				foreach (Renderer r in GetComponentsInChildren<Renderer>(true)) {
					Color c = r.material.color;
					c.a = v.x;
					r.material.color = c;
				}
				foreach (TextMesh m in GetComponentsInChildren<TextMesh>(true)) {
					Color c = m.color;
					c.a = v.x;
					m.color = c;
				}
				break;
			default:
				if (local) transform.localEulerAngles = v; else transform.eulerAngles = v;
				break;
		}
	}

	void Complete() {
		string method = args["oncomplete"] as string;
		GameObject target = args["oncompletetarget"] as GameObject ?? gameObject;
		if (method == null || target == null)
			return;
		if (args.ContainsKey("oncompleteparams"))
			target.SendMessage(method, args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
		else
			target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
	}
}
