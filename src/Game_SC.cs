/*
 * Runs one boxing match as a state controller: it counts down each round on GongTimer, offers
 * "destiny" tap buttons and bonus pickups in the last seconds of a round, settles who gets the
 * final punch, and moves the state machine on to PUNCHING, FIGHT or end of match. It also drives
 * the HUD (energy bars, round stars, combo badges), time effects (Freeze and BulletTime), crowd
 * and music fades, and the choice of the next foe. Online play goes through MPSendMessage, which
 * uses either the Game Center binding or Unity's legacy NetworkView RPCs; each incoming [RPC]
 * method is named after the message it handles and acts on Players[1], the remote fighter. The
 * static instance set in SC_Awake lets static helpers and callbacks reach the scene object.
 * Handle_Freeze and Handle_BulletTime share lastTimeScale, and several methods share the loop
 * counters i, j and k.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Drakkar;
using Drakkar.TextBox;

using Drakkar.Examples;


public class Game_SC : Drakkar.State_Controller
{
	//variabili usate ad ogni ciclo di gioco
	public static float			MatchTime;
	
	public const float BOSS_MULTIPLIER = 1.1f;
	public const float TRAIN_STRENGTH_SCALE = 0.034f;
	public const float TRAIN_ENDURANCE_SCALE = 0.068f;
	public const float TRAIN_SPEED_SCALE = 0.028333334f;
	
	public bool AI = true;
	
	public const float BULLETTIME_SOUND_SLOW = 0.50f;
	
	/// <summary>
	/// Rounds per match. round counts from 0, so PlayGong labels round 0 as "1", and the match ends
	/// once round reaches 5.
	/// </summary>
	public const int ROUND_NUMBER = 5;
	public const float CHALLENGE_ENERGY_RECOVER = 20f;
	public const float STRUGGLE_TIME = 6f;

	/// <summary>
	/// Drives the foe choice and bonuses: from match 5 on bonuses can appear, and specific numbers
	/// pick a famous foe. OnInviteReceived sets it to MAX_MATCHES_NUMBER.
	/// </summary>
	internal int MatchNumber;
	internal int round;

	/// <summary>
	/// Seconds left in the round; UpdateTime lowers it each frame. Destiny buttons appear at
	/// EventButtonsTime and are resolved at 0. On a multiplayer client MPTime overwrites it with
	/// the server's value.
	/// </summary>
	internal float GongTimer;
	
	/// <summary>
	/// Last whole second written to s_Time. SetGongTimer sets it to 1000 so the next UpdateTime
	/// always redraws the label.
	/// </summary>
	internal int lastGongTimer;

	public static float limitL;
	public static float limitR;

	/// <summary>
	/// Twelve destiny button sprites: indexes 0 to 5 belong to the first player and 6 to 11 to a
	/// second local player.
	/// </summary>
	internal Drakkar.Sprite[] s_EventButtons;

	[System.NonSerialized]
	public bool			GCEnable = false; // Valido per gli achievement
	
	internal Drakkar.Sprite	s_Time;
	internal Drakkar.Sprite	s_Message;

	internal Drakkar.Sprite	s_Pause;

	internal Drakkar.Sprite	s_GloveBar;
	internal Drakkar.Sprite	s_Glove;
	internal Drakkar.Sprite	s_GloveAura;
	internal Drakkar.Sprite	s_GloveBarGlow;
	internal Drakkar.Sprite	s_FoeName;
	/// <summary>
	/// For this and the next two arrays, index 0 is Players[0] and index 1 is Players[1].
	/// </summary>
	internal Drakkar.Sprite[]	s_EnergyBar = new Drakkar.Sprite[2];
	internal Drakkar.Sprite[]	s_EnergyBarStart = new Drakkar.Sprite[2];
	internal Drakkar.Sprite[]	s_EnergyBarEnd = new Drakkar.Sprite[2];

	/// <summary>
	/// UpdatePlayersGUI lights one entry per finished round, using the first four.
	/// </summary>
	internal Drakkar.Sprite[]	s_Stars;

	public Color	FloorLight;
	public Color	TrainFloorLight;
	public Color	ComboFlash;

	public Camera	MainCamera;
	
	public Camera	BulletTimeCamera;
	
	/// <summary>
	/// Index 0 is the local fighter and index 1 is the foe; every incoming multiplayer message
	/// writes to index 1.
	/// </summary>
	public Monkey_SC[]	Players;

	public GameObject Flashes;
	
	internal string		PlayerName = "Player1";
	internal string		FoeName = "Player2";
	/// <summary>
	/// Single slot, filled with the peer's id when a Game Center player connects.
	/// </summary>
	internal string[]		FoeId = new string[1] {string.Empty};
	//fine GC
	public static float			Freeze;
	/// <summary>
	/// Seconds of slow motion (timeScale 0.1) still to run, for example 1.3 after MPKO.
	/// </summary>
	public static float			BulletTime;
	
	//Punch reading
	internal float		PlayersDistance;
	internal bool			KeepDistance = true;
	internal float 		BoxingPower;
	internal float		BoxingDelta;
	/// <summary>
	/// Last boxing increment received from the peer through MPRoll.
	/// </summary>
	internal float MPBoxingInc;
	//end Boxing
	
	public static GAMETYPE		GameType = GAMETYPE.NORMAL;
	
	//Multiplayer and resume
	internal int 		MPHealthSync;
	//end Multiplayer and resume
	
	public const float	BOXING_RANGE = 0.1f;
	public const float	BOXING_INCREASE = 0.2f;
	public const float BOXING_DECREASE = 0.9f;
	public const int	BOXING_DELTA_THRESHOLD = 2;
	public const float 	BOXING_MIN_PUNCH_TIME = 0.2f;
	public const float 	BOXING_MIN_CHANCE = 0.8f;
	public const float 	BOXING_MAX_PUNCH_TIME = 0.1f;
	public const float 	BOXING_MAX_CHANCE = 1f;
	internal float 				BoxingAnimation = 0f;
	
	/// <summary>
	/// ChooseFamousFoe reads indexes up to 19, so this needs at least 20 entries.
	/// </summary>
	public FoeCustom[]	FamousFoes;
	
	/// <summary>
	/// Match count that OnInviteReceived gives an invited client.
	/// </summary>
	public const int	MAX_MATCHES_NUMBER = 20;
	public GameObject	Coppa;
	
	
	//boxing
	public const float ROUND_DURATION = 20f;
	public const float PUNCH_REACH = 0.99f;
	
	public Drakkar.TextBox.CCText	PrepareText;

	internal float		MaxGongTimer = ROUND_DURATION;
	
	public AnimationCurve SpeedRemap;
	
	public Drakkar.SoundFX	GongSound;
	
	public Drakkar.SoundFX	Crowd;
	public Drakkar.SoundFX	Applause;
	public Drakkar.SoundFX	Gym;
	public Drakkar.SoundFX	StruggleSound;
	public Drakkar.SoundFX	Click;
	public Drakkar.SoundFX	Music;
	public Drakkar.SoundFX	MatchLoop;
	public Drakkar.SoundFX	KO;
	public Drakkar.SoundFX	Star;
	public Drakkar.SoundFX	BonusSound;
	public Drakkar.SoundFX	PingSound;
	public Drakkar.SoundFX	DingSound;
	public Drakkar.SoundFX	ScrollProps;
	
	public AnimationCurve	FoeRollCurve;
	public AnimationCurve	FoeStartRollCurve;
	public AnimationCurve	GongCurve;
	public AnimationCurve	DestinyButtonCurve;
	public AnimationCurve	MessageFadingCurve;
	
	public AnimationCurve	BarsRemap;
	
	/// <summary>
	/// NetworkView used for RPC calls whenever Player.GCMultiplayer is false.
	/// </summary>
	internal NetworkView	NView;
	
	/// <summary>
	/// Who won the destiny event: -1 means undecided, 0 the local or first player, 1 the opponent
	/// or second player. ShowEvent resets it to -1.
	/// </summary>
	internal int destinyWinner = -1;
	
	public AttackBehaviour[] AttackModes;
	
	/// <summary>
	/// Remaining round time, in seconds, at which HandleEvents calls ShowEvent.
	/// </summary>
	internal float		EventButtonsTime = 2f;
	/// <summary>
	/// One entry per event button sprite: active marks a button offered this round and saved marks
	/// one already tapped.
	/// </summary>
	Destiny_Button[] 	DestinyButtons = new Destiny_Button[12];
	/// <summary>
	/// Buttons a player must tap to win the event. ShowEvent raises it to 3 for multiplayer.
	/// </summary>
	internal int			DestinyTouches = 2;
	/// <summary>
	/// Taps counted for buttons 0 to 5, with currentDestinySaved2 below counting buttons 6 to 11.
	/// </summary>
	internal int 				currentDestinySaved;
	internal int 				currentDestinySaved2;
	internal bool 				showEventButtons = false;
	/// <summary>
	/// Slot flags used while ShowEvent places buttons, so two buttons or a bonus never share a
	/// slot.
	/// </summary>
	bool[] 				eventButtons = new bool[12];

	internal Animation 				_cameraAnimation;
	public Transform		LimitL;
	public Transform		LimitR;
	
	internal float		StruggleTime;
	internal int		StruggleVictim = 0;

	public Renderer		TrainingRing;
	
	public GameObject	StunnedFX;
	public GameObject	TrainingStage;
	public Texture		FightTexture;
	public Texture		TrainingTexture;

	internal float 		BonusChance = 0f;
	/// <summary>
	/// Bonus offered to Players[0]; BonusType2 is the one offered to a second local player. NONE
	/// disables bonus input in HandleEvents.
	/// </summary>
	internal BONUSTYPE			BonusType = BONUSTYPE.NONE;
	internal BONUSTYPE			BonusType2 = BONUSTYPE.NONE;
	
	/// <summary>
	/// Time.timeScale saved before a freeze or slow motion; -1 means no time effect is active and
	/// nothing is to be restored.
	/// </summary>
	internal float 		lastTimeScale = -1f;


	//Achievements
	[System.NonSerialized]
	public string GCLeaderboardID = "com.example.gcl.monkeyboxing";

	/// <summary>
	/// Camera clips for bullet time; Handle_BulletTime picks one with Random.Range(0, 4), which
	/// returns 0 to 3.
	/// </summary>
	string[] BulletAnims = {"Bullet1", "Bullet2", "Bullet3", "Bullet4"};
	
	public static Game_SC instance = null;
	
	internal bool canStruggle = false;

	/// <summary>
	/// When false, ChooseFoe keeps the current foe once and then sets it back to true.
	/// </summary>
	internal bool customizeFoe = true;
	
	
	public void HandleOpenClik()
	{
	}
	
	public void HideOpenClik()
	{
	}

	/// <summary>
	/// Hooks the match, connect, disconnect and invite events before authenticating, so they are in
	/// place by the time a match can be found.
	/// </summary>
	public void GamecenterAuthenticate()
	{
		GameCenterMultiplayerBinding.matchFound += GCConnected;
		GameCenterMultiplayerBinding.playerConnected += GCPlayerConnected;
		GameCenterMultiplayerBinding.playerDisconnected += GCPlayerDisconnected;
		GameCenterMultiplayerBinding.invitationReceived += OnInviteReceived;
		Social.localUser.Authenticate(ProcessAuthentication);
	}

	/// <summary>
	/// On success takes the platform user name, syncs achievements and reports the best score; a
	/// failure does nothing.
	/// </summary>
	private void ProcessAuthentication(bool success)
	{
		if (success)
		{
			PlayerName = Social.localUser.userName;
			Social.Active.LoadAchievements(AchiLoaded);
			GCSendScore();
		}
	}

	/// <summary>
	/// First pass: every remote achievement at 100 percent is marked unlocked locally. The id is
	/// cut to the text after its last '.', for example "x.y.Name" gives "Name", or the whole id
	/// when there is no dot, and parsed with Enum.Parse, which throws if the text is not an
	/// ACHIEVEMENTS name.
	/// </summary>
	void AchiLoaded( UnityEngine.SocialPlatforms.IAchievement[] achi )
	{
		Drakkar.DDebug.Log("Achievements Sync");
		foreach( UnityEngine.SocialPlatforms.IAchievement ac in achi )
		{
			Drakkar.DDebug.Log("ACHIEVEMENT: " + ac.id + " -->" + ac.percentCompleted);
			string 		name = ac.id.Substring(ac.id.LastIndexOf(".") + 1 );
			int			id = (int)System.Enum.Parse(typeof(ACHIEVEMENTS), name);
			if (!Achievements.achievements[id])
				if (ac.percentCompleted >= 100f)
				{
					Achievements.achievements[id] = true;
				}
		}
		// Second pass: every achievement unlocked locally but not complete remotely is reported at
		// 100 percent, prefixed with the bundle string. The loop covers every ACHIEVEMENTS entry,
		// so Achievements.achievements must hold at least ACHIEVEMENT_NUM entries.
		for (int i = 0; i < (int)ACHIEVEMENTS.ACHIEVEMENT_NUM; i++)
		{
				if (Achievements.achievements[i])
				 if (!SearchAchievement(achi, ((ACHIEVEMENTS)i).ToString().Trim()))
					Social.Active.ReportProgress(Achi_Show.instance.bundle + ((ACHIEVEMENTS)i).ToString().Trim(), 100f,	delegate(bool result) {
							Drakkar.DDebug.Log("Sending: " + result);
						});
		}
	}
	
	/// <summary>
	/// True only when some remote achievement has the same final id part and is at 100 percent; a
	/// partly done remote entry still counts as missing.
	/// </summary>
	private bool SearchAchievement( UnityEngine.SocialPlatforms.IAchievement[] achi, string ac )
	{
			foreach ( UnityEngine.SocialPlatforms.IAchievement a in achi )
		{
			string 		name = a.id.Substring(a.id.LastIndexOf(".") + 1 );
			if (name == ac)
				if (a.percentCompleted >= 100f)
				{
					return true;
				}
			}
			return false;
	}
	
	public void SyncAchievements(List<GameCenterAchievement> remoteAchievements)
	{
	}

	/// <summary>
	/// Loop counters shared by HandleEvents, LoseEvent, HideAllDestinyButtons and ShowEvent.
	/// HideAllDestinyButtons, called from inside HandleEvents' first loop, leaves i at 12 and so
	/// ends that loop.
	/// </summary>
	int i;
	int j;
	int k;
	
	/// <summary>
	/// Reports Player.Stats.MaxScore to the leaderboard; ProcessReportScore gets the result.
	/// </summary>
	public void GCSendScore()
	{
		Social.Active.ReportScore(Player.Stats.MaxScore, GCLeaderboardID, ProcessReportScore);
	}
	
	private void ProcessReportScore(bool success)
	{
		if (success)
		{
			Drakkar.DDebug.Log("TEST_____Punteggio inviato " + Mathf.FloorToInt(Player.Stats.MaxScore).ToString());
			GCEnable = true;
		}else
		{
			Drakkar.DDebug.Log("TEST_____Non connesso");
			GCEnable = false;
		}
	}
	
	public void ShowLeaderboard()
	{
		Social.Active.ShowLeaderboardUI();
	}
	
	/// <summary>
	/// Both panels lose focus before the achievements view opens, so they stop taking input under
	/// it.
	/// </summary>
	public void ShowAchievements()
	{
		D_DrakkarGUI.Table["Stats"].Focus = false;
		D_DrakkarGUI.Table["GameOver"].Focus = false;
		AchieView.Show(this);
	}
	
	public void StartGCGame()
	{
		// The matchmaker asks for exactly two players.
		GameCenterMultiplayerBinding.showMatchmakerWithMinMaxPlayers(2, 2);
	}

	/// <summary>
	/// msg is the remote method name. On Game Center it goes as text to all peers with the reliable
	/// flag set; otherwise as an RPC to the other connections only, with no arguments.
	/// </summary>
	public void MPSendMessage(string msg)
	{
		if (Player.GCMultiplayer)
		{
			GameCenterMultiplayerBinding.sendMessageToAllPeers("Fight Center", msg, string.Empty, true);
		}else
			NView.RPC(msg, RPCMode.Others, new object[0]);
	}
	
	/// <summary>
	/// Same routing as above, with one string argument passed to the remote method.
	/// </summary>
	public void MPSendMessage(string msg, string par)
	{
		if (Player.GCMultiplayer)
		{
			GameCenterMultiplayerBinding.sendMessageToAllPeers("Fight Center", msg, par, true);
		}else
			NView.RPC(msg, RPCMode.Others, new object[1] {par} );
	}
	
	/// <summary>
	/// With Unity networking RPCMode.All runs the method on the sender too; the Game Center branch
	/// still sends only to peers.
	/// </summary>
	public void MPSendMessageAll(string msg, string par)
	{
		if (Player.GCMultiplayer)
		{
			GameCenterMultiplayerBinding.sendMessageToAllPeers("Fight Center", msg, par, true);
		}else
			NView.RPC(msg, RPCMode.All, new object[1] {par} );
	}
	
	/// <summary>
	/// For Game Center the peer is told with GCDisconnected before the local side leaves the match.
	/// </summary>
	public void Disconnect()
	{
		if (!Player.GCMultiplayer)
		{
			Network.Disconnect();
		}
		else
		{
			Drakkar.DDebug.Log("Disconnessione dal Match");
			MPSendMessage("GCDisconnected");
			GameCenterMultiplayerBinding.disconnectFromMatch();
		}
	}
	
	/// <summary>
	/// Handshake: a client sends its name from GCConnected, and the server stores it and answers
	/// with its own name through GCSetServerName.
	/// </summary>
	private void GCSetClientName(string par)
	{
		if (Player.IsServer)
		{
			Player.Connected = true;
			Drakkar.DDebug.Log("Nome del client: " + par);
			FoeName = par;
			MPSendMessage("GCSetServerName", PlayerName);
		}
	}
	
	/// <summary>
	/// The server receiving this message means its own broadcast came back; it is only logged.
	/// </summary>
	private void GCSetServerName(string par)
	{
		if (!Player.IsServer)
		{
			Player.Connected = true;
			Drakkar.DDebug.Log("Nome del server: " + par);
			FoeName = par;
		}else
			Drakkar.DDebug.Log("Mi è arrivato il messaggio mandato da me stesso!!! BELLA CAZZATA!");
	}
	
	private void GCDisconnected(string par)
	{
		Get_Msg("disconnected", this);
	}
	
	
	
	[RPC]
	void MPPause()
	{
		PauseManager_SC.Show();
	}
	
	[RPC]
	void MPPauseOFF()
	{
		PauseManager_SC.Dismiss();
	}
	
	[RPC]
	void MPPunch(string par)
	{
		Game_SM.STATES  cur_st = (Game_SM.STATES)current_state;
		if (cur_st == Game_SM.STATES.FIGHT)
		{
			Players[1].lastAttackAnim = D_TextFiles.Int(par);
			Players[1].Get_Msg("MPPunch", this);
		}
	}
	
	[RPC]
	void MPPos(string par)
	{
		
		float[] p = D_TextFiles.Floats(par);
		if (p == null || p.Length < 2)
			return;
		
		Vector3 position = Players[1]._transform.localPosition;
		
		position.z = -p[0];
		Players[1]._transform.localPosition = position;
		Players[1].Energy = p[1];
		
	}
	
	[RPC]
	void MPBlockON()
	{
		Game_SM.STATES  cur_st = (Game_SM.STATES)current_state;
		if (cur_st == Game_SM.STATES.FIGHT)
		{
			Players[1].Get_Msg("MPBlockON", this);
		}
	}
	
	[RPC]
	void MPBlockOFF()
	{
		Game_SM.STATES  cur_st = (Game_SM.STATES)current_state;
		if (cur_st == Game_SM.STATES.FIGHT)
		{
			Players[1].Get_Msg("MPBlockOFF", this);
		}
	}
	
	[RPC]
	void MPWinEvent(string par)
	{
		Game_SM.STATES  cur_st = (Game_SM.STATES)current_state;
		if (cur_st == Game_SM.STATES.BOXING || cur_st == Game_SM.STATES.STRUGGLE)
		{
		}else
		{
			if (destinyWinner == -1)
			{
				UnityEngine.Debug.Log("Vince l'Altro!");
				destinyWinner = 1;
				HideAllDestinyButtons();
				showEventButtons = false;
				WinEvent();
			}else
			{
				if (GongTimer < Drakkar.D_TextFiles.Float(par))
				{
					destinyWinner = 1;
					UnityEngine.Debug.Log("Vince l'Altro!");
					HideAllDestinyButtons();
					showEventButtons = false;
					WinEvent();
				}
			}
		}
	}
	
	[RPC]
	void MPBonus(string par)
	{
		_audioM.AddSound(BonusSound,3);
		switch(par)
		{
			case "Health":
			{
				Players[1].ApplyHealthBonus();
				break;
			}
			case "Shield":
			{
				Players[1].ApplyShieldBonus();
				break;
			}
			case "Strength":
			{
				Players[1].ApplyStrengthBonus();
				break;
			}
			case "Speed":
			{
				Players[1].ApplySpeedBonus();
				break;
			}
		}
	}
	
	[RPC]
	void MPCustomize()
	{
		PlayClick();
		
		CustomizeMonkey.CurrentPlayer = 0;
		
		instance.Get_Msg("play", null);
		
		Player.ClientReady = !Player.IsServer;
		instance.StopCrowd();
		Drakkar.D_DrakkarGUI.Table["GUI_Resume2P"].HideWithAnim();
		
	}
	
	[RPC]
	void MPRoll(string par)
	{
		float[] p  = Drakkar.D_TextFiles.Floats(par);
		if (p == null || p.Length < 2)
			return;
		MPBoxingInc = p[0];
		BoxingDelta = (BoxingDelta - p[1]) * 0.5f;
	}
	
	[RPC]
	void MPHealth(string par)
	{
		Players[1].Energy = D_TextFiles.Float(par);
	}
	
	/// <summary>
	/// Needs three ints (punches, successful punches, best combo) before resuming; shorter input is
	/// dropped and no resume happens.
	/// </summary>
	[RPC]
	void MPResumeData(string par)
	{
		int[] i = D_TextFiles.Ints(par);
		if (i == null || i.Length < 3)
			return;
		Players[1].Punches = i[0];
		Players[1].SuccPunches = i[1];
		Players[1].comboMaxCounter = i[2];
		Get_Msg("MPresume", this);
	}
	
	[RPC]
	void MPPunching(string par)
	{
		Players[0].acceptInput = true;
		Players[1].acceptInput = true;
		
		destinyWinner = Drakkar.D_TextFiles.Int(par);
		
		Get_Msg("Punching", this);
		
		s_GloveBar.SetEnable(false);
		s_Glove.SetEnable(false);
		s_GloveAura.SetEnable(false);

	}
	
	[RPC]
	void MPRound(string par)
	{
		
		int r = Drakkar.D_TextFiles.Int(par);
		
		Game_SM.STATES  cur_st = (Game_SM.STATES)current_state;
		
		switch(cur_st)
		{
			case Game_SM.STATES.BOXING:
			case Game_SM.STATES.STRUGGLE:
				break;
			default:
			{
				HideAllDestinyButtons();
				
				if (round < r)
				{
					round = r;
					State_Machine.Force_Change_State((byte)Game_SM.STATES.FIGHT);
				}
				break;
			}
		}
	}
	
	
	
	[RPC]
	void MPChallenge()
	{
		Players[1].GoToStruggle();
		
		Tweener.LerpCallGUI(this, null, delegate(float t)
		{
			instance.Get_Msg("struggle", Players[1]);
		}, 1f, null);
	}
	
	[RPC]
	void MPKO()
	{
		D_DrakkarGUI.MainGUI.SetRender(true);
		BulletTime = 1.3f;
		Players[1].Get_Msg("ko", this);
	}
	
	
#region UdpServerMultiplayer
	
	/// <summary>
	/// Drops any current connection, then hosts a server for one client on port 25500 without NAT
	/// punch-through.
	/// </summary>
	public void StartLANServer()
	{
			UnityEngine.Network.Disconnect();
			UnityEngine.Network.incomingPassword = "<LAN_PASSWORD>";
			UnityEngine.Network.InitializeServer(1, 25500, false);
	}
	
	#region Server Callbacks
	
	/// <summary>
	/// Once the server is up it is announced through UDPServer so clients can find it.
	/// </summary>
	void OnServerInitialized()
	{
		Debug.Log("Server Inizializzato");
		UDPServer.Create("MB_Server", "multiplayer");
			
	}
	
	void OnPlayerConnected(NetworkPlayer player)
	{
		Player.Connected = true;
		DDebug.Log(player.ipAddress + " connesso!");
	}
	
	/// <summary>
	/// Checking Connected and clearing it before sending means "disconnected" is sent once per lost
	/// connection; OnDisconnectedFromServer does the same on the client side.
	/// </summary>
	void OnPlayerDisconnected(NetworkPlayer player)
	{
		if (Player.Connected && Player.IsServer)
		{
			Player.Connected = false;
			DDebug.Log("Disconnessione!");
			Get_Msg("disconnected", this);
		}
	}
	
	void OnDisconnectedFromServer(NetworkDisconnection info)
	{
		if (Player.Connected && !Player.IsServer)
		{
			Player.Connected = false;
			DDebug.Log("Disconnessione!");
			Get_Msg("disconnected", this);
		}
	}
	
	[RPC]
	void P2Combat(string par)
	{
		DDebug.Log("Combat par:" + par);
		
		float[] 	p  = Drakkar.D_TextFiles.Floats(par);
		if (p == null || p.Length < 3)
			return;
		
		Players[1].PowerMultipler = p[0];
		Players[1].ResistanceMultiplier = p[1];
		Players[1].AttackSpeed = p[2];
	}
	
	
	[RPC]
	void P2Ready(string par)
	{
		Debug.Log("Customization par:" + par);
		
		int[] p  = Drakkar.D_TextFiles.Ints(par);
		if (p == null || p.Length < 9)
			return;

		for (int k = 0; k < 6; k++)
		{
			Player.CustomPlayer[1].Colors[k] = p[k];
		}
		
		Player.CustomPlayer[1].Pattern = p[6];
		Player.CustomPlayer[1].Prop1 = p[7];
		Player.CustomPlayer[1].Prop2 = p[8];
		
		Player.ClientReady = true;
	}
	
	[RPC]
	void MPTime(string par)
	{
		GongTimer = Drakkar.D_TextFiles.Float(par);
	}
	
	[RPC]
	void ServerReady(string par)
	{
		P2Ready(par);
		Drakkar.D_DrakkarGUI.Table["GUI_PlayWaitForGame"].Hide();
		Get_Msg("mp_ready", this);
	}
	
	
#endregion
	
#endregion UdpServerMultiplayer
	
#region GameCenterMultiplayer
	
	void GCPlayerConnected( string id )
	{
		Player.Connected = true;
		FoeId[0] = id;
		Drakkar.DDebug.Log("Player connesso ID: " + id);
	}
	
	void GCPlayerDisconnected( string id )
	{
		if (Player.Connected && Player.IsServer)
		{
			Player.Connected = false;
			DDebug.Log("Disconnessione!");
			Get_Msg("disconnected", this);
		}
	}
	
	/// <summary>
	/// Both roles switch to Game Center messaging; only the client sends its name, which starts the
	/// name handshake. The int argument is not read.
	/// </summary>
	void GCConnected(int i)
	{
		Get_Msg("GCconnected", this);
		if (Player.IsServer)
		{
			Player.GCMultiplayer = true;
			Drakkar.DDebug.Log("Connesso come Server!");
		}
		else
		{
			Player.GCMultiplayer = true;
			MPSendMessage("GCSetClientName", PlayerName);
			Drakkar.DDebug.Log("Connesso come Client!");
		}
	}
	
	/// <summary>
	/// An invited player always joins as a two-player client of a normal game.
	/// </summary>
	void OnInviteReceived()
	{
		Player.Number = 2;
		
		GameType = GAMETYPE.NORMAL;
		Player.Multiplayer = true;
		Player.GCMultiplayer = true;
		Player.IsServer = false;
		
		MatchNumber = MAX_MATCHES_NUMBER;
		
		GameCenterMultiplayerBinding.showMatchmakerWithMinMaxPlayers(2, 2);
		Get_Msg("GCconnected", this);
		Player.ClientReady = true;
	}
#endregion GameCenterMultiplayer
	
#region UDPClientMultiplayer
	
	void OnFailedToConnect(NetworkConnectionError error)
	{
		Debug.Log("Errore di Connessione: " + error);
	}
#endregion UDPClientMultiplayer
	
	/// <summary>
	/// Static so UI code can call it; it needs instance, which SC_Awake sets.
	/// </summary>
	public static void PlayClick()
	{
		instance._audioM.AddSound(instance.Click, 2);
	}
	
	protected override void SC_Awake()
	{
		instance = this;
		ArtificialIntelligence.enabled = AI;
		BulletTimeCamera.enabled = false;
	}
	
	public void SetQuality()
	{
		Drakkar.D_DrakkarGUI.Table["GUI_Vignette"].SetRender(Player.Stats.HighQuality);
	}
	

	/// <summary>
	/// In NORMAL games it shows the next round label, for example "round" text plus 1 when round is
	/// 0, or the match-end label, and then sends "end" once round has reached ROUND_NUMBER. Both
	/// fighters' last hit times and combo counters are reset either way.
	/// </summary>
	public void PlayGong()
	{
		Drakkar.D_DrakkarGUI.MainGUI._animation.Play("Gong");
		Drakkar.D_DrakkarGUI.MainGUI._animation["Gong"].time = 0f;
		_audioM.AddSound(GongSound,3);
		
		Drakkar.Rumbler.Play_Rumble(this, Drakkar.D_DrakkarGUI.MainGUI.CustomTransforms[0], 1f, 0.02f, TimeSlices.OneSecond, GongCurve);
		
		
		if (GameType == GAMETYPE.NORMAL)
		{
			s_Message.SetEnable(true);
			if (round < ROUND_NUMBER)
			{
				s_Message.SetText(Drakkar.DrakkarText.Tables["Menu"][0]["<round>"] + (round + 1).ToString());
			}
			else
			{
				s_Message.SetText(Drakkar.DrakkarText.Tables["Menu"][0]["<matchend>"]);
				Get_Msg("end", this);
			}
	
			Drakkar.Tweener.LerpSpriteCallGUI(this,
			FlyMessage,
			delegate(float t, Drakkar.Sprite s)
			{
				s.SetEnable(false);
			},
			1f, null, s_Message);
		}
		
				
		Players[0].lastHitTime = 0f;
		Players[1].lastHitTime = 0f;
		
		Players[0].comboCounter = 0;
		Players[1].comboCounter = 0;
	}
	
	
	/// <summary>
	/// The KO sound is queued on channels 2 and 3.
	/// </summary>
	public void PlayKO()
	{
		Drakkar.D_DrakkarGUI.MainGUI._animation.Play("Gong");
		Drakkar.D_DrakkarGUI.MainGUI._animation["Gong"].time = 0f;
		Drakkar.Rumbler.Play_Rumble(this, Drakkar.D_DrakkarGUI.MainGUI.CustomTransforms[0], 1f, 0.02f, TimeSlices.OneSecond, GongCurve);
		
		s_Message.SetEnable(true);
		s_Message.SetText(Drakkar.DrakkarText.Tables["Menu"][0]["<ko>"]);
		_audioM.AddSound(KO, 2);
		_audioM.AddSound(KO, 3);
		Drakkar.Tweener.LerpSpriteCallGUI(this,
		FlyMessage,
		delegate(float t, Drakkar.Sprite s)
		{
			s.SetEnable(false);
		},
		1f, null, s_Message);

	}
	
	public void PlayChallenge()
	{
		_audioM.AddSound(GongSound,3);
		Drakkar.D_DrakkarGUI.MainGUI._animation.Play("Gong");
		Drakkar.D_DrakkarGUI.MainGUI._animation["Gong"].time = 0f;
		Drakkar.Rumbler.Play_Rumble(this, Drakkar.D_DrakkarGUI.MainGUI.CustomTransforms[0], 1f, 0.02f, TimeSlices.OneSecond, GongCurve);
		
		s_Message.SetEnable(true);
		s_Message.SetText(Drakkar.DrakkarText.Tables["Menu"][0]["<challenge>"]);
		
		Drakkar.Tweener.LerpSpriteCallGUI(this,
		FlyMessage,
		delegate(float t, Drakkar.Sprite s)
		{
			s.SetEnable(false);
		},
		1f, null, s_Message);
		
	}
	
	/// <summary>
	/// Over t from 0 to 1 the message grows from scale 1 to 1.4 while its alpha follows
	/// MessageFadingCurve times the sprite's starting alpha.
	/// </summary>
	void FlyMessage(float t, Drakkar.Sprite s)
	{
		s.SetAlpha(MessageFadingCurve.Evaluate(t) * s.InitialState.color.a);
		s.SetScale(1f + (t * 0.4f), 1f + (t * 0.4f));
	}
	
	/// <summary>
	/// Sets the round time and forces the label to redraw on the next UpdateTime.
	/// </summary>
	public void SetGongTimer(float time)
	{
		GongTimer = time;
		lastGongTimer = 1000;
	}
	

	/// <summary>
	/// Audio channel 1 is shared by crowd and gym noise; volume goes up from 0 to full over one
	/// second.
	/// </summary>
	public void PlayCrowd()
	{
		
		_audioM.PlaySound(Crowd,1);
		Drakkar.Tweener.LerpCallGUI(this,
			delegate(float t)
			{
				_audioM.SetVolume(1,t * Player.Stats.SfxVol * Crowd.Volume);
			}, null, 1f, null);
		
	}
	
	public void PlayGym()
	{
		_audioM.PlaySound(Gym,1);
		Drakkar.Tweener.LerpCallGUI(this,
			delegate(float t)
			{
				_audioM.SetVolume(1, t * Player.Stats.SfxVol * Gym.Volume);
			}, null, 1f, null);
		
	}
	
	/// <summary>
	/// Fades channel 1 out over half a second, then stops it; it uses the Crowd volume even if the
	/// gym is playing.
	/// </summary>
	public void StopCrowd()
	{
		Drakkar.Tweener.LerpCallGUI(this,
			delegate(float t)
			{
				_audioM.SetVolume(1, (1f - t) * Player.Stats.SfxVol * Crowd.Volume);
			},
			delegate(float t)
			{
				_audioM.StopSound(1);
			}, 0.5f, null);
	}
	/// <summary>
	/// Music uses channel 0; playMusic becomes false only once the fade has finished.
	/// </summary>
	public void StopMusic()
	{
		Drakkar.Tweener.LerpCallGUI(this,
			delegate(float t)
			{
				_audioM.SetVolume(0, (1f - t) * Player.Stats.MusicVol * Music.Volume);
			},
			delegate(float t)
			{
				_audioM.StopSound(0);
				playMusic = false;
			}, 0.5f, null);
	}
	
	public void FadeInMusic()
	{
		Drakkar.Tweener.LerpCallGUI(this,
			delegate(float t)
			{
				_audioM.SetVolume(0, t * Player.Stats.MusicVol * Music.Volume);
			}, null, 0.5f, null);
	}
	
	internal bool playMusic = false;
	
	internal float currEnergy1;
	internal float currEnergy2;
	internal float p1hit;
	internal float p2hit;
	
	/// <summary>
	/// Shows the time rounded up, so 2.3 seconds reads 3. The label and the server's MPTime
	/// broadcast change only when that whole number changes, about once a second.
	/// </summary>
	public void UpdateTime()
	{
		int t = (int)Mathf.Ceil(GongTimer);
		if (lastGongTimer != t)
		{
			lastGongTimer = t;
			s_Time.SetText(t.ToString());
			if (Player.Multiplayer && Player.IsServer)
			{
				MPSendMessage("MPTime", D_TextFiles.Float(GongTimer));
			}
		}
		
		// NORMAL games settle the round end through the destiny events in HandleEvents; other game
		// types simply end when the clock reaches 0.
		switch (GameType)
		{
			case GAMETYPE.NORMAL:
			{
				
				HandleEvents();
				break;
			}
			default:
			{
				if (GongTimer <= 0f)
				{
					DDebug.Log("Fine");
					PlayGong();
					GongTimer = 0f;
					instance.Get_Msg("end", this);
				}
				break;
			}
		}
		
		// The clock goes down after the checks above, so a drop below 0 is acted on in the next
		// frame.
		GongTimer -= DrakkarTime.DeltaTime();
		
		MatchTime += DrakkarTime.DeltaTime();
	}
	
	/// <summary>
	/// Three phases: before EventButtonsTime it waits and then calls ShowEvent; while time remains
	/// it reads taps on buttons and bonuses; once the clock hits 0 it settles the round.
	/// </summary>
	void HandleEvents()
	{
		// In single player nothing more is read once the winner is known.
		if (Player.Number == 1 && destinyWinner != -1)
			return;
		
		if (showEventButtons)
		{
			if (GongTimer > 0f)
			{
				for( i = 0; i < 6; i++ )
				{
					if( DestinyButtons[i].active && !DestinyButtons[i].saved && DrakkarInput.Button(s_EventButtons[i], 1, 0) )
					{
						_audioM.AddSound(Star, 3);
						DestinyButtons[i].saved = true;
						currentDestinySaved++;
						StartSaveButton(s_EventButtons[i]);
						s_EventButtons[i].SetState(2);
						if( (Player.Number == 2) && (destinyWinner == -1) )
						{
							
							// In two-player games the first side to reach DestinyTouches taps
							// claims the win. Online it is sent to the peer with the current time
							// and settled at once; local two-player only records 0 and waits for
							// the clock.
							if ((currentDestinySaved) == DestinyTouches)
							{
								destinyWinner = 0;
								
								if (Player.Multiplayer)
								{
									MPSendMessage("MPWinEvent", Drakkar.D_TextFiles.Float(GongTimer));
									HideAllDestinyButtons();
									showEventButtons = false;
									WinEvent();
								}
							}
						}
					}
				}
				// A second local player taps buttons 6 to 11; on a shared device the first to
				// finish wins the event.
				if (Player.Number == 2 && !Player.Multiplayer)
				{
					for( i = 6; i < 12; i++ )
					{
						if( DestinyButtons[i].active && !DestinyButtons[i].saved && DrakkarInput.Button(s_EventButtons[i], 1, 0) )
						{
							_audioM.AddSound(Star, 3);
							DestinyButtons[i].saved = true;
							currentDestinySaved2++;
							StartSaveButton(s_EventButtons[i]);
							s_EventButtons[i].SetState(2);
							if( (destinyWinner == -1) && (currentDestinySaved2 == DestinyTouches) )
							{
								destinyWinner = 1;
							}
						}
					}
				}

				// Bonus taps are not read while a tutorial is showing.
				if (!Tutorial.visible)
				{
					switch (BonusType)
					{
						case BONUSTYPE.HEALTH:
						{
							if( DrakkarInput.Button(Players[0].Customization.CustomSetting.s_Bonus, 1, 0) )
							{
								
								_audioM.AddSound(BonusSound,3);
								Players[0].ApplyHealthBonus();
								if (Player.Multiplayer)
								{
									MPSendMessage("MPBonus", "Health");
								}
							}
							break;
						}
						case BONUSTYPE.SHIELD:
						{
							if( DrakkarInput.Button(Players[0].Customization.CustomSetting.s_Bonus, 3, 2) )
							{
								_audioM.AddSound(BonusSound, 3);
								Players[0].ApplyShieldBonus();
								if (Player.Multiplayer)
								{
									MPSendMessage("MPBonus", "Shield");
								}
							}
							break;
						}
						case BONUSTYPE.STRENGTH:
						{
							if( DrakkarInput.Button(Players[0].Customization.CustomSetting.s_Bonus, 5, 4) )
							{
								_audioM.AddSound(BonusSound, 3);
								Players[0].ApplyStrengthBonus();
								if (Player.Multiplayer)
								{
									MPSendMessage("MPBonus", "Strength");
								}
							}
							break;
						}
						case BONUSTYPE.SPEED:
						{
							if( DrakkarInput.Button(Players[0].Customization.CustomSetting.s_Bonus, 7, 6) )
							{
								_audioM.AddSound(BonusSound, 3);
								Players[0].ApplySpeedBonus();
								if (Player.Multiplayer)
								{
									MPSendMessage("MPBonus", "Speed");
								}
							}
							break;
						}
					}
				}
				if (Player.Number == 2 && !Player.Multiplayer)
				{
					switch (BonusType2)
					{
						case BONUSTYPE.HEALTH:
						{
							if( DrakkarInput.Button(Players[1].Customization.CustomSetting.s_Bonus, 1, 0) )
							{
								_audioM.AddSound(BonusSound,3);
								Players[1].ApplyHealthBonus();
							}
							break;
						}
						case BONUSTYPE.SHIELD:
						{
							if( DrakkarInput.Button(Players[1].Customization.CustomSetting.s_Bonus, 3, 2) )
							{
								_audioM.AddSound(BonusSound, 3);
								Players[1].ApplyShieldBonus();
							}
							break;
						}
						case BONUSTYPE.STRENGTH:
						{
							if( DrakkarInput.Button(Players[1].Customization.CustomSetting.s_Bonus, 5, 4) )
							{
								_audioM.AddSound(BonusSound, 3);
								Players[1].ApplyStrengthBonus();
							}
							break;
						}
						case BONUSTYPE.SPEED:
						{
							if( DrakkarInput.Button(Players[1].Customization.CustomSetting.s_Bonus, 7, 6) )
							{
								_audioM.AddSound(BonusSound, 3);
								Players[1].ApplySpeedBonus();
							}
							break;
						}
					}
				}
			}
			else
			{
				// Settled only while both fighters still have energy; otherwise nothing happens
				// here.
				if (Players[0].Energy > 0f && Players[1].Energy > 0f)
				{
					showEventButtons = false;
					if( destinyWinner == -1 )
					{
						// Single player wins only with every required tap and loses otherwise. In
						// two-player with no winner, no one finished: the round advances and is
						// sent to the peer, or the match ends after the last round.
						switch( Player.Number )
						{
							case 1:
							{
								
								if( (currentDestinySaved) == DestinyTouches )
								{
									WinEvent();
								}
								else
								{
									LoseEvent();
								}
								
								break;
							}
							case 2:
							{
								
								HideAllDestinyButtons();
								if( round < ROUND_NUMBER )
								{
									destinyWinner = -1;
									round++;
									MPSendMessage("MPRound", Drakkar.D_TextFiles.Int(round));
									State_Machine.Force_Change_State((byte)Game_SM.STATES.FIGHT);
								}
								else
								{
									instance.Get_Msg("end", this);
								}
								
								break;
							}
						}
					}
					else
						WinEvent();
				}
			}
		}
		else
		{
			if( GongTimer <= EventButtonsTime )
			{
				showEventButtons = true;
				ShowEvent();
			}
		}
	}
	
	/// <summary>
	/// In single player the local player is always the winner and the final punch goes into stats
	/// and achievements; in two-player destinyWinner is left as set. Both then go to PUNCHING.
	/// </summary>
	void WinEvent()
	{
		showEventButtons = false;
		if (Player.Number == 1)
		{
			destinyWinner = 0;
			Player.Stats.FinalPunches++;
			Achievements.CheckPunch();
		}
		Change_State((byte)Game_SM.STATES.PUNCHING);
	}
	
	/// <summary>
	/// The local player loses the event. Buttons not tapped grow and fade out over 0.4 seconds;
	/// tapped ones are already flying away and are just disabled.
	/// </summary>
	void LoseEvent()
	{
		showEventButtons = false;
		destinyWinner = 1;
		
		for (i = 0; i < 6; i++)
		{
			if (!DestinyButtons[i].saved)
			{
				// IsButton is cleared first so the fading button takes no more taps.
				s_EventButtons[i].IsButton = false;
				Drakkar.Tweener.LerpSpriteCall(this,
				FadeDestinyButton,
				delegate(float t, Drakkar.Sprite s)
				{
					s.SetEnableButton(false);
				},
				0.4f, null, s_EventButtons[i]);
			}else
				s_EventButtons[i].SetEnableButton(false);
		}
		
		Change_State((byte)Game_SM.STATES.PUNCHING);
		Players[0].Customization.CustomSetting.s_Bonus.SetEnableButton(false);
		// The second fighter may have no bonus sprite, so it is checked for null.
		if (Players[1].Customization.CustomSetting.s_Bonus != null)
		Players[1].Customization.CustomSetting.s_Bonus.SetEnableButton(false);
		
	}
	
	/// <summary>
	/// Takes the button out of input, then flies it to the fighter over 0.4 seconds and disables it
	/// at the end.
	/// </summary>
	internal void StartSaveButton(Drakkar.Sprite s)
	{
		s.IsButton = false;
		Drakkar.Tweener.LerpSpriteCall(this,
			FlyDestinyButton, delegate(float t, Drakkar.Sprite ss)
			{
				ss.SetEnableButton(false);
			}, 0.4f, null, s);
	}
		
		/// <summary>
		/// Players[1]'s bonus sprite is disabled only in two-player games.
		/// </summary>
		internal void HideAllDestinyButtons()
		{
			showEventButtons = false;
			for( i = 0; i < 12; i++ )
			{
				s_EventButtons[i].SetEnableButton(false);
			}
			Players[0].Customization.CustomSetting.s_Bonus.SetEnableButton(false);
			if (Player.Number == 2)
			Players[1].Customization.CustomSetting.s_Bonus.SetEnableButton(false);
		}
		
		/// <summary>
		/// Reused position buffer for FlyDestinyButton.
		/// </summary>
		Vector2		v2;
		
		/// <summary>
		/// Moves from s.PixelPos toward Players[0]'s centre on screen, lifted along
		/// DestinyButtonCurve by up to a quarter of the starting height, and shrinks to nothing; at
		/// t = 0.5 the scale is 0.5.
		/// </summary>
		void FlyDestinyButton(float t, Drakkar.Sprite s)
		{
			Vector3	v = MainCamera.WorldToScreenPoint(Players[0].Center.position);
			v2.x = Mathf.Lerp(s.PixelPos.x, v.x, t);
			v2.y = Mathf.Lerp(s.PixelPos.y, v.y, t) - DestinyButtonCurve.Evaluate(t) * s.PixelPos.y * 0.25f;
			s.SetPixelPosition(v2);
			s.SetScale(1f - t, 1f - t);
		}
		
		/// <summary>
		/// Grows from scale 1 to 2 while fading from opaque to clear.
		/// </summary>
		void FadeDestinyButton(float t, Drakkar.Sprite s)
		{
			s.SetScale(1f + t, 1f + t);
			s.SetAlpha(1f - t);
		}

	/// <summary>
	/// Resets every button, then chooses which are active: fixed slots 3 and 5 for the destiny
	/// tutorial, 1 and 3 for the bonus tutorial, or otherwise DestinyTouches random slots per
	/// player.
	/// </summary>
	public void ShowEvent()
	{
		
		if (Player.Multiplayer)
		{
			DestinyTouches = 3;
		}
		
		destinyWinner = -1;
		
		for( i = 0; i < eventButtons.Length; i++ )
		{
			DestinyButtons[i].active = false;
			DestinyButtons[i].saved = false;
			eventButtons[i] = false;
		}
		
		if( (Player.Number == 1 && !Player.Tutorials[(int)TUTORIALS.DESTINY]) && (Player.Stats.TutorialsOn) )
		{
			Tutorial.Add(TUTORIALS.DESTINY);
			eventButtons[3] = true;
			DestinyButtons[3].active = true;
			eventButtons[5] = true;
			DestinyButtons[5].active = true;
		}else if( (Player.Number == 1) && !Player.Tutorials[(int)TUTORIALS.BONUS] && (Player.Stats.TutorialsOn) && (MatchNumber >= 5) && (round == 0) )
		{
			eventButtons[1] = true;
			DestinyButtons[1].active = true;
			eventButtons[3] = true;
			DestinyButtons[3].active = true;
		}
		else
		{
			for( k = 0; k < DestinyTouches; k++ )
			{
				// Random.Range(0, 6) gives 0 to 5; a taken slot moves to the next one, wrapping,
				// for example 5 to 0. This ends because there are only six slots and at most three
				// are needed.
				j = UnityEngine.Random.Range(0, 6);
				while( eventButtons[j] )
				{
					j++;
					j %= 6;
				}
				eventButtons[j] = true;
				DestinyButtons[j].active = true;
			}
			if( (Player.Number == 2) && !Player.Multiplayer )
			{
				for( k = 0; k < DestinyTouches; k++ )
				{
					j = UnityEngine.Random.Range(0, 6);
					while( eventButtons[j + 6] )
					{
						j++;
						j %= 6;
					}
					eventButtons[j + 6] = true;
					DestinyButtons[j + 6].active = true;
				}
			}
		}
		
		// All twelve sprites go back to their starting look and position, and only active ones are
		// enabled as buttons.
		for( i = 0; i < 12; i++ )
		{
			s_EventButtons[i].SetScale(1f, 1f);
			s_EventButtons[i].SetPosition(s_EventButtons[i].InitialState.Position.x, s_EventButtons[i].InitialState.Position.y);
			s_EventButtons[i].SetColor(s_EventButtons[i].InitialState.color);
			s_EventButtons[i].SetState(0);
			s_EventButtons[i].GetPixelPosition();

			s_EventButtons[i].SetEnableButton(DestinyButtons[i].active);
		}
		
		currentDestinySaved = 0;
		currentDestinySaved2 = 0;
		
		// A bonus appears 70 percent of the time from match 5 on, and always while the bonus
		// tutorial is still pending.
		BonusChance = (MatchNumber >= 5 ? 0.7f : 0f);
		
		if ((Player.Number == 1) && (!(Player.Tutorials[(int)TUTORIALS.BONUS])) && (MatchNumber >= 5))
		{
			BonusChance = 1f;
		}
		
		if (UnityEngine.Random.value <= BonusChance)
		{
			// The bonus takes a free slot, so it never covers a destiny button; the bonus tutorial
			// uses slot 5, which is free in that tutorial's layout.
			j = UnityEngine.Random.Range(0, 6);
			while( eventButtons[j] )
			{
				j++;
				j %= 6;
			}
			if( (Player.Number == 1) && (!(Player.Tutorials[(int)TUTORIALS.BONUS])) && (Player.Stats.TutorialsOn) && (MatchNumber >= 5) )
			{
				j = 5;
			}
			Players[0].Customization.CustomSetting.s_Bonus.SetEnableButton(true);
			Players[0].Customization.CustomSetting.s_Bonus.SetPosition(s_EventButtons[j].Position);
			foreach (SpriteState ss in Players[0].Customization.CustomSetting.s_Bonus.States)
			{
				ss.Position = s_EventButtons[j].Position;
			}
			// Random.Range(1, 5) returns 1 to 4, and that number is cast to the bonus type.
			BonusType = (BONUSTYPE)UnityEngine.Random.Range(1, 5);
			
			Tutorial.Add(TUTORIALS.BONUS);
			
			if ((Player.Number == 2) && (!Player.Multiplayer))
			{
				j = UnityEngine.Random.Range(0, 6);
				while( eventButtons[j + 6] )
				{
					j++;
					j %= 6;
				}
				Players[1].Customization.CustomSetting.s_Bonus.SetEnableButton(true);
				Players[1].Customization.CustomSetting.s_Bonus.SetPosition(s_EventButtons[j + 6].Position);
				foreach (SpriteState ss in Players[1].Customization.CustomSetting.s_Bonus.States)
				{
					ss.Position = s_EventButtons[j + 6].Position;
				}
				BonusType2 = (BONUSTYPE)UnityEngine.Random.Range(1, 5);
			}
		}else
			BonusType = BONUSTYPE.NONE;
	}
	
	/// <summary>
	/// Acts only when Players[0]'s active state differs from b. The foe is left alone in
	/// TRAIN_SPEED, and Flashes are shown only in NORMAL games.
	/// </summary>
	public void ActivatePlayers(bool b)
	{
		if (Players[0]._gameObject.active != b)
		{
			Players[0]._gameObject.SetActiveRecursively(b);
			if (GameType != GAMETYPE.TRAIN_SPEED)
			{
				Players[1]._gameObject.SetActiveRecursively(b);
			}
			
			if (GameType == GAMETYPE.NORMAL)
			Flashes.active = b;
			else
			Flashes.active = false;
		}
	}
	
	/// <summary>
	/// "Out" means the screen goes dark: the fade overlay is faded in only if it is not already
	/// active; FadeIn below hides it again.
	/// </summary>
	public static void FadeOut()
	{
		if( !D_DrakkarGUI.Table["GUI_Fade"]._gameObject.active )
		{
			D_DrakkarGUI.FadeIn("GUI_Fade", 0.6f);
		}
	}
	
	public static void FadeIn()
	{
		if( D_DrakkarGUI.Table["GUI_Fade"]._gameObject.active )
		{
			D_DrakkarGUI.FadeOut("GUI_Fade", 0.7f, true);
		}
	}
	
	/// <summary>
	/// Skipped while bullet time runs, so the two effects never both save lastTimeScale. The first
	/// frame saves timeScale and sets it to 0; the countdown uses DrakkarTime.GUIdeltaTime rather
	/// than DeltaTime while time is stopped.
	/// </summary>
	internal void Handle_Freeze()
	{
		
		if( BulletTime > 0f )
		{
			return;
		}
		if( Freeze > 0f )
		{
			if( lastTimeScale == -1f )
			{
				lastTimeScale = Time.timeScale;
				Time.timeScale = 0f;
			}
			Freeze -= DrakkarTime.GUIdeltaTime;
		}
		else
		{
			Freeze = 0f;
			
			if( lastTimeScale != -1f )
			{
				Time.timeScale = lastTimeScale;
				lastTimeScale = -1;
			}
			
		}
	}
	
	/// <summary>
	/// The first frame swaps to the bullet-time camera, plays a random camera clip and sets
	/// timeScale to 0.1. When time runs out the main camera comes back only in the PUNCHING or KO
	/// states, and timeScale is restored if it was saved.
	/// </summary>
	internal void  Handle_BulletTime()
	{
		
		if( BulletTime > 0f )
		{
			if( lastTimeScale == -1f )
			{
				
				BulletTimeCamera.enabled = true;
				MainCamera.enabled = false;
				
				int r = UnityEngine.Random.Range(0, 4);
				_animation.Play(BulletAnims[r]);
				_animation[BulletAnims[r]].time = 0f;
				
				lastTimeScale = Time.timeScale;
				Time.timeScale = 0.1f;
			}
			BulletTime -= DrakkarTime.GUIdeltaTime;
		}
		else
		{
			BulletTime = 0f;
			if (current_state == (byte)Game_SM.STATES.PUNCHING || current_state == (byte)Game_SM.STATES.KO)
				{
					BulletTimeCamera.enabled = false;
					MainCamera.enabled = true;
				}
			if (lastTimeScale != -1f)
				Time.timeScale = lastTimeScale;
			lastTimeScale = -1f;
		}
	}
	
	/// <summary>
	/// Energy shown as a fraction of 100, so 45 scales the bar to 0.45 and anything above 100 stays
	/// at 1. p1hit and p2hit fade to 0 and tint the bars from white toward red while they are above
	/// 0.
	/// </summary>
	internal void UpdatePlayersGUI()
	{
		float velocity = 0f;
		if (GameType == GAMETYPE.NORMAL)
		{
			s_EnergyBar[0].DrivenBy.Tracker.Enable = true;
			s_EnergyBar[1].DrivenBy.Tracker.Enable = true;
			
			currEnergy1 = Mathf.SmoothDamp(currEnergy1, Players[0].Energy, ref velocity, 0.05f);
			currEnergy2 = Mathf.SmoothDamp(currEnergy2, Players[1].Energy, ref velocity, 0.05f);
	
			//HIT HANDLING
			p1hit = Mathf.SmoothDamp(p1hit, 0f, ref velocity, 0.05f);
			velocity = 0f;
			p2hit = Mathf.SmoothDamp(p2hit, 0f, ref velocity, 0.05f);
			velocity = 0f;
			//HIT
	
			Color c;


			s_EnergyBar[0].SetScaleX(Mathf.Clamp01(currEnergy1 * 0.01f));
			
			s_EnergyBar[1].SetScaleX(Mathf.Clamp01(currEnergy2 * 0.01f));
	
			c = Color.Lerp(Color.white, Color.red, p1hit);
			s_EnergyBarStart[0].SetColor(c);
			s_EnergyBar[0].SetColor(c);
			s_EnergyBarEnd[0].SetColor(c);
			
			c = Color.Lerp(Color.white, Color.red, p2hit);
			s_EnergyBarStart[1].SetColor(c);
			s_EnergyBar[1].SetColor(c);
			s_EnergyBarEnd[1].SetColor(c);
		}else
		{
			s_EnergyBar[0].DrivenBy.Tracker.Enable = false;
			s_EnergyBar[1].DrivenBy.Tracker.Enable = false;
		}
	
		// One star per finished round: round 2 lights the first two.
		s_Stars[0].SetState(round > 0 ? 1 : 0);
		s_Stars[1].SetState(round > 1 ? 1 : 0);
		s_Stars[2].SetState(round > 2 ? 1 : 0);
		s_Stars[3].SetState(round > 3 ? 1 : 0);

		
		
		if (Players[0]._gameObject.active)
		{
			updateCombo(0);
			if (GameType != GAMETYPE.TRAIN_SPEED)
			updateCombo(1);
		}
	}
	
	/// <summary>
	/// While a combo badge shows, its width follows comboScale, it tilts 15 degrees per unit above
	/// 1 (1.2 gives 3 degrees) and blends toward ComboFlash. The scale sinks back to 1, and the
	/// badge hides once the foe's last hit is older than COMBO_TIME.
	/// </summary>
	private void updateCombo(int p)
	{
		if( Players[p].Customization.CustomSetting.s_Combo.enable )
		{
			Players[p].Customization.CustomSetting.s_Combo.SetScaleX(Players[p].comboScale);
			Players[p].Customization.CustomSetting.s_Combo.SetRoll(Players[p].Customization.CustomSetting.s_Combo.InitialState.Roll - (((Players[p].comboScale - 1f) * 15f) * Mathf.Deg2Rad));
			Players[p].Customization.CustomSetting.s_Combo.SetColor(Color.Lerp(Players[p].Customization.CustomSetting.s_Combo.InitialState.color, ComboFlash, Players[p].comboScale - 0.8f));
			if( Players[p].comboScale > 1f )
			{
				Players[p].comboScale -= DrakkarTime.DeltaTime();
			}
			if( MatchTime - Players[p].foe.lastHitTime > Monkey_SC.COMBO_TIME )
			{
				Players[p].Customization.CustomSetting.s_Combo.SetEnable(false);
				Players[p].comboCounter = 0;
			}
		}
	}
	
	/// <summary>
	/// Only single player randomizes the foe; the result is then copied into LastFoe when one
	/// exists.
	/// </summary>
	internal void ChooseFoe()
	{
		if (Player.Number == 1 && customizeFoe)
			Player.CustomPlayer[1].Randomize();
		else
			customizeFoe = true;
		
		if( Player.Stats.LastFoe != null )
		{
			Player.Stats.LastFoe.CopyCustom(Player.CustomPlayer[1]);
		}
	}
	
	/// <summary>
	/// True for the twenty match numbers that ChooseFamousFoe and FamousFoeIndex handle.
	/// </summary>
	internal bool IsFamousFoe()
	{
		switch( MatchNumber )
		{
			case 44:
			case 47:
			case 54:
			case 57:
			case 36:
			case 38:
			case 2:
			case 7:
			case 14:
			case 18:
			case 24:
			case 28:
			case 32:
			case 62:
			case 66:
			case 72:
			case 76:
			case 82:
			case 86:
			case 92:
			{
				return true;
			}
		}
		return false;
	}
	
	internal void ChooseFamousFoe()
	{
		switch( MatchNumber )
		{
			case 2:
			{
				FamousFoes[2].PasteCustom(Player.CustomPlayer[1]);
				break;
			}
			case 7:
			{
				FamousFoes[1].PasteCustom(Player.CustomPlayer[1]);
				break;
			}
			case 14:
			{
				FamousFoes[3].PasteCustom(Player.CustomPlayer[1]);
				break;
			}
			case 18:
			{
				FamousFoes[4].PasteCustom(Player.CustomPlayer[1]);
				break;
			}
			case 24:
			{
				FamousFoes[5].PasteCustom(Player.CustomPlayer[1]);
				break;
			}
			case 28:
			{
				FamousFoes[6].PasteCustom(Player.CustomPlayer[1]);
				break;
			}
			case 32:
			{
				FamousFoes[7].PasteCustom(Player.CustomPlayer[1]);
				break;
			}
			case 36:
			{
				FamousFoes[8].PasteCustom(Player.CustomPlayer[1]);
				break;
			}
			case 38:
			{
				FamousFoes[9].PasteCustom(Player.CustomPlayer[1]);
				break;
			}
			case 44:
			{
				FamousFoes[10].PasteCustom(Player.CustomPlayer[1]);
				break;
			}
			case 47:
			{
				FamousFoes[11].PasteCustom(Player.CustomPlayer[1]);
				break;
			}
			case 54:
			{
				FamousFoes[0].PasteCustom(Player.CustomPlayer[1]);
				break;
			}
			case 57:
			{
				FamousFoes[12].PasteCustom(Player.CustomPlayer[1]);
				break;
			}
			case 62:
			{
				FamousFoes[13].PasteCustom(Player.CustomPlayer[1]);
				break;
			}
			case 66:
			{
				FamousFoes[17].PasteCustom(Player.CustomPlayer[1]);
				break;
			}
			case 72:
			{
				FamousFoes[16].PasteCustom(Player.CustomPlayer[1]);
				break;
			}
			case 76:
			{
				FamousFoes[15].PasteCustom(Player.CustomPlayer[1]);
				break;
			}
			case 82:
			{
				FamousFoes[19].PasteCustom(Player.CustomPlayer[1]);
				break;
			}
			case 86:
			{
				FamousFoes[18].PasteCustom(Player.CustomPlayer[1]);
				break;
			}
			case 92:
			{
				FamousFoes[14].PasteCustom(Player.CustomPlayer[1]);
				break;
			}
		}
	}
	
	/// <summary>
	/// Returns this function's own ordering of famous foes, which is not the FamousFoes index used
	/// above; any other match returns 0.
	/// </summary>
	internal int FamousFoeIndex()
	{
		switch( MatchNumber )
		{
			case 2:
			{
				return 0;
			}
			case 7:
			{
				return 1;
			}
			case 14:
			{
				return 2;
			}
			case 18:
			{
				return 3;
			}
			case 24:
			{
				return 4;
			}
			case 28:
			{
				return 5;
			}
			case 32:
			{
				return 6;
			}
			case 36:
			{
				return 7;
			}
			case 38:
			{
				return 8;
			}
			case 44:
			{
				return 9;
			}
			case 47:
			{
				return 10;
			}
			case 54:
			{
				return 11;
			}
			case 57:
			{
				return 12;
			}
			case 62:
			{
				return 13;
			}
			case 66:
			{
				return 17;
			}
			case 72:
			{
				return 16;
			}
			case 76:
			{
				return 15;
			}
			case 82:
			{
				return 19;
			}
			case 86:
			{
				return 18;
			}
			case 92:
			{
				return 14;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Turns toward the fighters by local x: x = 2 gives -20 degrees, 0 gives 0, -2 gives 20.
	/// InverseLerp clamps, so the angle stays within that range.
	/// </summary>
	internal void  HandleCameraTilt()
	{
		_transform.localRotation = Quaternion.Euler(0f, Mathf.Lerp(-20f, 20f, Mathf.InverseLerp(2f, -2f, _transform.localPosition.x)), 0f);
	}
}
