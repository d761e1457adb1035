// Replaces the LeanTween tween library (only the members the game calls), driven by EngineHost.OnFrame; easing is linear.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
	linear, once, pingPong,
	easeOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInElastic, easeOutElastic, easeSpring
}

public class LTDescr
{
	internal enum Kind { Move, MoveLocal, MoveLocalX, Scale, Alpha, ColorValue }

	public int id;
	public float delay;
	public LeanTweenType loopType = LeanTweenType.once;

	internal GameObject obj;
	internal Kind kind;
	internal float time;
	internal float elapsed;
	internal bool started;
	internal bool over;
	internal bool reverse;
	internal Vector3 from;
	internal Vector3 to;
	internal Color colorFrom;
	internal Color colorTo;
	internal List<SpriteRenderer> alphaTargets;
	internal List<float> alphaFrom;
	internal Action onComplete;
	internal Action<object> onCompleteObject;
	internal object onCompleteParam;
	internal Action<Color> onUpdateColor;

	/// <summary>
	/// The ease is dropped and every tween here moves linearly, unlike LeanTween, which follows the
	/// chosen curve (easeOutElastic overshoots its target, for instance).
	/// </summary>
	public LTDescr setEase(LeanTweenType easeType) { return this; }
	public LTDescr setDelay(float fDelay) { delay = fDelay; return this; }
	public LTDescr setLoopPingPong() { loopType = LeanTweenType.pingPong; return this; }
	public LTDescr setLoopType(LeanTweenType type) { loopType = type; return this; }
	public LTDescr setOnComplete(Action action) { onComplete = action; return this; }
	public LTDescr setOnComplete(Action<object> action, object param) { onCompleteObject = action; onCompleteParam = param; return this; }
	public LTDescr setOnUpdate(Action<Color> action) { onUpdateColor = action; return this; }

	// Both stop the tween where it is, without its callbacks.
	public void cancel() { over = true; }
	public void reset() { over = true; }
}

public static class LeanTween
{
	static readonly List<LTDescr> s_listTween = new List<LTDescr>();
	static int s_nNextId = 1;
	static bool s_bHooked;

	public static LTDescr move(GameObject obj, Vector3 to, float time) { return Add(obj, LTDescr.Kind.Move, to, time); }
	public static LTDescr moveLocal(GameObject obj, Vector3 to, float time) { return Add(obj, LTDescr.Kind.MoveLocal, to, time); }
	public static LTDescr moveLocalX(GameObject obj, float to, float time) { return Add(obj, LTDescr.Kind.MoveLocalX, new Vector3(to, 0f, 0f), time); }
	public static LTDescr scale(GameObject obj, Vector3 to, float time) { return Add(obj, LTDescr.Kind.Scale, to, time); }
	public static LTDescr alpha(GameObject obj, float to, float time) { return Add(obj, LTDescr.Kind.Alpha, new Vector3(to, 0f, 0f), time); }

	public static LTDescr value(GameObject obj, Color from, Color to, float time)
	{
		LTDescr descr = Add(obj, LTDescr.Kind.ColorValue, Vector3.zero, time);
		descr.colorFrom = from;
		descr.colorTo = to;
		return descr;
	}

	// Stops every tween of the object where it is, without its callbacks.
	public static void cancel(GameObject obj)
	{
		foreach (LTDescr descr in s_listTween)
		{
			if (descr.obj == obj)
			{
				descr.over = true;
			}
		}
	}

	// Null once the tween is over or cancelled.
	public static LTDescr description(int id)
	{
		foreach (LTDescr descr in s_listTween)
		{
			if (descr.id == id && !descr.over)
			{
				return descr;
			}
		}
		return null;
	}

