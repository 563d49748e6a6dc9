// Stand-in for the Drakkar framework's tweens and small helpers: calls that run each frame with t going
// from 0 to 1 over a time (on the game's scaled time, or on unscaled GUI time for the GUI variants),
// delayed calls, a transform shake (Rumbler), and the debug log.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Drakkar
{
	public static class Tweener
	{
		class Tween
		{
			public Action<float> update, end;
			public float duration, t;
			public bool gui;
			public AnimationCurve curve;
		}

		class Runner : MonoBehaviour
		{
			void Update() { Tweener.Tick(); }
		}

		static readonly List<Tween> tweens = new List<Tween>();
		static Runner runner;

		static void Add(Action<float> update, Action<float> end, float duration, bool gui, AnimationCurve curve)
		{
			if (!runner) runner = new GameObject("Drakkar Tweener").AddComponent<Runner>();
			tweens.Add(new Tween { update = update, end = end, duration = duration, gui = gui, curve = curve });
		}

		static void Tick()
		{
			foreach (Tween w in tweens.ToArray())
			{
				w.t += w.duration > 0f ? (w.gui ? Time.unscaledDeltaTime : Time.deltaTime) / w.duration : 1f;
				float t = Mathf.Clamp01(w.t);
				if (w.curve != null) t = w.curve.Evaluate(t);
				w.update?.Invoke(t);
				if (w.t >= 1f)
				{
					tweens.Remove(w);
					w.end?.Invoke(t);
				}
			}
		}

		public static void LerpCall(MonoBehaviour owner, Action<float> update, Action<float> end, float duration, AnimationCurve curve = null)
		{
			Add(update, end, duration, false, curve);
		}

		public static void LerpCallGUI(MonoBehaviour owner, Action<float> update, Action<float> end, float duration, AnimationCurve curve = null)
		{
			Add(update, end, duration, true, curve);
		}

		public static void LerpSpriteCall(MonoBehaviour owner, Action<float, Sprite> update, Action<float, Sprite> end, float duration, AnimationCurve curve, Sprite s)
		{
			Add(t => update?.Invoke(t, s), t => end?.Invoke(t, s), duration, false, curve);
		}

		public static void LerpSpriteCallGUI(MonoBehaviour owner, Action<float, Sprite> update, Action<float, Sprite> end, float duration, AnimationCurve curve, Sprite s)
		{
			Add(t => update?.Invoke(t, s), t => end?.Invoke(t, s), duration, true, curve);
		}

		public static void DelayCall(MonoBehaviour owner, Action<float> call, float delay)
		{
			Add(null, call, delay, false, null);
		}

		public static void DelayCallGUI(MonoBehaviour owner, Action<float> call, float delay)
		{
			Add(null, call, delay, true, null);
		}
	}

	public static class Rumbler
	{
		static readonly System.Random shake = new System.Random(0);

		/// <summary>Shakes the transform by up to amount, shaped by the curve, for the duration, then puts it back.</summary>
		public static void Play_Rumble(MonoBehaviour owner, Transform t, float duration, float amount, float period, AnimationCurve curve)
		{
			Vector3 rest = t.localPosition;
			Tweener.LerpCallGUI(owner,
				k => t.localPosition = rest + new Vector3((float)(shake.NextDouble() * 2.0 - 1.0) * amount, (float)(shake.NextDouble() * 2.0 - 1.0) * amount, 0f) * curve.Evaluate(k),
				k => t.localPosition = rest, duration);
		}
	}

	public static class DDebug
	{
		public static void Log(object message) { Debug.Log(message); }
	}
}

namespace Drakkar.Examples
{
	public static class TimeSlices
	{
		public const float OneSecond = 1f;
	}
}
