// Stand-in for the Drakkar framework's GUI: each GUI object holds named sprites as plain state
// (enabled, button, text, state, position, scale, colour), and D_DrakkarGUI finds GUIs by name.
// Nothing is drawn; the host prints and touches them. CCText is a text box.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Drakkar
{
	public class SpriteState
	{
		public Vector2 Position;
		public float Roll;
		public Color color = Color.white;
	}

	public class SpriteTracker
	{
		public bool Enable = true;
	}

	public class SpriteDriver
	{
		public SpriteTracker Tracker = new SpriteTracker();
	}

	public class Sprite
	{
		public string name;
		public DrakkarGUI gui;
		public bool enable = true;
		public bool IsButton;
		public string Text = string.Empty;
		public int State;
		public SpriteState[] States;
		public SpriteState InitialState;
		public Vector2 Position;
		public Vector2 PixelPos;
		public Vector2 Scale = new Vector2(1f, 1f);
		public Vector2 UVScale = new Vector2(1f, 1f);
		public Color Color = Color.white;
		public float Roll;
		public bool touchedOn;
		public SpriteDriver DrivenBy = new SpriteDriver();

		public Sprite(string name, bool button, int states)
		{
			this.name = name;
			IsButton = button;
			States = new SpriteState[Math.Max(1, states)];
			for (int i = 0; i < States.Length; i++) States[i] = new SpriteState();
			InitialState = new SpriteState();
		}

		public void SetEnable(bool b) { enable = b; }
		/// <summary>Shows or hides the sprite and makes it take touches or not.</summary>
		public void SetEnableButton(bool b) { enable = b; IsButton = b; }
		public void SetText(string text) { Text = text; }
		public void SetState(int state) { State = state; }
		public void SetScale(float x, float y) { Scale = new Vector2(x, y); }
		public void SetScaleX(float x) { Scale.x = x; }
		public void SetUVScale(float x, float y) { UVScale = new Vector2(x, y); }
		public void SetPosition(float x, float y) { Position = new Vector2(x, y); }
		public void SetPosition(Vector2 p) { Position = p; }
		public void SetPositionX(float x) { Position.x = x; }
		public void SetPixelPosition(Vector2 p) { PixelPos = p; Position = p; }
		/// <summary>Stores the sprite's position on screen in PixelPos and returns it.</summary>
		public Vector2 GetPixelPosition() { PixelPos = Position; return PixelPos; }
		public void SetColor(Color c) { Color = c; }
		public void SetAlpha(float a) { Color.a = a; }
		public void SetRoll(float r) { Roll = r; }
	}

	public class DrakkarGUI : MonoBehaviour
	{
		public Dictionary<string, Sprite> SpriteTable = new Dictionary<string, Sprite>();
		public List<Sprite> Sprites = new List<Sprite>();
		public Camera cam;
		public Transform[] CustomTransforms;
		public bool IsMainGUI;
		public bool Focus = true;
		/// <summary>False while the GUI is kept but not drawn (SetRender).</summary>
		public bool Rendered = true;
		internal int fade;
		static int shows;
		/// <summary>Counts up with each Show: the GUI shown last is on top.</summary>
		public int ShownAt;

		public Animation _animation { get { return animation; } }
		public GameObject _gameObject { get { return gameObject; } }
		public bool Shown { get { return gameObject.active && Rendered; } }

		void Awake()
		{
			D_DrakkarGUI.Table[gameObject.name] = this;
			if (IsMainGUI) D_DrakkarGUI.MainGUI = this;
		}

		/// <summary>Adds a sprite while the scene is built; its initial state is its position and colour now.</summary>
		public Sprite AddSprite(string name, bool button, int states = 1, float x = 0f, float y = 0f)
		{
			var s = new Sprite(name, button, states) { gui = this, Position = new Vector2(x, y) };
			s.InitialState.Position = s.Position;
			foreach (SpriteState st in s.States) st.Position = s.Position;
			SpriteTable[name] = s;
			Sprites.Add(s);
			return s;
		}

		public Sprite GetSprite(string name) { return SpriteTable[name]; }

		/// <summary>n sprites named as the first with its trailing number counted up: ("Star1", 3) gives Star1, Star2, Star3.</summary>
		public Sprite[] GetSpriteArray(string first, int n)
		{
			int d = first.Length;
			while (d > 0 && char.IsDigit(first[d - 1])) d--;
			int start = int.Parse(first.Substring(d));
			var a = new Sprite[n];
			for (int i = 0; i < n; i++) a[i] = SpriteTable[first.Substring(0, d) + (start + i)];
			return a;
		}

		public void Show()
		{
			fade++;
			ShownAt = ++shows;
			Rendered = true;
			gameObject.active = true;
		}

		public void Hide()
		{
			fade++;
			gameObject.active = false;
		}

		public void HideWithAnim() { Hide(); }
		public void FadeIn() { Show(); }
		public void SetRender(bool b) { Rendered = b; }
		/// <summary>Nothing is drawn, so there is nothing to redraw.</summary>
		public void Refresh() { }
	}

	public static class D_DrakkarGUI
	{
		public static DrakkarGUI MainGUI;
		public static Dictionary<string, DrakkarGUI> Table = new Dictionary<string, DrakkarGUI>();
		/// <summary>The GUI named by SetGUI, whose sprites SPRITE looks up.</summary>
		public static string Current;

		public static void SetGUI(string name) { Current = name; }
		/// <summary>The sprite of that name in the current GUI; none when it has no such sprite.</summary>
		public static Sprite SPRITE(string name)
		{
			Sprite s;
			return Table[Current].SpriteTable.TryGetValue(name, out s) ? s : null;
		}
		public static void Show(string name) { Table[name].Show(); }
		public static void Hide(string name) { Table[name].Hide(); }
		public static void FadeIn(string name, float seconds) { Table[name].Show(); }

		/// <summary>After the fade the GUI is hidden, if asked and if nothing showed it again meanwhile.</summary>
		public static void FadeOut(string name, float seconds, bool hide)
		{
			DrakkarGUI gui = Table[name];
			int fade = ++gui.fade;
			Tweener.DelayCallGUI(gui, t => { if (hide && gui.fade == fade) gui.Hide(); }, seconds);
		}
	}
}

namespace Drakkar.TextBox
{
	public class CCText : MonoBehaviour
	{
		public string Text = string.Empty;
	}
}
