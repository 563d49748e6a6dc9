// Stand-in for the engine's legacy Animation component: named states whose time advances with their
// speed on the game's scaled time, and that send their clip's events (SendMessage) as the time passes
// them. Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationEvent
	{
		public float time;
		public string functionName;
		public string stringParameter;
	}

	public class AnimationClip : Object
	{
		public float length;
		public bool loop;
		internal List<AnimationEvent> events = new List<AnimationEvent>();
		public void AddEvent(AnimationEvent e) { events.Add(e); }
	}

	public class AnimationState
	{
		internal AnimationClip clip;
		internal float cursor;
		float t;
		public string name;
		public float speed = 1f;
		/// <summary>
		/// Weight is kept but never mixes anything in this stub, unlike Unity, which blends the
		/// playing states by it.
		/// </summary>
		public float weight = 1f;
		public bool enabled;

		public float length { get { return clip.length; } }
		public float time { get { return t; } set { t = value; cursor = value; } }
		public float normalizedTime { get { return length > 0f ? t / length : 0f; } set { time = value * length; } }

		/// <summary>Lets the events at or after the current time fire again.</summary>
		public void ResetEvents() { cursor = t - 0.0001f; }

		internal void Advance(float dt, GameObject owner)
		{
			float end = t + dt * speed;
			if (clip.loop && length > 0f && end >= length)
			{
				Fire(cursor, length, owner);
				end %= length;
				cursor = -0.0001f;
			}
			else if (!clip.loop && end >= length)
			{
				Fire(cursor, length, owner);
				enabled = false;
				t = 0f;
				cursor = 0f;
				return;
			}
			Fire(cursor, end, owner);
			t = end;
			cursor = end;
		}

		void Fire(float from, float to, GameObject owner)
		{
			foreach (AnimationEvent e in clip.events)
				if (e.time > from && e.time <= to && enabled)
					owner.SendMessage(e.functionName, e.stringParameter);
		}
	}

	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		string queued;

		public void AddClip(AnimationClip clip, string name)
		{
			states[name] = new AnimationState { clip = clip, name = name };
		}

		public AnimationState this[string name]
		{
			get { AnimationState s; return states.TryGetValue(name, out s) ? s : null; }
		}

		public void Play(string name) { CrossFade(name, 0f); }

		/// <summary>
		/// fadeLength is ignored here: the other playing states stop and rewind at once and the
		/// named state plays at full weight, whereas Unity blends them over fadeLength seconds.
		/// </summary>
		public void CrossFade(string name, float fadeLength)
		{
			queued = null;
			foreach (AnimationState s in states.Values)
				if (s.name != name && s.enabled) { s.enabled = false; s.time = 0f; }
			AnimationState st = states[name];
			if (!st.enabled) { st.enabled = true; st.time = 0f; }
			st.weight = 1f;
		}

		/// <summary>Plays the clip once the clips playing now have ended.</summary>
		public void CrossFadeQueued(string name, float fadeLength) { queued = name; }

		public void Stop()
		{
			queued = null;
			foreach (AnimationState s in states.Values) { s.enabled = false; s.time = 0f; }
		}

		internal override Component CloneFor(GameObject owner)
		{
			var a = (Animation)base.CloneFor(owner);
			a.states = new Dictionary<string, AnimationState>();
			foreach (var kv in states) a.AddClip(kv.Value.clip, kv.Key);
			return a;
		}

		internal void Tick(float dt)
		{
			bool playing = false;
			foreach (AnimationState s in new List<AnimationState>(states.Values))
				if (s.enabled) { s.Advance(dt, gameObject); playing |= s.enabled; }
			if (!playing && queued != null) CrossFade(queued, 0f);
		}
	}
}
