// Stand-in for the Drakkar framework's state machines: a State_Controller holds a machine's shared
// parts; a StateMachine runs enter/update/exit/timer events, messages and timers on the game's
// scaled time. AnimEvents hands a clip's animation events on as messages.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Drakkar
{
	/// <summary>FIRST_BOOT runs once at Start; EXTERNAL_UPDATE every frame beside the state's UPDATE.</summary>
	public enum SM_MACHINE_EVENT
	{
		FIRST_BOOT,
		EXTERNAL_UPDATE,
		EVENT0 = FIRST_BOOT,
		UPDATE = EXTERNAL_UPDATE
	}

	public enum SM_STATE_EVENT
	{
		ENTER,
		UPDATE,
		EXIT,
		TIMER,
		EVENT0 = ENTER,
		ON_UPDATE = UPDATE
	}

	public class State_Controller : MonoBehaviour
	{
		public StateMachine State_Machine;
		public AudioManager _audioM;
		public Animation _animation;
		public Transform _transform;
		public GameObject _gameObject;
		public AnimEvents _animEvents;

		public int current_state { get { return State_Machine.current; } }
		public int prev_state { get { return State_Machine.prev; } }

		void Awake()
		{
			_transform = transform;
			_gameObject = gameObject;
			_animation = animation;
			_audioM = GetComponent<AudioManager>();
			_animEvents = GetComponent<AnimEvents>();
			State_Machine = GetComponent<StateMachine>();
			SC_Awake();
		}

		void Start()
		{
			SC_Start();
		}

		protected virtual void SC_Awake() { }
		protected virtual void SC_Start() { }

		public bool Change_State(int state) { return State_Machine.Change_State(state); }

		/// <summary>Hands a message to this controller's machine, whether its object is active or not.</summary>
		public void Get_Msg(string msg, MonoBehaviour sender)
		{
			State_Machine.Receive(msg);
		}
	}

	public abstract class StateMachine : MonoBehaviour
	{
		class State
		{
			public Action[] events = new Action[4];
			public Dictionary<string, Action> msgs = new Dictionary<string, Action>();
		}

		protected State_Controller sc;
		/// <summary>When set, every change of state is written to the log.</summary>
		public bool LogChanges;
		State[] states;
		readonly Action[] machineEvents = new Action[2];
		readonly Dictionary<string, Action> msgs = new Dictionary<string, Action>();
		State editing;
		int initial;
		internal int current = -1, prev = -1;
		float timer;
		Action timerAction;

		protected void Init_StateMachine(int statesNumber, int initialState)
		{
			states = new State[statesNumber];
			for (int i = 0; i < statesNumber; i++) states[i] = new State();
			initial = initialState;
			sc = GetComponent<State_Controller>();
			Setup_States();
		}

		protected abstract void Setup_States();

		protected void Set_Event(SM_MACHINE_EVENT e, Action a) { machineEvents[(int)e] = a; }
		protected void Edit_State(int state) { editing = states[state]; }
		protected void Set_State_Event(SM_STATE_EVENT e, Action a) { editing.events[(int)e] = a; }
		/// <summary>A message taken in any state.</summary>
		protected void Register_Msg(string msg, Action a) { msgs[msg] = a; }
		/// <summary>A message taken only in the state being edited.</summary>
		protected void Register_State_Msg(string msg, Action a) { editing.msgs[msg] = a; }

		void Start() { Boot(); }

		void Boot()
		{
			if (current >= 0) return;
			current = initial;
			machineEvents[(int)SM_MACHINE_EVENT.FIRST_BOOT]?.Invoke();
			Log();
			states[current].events[(int)SM_STATE_EVENT.ENTER]?.Invoke();
		}

		void Update()
		{
			if (current < 0) return;
			machineEvents[(int)SM_MACHINE_EVENT.EXTERNAL_UPDATE]?.Invoke();
			states[current].events[(int)SM_STATE_EVENT.UPDATE]?.Invoke();
			if (timerAction != null)
			{
				timer -= Time.deltaTime;
				if (timer <= 0f)
				{
					Action a = timerAction;
					timerAction = null;
					a();
				}
			}
		}

		internal void Receive(string msg)
		{
			Boot();
			Action a;
			if (states[current].msgs.TryGetValue(msg, out a) || msgs.TryGetValue(msg, out a))
				a();
		}

		/// <summary>Refused when the machine is already in that state.</summary>
		public bool Change_State(int state)
		{
			if (state == current) return false;
			Force_Change_State(state);
			return true;
		}

		/// <summary>Changes state even to the current one, which is then left and entered again.</summary>
		public void Force_Change_State(int state)
		{
			Boot();
			states[current].events[(int)SM_STATE_EVENT.EXIT]?.Invoke();
			timerAction = null;
			prev = current;
			current = state;
			Log();
			states[current].events[(int)SM_STATE_EVENT.ENTER]?.Invoke();
		}

		/// <summary>After s seconds the state's TIMER event runs; a new timer replaces the old one.</summary>
		protected void Set_Timer(float s)
		{
			int owner = current;
			Set_Timer(s, () => states[owner].events[(int)SM_STATE_EVENT.TIMER]?.Invoke());
		}

		protected void Set_Timer(float s, Action a)
		{
			timer = s;
			timerAction = a;
		}

		protected void Set_Timer_ChangeState(float s, int state)
		{
			Set_Timer(s, () => Change_State(state));
		}

		void Log()
		{
			if (LogChanges) Debug.Log("[" + gameObject.name + "] " + Enum.ToObject(GetType().GetNestedType("STATES"), current));
		}
	}

	public abstract class StateMachine<T> : StateMachine where T : State_Controller
	{
		protected new T sc { get { return (T)base.sc; } }
	}

	/// <summary>Receives the animation events of the object's clips and hands them to its controller.</summary>
	public class AnimEvents : MonoBehaviour
	{
		void AnimEvent(string msg)
		{
			GetComponent<State_Controller>().Get_Msg(msg, this);
		}

		/// <summary>The events of the clip fire again from its current time.</summary>
		public void ResetAnimaz(string clip)
		{
			animation[clip].ResetEvents();
		}
	}
}
