// Replaces the iTween tween library (only the members the game calls), driven by EngineHost.OnFrame; easing is linear.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class iTween
{
	public enum EaseType { linear }

	public static class Defaults
	{
		public static EaseType easeType = EaseType.linear;
	}

	enum Kind { Move, Scale, Fade, FadeFrom }

	class Tween
	{
		public GameObject obj;
		public Kind kind;
		public Hashtable args;
		public float delay;
		public float time;
		public float elapsed;
		public bool started;
		public bool over;
		public Vector3 from;
		public Vector3 to;
		public bool local;
		public List<Component> fadeTargets;
		public List<float> fadeFrom;
		public List<float> fadeTo;
	}

	static readonly List<Tween> s_listTween = new List<Tween>();
	static bool s_bHooked;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			table[((string)args[i]).ToLowerInvariant()] = args[i + 1];
		}
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Add(target, Kind.Move, args); }
	public static void ScaleTo(GameObject target, Hashtable args) { Add(target, Kind.Scale, args); }
	public static void FadeTo(GameObject target, Hashtable args) { Add(target, Kind.Fade, args); }
	public static void FadeFrom(GameObject target, Hashtable args) { Add(target, Kind.FadeFrom, args); }

	// Ends the object's tweens without their callbacks.
	public static void Stop(GameObject target)
	{
		foreach (Tween tween in s_listTween)
		{
			if ((object)tween.obj == (object)target)
			{
				tween.over = true;
			}
		}
		s_listTween.RemoveAll(t => t.over);
	}

	static void Add(GameObject target, Kind kind, Hashtable args)
	{
		if (!s_bHooked)
		{
			EngineHost.OnFrame += OnFrame;
			s_bHooked = true;
		}
		Tween tween = new Tween();
		tween.obj = target;
		tween.kind = kind;
		tween.args = args;
		tween.delay = GetFloat(args, "delay", 0f);
		// Only delay and time are read. iTween's speed argument, which sets the duration from
		// distance, and its easetype argument are ignored.
		tween.time = GetFloat(args, "time", 1f);
		tween.local = args["islocal"] is bool && (bool)args["islocal"];
		s_listTween.Add(tween);
	}

	static float GetFloat(Hashtable args, string key, float fDefault)
	{
		object value = args[key];
		return value == null ? fDefault : System.Convert.ToSingle(value);
	}

	static void OnFrame()
	{
		float dt = Time.deltaTime;
		foreach (Tween tween in s_listTween.ToArray())
		{
			if (tween.over)
			{
				continue;
			}
			if (tween.obj == null)
			{
				tween.over = true;
				continue;
			}
			// As a component on its object would, a tween waits while the object is inactive.
			if (!tween.obj.activeInHierarchy)
			{
				continue;
			}
			tween.elapsed += dt;
			if (tween.elapsed + 0.0001f < tween.delay)
			{
				continue;
			}
			if (!tween.started)
			{
				tween.started = true;
				Begin(tween);
				Callback(tween, "onstart");
				if (tween.over || tween.obj == null)
				{
					tween.over = true;
					continue;
				}
			}
			// A small margin keeps float sums of frame times from adding a frame.
			float t = tween.time <= 0f ? 1f : (tween.elapsed - tween.delay + 0.0001f) / tween.time;
			Apply(tween, t < 1f ? t : 1f);
			if (t >= 1f)
			{
				tween.over = true;
				Callback(tween, "oncomplete");
			}
		}
		s_listTween.RemoveAll(t => t.over);
	}

	static void Begin(Tween tween)
	{
		Transform transform = tween.obj.transform;
		switch (tween.kind)
		{
			case Kind.Move:
				tween.from = tween.local ? transform.localPosition : transform.position;
				// Only a Vector3 works here. iTween also takes a Transform or separate x, y, z
				// values, and this cast rejects those with an exception.
				tween.to = (Vector3)tween.args["position"];
				break;
			case Kind.Scale:
				tween.from = transform.localScale;
				tween.to = (Vector3)tween.args["scale"];
				break;
			default:
				float fAlpha = GetFloat(tween.args, "alpha", 0f);
				tween.fadeTargets = new List<Component>();
				tween.fadeFrom = new List<float>();
				tween.fadeTo = new List<float>();
				// iTween's FadeTo changes renderer material colors. Here it sets the alpha of
				// every Graphic and SpriteRenderer color under the object instead.
				foreach (Graphic graphic in tween.obj.GetComponentsInChildren<Graphic>())
				{
					AddFadeTarget(tween, graphic, graphic.color.a, fAlpha);
				}
				foreach (SpriteRenderer renderer in tween.obj.GetComponentsInChildren<SpriteRenderer>())
				{
					AddFadeTarget(tween, renderer, renderer.color.a, fAlpha);
				}
				break;
		}
	}

	static void AddFadeTarget(Tween tween, Component target, float fCurrent, float fAlpha)
	{
		tween.fadeTargets.Add(target);
		// FadeFrom starts at the given alpha and goes back to the current one.
		tween.fadeFrom.Add(tween.kind == Kind.FadeFrom ? fAlpha : fCurrent);
		tween.fadeTo.Add(tween.kind == Kind.FadeFrom ? fCurrent : fAlpha);
	}

	static void Apply(Tween tween, float t)
	{
		Transform transform = tween.obj.transform;
		switch (tween.kind)
		{
			case Kind.Move:
				if (tween.local) transform.localPosition = Vector3.Lerp(tween.from, tween.to, t);
				else transform.position = Vector3.Lerp(tween.from, tween.to, t);
				break;
			case Kind.Scale:
				transform.localScale = Vector3.Lerp(tween.from, tween.to, t);
				break;
			default:
				for (int i = 0; i < tween.fadeTargets.Count; i++)
				{
					float fAlpha = tween.fadeFrom[i] + (tween.fadeTo[i] - tween.fadeFrom[i]) * t;
					Graphic graphic = tween.fadeTargets[i] as Graphic;
					if (graphic != null)
					{
						Color color = graphic.color;
						graphic.color = new Color(color.r, color.g, color.b, fAlpha);
						continue;
					}
					SpriteRenderer renderer = tween.fadeTargets[i] as SpriteRenderer;
					if (renderer != null)
					{
						Color color = renderer.color;
						renderer.color = new Color(color.r, color.g, color.b, fAlpha);
					}
				}
				break;
		}
	}

	static void Callback(Tween tween, string strKey)
	{
		// iTween sends callbacks to the onstarttarget or oncompletetarget object when one is
		// given. Those keys are ignored here, and the message always goes to the tweened object.
		string strMethod = tween.args[strKey] as string;
		if (strMethod == null)
		{
			return;
		}
		tween.obj.SendMessage(strMethod, tween.args[strKey + "params"]);
	}
}
