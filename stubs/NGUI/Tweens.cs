// Stand-in for the NGUI UI library: tweens (UITweener, TweenAlpha, TweenScale, TweenColor, TweenAnchor) and SpringPanel; they move their values over time. Nothing is drawn.
using System;
using UnityEngine;

/// <summary>
/// Base of the tweens. While enabled, each frame advances by Time.deltaTime; after `delay` it runs
/// over `duration` seconds, and the eased factor (0 = from, 1 = to) goes to OnUpdate. It ends at 1,
/// turns itself off and sends callWhenFinished (with itself) to eventReceiver.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseOut, EaseInOut }
	public enum Style { Once }

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float delay;
	public float duration = 1f;
	public GameObject eventReceiver;
	public string callWhenFinished;

	private float elapsed;

	/// <summary>Back to the start: the delay and the duration count again from the next frame.</summary>
	public void Reset()
	{
		elapsed = 0f;
	}

	protected virtual void Update()
	{
		elapsed += Time.deltaTime;
		if (elapsed < delay)
		{
			return;
		}

		float t = duration > 0f ? (elapsed - delay) / duration : 1f;
		bool finished = false;
		if (t >= 1f)
		{
			t = 1f;
			finished = true;
		}

		OnUpdate(Ease(t), finished);

		if (finished)
		{
			enabled = false;
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			{
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>Applies the eased factor (0 = from, 1 = to) to the tweened value.</summary>
	protected abstract void OnUpdate(float factor, bool isFinished);

	private float Ease(float t)
	{
		switch (method)
		{
			case Method.EaseOut:
				return 1f - (1f - t) * (1f - t);
			case Method.EaseInOut:
				return t * t * (3f - 2f * t);
			default:
				return t;
		}
	}

	/// <summary>Gets or adds the tween on the object, sets its duration, restarts it and turns it on.</summary>
	protected static T Prepare<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		if (tween == null)
		{
			tween = go.AddComponent<T>();
		}
		tween.duration = duration;
		tween.Reset();
		tween.enabled = true;
		return tween;
	}

	/// <summary>Ends Begin once from and to are set: with duration 0 or less the target is applied at once and the tween turns off.</summary>
	protected static T Started<T>(T tween) where T : UITweener
	{
		if (tween.duration <= 0f)
		{
			tween.OnUpdate(1f, true);
			tween.enabled = false;
		}
		return tween;
	}
}

/// <summary>Tweens the alpha of the UIWidget on its object, or else of the UIPanel there.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	private float current
	{
		get
		{
			UIWidget widget = GetComponent<UIWidget>();
			if (widget != null)
			{
				return widget.alpha;
			}
			UIPanel panel = GetComponent<UIPanel>();
			return panel != null ? panel.alpha : 1f;
		}
		set
		{
			UIWidget widget = GetComponent<UIWidget>();
			if (widget != null)
			{
				widget.alpha = value;
				return;
			}
			UIPanel panel = GetComponent<UIPanel>();
			if (panel != null)
			{
				panel.alpha = value;
			}
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		current = Mathf.Lerp(from, to, factor);
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tween = Prepare<TweenAlpha>(go, duration);
		tween.from = tween.current;
		tween.to = alpha;
		return Started(tween);
	}
}

/// <summary>Tweens transform.localScale.</summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localScale = Vector3.Lerp(from, to, factor);
	}

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tween = Prepare<TweenScale>(go, duration);
		tween.from = go.transform.localScale;
		tween.to = scale;
		return Started(tween);
	}
}

/// <summary>Tweens the colour of the UIWidget on its object.</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null)
		{
			widget.color = Color.Lerp(from, to, factor);
		}
	}

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor tween = Prepare<TweenColor>(go, duration);
		UIWidget widget = go.GetComponent<UIWidget>();
		tween.from = widget != null ? widget.color : Color.white;
		tween.to = color;
		return Started(tween);
	}
}

/// <summary>Tweens relativeOffset of the UIAnchor on its object.</summary>
public class TweenAnchor : UITweener
{
	public Vector2 from = Vector2.zero;
	public Vector2 to = Vector2.zero;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		UIAnchor anchor = GetComponent<UIAnchor>();
		if (anchor != null)
		{
			anchor.relativeOffset = new Vector2(Mathf.Lerp(from.x, to.x, factor), Mathf.Lerp(from.y, to.y, factor));
		}
	}

	public static TweenAnchor Begin(GameObject go, float duration, Vector2 offset)
	{
		TweenAnchor tween = Prepare<TweenAnchor>(go, duration);
		UIAnchor anchor = go.GetComponent<UIAnchor>();
		tween.from = anchor != null ? anchor.relativeOffset : Vector2.zero;
		tween.to = offset;
		return Started(tween);
	}
}

/// <summary>
/// Springs a (draggable) panel's localPosition to a target: each frame it closes the fraction
/// 1 - e^(-strength * dt) of the gap, and stops within 0.01 of it. A UIPanel on the object has its
/// clipRange shifted back by the same amount, so the visible window stays put while the contents scroll.
/// </summary>
public class SpringPanel : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;

	private void Update()
	{
		Transform t = transform;
		Vector3 before = t.localPosition;
		float k = 1f - (float)Math.Exp(-strength * Time.deltaTime);
		Vector3 after = Vector3.Lerp(before, target, k);
		bool done = (target - after).sqrMagnitude < 0.0001f;
		if (done)
		{
			after = target;
		}
		t.localPosition = after;

		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			Vector4 clip = panel.clipRange;
			clip.x -= after.x - before.x;
			clip.y -= after.y - before.y;
			panel.clipRange = clip;
		}

		if (done)
		{
			enabled = false;
		}
	}

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel spring = go.GetComponent<SpringPanel>();
		if (spring == null)
		{
			spring = go.AddComponent<SpringPanel>();
		}
		spring.target = pos;
		spring.strength = strength;
		spring.enabled = true;
		return spring;
	}
}
