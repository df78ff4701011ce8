// LeanTween replacement (the asset is not in any registry): move/moveY/moveLocalY/alpha tweens and delayed calls, advanced each frame by a hidden runner.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType { linear, easeOutQuad, easeInBack, easeOutBounce }

public class LTDescr
{
	internal GameObject target;
	internal bool hasTarget;
	internal float time;
	internal float passed;
	internal LeanTweenType ease = LeanTweenType.linear;
	internal Action<float> apply; // sets the value at an eased fraction; 1 sets the exact end value
	internal Action onComplete;

	public LTDescr setEase(LeanTweenType ease)
	{
		this.ease = ease;
		return this;
	}

	public LTDescr setOnComplete(Action onComplete)
	{
		this.onComplete = onComplete;
		return this;
	}
}

public static class LeanTween
{
	private static readonly List<LTDescr> tweens = new List<LTDescr>();
	private static LeanTweenRunner runner;

	public static LTDescr move(GameObject gameObject, Vector3 to, float time)
	{
		Transform transform = gameObject.transform;
		Vector3 from = transform.position;
		return Add(gameObject, time, k => transform.position = new Vector3(Lerp(from.x, to.x, k), Lerp(from.y, to.y, k), Lerp(from.z, to.z, k)));
	}

	public static LTDescr moveY(GameObject gameObject, float to, float time)
	{
		Transform transform = gameObject.transform;
		float from = transform.position.y;
		return Add(gameObject, time, k =>
		{
			Vector3 p = transform.position;
			p.y = Lerp(from, to, k);
			transform.position = p;
		});
	}

	public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
	{
		Transform transform = gameObject.transform;
		float from = transform.localPosition.y;
		return Add(gameObject, time, k =>
		{
			Vector3 p = transform.localPosition;
			p.y = Lerp(from, to, k);
			transform.localPosition = p;
		});
	}

	// Fades the colour alpha of the object's SpriteRenderer, else of its TextMesh.
	public static LTDescr alpha(GameObject gameObject, float to, float time)
	{
		SpriteRenderer sprite = gameObject.GetComponent<SpriteRenderer>();
		TextMesh text = sprite == null ? gameObject.GetComponent<TextMesh>() : null;
		float from = sprite != null ? sprite.color.a : text != null ? text.color.a : 1f;
		return Add(gameObject, time, k =>
		{
			if (sprite != null)
			{
				Color c = sprite.color;
				c.a = Lerp(from, to, k);
				sprite.color = c;
			}
			else if (text != null)
			{
				Color c = text.color;
				c.a = Lerp(from, to, k);
				text.color = c;
			}
		});
	}

	public static LTDescr delayedCall(float time, Action callback)
	{
		LTDescr d = Add(null, time, null);
		d.onComplete = callback;
		return d;
	}

	// True while any tween (on a live object) or delayed call is pending.
	public static bool isTweening()
	{
		CheckRunner();
		foreach (LTDescr d in tweens)
			if (!d.hasTarget || d.target != null) return true;
		return false;
	}

	public static bool isTweening(GameObject gameObject)
	{
		CheckRunner();
		if (gameObject == null) return false;
		foreach (LTDescr d in tweens)
			if (d.hasTarget && ReferenceEquals(d.target, gameObject)) return true;
		return false;
	}

	private static LTDescr Add(GameObject target, float time, Action<float> apply)
	{
		CheckRunner();
		if (runner == null)
		{
			GameObject go = new GameObject("~LeanTween");
			runner = go.AddComponent<LeanTweenRunner>();
			UnityEngine.Object.DontDestroyOnLoad(go);
		}
		LTDescr d = new LTDescr { target = target, hasTarget = (object)target != null, time = time, apply = apply };
		tweens.Add(d);
		return d;
	}

	// A destroyed runner (e.g. an engine reset by a test harness) takes its pending tweens with it.
	private static void CheckRunner()
	{
		if ((object)runner != null && runner == null)
		{
			runner = null;
			tweens.Clear();
		}
	}

	// One frame: called from the runner's Update. Callbacks may start new tweens (they run from the next frame).
	internal static void Advance(float deltaTime)
	{
		foreach (LTDescr d in tweens.ToArray())
		{
			if (d.hasTarget && d.target == null)
			{
				tweens.Remove(d);
				continue;
			}
			d.passed += deltaTime;
			if (d.passed < d.time - 1e-4f) // the tolerance absorbs float drift, so 60 frames of 1/60 s make 1 s
			{
				if (d.apply != null) d.apply(Ease(d.ease, d.passed / d.time));
				continue;
			}
			tweens.Remove(d);
			if (d.apply != null) d.apply(1f);
			if (d.onComplete != null) d.onComplete();
		}
	}

	private static float Lerp(float from, float to, float k)
	{
		return k == 1f ? to : from + (to - from) * k;
	}

	// Robert Penner's easing equations on t in [0, 1].
	private static float Ease(LeanTweenType ease, float t)
	{
		switch (ease)
		{
			case LeanTweenType.easeOutQuad:
				return -t * (t - 2f);
			case LeanTweenType.easeInBack:
				const float s = 1.70158f;
				return t * t * ((s + 1f) * t - s);
			case LeanTweenType.easeOutBounce:
				if (t < 1f / 2.75f) return 7.5625f * t * t;
				if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
				if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
				t -= 2.625f / 2.75f;
				return 7.5625f * t * t + 0.984375f;
			default:
				return t;
		}
	}
}

// The hidden object that advances the tweens each frame; kept across scene loads.
internal class LeanTweenRunner : MonoBehaviour
{
	private void Update()
	{
		LeanTween.Advance(Time.deltaTime);
	}
}
