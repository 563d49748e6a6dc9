// Stand-in for the Drakkar framework's touch input and game time. The host feeds one touch at a time
// on a named sprite (Press, Release, the back button); the scripts ask about it as the framework
// lets them. DrakkarTime's pause stops the game's scaled time.
using UnityEngine;

namespace Drakkar
{
	public static class DrakkarInput
	{
		static Sprite touched;
		static float speed;
		static bool began, ended, back;

		/// <summary>A touch starts on the sprite; speed is how fast it drags, for the roll pads.</summary>
		public static void Press(Sprite s, float rollSpeed = 0f)
		{
			touched = s;
			speed = rollSpeed;
			began = true;
			ended = false;
			s.touchedOn = true;
		}

		public static void Release()
		{
			if (touched == null) return;
			ended = true;
			touched.touchedOn = false;
		}

		public static void Back() { back = true; }

		/// <summary>Called by the host after each frame: a touch that ended is gone.</summary>
		public static void EndFrame()
		{
			if (ended) touched = null;
			began = ended = back = false;
		}

		static bool On(Sprite s) { return s != null && touched == s && s.enable && s.gui.Shown; }

		/// <summary>True on the frame a touch starts on the shown sprite.</summary>
		public static bool IsInside(Sprite s) { return began && On(s); }

		/// <summary>True on the frame a touch is lifted from the button (a tap).</summary>
		public static bool Button(Sprite s) { return ended && On(s) && s.IsButton; }

		/// <summary>Whether the touch is on the button; the button shows the pressed state until it is lifted.</summary>
		static bool Touched(Sprite s, int pressedState, int normalState)
		{
			if (!On(s) || !s.IsButton) return false;
			s.SetState(ended ? normalState : pressedState);
			return true;
		}

		public static bool Button(Sprite s, int pressedState, int normalState) { return Touched(s, pressedState, normalState) && ended; }

		/// <summary>True on the frame the button is pressed.</summary>
		public static bool ButtonPress(Sprite s, int pressedState, int normalState) { return Touched(s, pressedState, normalState) && began; }

		/// <summary>True while the button is held.</summary>
		public static bool ButtonDown(Sprite s, int pressedState, int normalState) { return Touched(s, pressedState, normalState) && !ended; }

		public static float RollingSpeed(Sprite s) { return On(s) && !ended ? speed : 0f; }

		/// <summary>True once for each press of the device's back button.</summary>
		public static bool GetBack()
		{
			bool pressed = back;
			back = false;
			return pressed;
		}
	}

	public static class DrakkarTime
	{
		public static bool Pause { get { return Time.paused; } }
		public static void SetPause(bool pause) { Time.paused = pause; }
		/// <summary>The frame's game time; nothing while paused.</summary>
		public static float DeltaTime() { return Time.deltaTime; }
		/// <summary>The frame's time for the GUI, which runs on while the game is paused.</summary>
		public static float GUIdeltaTime { get { return Time.unscaledDeltaTime; } }
	}
}
