/*
 * Builds in code every object the game's scripts look up: the pools of looks, the GUI screens and
 * their sprites, the spawner's prefabs, the cameras, two fighters and the fight center that
 * carries Game_SC and Game_SM. Small helpers make named placeholders: objects, materials,
 * renderers, sounds, straight curves and clips whose events send "AnimEvent" with a string. Gui
 * records each screen in Guis, and the customize screen's text box goes into TextBoxes; the host
 * walks both lists to print the screen and to find the sprites it touches.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Drakkar;
using Drakkar.TextBox;

/// <summary>
/// Builds in code the scene the engine would load: the objects, components and inspector values the
/// scripts expect. Art and sound are blank placeholders: clips of a set length with the animation
/// events the scripts listen for, materials, textures and sounds with a name.
/// </summary>
static class Scene
{
	/// <summary>
	/// Every screen made by Gui, in the order Build creates them.
	/// </summary>
	public static List<DrakkarGUI> Guis = new List<DrakkarGUI>();
	/// <summary>
	/// Text boxes that the host prints only while their object and all its parents are active.
	/// </summary>
	public static List<CCText> TextBoxes = new List<CCText>();

	/// <summary>
	/// Inactive objects serve as the prefabs and props that are kept out of the scene until used.
	/// </summary>
	static GameObject Obj(string name, GameObject parent = null, bool active = true)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		go.active = active;
		return go;
	}

	static Material Mat(string name) { return new Material { name = name }; }

	static Renderer Rend(GameObject go, string material)
	{
		Renderer r = go.AddComponent<Renderer>();
		r.sharedMaterial = Mat(material);
		return r;
	}

	/// <summary>
	/// By default a one-shot sound effect; looping and music are opted into.
	/// </summary>
	static SoundFX Sound(string name, bool loop = false, SoundFX.TYPE type = SoundFX.TYPE.SFX)
	{
		return new SoundFX { name = name, loop = loop, type = type };
	}

	/// <summary>
	/// Two variants of a sound, named "name 1" and "name 2".
	/// </summary>
	static SoundFX[] Sounds(string name) { return new[] { Sound(name + " 1"), Sound(name + " 2") }; }

	/// <summary>
	/// A straight line from `from` at time 0 to `to` at time 1; Curve(1f, 0f) fades from 1 down to
	/// 0.
	/// </summary>
	static AnimationCurve Curve(float from, float to) { return new AnimationCurve(new Keyframe(0f, from), new Keyframe(1f, to)); }

	/// <summary>A clip of the given length; events are pairs of a time and the message sent then.</summary>
	static void Clip(Animation a, string name, float length, bool loop = false, params object[] events)
	{
		var c = new AnimationClip { name = name, length = length, loop = loop };
		// Events are read in time/message pairs; each time must be a float such as 0.5f, since
		// unboxing a double as float throws.
		for (int i = 0; i < events.Length; i += 2)
			c.AddEvent(new AnimationEvent { time = (float)events[i], functionName = "AnimEvent", stringParameter = (string)events[i + 1] });
		a.AddClip(c, name);
	}

	/// <summary>
	/// A GUI object with its sprites, given as "Name" entries split by commas: "/N" gives N states,
	/// "*" makes a button, "-" starts it hidden.
	/// </summary>
	static DrakkarGUI Gui(string name, string sprites)
	{
		GameObject go = Obj(name);
		DrakkarGUI gui = go.AddComponent<DrakkarGUI>();
		int n = 0;
		// Trimmed entries with empties dropped, so "" (as for GameOver) gives a screen with no
		// sprites.
		foreach (string entry in sprites.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
		{
			// The flags must come in the order /N, then *, then -; "Bonus_1/8*-" gives the name
			// Bonus_1, 8 states, a button, hidden.
			Match m = Regex.Match(entry, @"^(.*?)(?:/(\d+))?(\*)?(-)?$");
			// Sprites are laid out six to a row, 0.1 apart: the eighth entry (n = 7) sits at (0.1,
			// 0.1).
			Drakkar.Sprite s = gui.AddSprite(m.Groups[1].Value, m.Groups[3].Success, m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 1, 0.1f * (n % 6), 0.1f * (n / 6));
			s.SetEnable(!m.Groups[4].Success);
			n++;
		}
		Guis.Add(gui);
		return gui;
	}

	/// <summary>
	/// Numbered("Star", 4, "/2") gives "Star1/2,Star2/2,Star3/2,Star4/2".
	/// </summary>
	static string Numbered(string name, int n, string flags)
	{
		var parts = new List<string>();
		for (int i = 1; i <= n; i++) parts.Add(name + i + flags);
		return string.Join(",", parts);
	}

	public static void Build()
	{
		// POOLS
		ColorPool.Colors = new Color[16];
		// Red steps with i % 4, green with i / 4, blue with (i * 7) % 16: i = 5 gives (1/3, 1/3,
		// 3/15 = 0.2).
		for (int i = 0; i < 16; i++) ColorPool.Colors[i] = new Color((i % 4) / 3f, (i / 4 % 4) / 3f, ((i * 7) % 16) / 15f);
		PatternPool.Patterns = new Texture[4];
		for (int i = 0; i < 4; i++) PatternPool.Patterns[i] = new Texture { name = "Pattern " + i };
		CustomizableModel.gloves = new[] { Mat("Gloves 1"), Mat("Gloves 2") };
		CustomizableModel.bodies = new[] { Mat("Body 1"), Mat("Body 2") };
		// Slot 0 of each prop pool stays null, which a look's prop index of 0 stands for.
		Prop1Pool.Props1 = Props("Head Prop ", 6);
		Prop2Pool.Props2 = Props("Face Prop ", 4);

		// GUIS
		Gui("GUI_Menu", "Play*, Options*, Stats*, Credits*, More*");
		Gui("GUI_Play", "NewGame*, Continue*, 2Play*, Back*");
		Gui("GUI_PlayMulti", "Local*, Lan*, GC*, Back*");
		Gui("GUI_PlayLan", "Create*, Join*, Back*");
		Gui("GUI_PlayLanJoin", "Searching, Back*");
		Gui("GUI_PlayWaitForGame", "Waiting, Back*");
		// Both pause components sit on the pause screen itself.
		DrakkarGUI pause = Gui("GUI_Pause", "Play*, Back*, Options*, Achievements*");
		pause.gameObject.AddComponent<PauseManager_SC>();
		pause.gameObject.AddComponent<PauseManager_SM>();
		Gui("GUI_Resume", "Result, Punches, Hits, Combo, Score, Next*, Retry*, Menu*").gameObject.AddComponent<Resume>();
		Gui("GUI_Resume2P", "Result, Punches1, Hits1, Combo1, Punches2, Hits2, Combo2, Rematch*, Menu*").gameObject.AddComponent<Resume2>();
		DrakkarGUI customize = Gui("GUI_Customize", "Gloves_Col_1*, Gloves_Col_2*, Gloves_Col_3*, Clothes_Col_1*, Clothes_Col_2*, Clothes_Col_3*, Pattern*, Head*, Face*, "
			+ "Mini Stats, Strength Bar, Endurance Bar, Speed Bar, Trainings, Train Strength*, Train Endurance*, Train Speed*, OK*, Back*");
		customize.gameObject.AddComponent<CustomizeMonkey>();
		CCText prepare = Obj("Prepare Text", customize.gameObject).AddComponent<CCText>();
		TextBoxes.Add(prepare);
		Gui("GUI_VS", "Match, VS, Tonight, You, Foe");
		Gui("GUI_Fade", "Fade");
		Gui("GUI_Vignette", "Vignette");
		Gui("GUI_Tut", "Tutorial*").gameObject.AddComponent<Tutorial>();
		Gui("GUI_Options", "Music*, Sfx*, Quality*, Tutorials*, Reset*, Back*").gameObject.AddComponent<Options>();
		Gui("GUI_Credits", "Text, Back*").gameObject.AddComponent<Credits>();
		Gui("Stats", "BestScore, KOs, FinalPunches, GuardBreaks, Parried, BestCombo, Trainings, Strength Bar, Endurance Bar, Speed Bar, Achievements*, Leaderboard*, Back*").gameObject.AddComponent<global::Stats>();
		Gui("GameOver", "");
		Gui("GUI_Confirm", "Text, Yes*, No*, OK*").gameObject.AddComponent<Confirm_SC>();
		// One sprite per ACHIEVEMENTS name except the count entry, so AchieView can find each by
		// its name.
		var names = new List<string>(Enum.GetNames(typeof(ACHIEVEMENTS)));
		names.Remove("ACHIEVEMENT_NUM");
		DrakkarGUI achievements = Gui("GUI_Achievements", string.Join(",", names) + ", Close*");
		achievements.gameObject.AddComponent<AchieView>();
		achievements.gameObject.AddComponent<Achi_Show>();
		Gui("GUI_BarStats", "Strength Bar, Endurance Bar, Speed Bar, Strength, Endurance, Speed, Trainings, OK*").gameObject.AddComponent<BarStats>();
		Gui("GUI_Rate", "Text, Rate*, Later*").gameObject.AddComponent<RateApp>();

		// Twelve three-state punch buttons and four two-state stars; player 2's controls and the
		// glove effects start hidden.
		DrakkarGUI main = Gui("GUI_Main", Numbered("Punches_", 12, "/3*") + "," + Numbered("Star", 4, "/2")
			+ ", Time, Red Energy, Blue Energy, Red Energy Start, Blue Energy Start, Red Energy End, Blue Energy End, Message, Pause*, Blue Bar,"
			+ "GloveBar-, Glove-, GloveAura/2-, GloveBarGlow-,"
			+ "Punch_1/2*, Block_1/2*, Combo1-, Roll_1*-, Bonus_1/8*-, BonusText_1-,"
			+ "Punch_2/2*-, Block_2/2*-, Combo2-, Roll_2*-, Bonus_2/8*-, BonusText_2-");
		main.IsMainGUI = true;
		main.cam = Obj("GUI Camera").AddComponent<Camera>();
		Rend(main.gameObject, "GUI");
		Animation mainAnim = main.gameObject.AddComponent<Animation>();
		Clip(mainAnim, "Gong", 1f);
		Clip(mainAnim, "MainGUI_Enter", 1f);
		main.CustomTransforms = new Transform[7];
		// Seven empty anchors under the main GUI.
		for (int i = 0; i < 7; i++) main.CustomTransforms[i] = Obj("GUI Anchor " + i, main.gameObject).transform;

		// SPAWNED EFFECTS
		D_MainSpawner spawner = Obj("Spawner").AddComponent<D_MainSpawner>();
		var prefabs = new List<GameObject>();
		// Kept in Prefabs in this order; all start inactive.
		foreach (string p in new[] { "P_Health", "P_Shield", "P_Strenght", "P_Speed", "P_Impact", "P_Impact2", "P_Impact3", "P_Block" })
			prefabs.Add(Obj(p, null, false));
		spawner.Prefabs = prefabs.ToArray();

		// CAMERAS
		Camera mainCamera = Obj("Main Camera").AddComponent<Camera>();
		GameObject bulletCamera = Obj("BulletTime Camera");
		Camera bulletCam = bulletCamera.AddComponent<Camera>();
		bulletCamera.AddComponent<Animation>();

		// FIGHTERS, before the fight center so that they start first
		var players = new Monkey_SC[2];
		// The fighter's look is the very CustomSetting in Player.CustomPlayer, so edits on the
		// customize screen reach the fighter.
		for (int i = 0; i < 2; i++) players[i] = Fighter("Monkey" + (i + 1), Player.CustomPlayer[i]);

		// FIGHT CENTER
		GameObject center = Obj("Fight Center");
		Animation a = center.AddComponent<Animation>();
		Clip(a, "MatchBegins", 3f);
		// The only looping clip on the fight center.
		Clip(a, "Struggle", 6f, true);
		for (int i = 1; i <= 4; i++) Clip(a, "Bullet" + i, 1f);
		center.AddComponent<AudioManager>();
		center.AddComponent<NetworkView>();
		Game_SC game = center.AddComponent<Game_SC>();
		game.MainCamera = mainCamera;
		game.BulletTimeCamera = bulletCam;
		game.Players = players;
		game.Flashes = Obj("Flashes");
		game.Coppa = Obj("Coppa");
		game.FamousFoes = new FoeCustom[20];
		// Famous foe i = 7 gets pattern 3, head prop 3, face prop 3 and colours 5, 10, 15, 4, 9,
		// 14, always within the pools built above (16 colours, 4 patterns, 6 head and 4 face
		// props).
		for (int i = 0; i < 20; i++)
		{
			var f = new FoeCustom { Pattern = i % 4, Prop1 = 1 + i % 5, Prop2 = i % 4 };
			for (int c = 0; c < 6; c++) f.Colors[c] = (i * 3 + c * 5) % 16;
			game.FamousFoes[i] = f;
		}
		game.PrepareText = prepare;
		// An identity mapping over 0 to 3.
		game.SpeedRemap = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(3f, 3f));
		game.FoeRollCurve = Curve(1f, 1f);
		game.FoeStartRollCurve = Curve(1f, 1f);
		game.GongCurve = Curve(1f, 0f);
		game.DestinyButtonCurve = Curve(0f, 0f);
		game.MessageFadingCurve = Curve(1f, 0f);
		game.BarsRemap = Curve(0f, 1f);
		game.FloorLight = Color.white;
		game.TrainFloorLight = new Color(0.8f, 0.8f, 1f);
		game.ComboFlash = Color.red;
		game.GongSound = Sound("Gong");
		game.Crowd = Sound("Crowd", true);
		game.Applause = Sound("Applause");
		game.Gym = Sound("Gym", true);
		game.StruggleSound = Sound("Struggle", true);
		game.Click = Sound("Click");
		game.Music = Sound("Music", true, SoundFX.TYPE.MUSIC);
		game.MatchLoop = Sound("Match Loop", true, SoundFX.TYPE.MUSIC);
		game.KO = Sound("KO");
		game.Star = Sound("Star");
		game.BonusSound = Sound("Bonus");
		game.PingSound = Sound("Ping");
		game.DingSound = Sound("Ding");
		game.ScrollProps = Sound("Scroll Props");
		// No attack styles are listed.
		game.AttackModes = new AttackBehaviour[0];
		game.LimitL = Obj("Limit L").transform;
		// The ring's limits sit 2 units either side of the origin.
		game.LimitL.localPosition = new Vector3(-2f, 0f, 0f);
		game.LimitR = Obj("Limit R").transform;
		game.LimitR.localPosition = new Vector3(2f, 0f, 0f);
		game.TrainingRing = Rend(Obj("Ring"), "Ring");
		game.StunnedFX = Obj("Stunned FX");
		game.TrainingStage = Obj("Training Stage");
		GameObject pear = Obj("Pear", game.TrainingStage);
		Clip(pear.AddComponent<Animation>(), "Swing", 0.5f);
		pear.AddComponent<Pear>();
		game.FightTexture = new Texture { name = "Fight" };
		game.TrainingTexture = new Texture { name = "Training" };
		// Game_SM is added after Game_SC, with its state changes logged.
		Game_SM sm = center.AddComponent<Game_SM>();
		sm.LogChanges = true;
	}

	static GameObject[] Props(string name, int n)
	{
		var props = new GameObject[n];
		// Starts at 1, leaving slot 0 empty; odd slots (1, 3, 5) can be coloured.
		for (int i = 1; i < n; i++)
		{
			props[i] = Obj(name + i, null, false);
			Prop p = props[i].AddComponent<Prop>();
			p._renderer = Rend(props[i], name + i);
			p.Colorable = i % 2 == 1;
		}
		return props;
	}

	static Monkey_SC Fighter(string name, CustomSetting setting)
	{
		GameObject go = Obj(name);
		Animation a = go.AddComponent<Animation>();
		Clip(a, "Idle", 1f, true);
		// The Fight loop sends "snd" halfway through.
		Clip(a, "Fight", 1f, true, 0.5f, "snd");
		Clip(a, "Forward", 0.5f, true);
		Clip(a, "Back", 0.5f, true);
		// Each punch sends "att" early in its clip, at 0.12 to 0.16 seconds.
		Clip(a, "Punch_1", 0.6f, false, 0.12f, "att");
		Clip(a, "Punch_2", 0.6f, false, 0.12f, "att");
		Clip(a, "Punch_3", 0.7f, false, 0.15f, "att");
		Clip(a, "Punch_4", 0.8f, false, 0.16f, "att");
		// The final punch lands ("_hit") at 0.4 seconds of its 1.2.
		Clip(a, "Punch", 1.2f, false, 0.4f, "_hit");
		Clip(a, "FallBack", 0.3f, true);
		Clip(a, "B_Hit", 0.3f);
		Clip(a, "B_Hit2", 0.3f);
		Clip(a, "BBreak", 0.5f);
		Clip(a, "Break", 0.8f);
		foreach (string hit in new[] { "Hit_1a", "Hit_1b", "Hit_2a", "Hit_2b" }) Clip(a, hit, 0.4f);
		Clip(a, "Hit_3a", 0.6f);
		Clip(a, "Hit_4", 0.7f);
		Clip(a, "Hit", 1.2f);
		// A knock-out must reach the fight center before the winner's punch ends: 0.4 + 1 < 1.2 + 0.5.
		Clip(a, "KO", 1f);
		foreach (string pose in new[] { "Win_1", "Win2_1", "Lose_1" }) Clip(a, pose, 1f);
		foreach (string pose in new[] { "Win_2", "Win2_2", "Lose_2" }) Clip(a, pose, 1f, true);
		// Each Train loop sends "pear" twice, a quarter and three quarters of the way through.
		Clip(a, "Train", 1f, true, 0.25f, "pear", 0.75f, "pear");
		go.AddComponent<AudioManager>();
		go.AddComponent<AnimEvents>();
		Monkey_SC sc = go.AddComponent<Monkey_SC>();
		// The fighter's state machine also logs its changes.
		go.AddComponent<Monkey_SM>().LogChanges = true;
		go.AddComponent<RootMotion>();
		sc.Center = Obj("Center", go).transform;
		sc.HitSpot = Obj("Hit Spot", go).transform;
		sc.BlockSpot = Obj("Block Spot", go).transform;
		sc.AuraSpot = Obj("Aura Spot", go).transform;
		sc.LeftHand = Hand("Left Hand", go);
		sc.RightHand = Hand("Right Hand", go);
		MonkeyCustomize look = go.AddComponent<MonkeyCustomize>();
		look.Glove1 = Rend(Obj("Glove 1", go), "Glove");
		look.Glove2 = Rend(Obj("Glove 2", go), "Glove");
		look.Body = Rend(Obj("Body", go), "Body");
		look.HeadProp = Obj("Head", go).transform;
		look.FaceProp = Obj("Face", go).transform;
		look.CustomSetting = setting;
		sc.Customization = look;
		MonkeySound s = go.AddComponent<MonkeySound>();
		s.HitL = Sounds("Hit Low");
		s.HitM = Sounds("Hit Mid");
		s.HitH = Sounds("Hit High");
		s.BlockL = Sounds("Block Low");
		s.BlockH = Sounds("Block High");
		s.Punches = Sounds("Punch");
		s.FinalPunch = Sounds("Final Punch");
		s.GuardBreak = Sounds("Guard Break");
		sc.Sounds = s;
		return sc;
	}

	/// <summary>
	/// A hand carries a trail and a TrailClear beside it.
	/// </summary>
	static GameObject Hand(string name, GameObject fighter)
	{
		GameObject hand = Obj(name, fighter);
		hand.AddComponent<TrailRenderer>();
		hand.AddComponent<TrailClear>();
		return hand;
	}
}