	static LTDescr Add(GameObject obj, LTDescr.Kind kind, Vector3 to, float time)
	{
		if (!s_bHooked)
		{
			EngineHost.OnFrame += OnFrame;
			s_bHooked = true;
		}
		LTDescr descr = new LTDescr();
		descr.id = s_nNextId++;
		descr.obj = obj;
		descr.kind = kind;
		descr.to = to;
		descr.time = time;
		s_listTween.Add(descr);
		return descr;
	}

	static void OnFrame()
	{
		float dt = Time.deltaTime;
		foreach (LTDescr descr in s_listTween.ToArray())
		{
			if (descr.over)
			{
				continue;
			}
			if (descr.obj == null)
			{
				descr.over = true;
				continue;
			}
			try
			{
				Step(descr, dt);
			}
			catch (Exception e)
			{
				descr.over = true;
				Debug.LogException(e);
			}
		}
		s_listTween.RemoveAll(d => d.over);
	}

	static void Step(LTDescr descr, float dt)
	{
		descr.elapsed += dt;
		if (descr.elapsed + 0.0001f < descr.delay)
		{
			return;
		}
		if (!descr.started)
		{
			descr.started = true;
			Begin(descr);
		}
		// A small margin keeps float sums of frame times from adding a frame.
		float t = descr.time <= 0f ? 1f : (descr.elapsed - descr.delay + 0.0001f) / descr.time;
		if (t < 1f)
		{
			Apply(descr, descr.reverse ? 1f - t : t);
			return;
		}
		Apply(descr, descr.reverse ? 0f : 1f);
		if (descr.loopType == LeanTweenType.pingPong)
		{
			descr.reverse = !descr.reverse;
			descr.elapsed = descr.delay;
		}
		else
		{
			descr.over = true;
			if (descr.onComplete != null) descr.onComplete();
			if (descr.onCompleteObject != null) descr.onCompleteObject(descr.onCompleteParam);
		}
	}

	static void Begin(LTDescr descr)
	{
		Transform transform = descr.obj.transform;
		switch (descr.kind)
		{
			case LTDescr.Kind.Move:
				descr.from = transform.position;
				break;
			case LTDescr.Kind.MoveLocal:
				descr.from = transform.localPosition;
				break;
			case LTDescr.Kind.MoveLocalX:
				descr.from = transform.localPosition;
				descr.to = new Vector3(descr.to.x, descr.from.y, descr.from.z);
				break;
			case LTDescr.Kind.Scale:
				descr.from = transform.localScale;
				break;
			case LTDescr.Kind.Alpha:
				descr.alphaTargets = new List<SpriteRenderer>();
				descr.alphaFrom = new List<float>();
				foreach (SpriteRenderer renderer in descr.obj.GetComponentsInChildren<SpriteRenderer>())
				{
					descr.alphaTargets.Add(renderer);
					descr.alphaFrom.Add(renderer.color.a);
				}
				break;
		}
	}

	static void Apply(LTDescr descr, float t)
	{
		Transform transform = descr.obj.transform;
		switch (descr.kind)
		{
			case LTDescr.Kind.Move:
				transform.position = Vector3.Lerp(descr.from, descr.to, t);
				break;
			case LTDescr.Kind.MoveLocal:
			case LTDescr.Kind.MoveLocalX:
				transform.localPosition = Vector3.Lerp(descr.from, descr.to, t);
				break;
			case LTDescr.Kind.Scale:
				transform.localScale = Vector3.Lerp(descr.from, descr.to, t);
				break;
			case LTDescr.Kind.Alpha:
				for (int i = 0; i < descr.alphaTargets.Count; i++)
				{
					float fAlpha = descr.alphaFrom[i] + (descr.to.x - descr.alphaFrom[i]) * t;
					Color color = descr.alphaTargets[i].color;
					descr.alphaTargets[i].color = new Color(color.r, color.g, color.b, fAlpha);
				}
				break;
			case LTDescr.Kind.ColorValue:
				if (descr.onUpdateColor != null) descr.onUpdateColor(Color.Lerp(descr.colorFrom, descr.colorTo, t));
				break;
		}
	}
}
