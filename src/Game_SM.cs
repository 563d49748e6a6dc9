/*
 * Drives the whole game flow as a byte-indexed state machine built on StateMachine. Awake sizes
 * the machine from the STATES enum, and Setup_States binds enter, update and exit handlers and
 * named messages to each state. Handlers then move between states with Change_State,
 * Force_Change_State or timed changes. FirstBoot, bound to the machine-level EVENT0, caches the
 * Game_SC controller in the game field and wires GUI sprites; the handlers then share state
 * through that field and through static Player data. Menus lead through play-mode choices to
 * CUSTOMIZE, then READY, the FIGHT, BOXING and PUNCHING loop, then MATCH_END or KO, and finally
 * RESUME or TRAIN_END. ExternalUpdate is the machine-wide UPDATE handler that keeps the camera
 * centred and offers pausing.
 */
using UnityEngine;
using Drakkar;

/// <summary>
/// State Machine Class of the Game Controller Class
/// The Game is a simple State Machine made with enums
/// Each State handle the updating the Drawing of the game
/// </summary>
public class Game_SM : StateMachine
{
	#region attributes
	/// <summary>
	/// State ids start at 0 and count up; NUM_STATES must stay last because its value is the number
	/// of real states, passed to Init_StateMachine to size the machine. Every value is narrowed to
	/// byte, so the enum must stay under 256 entries, and ExternalUpdate casts current_state back
	/// to this enum.
	/// </summary>
	public enum STATES {MAIN_MENU=0,PLAY,OPTIONS,CREDITS,STATS,CUSTOMIZE,READY,FIGHT,BOXING,PUNCHING,STRUGGLE,MATCH_END,TRAIN_END,TRAIN_SPEED,KO,RESUME,PAUSE,MULTIPLAYER,LAN_WARNING,GC_WARNING,LAN_GAME,LAN_JOINING,WAIT_FOR_SERVER_READY,NUM_STATES};
	/// <summary>
	/// Start state handed to the machine in Awake; as a public field it can be set per instance in
	/// the inspector.
	/// </summary>
	public STATES InitialState = STATES.MAIN_MENU;
	/// <summary>
	/// Typed view of the base controller, null until FirstBoot casts this.sc into it; any handler
	/// that runs before FirstBoot would get a NullReferenceException on its first use of game.
	/// </summary>
	private Game_SC game;
	#endregion
	#region methods
	// MONOBEHAVIOUR
	// INIT SM 
	private void Awake() 
	{ 
		// Both the state count and the start state are narrowed to byte, matching the byte ids
		// that Edit_State and Change_State take throughout this class.
		this.Init_StateMachine((byte)(STATES.NUM_STATES),(byte)InitialState);
	}
	//////////////////////////////////////////////////////////////////////////////////////////////
	// SETUP SM
	//////////////////////////////////////////////////////////////////////////////////////////////
	// STATIC
	// setup state behaviours
	protected override void Setup_States()
	{
		// SETUP SM
		// UPDATE LOOP EVENT
		Set_Event(SM_MACHINE_EVENT.EVENT0,FirstBoot);
		// UPDATE is a machine-level event, so ExternalUpdate runs whatever the current state is,
		// alongside that state's own UPDATE handler when it has one.
		Set_Event(SM_MACHINE_EVENT.UPDATE,ExternalUpdate);
		// REGISTER MSG
		// WHAT ARE THE MSG THAT WOULD BE SEND FROM THE COMPONENTS OR BUTTONS
		// NOT AVAILABLE FOR A STATE SPECIFIC MSG
		
		// MAIN MENU STATE
		Register_Msg("fight", fight_Msg);
		// Register_Msg binds names for the whole machine, so these work in any state;
		// Register_State_Msg, used further down, binds a name only inside the state selected by
		// the last Edit_State.
		Register_Msg("end", end_Msg);
		Register_Msg("ko", ko_Msg);
		Register_Msg("menu", menu_Msg);
		Register_Msg("back",back_Msg);
		// A dropped connection goes to MSG_Disconnected whatever state the game is in.
		Register_Msg("disconnected",MSG_Disconnected);
		//Multiplyer
		Register_Msg("mp_ready",mp_ready_Msg);
		// Machine-wide and forcing, unlike the per-state "struggle" messages; note the capital P
		// in the message name.
		Register_Msg("Punching",punch_Msg);
				
		// Also forcing, so CUSTOMIZE is entered from any state when this message arrives.
		Register_Msg("GCconnected",cgconnected_Msg);
		
		// MAIN MENU
		Edit_State((byte)STATES.MAIN_MENU);
		// Edit_State picks the state that the following Set_State_Event and Register_State_Msg
		// calls apply to, so each block must start with its own Edit_State or its handlers land on
		// the previous state.
		Set_State_Event(SM_STATE_EVENT.EVENT0, MainMenu_StateEnter);
		Set_State_Event(SM_STATE_EVENT.UPDATE, MainMenu_StateUpdate);
		// The exit handler hides the Coppa object that MainMenu_StateEnter shows, so it is visible
		// only while the main menu is current.
		Set_State_Event(SM_STATE_EVENT.EXIT, delegate(){
			
			game.Coppa.SetActiveRecursively(false);
			
		});
		// PLAY
		Edit_State((byte)STATES.PLAY);
		Set_State_Event(SM_STATE_EVENT.EVENT0, Play_StateEnter);
		Set_State_Event(SM_STATE_EVENT.UPDATE, Play_StateUpdate);
						
		//MULTIPLAYER WIFI/LAN
		Edit_State((byte)STATES.MULTIPLAYER);
		Set_State_Event(SM_STATE_EVENT.EVENT0, Multiplayer_StateEnter);
		Set_State_Event(SM_STATE_EVENT.UPDATE, Multiplayer_StateUpdate);
		
		//LAN GAME
		Edit_State((byte)STATES.LAN_GAME);
		Set_State_Event(SM_STATE_EVENT.EVENT0, LanGame_StateEnter);
		Set_State_Event(SM_STATE_EVENT.UPDATE, LanGame_StateUpdate);
		
		//LAN WARNING		
		Edit_State((byte)STATES.LAN_WARNING);
		Set_State_Event(SM_STATE_EVENT.EVENT0, LanWarning_StateEnter);
		// LAN_WARNING has no update handler; it waits for "GoToLan", the message name handed to
		// the alert that LanWarning_StateEnter shows.
		Register_State_Msg("GoToLan", ConfLan_Msg);
		
		//LAN JOIN 
		Edit_State((byte)STATES.LAN_JOINING);
		Set_State_Event(SM_STATE_EVENT.EVENT0, LanJoin_StateEnter);
		Set_State_Event(SM_STATE_EVENT.UPDATE, LanJoin_StateUpdate);
		// The exit handler stops server discovery however the state is left, whether by a
		// connection or by the back button.
		Set_State_Event(SM_STATE_EVENT.EXIT, LanJoin_StateExit);
		
		//GC WARNING
		Edit_State((byte)STATES.GC_WARNING);
		Set_State_Event(SM_STATE_EVENT.EVENT0, GCWarning_StateEnter);
		// Like LAN_WARNING, this state only waits for "GoToGC", the name handed to its alert.
		Register_State_Msg("GoToGC",ConfGC_Msg);
		
		//WAIT FOR SERVER		
		Edit_State((byte)STATES.WAIT_FOR_SERVER_READY);
		Set_State_Event(SM_STATE_EVENT.EVENT0, WaitForServerReady_StateEnter);
		Set_State_Event(SM_STATE_EVENT.UPDATE, WaitForServerReady_StateUpdate);
	
		// OPTIONS
		Edit_State((byte)STATES.OPTIONS);
		Set_State_Event(SM_STATE_EVENT.EVENT0, Options_StateEnter);
		// "resetGame" is bound only while OPTIONS is current.
		Register_State_Msg("resetGame",Options_ResetGame);
		
		// CREDITS
		Edit_State((byte)STATES.CREDITS);
		Set_State_Event(SM_STATE_EVENT.EVENT0, Credits_StateEnter);
		
		// STATS
		Edit_State((byte)STATES.STATS);
		Set_State_Event(SM_STATE_EVENT.EVENT0, Stats_StateEnter);
		
		// CUSTOMIZE
		Edit_State((byte)STATES.CUSTOMIZE);
		Set_State_Event(SM_STATE_EVENT.EVENT0, Customize_StateEnter);
		Set_State_Event(SM_STATE_EVENT.EXIT, Customize_StateExit);
		Register_State_Msg("ok", Msg_Customize_ok);
		Register_State_Msg("custoback", Msg_Customize_back );
		// The confirmation dialog answers with the machine-wide "menu" message, which
		// force-changes to MAIN_MENU.
		Register_State_Msg("menu?",delegate(){Confirm_SC.Show(DrakkarText.Tables["Menu"][0]["<backtomenu>"],game,"menu");});
				
		// READY
		Edit_State((byte)STATES.READY);
		Set_State_Event(SM_STATE_EVENT.EVENT0, Ready_StateEnter);
		// The exit handler clears Game_SC.MatchTime as the machine leaves READY.
		Set_State_Event(SM_STATE_EVENT.EXIT, Ready_StateExit);
		
		// FIGHT
		Edit_State((byte)STATES.FIGHT);
		Set_State_Event(SM_STATE_EVENT.EVENT0, Fight_StateEnter);
		Set_State_Event(SM_STATE_EVENT.UPDATE, Fight_StateUpdate);
		// FIGHT and PUNCHING both bind "struggle" to struggle_Msg, which changes to BOXING.
		Register_State_Msg("struggle",struggle_Msg);
		
		// BOXING
		Edit_State((byte)STATES.BOXING);
		Set_State_Event(SM_STATE_EVENT.EVENT0, Boxing_StateEnter);
		Set_State_Event(SM_STATE_EVENT.UPDATE, Boxing_StateUpdate);
		Set_State_Event(SM_STATE_EVENT.EXIT, Boxing_StateExit);
		
		// PUNCHING
		Edit_State((byte)STATES.PUNCHING);
		Set_State_Event(SM_STATE_EVENT.EVENT0, Punching_StateEnter);
		Register_State_Msg("struggle",struggle_Msg);

		
		// MATCH_END
		Edit_State((byte)STATES.MATCH_END);
		Set_State_Event(SM_STATE_EVENT.EVENT0, MatchEnd_StateEnter);
		// MATCH_END and KO both bind "MPresume" to Resume2.instance.SetupResume.
		Register_State_Msg("MPresume",delegate(){Resume2.instance.SetupResume();});	
		
		
		// KO
		Edit_State((byte)STATES.KO);
		Set_State_Event(SM_STATE_EVENT.EVENT0, KO_StateEnter);
		Register_State_Msg("MPresume",delegate(){Resume2.instance.SetupResume();});
		
		
		// RESUME
		// NOT AVAILABLE MSG ON ENTER FOR THE BASIC PLAY MODE
		Edit_State((byte)STATES.RESUME);
		Set_State_Event(SM_STATE_EVENT.EVENT0, Resume_StateEnter);
		// Player.Save runs on any exit from RESUME, whichever message causes it.
		Set_State_Event(SM_STATE_EVENT.EXIT, delegate(){ Player.Save();} );
		Register_State_Msg("play",delegate(){base.Change_State((byte)STATES.CUSTOMIZE);});
		// "replay" differs from "play" only by clearing Game_SC.instance.customizeFoe before going
		// back to CUSTOMIZE.
		Register_State_Msg("replay",delegate(){		
			Game_SC.instance.customizeFoe = false;
			base.Change_State((byte)STATES.CUSTOMIZE);});

		// TRAIN_END
		// NOT AVAILABLE MSG ON ENTER FOR THE BASIC PLAY MODE
		Edit_State((byte)STATES.TRAIN_END);
		// TRAIN_END has no enter or update handler; it reacts only to these two messages, and
		// "closeconf" is the reply name of the training alerts shown in MatchEnd_Resolution.
		Register_State_Msg("closeconf",delegate(){BarStats.Show();});
		Register_State_Msg("backtocustom", delegate{game.StopCrowd(); Change_State((byte)STATES.CUSTOMIZE);});
		
		// TRAIN_SPEED
		Edit_State((byte)STATES.TRAIN_SPEED);
		// Reached through the timed change that Ready_StateEnter sets up for GAMETYPE.TRAIN_SPEED,
		// instead of FIGHT.
		Set_State_Event(SM_STATE_EVENT.EVENT0,TrainSpeed_StateEnter);
		Set_State_Event(SM_STATE_EVENT.UPDATE,TrainSpeed_StateUpdate);
	}
	//////////////////////////////////////////////////////////////////////////////////////////////
	// MESSAGES
	//////////////////////////////////////////////////////////////////////////////////////////////
		private void struggle_Msg()
	{
		base.Change_State((byte)STATES.BOXING);
	} 
	private void fight_Msg()
	{
		base.Change_State((byte)STATES.FIGHT);
	} 
	private void end_Msg()
	{
		base.Change_State((byte)STATES.MATCH_END);
	}
	private void ko_Msg()
	{
		base.Change_State((byte)STATES.KO);
	} 
	private void menu_Msg()
	{
		// Uses the forcing variant, as punch_Msg, cgconnected_Msg, NextPlayer and PrevPlayer do;
		// the last two re-enter CUSTOMIZE while CUSTOMIZE is current.
		base.Force_Change_State((byte)STATES.MAIN_MENU);
	} 
	private void back_Msg()
	{
		// Returns to whatever id the base recorded in sc.prev_state, with no check on which state
		// that is.
		base.Change_State(this.sc.prev_state);
	} 
	
	
	//Multiplayer Messages
	private void mp_ready_Msg()
	{
		// Machine-wide, so it moves to READY from any state, including WAIT_FOR_SERVER_READY,
		// where a client waits after sending "P2Ready".
		Change_State((byte)STATES.READY);
	}
	private void punch_Msg()
	{
		Force_Change_State((byte)STATES.PUNCHING);
	}
	private void cgconnected_Msg()
	{
		Force_Change_State((byte)STATES.CUSTOMIZE);
	}
	private void MSG_Disconnected()
	{
		// Gameplay time stays paused until MainMenu_StateEnter calls DrakkarTime.SetPause(false).
		DrakkarTime.SetPause(true);
		// The alert replies with "menu", so dismissing it force-returns to the main menu; this.sc
		// is the same object that FirstBoot stored in game.
		Confirm_SC.ShowAlert(DrakkarText.Tables["Menu"][0]["<disconnection>"],this.sc,"menu");
	}
	//////////////////////////////////////////////////////////////////////////////////////////////
	// METHODS
	//////////////////////////////////////////////////////////////////////////////////////////////
	// STATIC
	private void FirstBoot()
	{
		
		// The explicit cast throws InvalidCastException if the controller is not a Game_SC, so
		// FirstBoot must run before any handler that uses game.
		game = (Game_SC) this.sc;
		
		// DEACTIVATE CAMERA GUI
		D_DrakkarGUI.MainGUI.cam.enabled = false;
		
		// INIT
		game.TrainingStage.SetActiveRecursively(false);
		game._cameraAnimation	  	= game.BulletTimeCamera.animation;
		// Each GetSprite call looks a sprite up by its name in the main GUI, so renaming a sprite
		// in the GUI asset means changing the string here too.
		game.s_EventButtons		  	= D_DrakkarGUI.MainGUI.GetSpriteArray("Punches_1",12);
		game.s_Time				  	= D_DrakkarGUI.MainGUI.GetSprite("Time");
		// In each energy-bar array, index 0 holds the red sprite and index 1 the blue one.
		game.s_EnergyBar[0]		  	= D_DrakkarGUI.MainGUI.GetSprite("Red Energy");
		game.s_EnergyBar[1]		  	= D_DrakkarGUI.MainGUI.GetSprite("Blue Energy");
		game.s_EnergyBarStart[0]  	= D_DrakkarGUI.MainGUI.GetSprite("Red Energy Start");
		game.s_EnergyBarStart[1]  	= D_DrakkarGUI.MainGUI.GetSprite("Blue Energy Start");
		game.s_EnergyBarEnd[0]    	= D_DrakkarGUI.MainGUI.GetSprite("Red Energy End");
		game.s_EnergyBarEnd[1]    	= D_DrakkarGUI.MainGUI.GetSprite("Blue Energy End");
		game.s_Stars			  	= D_DrakkarGUI.MainGUI.GetSpriteArray("Star1",4);
		game.s_Message 			  	= D_DrakkarGUI.MainGUI.GetSprite("Message");
		game.s_Pause			  	= D_DrakkarGUI.MainGUI.GetSprite("Pause");
		game.s_GloveBar			  	= D_DrakkarGUI.MainGUI.GetSprite("GloveBar");
		game.s_Glove			  	= D_DrakkarGUI.MainGUI.GetSprite("Glove");
		game.s_GloveAura		  	= D_DrakkarGUI.MainGUI.GetSprite("GloveAura");
		game.s_GloveBarGlow		  	= D_DrakkarGUI.MainGUI.GetSprite("GloveBarGlow");
		game.s_FoeName			  	= D_DrakkarGUI.MainGUI.GetSprite("Blue Bar");
		// The message sprite starts hidden.
		game.s_Message.SetEnable(false);
		
		// LIMITS
		Game_SC.limitL = game.LimitL.localPosition.x;
		Game_SC.limitR = game.LimitR.localPosition.x;
		
		// RESET PLAYERS
		Player.Stats.MyCustom.CopyCustom(Player.CustomPlayer[0]);
		
		// Load runs after MyCustom is seeded from CustomPlayer[0] and before the volume calls
		// below, which read Player.Stats.
		Player.Load();
		
		D_DrakkarGUI.MainGUI.renderer.sharedMaterial.color = Color.white;
		Shader.SetGlobalColor("_Floor",game.FloorLight);
		// Cleared so that MainMenu_StateEnter, which checks playMusic, starts the music track.
		game.playMusic = false;
		AudioManager.SetTypeVolume(SoundFX.TYPE.MUSIC, Player.Stats.MusicVol);
		// Audio channel 0 carries music in this class; channel 1 is tested before StopCrowd, and
		// channel 2 carries clicks, applause and the struggle sound.
		game._audioM.SetVolume(0,Player.Stats.MusicVol);	
		AudioManager.SetTypeVolume(SoundFX.TYPE.SFX, Player.Stats.SfxVol);
		game.GamecenterAuthenticate();
		game.SetQuality();
		
		// Keeps this component's networkView on the controller for networked messaging.
		game.NView = networkView;

	}
	//MAIN MENU STATE
	private void MainMenu_StateEnter()
	{
		// reset multiplayer stuff
		if(Player.Connected)
		{
			// A player can arrive here while still connected, such as after the disconnection
			// alert, so the session is closed first.
			game.Disconnect();
		}
		DrakkarTime.SetPause(false);
		// These flags are reset on every arrival, so the menu always starts from single-player
		// defaults whichever path led here.
		Player.Multiplayer = false;
		Player.Number = 1;
		Player.GCMultiplayer = false;
		Player.Connected = false;
		Player.ClientReady = false;
		game.TrainingRing.sharedMaterial.mainTexture = game.FightTexture;
		Shader.SetGlobalColor("_Floor",game.FloorLight);
		
		// Turning off the main camera and the fighters leaves only the menu scene on screen.
		game.MainCamera.enabled = false;
		game.ActivatePlayers(false);
		game.Coppa.SetActiveRecursively(true);
		
		// Main menu can be reached from any state through the forcing "menu" message, so every
		// other menu panel is hidden explicitly.
		D_DrakkarGUI.MainGUI.Hide();
		D_DrakkarGUI.Table["GUI_Pause"].Hide();
		D_DrakkarGUI.Table["GUI_PlayWaitForGame"].Hide();
		D_DrakkarGUI.Table["GUI_PlayMulti"].Hide();
		D_DrakkarGUI.Table["GUI_PlayLan"].Hide();
		D_DrakkarGUI.Table["GUI_PlayLanJoin"].Hide();
		D_DrakkarGUI.Table["GUI_Resume"].Hide();
		D_DrakkarGUI.Table["GUI_Resume2P"].Hide();
		
		D_DrakkarGUI.Table["GUI_Menu"].Show();
		D_DrakkarGUI.Table["GUI_Menu"].Refresh();
		D_DrakkarGUI.SetGUI("GUI_Menu");
		
		game.SetQuality();
		
		// Resets the match counter; Play_StateUpdate sets it again for the chosen mode.
		game.MatchNumber = 0;
		
		// The crowd is stopped only when channel 1 is still playing.
		if(game._audioM.IsPlaying(1))
			game.StopCrowd();
		
		BarStats.ApplyStats();
		Player.Save();
		
		// MUSIC
		if(!game.playMusic)
		{
			// The playMusic guard keeps the track from restarting on every re-entry;
			// Ready_StateEnter clears it, so coming back after a match starts the music again.
			game.playMusic = true;
			AudioManager.SetTypeVolume(SoundFX.TYPE.MUSIC, Player.Stats.MusicVol);
			game._audioM.PlaySound(game.Music,0);
		}
		
		DrakkarTime.SetPause(false);
		
		BarStats.ApplyStats();
	}
	private void MainMenu_StateUpdate()
	{
		
		// Polled every frame; each button test calls DrakkarInput.IsInside on the sprite with that
		// name, and each passing test runs its own block.
		if(DrakkarInput.IsInside(D_DrakkarGUI.SPRITE("Play")))
		{
			// CHANGE TO PLAY MODES
			Game_SC.PlayClick();
			// SetRender(false) stops drawing the menu without hiding the table;
			// Customize_StateEnter later hides it fully.
			D_DrakkarGUI.Table["GUI_Menu"].SetRender(false);
			base.Change_State((byte)STATES.PLAY);
			game.HideOpenClik();
		}
		if(DrakkarInput.IsInside(D_DrakkarGUI.SPRITE("Options")))
		{
			// CHANGE TO OPTIONS
			Game_SC.PlayClick();
			D_DrakkarGUI.Table["GUI_Menu"].SetRender(false);
			base.Change_State((byte)STATES.OPTIONS);
		}
		if(DrakkarInput.IsInside(D_DrakkarGUI.SPRITE("Stats")))
		{
			// CHANGE TO STATS
			Game_SC.PlayClick();
			D_DrakkarGUI.Table["GUI_Menu"].SetRender(false);
			base.Change_State((byte)STATES.STATS);
		}
		if(DrakkarInput.IsInside(D_DrakkarGUI.SPRITE("Credits")))
		{
			// CHANGE TO CREDITS
			Game_SC.PlayClick();
			D_DrakkarGUI.Table["GUI_Menu"].SetRender(false);
			base.Change_State((byte)STATES.CREDITS);
		}		
		if(DrakkarInput.IsInside(D_DrakkarGUI.SPRITE("More")))
		{
			// OPEN MORE GAMES PAGE
			Game_SC.PlayClick();
			// Opens a web page through the platform and leaves the state as it is.
			Application.OpenURL("http://games.example/other-games");
		}
		if(DrakkarInput.GetBack())
		{
			// EXIT GAME
			Game_SC.PlayClick();
			// Back on the main menu quits the application; Application.Quit has no effect inside
			// the Unity editor.
			Application.Quit();
		}
	}
	// PLAY
	private void Play_StateEnter()
	{
		// Clears the online flags in case the player arrives from the multiplayer screens.
		Player.Multiplayer = false;
		Player.GCMultiplayer = false;
		D_DrakkarGUI.Table["GUI_Play"].Show();
		D_DrakkarGUI.SetGUI("GUI_Play");
		
		// The two-player button is enabled from Player.CanBe2Player, and Play_StateUpdate checks
		// the same call again before acting on a press.
		D_DrakkarGUI.SPRITE("2Play").SetEnableButton(Player.CanBe2Player());
					
		// Continue is enabled only once a checkpoint above 0 exists.
		D_DrakkarGUI.SPRITE("Continue").SetEnableButton((Player.Stats.CheckPoint > 0));
		
	}
	private void Play_StateUpdate()
	{
		// NEW GAME
		if(DrakkarInput.IsInside(D_DrakkarGUI.SPRITE("NewGame")))
		{
			// Each choice on this screen sets GameType to NORMAL.
			Game_SC.GameType = GAMETYPE.NORMAL;
			// CHANGE TO CUSTOMIZE 1 PLAYER
			Game_SC.PlayClick();
			D_DrakkarGUI.Hide("GUI_Menu");
			D_DrakkarGUI.Table["GUI_Play"].Hide();
			
			// A new game restarts both the match counter and the total score from zero.
			game.MatchNumber = 0;
			Player.Stats.TotalScore = 0;
			
			base.Change_State((byte)STATES.CUSTOMIZE);
			Player.Number = 1;
			CustomizeMonkey.CurrentPlayer = 0;
		}
		// CONTINUE
		if(DrakkarInput.IsInside(D_DrakkarGUI.SPRITE("Continue")))
		{
			Game_SC.GameType = GAMETYPE.NORMAL;
			// CHANGE TO CUSTOMIZE 1 PLAYER
			Game_SC.PlayClick();
			D_DrakkarGUI.Hide("GUI_Menu");
			D_DrakkarGUI.Table["GUI_Play"].HideWithAnim();
			// Continue restores the checkpoint match and its score; with CheckPoint 12,
			// Customize_StateEnter shows match 13 / 50.
			game.MatchNumber = Player.Stats.CheckPoint;
			Player.Stats.TotalScore = Player.Stats.CheckPointScore;
			Player.Number = 1;
			base.Change_State((byte)STATES.CUSTOMIZE);
			CustomizeMonkey.CurrentPlayer = 0;
		}
		// 2PLAYER
		if(Player.CanBe2Player()&&DrakkarInput.IsInside(D_DrakkarGUI.SPRITE("2Play")))
		{
			Game_SC.GameType = GAMETYPE.NORMAL;
			// CHANGE TO MULTIPLAYER
			Game_SC.PlayClick();
			D_DrakkarGUI.Table["GUI_Play"].HideWithAnim();
			
			// Two-player games start the match counter at MAX_MATCHES_NUMBER and reset the score.
			// MatchNumber is also set to it in the local, LAN and online branches.
			game.MatchNumber = Game_SC.MAX_MATCHES_NUMBER;
			Player.Stats.TotalScore = 0;
			
			base.Change_State((byte)STATES.MULTIPLAYER);
			Player.Number = 2;
			CustomizeMonkey.CurrentPlayer = 0;
		}
		// BACK
		if(DrakkarInput.IsInside(D_DrakkarGUI.SPRITE("Back"))||DrakkarInput.GetBack())
		{
			Game_SC.PlayClick();
			// CHANGE TO MAIN MENU
			D_DrakkarGUI.Table["GUI_Play"].HideWithAnim();
			base.Change_State((byte)STATES.MAIN_MENU);
		}
	}
	// MULTIPLAYER 
	private void Multiplayer_StateEnter()
	{
		// Entering the mode picker clears all online flags, so each branch below sets only the
		// flags it needs.
		Player.Multiplayer = false;
		Player.IsServer = false;
		Player.GCMultiplayer = false;
		
		D_DrakkarGUI.Table["GUI_PlayMulti"].Show();
		D_DrakkarGUI.SetGUI("GUI_PlayMulti");
	}
	private void Multiplayer_StateUpdate()
	{
		// LOCAL
		if(Player.CanBe2Player()&&DrakkarInput.IsInside(D_DrakkarGUI.SPRITE("Local")))
		{
			// Local two-player is offline: both network flags stay false, and both players
			// customize on this device in turn.
			Player.Multiplayer = false;
			Player.GCMultiplayer = false;
			Game_SC.GameType = GAMETYPE.NORMAL;
			// CHANGE TO CUSTOMIZE 2 PLAYER
			Game_SC.PlayClick();
			D_DrakkarGUI.Hide("GUI_Menu");
			D_DrakkarGUI.Table["GUI_PlayMulti"].HideWithAnim();
			game.MatchNumber = Game_SC.MAX_MATCHES_NUMBER;
			Player.Stats.TotalScore = 0;
			
			base.Change_State((byte)STATES.CUSTOMIZE);
			Player.Number = 2;
			CustomizeMonkey.CurrentPlayer = 0;
		}
		// LAN
		if(Player.CanBe2Player()&&DrakkarInput.IsInside(D_DrakkarGUI.SPRITE("Lan")))
		{
			// The LAN branch leaves Player.Multiplayer as it is; LanGame_StateEnter sets it to
			// true once the confirmation leads there.
			Player.GCMultiplayer = false;
			Player.Number = 2;
			Game_SC.GameType = GAMETYPE.NORMAL;
			Game_SC.PlayClick();
			
			game.MatchNumber = Game_SC.MAX_MATCHES_NUMBER;
			D_DrakkarGUI.Table["GUI_PlayMulti"].HideWithAnim();
			
			base.Change_State((byte)STATES.LAN_WARNING);
		}
		
		// Refreshed every frame, so the button follows game.GCEnable while the screen is open.
		D_DrakkarGUI.SPRITE("GC").SetEnableButton(game.GCEnable);
		if(game.GCEnable&&Player.CanBe2Player()&&DrakkarInput.IsInside(D_DrakkarGUI.SPRITE("GC")))
		{
			Player.Number = 2;
			Game_SC.GameType = GAMETYPE.NORMAL;
			// This branch marks the game as online and this device as the server before the
			// warning; ConfGC_Msg then calls game.StartGCGame.
			Player.Multiplayer = true;
			Player.GCMultiplayer = true;
			Player.IsServer = true;
			Game_SC.PlayClick();
			
			game.MatchNumber = Game_SC.MAX_MATCHES_NUMBER;
			D_DrakkarGUI.Table["GUI_PlayMulti"].HideWithAnim();
			
			base.Change_State((byte)STATES.GC_WARNING);
		}
		// BACK
		if(DrakkarInput.IsInside(D_DrakkarGUI.SPRITE("Back"))||DrakkarInput.GetBack())
		{
			// Back returns to the play screen, whose enter handler clears the online flags again.
			Game_SC.PlayClick();
			// CHANGE TO PLAY STATE
			D_DrakkarGUI.Table["GUI_PlayMulti"].HideWithAnim();
			base.Change_State((byte)STATES.PLAY);
		}
	}
	//LAN GAME 
	private void LanGame_StateEnter()
	{
		D_DrakkarGUI.Table["GUI_PlayLan"].Show();
		D_DrakkarGUI.SetGUI("GUI_PlayLan");
		// Marks the session as online but not yet connected; Create and Join then choose the side.
		Player.Multiplayer = true;
		Player.GCMultiplayer = false;
		Player.Connected = false;
	}
	private void LanGame_StateUpdate()
	{
		// CREATE GAME
		if(DrakkarInput.IsInside(D_DrakkarGUI.SPRITE("Create")))
		{
			// Create hosts a game: the host goes straight to customizing, starts the LAN server
			// and waits for a client, with ClientReady false and IsServer true.
			Game_SC.PlayClick();
			D_DrakkarGUI.Hide("GUI_Menu");
			D_DrakkarGUI.Table["GUI_PlayLan"].HideWithAnim();
			base.Change_State((byte)STATES.CUSTOMIZE);
			CustomizeMonkey.CurrentPlayer = 0;
			
			Player.Stats.TotalScore = 0;
			
			game.StartLANServer();
			
			Player.ClientReady = false;
			Player.IsServer = true;
		}
		// JOIN GAME
		if(DrakkarInput.IsInside(D_DrakkarGUI.SPRITE("Join")))
		{
			// Join starts UDP discovery and waits in LAN_JOINING, whose update polls
			// UDPClient.Servers.
			Game_SC.PlayClick();
			D_DrakkarGUI.Table["GUI_Menu"].SetRender(false);
			D_DrakkarGUI.Table["GUI_PlayLan"].HideWithAnim();
			base.Change_State((byte)STATES.LAN_JOINING);
			CustomizeMonkey.CurrentPlayer = 0;
			
			Player.Stats.TotalScore = 0;
			
			
			// UDPClient.Create starts discovery; the LAN_JOINING and CUSTOMIZE exit handlers stop
			// it.
			UDPClient.Create();
			
			Player.IsServer = false;
		}
		// BACK
		if(DrakkarInput.IsInside(D_DrakkarGUI.SPRITE("Back"))||DrakkarInput.GetBack())
		{
			Game_SC.PlayClick();
			// CHANGE TO MULTIPLAYER STATE
			D_DrakkarGUI.Table["GUI_PlayLan"].HideWithAnim();
			base.Change_State((byte)STATES.MULTIPLAYER);
		}
	}
	private void LanWarning_StateEnter()
	{
		Confirm_SC.ShowAlert(DrakkarText.Tables["Menu"][0]["<lan_warning>"],game,"GoToLan");
	}
	private void ConfLan_Msg()
	{
		base.Change_State((byte)STATES.LAN_GAME);
	}
	private void GCWarning_StateEnter()
	{
		Confirm_SC.ShowAlert(DrakkarText.Tables["Menu"][0]["<gc_warning>"],game,"GoToGC");
	}
	private void ConfGC_Msg()
	{
		game.StartGCGame();
	}
	//LAN JOIN
	void LanJoin_StateEnter()
	{
		D_DrakkarGUI.Table["GUI_PlayLanJoin"].Show();
		D_DrakkarGUI.SetGUI("GUI_PlayLanJoin");
	}
	void LanJoin_StateUpdate()
	{
		// A connection is tried only while not connected and once discovery has found at least one
		// server; the first entry in the list is always chosen.
		if(!Player.Connected&&UDPClient.Servers!=null&&UDPClient.Servers.Length>0)
		{
			// Any earlier session is closed before the new Network.Connect call.
			game.Disconnect();
			// Uses the legacy Unity Network API with a fixed port and password; any result other
			// than NoError leaves Connected false, so the attempt repeats on the next frame.
			if(Network.Connect(UDPClient.Servers[0].ip,25500,"MB15000Copie!")==NetworkConnectionError.NoError)
			{
				// On success, discovery stops, the client is flagged ready and customizing starts.
				Player.Connected = true;
				
				DDebug.Log("Client Connesso!");
				
				UDPClient.Quit();
				Player.ClientReady = true;
				
				base.Change_State((byte)STATES.CUSTOMIZE);
				
				D_DrakkarGUI.Table["GUI_PlayLanJoin"].HideWithAnim();
			}
		}
	
		// BACK
		if(DrakkarInput.IsInside(D_DrakkarGUI.SPRITE("Back"))||DrakkarInput.GetBack())
		{
			Game_SC.PlayClick();
			D_DrakkarGUI.Table["GUI_PlayLanJoin"].HideWithAnim();
			base.Change_State((byte)STATES.LAN_GAME);
		}
	}
	/// <summary>
	/// Runs on every exit from LAN_JOINING, so discovery never outlives the join screen.
	/// </summary>
	void LanJoin_StateExit()
	{
		// STOP SERVER DETECTION
		UDPClient.Quit();
	}
	void WaitForServerReady_StateEnter()
	{
		// WAITING THE SERVER TO BE READY
		D_DrakkarGUI.Table["GUI_PlayWaitForGame"].Show();
		D_DrakkarGUI.SetGUI("GUI_PlayWaitForGame");
	}
	/// <summary>
	/// Back drops the connection; online players started through the GC path return to the main
	/// menu, and LAN players return to the LAN screen.
	/// </summary>
	void WaitForServerReady_StateUpdate()
	{
		// BACK
		if(DrakkarInput.IsInside(D_DrakkarGUI.SPRITE("Back"))||DrakkarInput.GetBack())
		{
			Game_SC.PlayClick();
			D_DrakkarGUI.Table["GUI_PlayWaitForGame"].HideWithAnim();
			
			game.Disconnect();
			
			// CHANGE TO LAN GAME STATE
			if(Player.GCMultiplayer)
				base.Change_State((byte)STATES.MAIN_MENU);
			else
				base.Change_State((byte)STATES.LAN_GAME);
		}
	}
	//OPTION STATE
	private void Options_StateEnter()
	{
		// SHOW OPTIONS
		Options.Show();
	}
	/// <summary>
	/// Wipes saved stats and tutorial progress; the click uses audio channel 2.
	/// </summary>
	private void Options_ResetGame()
	{
		// STATUS RESET
		
		game._audioM.AddSound(game.Click,2);
		
		Player.Stats.Reset();
		
		Player.Tutorials.Reset(false);
		
		// The done-alert is routed through Tweener.LerpCallGUI with a 1-second argument instead of
		// being shown at once; its reply "_" has no handler registered in this class.
		Tweener.LerpCallGUI(game,null,delegate(float t){Confirm_SC.ShowAlert(DrakkarText.Tables["Menu"][0]["<resetdone>"],game,"_");},1f);
	}
	// CREDITS
	private void Credits_StateEnter()
	{
		// SHOW CREDITS
		Credits.Show();
	}
	// STATS
	private void Stats_StateEnter()
	{
		// The bars are refreshed before the stats screen is shown, so it displays current values.
		BarStats.UpdateBars();
		// SHOW STATS
		Stats.Show();
	}
	// CUSTOMIZE
	private void Customize_StateEnter()
	{
		// CUSTOMIZE is entered from many states, and by force from "GCconnected", so every menu
		// panel is hidden explicitly.
		game.HideOpenClik();
		
		D_DrakkarGUI.Table["GUI_Menu"].Hide();
		D_DrakkarGUI.Table["GUI_PlayWaitForGame"].Hide();
		D_DrakkarGUI.Table["GUI_PlayMulti"].Hide();
		D_DrakkarGUI.Table["GUI_PlayLan"].Hide();
		D_DrakkarGUI.Table["GUI_PlayLanJoin"].Hide();
		D_DrakkarGUI.Table["GUI_Resume"].Hide();
		D_DrakkarGUI.Table["GUI_Resume2P"].Hide();
		
		// Removes the stun effect left over from a previous KO.
		game.StunnedFX.SetActiveRecursively(false);
		
		// Resets the ring texture and floor light, which training modes change.
		game.TrainingRing.sharedMaterial.mainTexture = game.FightTexture;
		Shader.SetGlobalColor("_Floor",game.FloorLight);
		
		
		// MUSIC
		if(!game.playMusic)
		{
			// The same music guard as in the main menu: the track starts only if it is not already
			// flagged as playing.
			game.playMusic = true;
			AudioManager.SetTypeVolume(SoundFX.TYPE.MUSIC, Player.Stats.MusicVol);
			game._audioM.PlaySound(game.Music,0);
		}
		
		BarStats.ApplyStats();
		
		BarStats.UpdateBars();
		// TUTORIAL
		if(game.MatchNumber==0) 
			Tutorial.Add(TUTORIALS.CUSTOMIZATION);
		if(game.MatchNumber==1) 
			Tutorial.Add(TUTORIALS.STATS);
		
		// Customizing happens with the main camera and the fighters off.
		game.MainCamera.enabled = false;
		game.ActivatePlayers(false);
		Game_SC.FadeIn();
		
		//Normale
		switch(Player.Number)
		{
		// A single player sees either the famous-foe line or the dress-up prompt with the match
		// number; MatchNumber 4 gives "...5 / 50", and from MatchNumber 50 the " / 50" suffix is
		// dropped, giving "...51".
		case 1:if(game.IsFamousFoe()){
			game.PrepareText.Text = DrakkarText.Tables["Menu"][0]["<famousfight>"]+" "+DrakkarText.Tables["Foes"][game.FamousFoeIndex()]["<name>"];
			}else{
			game.PrepareText.Text = DrakkarText.Tables["Menu"][0]["<dressmonkey>"]+(game.MatchNumber+1)+(game.MatchNumber>49?string.Empty:" / 50");}
			break;
		case 2:
			
			// An online game shows no prompt; a local two-player game picks the prompt for
			// whichever player is customizing.
			if(Player.Multiplayer)
				game.PrepareText.Text = string.Empty;
			else
			game.PrepareText.Text = DrakkarText.Tables["Menu"][0][CustomizeMonkey.CurrentPlayer==0?"<prepare1>":"<prepare2>"];
			break;		 
		}
		
		// Must run after the prompt text and before the GUI fades in, so the second player's saved
		// look is loaded first.
		Setup2ndPlayer();
		
		// GUI
		D_DrakkarGUI.Table["GUI_Customize"].Hide();
		// The GUI is hidden first so FadeIn starts from nothing and runs for 0.6 seconds.
		D_DrakkarGUI.FadeIn("GUI_Customize",0.6f);
		
		// The mini-stats tracker is on for a single player or an online player, and off for local
		// two-player.
		D_DrakkarGUI.Table["GUI_Customize"].SpriteTable["Mini Stats"].DrivenBy.Tracker.Enable = Player.Number==1||Player.Multiplayer;

		
		// With Number 1 only player 0 is player-driven; with Number 2 both are.
		Player.CustomPlayer[0].IsPlayerDriven = (Player.Number > 0);
		Player.CustomPlayer[1].IsPlayerDriven = (Player.Number > 1);	
		
		if(Player.Number==1)
		{
			// The checkpoint only ever rises: entering match 9 with CheckPoint 7 makes it 9 and
			// stores the current score, while replaying match 5 leaves both untouched.
			Player.Stats.CheckPoint = Mathf.Max(Player.Stats.CheckPoint,game.MatchNumber);
			if(game.MatchNumber==Player.Stats.CheckPoint)
			{
				Player.Stats.CheckPointScore = Player.Stats.TotalScore;
			}
			Player.Save();
		}
	}
	/// <summary>
	/// Stops LAN server and client discovery on any exit from customizing, whatever the mode.
	/// </summary>
	private void Customize_StateExit()
	{
		// STOP SERVER DETECTION
		UDPServer.Quit();
		UDPClient.Quit();
		
		
		// A near-zero duration makes the fade-out almost instant.
		D_DrakkarGUI.FadeOut("GUI_Customize",0.001f,true);
	}
	/// <summary>
	/// Only the second local player (Number 2, CurrentPlayer 1) gets a stored look; the first time
	/// there is none, so fixed defaults are written into CustomPlayer[1] and copied into a new
	/// P2Custom.
	/// </summary>
	private void Setup2ndPlayer()
	{
		if(Player.Number==2&&CustomizeMonkey.CurrentPlayer==1)
		{
			if(Player.Stats.P2Custom==null)
			{
				Player.CustomPlayer[1].Colors[0] = 7;
				Player.CustomPlayer[1].Colors[1] = 2;
				Player.CustomPlayer[1].Colors[2] = 0;
				
				Player.CustomPlayer[1].Colors[3] = 7;
				Player.CustomPlayer[1].Colors[4] = 8;
				Player.CustomPlayer[1].Colors[5] = 2;
				
				Player.CustomPlayer[1].Prop1 = 0;
				Player.CustomPlayer[1].Prop2 = 0;
				Player.CustomPlayer[1].Pattern = 0;
				
				Player.Stats.P2Custom = new FoeCustom();
				Player.Stats.P2Custom.CopyCustom(Player.CustomPlayer[1]);
			}
			// Runs on every call, so after the first one the saved P2Custom is written back into
			// CustomPlayer[1].
			Player.Stats.P2Custom.PasteCustom(Player.CustomPlayer[1]);
		}
	}
	/// <summary>
	/// Only player 0's look is saved into MyCustom. Offline, the last player to finish
	/// (CurrentPlayer == Number - 1, so 0 when alone and 1 in local two-player) moves to READY, and
	/// the first local player hands over through NextPlayer. Online, the combat multipliers are
	/// sent, then the server's look.
	/// </summary>
	private void Msg_Customize_ok()
	{
		// STORE 1P HIS CUSTOMIZING
		if(CustomizeMonkey.CurrentPlayer == 0)
			Player.Stats.MyCustom.CopyCustom(Player.CustomPlayer[0]);
		
		if(!Player.Multiplayer)
		{


		// Single player: 0 == 1 - 1, so the first press ends customizing; local two-player: the
		// first press has 0 != 1 and goes to NextPlayer.
		if(CustomizeMonkey.CurrentPlayer == Player.Number-1)
		{
			// LAST PLAYER CUSTOMIZING
			// CHANGE TO READY STATE
			base.Set_Timer_ChangeState(.7f,(byte)STATES.READY);

		
			Game_SC.FadeOut();
			D_DrakkarGUI.Hide("GUI_Customize");
		
			// GENERATE FOE CUSTOMIZATION
			game.ChooseFoe();
		}else
		{
			// PLAYER ONE CUSTOMIZING DONE, PASS TO PLAYER 2
	
			
			Game_SC.FadeOut();
			D_DrakkarGUI.Hide("GUI_Customize");
			// After the 0.6-second fade, NextPlayer raises CurrentPlayer and re-enters CUSTOMIZE.
			Tweener.LerpCallGUI(game,null,NextPlayer,0.6f);
		}
		
		}else
		{
			
			BarStats.ApplyStats();
			// Sends three floats in this order: power multiplier, resistance multiplier, attack
			// speed.
			game.MPSendMessage("P2Combat",D_TextFiles.Floats(new float[]{game.Players[0].PowerMultipler,game.Players[0].ResistanceMultiplier,game.Players[0].AttackSpeed}));
			
			if(Player.IsServer)
			{
				
				// The nine ints are the six colour slots, then Pattern, Prop1 and Prop2; the
				// receiving side must read them in the same order.
				game.MPSendMessage("ServerReady",D_TextFiles.Ints(new int[]{	Player.CustomPlayer[0].Colors[0],
														Player.CustomPlayer[0].Colors[1],
														Player.CustomPlayer[0].Colors[2],
														Player.CustomPlayer[0].Colors[3],
														Player.CustomPlayer[0].Colors[4],
														Player.CustomPlayer[0].Colors[5],
														Player.CustomPlayer[0].Pattern,
														Player.CustomPlayer[0].Prop1,
														Player.CustomPlayer[0].Prop2}));
				
				// CHANGE TO READY STATE
			base.Change_State((byte)STATES.READY);
		
			}else
			{
		
	
				
				// Same nine-int layout as "ServerReady"; the client then waits until the
				// machine-wide "mp_ready" message moves it to READY.
				game.MPSendMessage("P2Ready",D_TextFiles.Ints(new int[]{	Player.CustomPlayer[0].Colors[0],
														Player.CustomPlayer[0].Colors[1],
														Player.CustomPlayer[0].Colors[2],
														Player.CustomPlayer[0].Colors[3],
														Player.CustomPlayer[0].Colors[4],
														Player.CustomPlayer[0].Colors[5],
														Player.CustomPlayer[0].Pattern,
														Player.CustomPlayer[0].Prop1,
														Player.CustomPlayer[0].Prop2}));
				// CHANGE TO WAIT FOR SERVER READY STATE
				base.Change_State((byte)STATES.WAIT_FOR_SERVER_READY);
				
				
			}
			
			D_DrakkarGUI.Hide("GUI_Customize");
		}
	}
	/// <summary>
	/// Goes back one player after a 0.6-second fade, and drops the connection when online.
	/// </summary>
	private void Msg_Customize_back()
	{
		// BACK
		Game_SC.FadeOut();
		D_DrakkarGUI.Hide("GUI_Customize");
		
		Tweener.LerpCallGUI(game,null,PrevPlayer,0.6f);
		
		if(Player.Multiplayer)
			game.Disconnect();
	}
	/// <summary>
	/// Called once the tween finishes; it changes CurrentPlayer before forcing CUSTOMIZE to
	/// re-enter, so Customize_StateEnter and Setup2ndPlayer see the new value.
	/// </summary>
	private void NextPlayer(float t)
	{
		// NEXT PLAYER CUSTOMIZING
		CustomizeMonkey.CurrentPlayer++;
		
		
		// CHANGE TO CUSTOMIZE STATE
		base.Force_Change_State((byte)STATES.CUSTOMIZE);
	}
	private void PrevPlayer(float t)
	{
		// PREVIOUS PLAYER CUSTOMIZING
		CustomizeMonkey.CurrentPlayer--;
		
		
		// CHANGE TO CUSTOMIZE STATE
		base.Force_Change_State((byte)STATES.CUSTOMIZE);
	}
	// READY
	private void Ready_StateEnter()
	{
		// Sets up a match: the stun effect, the spawner and the round state are reset, the camera
		// is placed, the foe is dressed for the game type, and timed changes lead to the fight.
		game.StunnedFX.SetActiveRecursively(false);
		
		// Cleared so that the next menu or customize entry restarts the music track.
		game.playMusic = false;
		D_MainSpawner.reset();
		
		// The round counter restarts at 0, which Fight_StateEnter checks for the first-round
		// tutorial.
		game.round = 0;
		game.showEventButtons = false;
		game.KeepDistance = true;
		
		game.MainCamera.enabled = true;
		game._transform.localPosition = Vector3.zero;
		D_DrakkarGUI.MainGUI.cam.enabled = false;
		
		// The clock sprite starts at the full round length.
		game.s_Time.SetText(Game_SC.ROUND_DURATION.ToString());
		
		
		game._transform.localPosition = Vector3.zero;
		
		switch(Game_SC.GameType)
		{
		case GAMETYPE.NORMAL:
			
			game.TrainingRing.sharedMaterial.mainTexture = game.FightTexture;
			Shader.SetGlobalColor("_Floor",game.FloorLight);
		
			// For a single player, match 0 always uses a fixed foe look. Later matches use the
			// last foe or a random look, then the checkpoint foe if there is one, and then a
			// famous foe is picked.
			if(Player.Number==1)
			{
				if(game.MatchNumber==0)
				{
					
					Player.CustomPlayer[1].Colors[0] = 7;
					Player.CustomPlayer[1].Colors[1] = 2;
					Player.CustomPlayer[1].Colors[2] = 0;
					
					Player.CustomPlayer[1].Colors[3] = 7;
					Player.CustomPlayer[1].Colors[4] = 8;
					Player.CustomPlayer[1].Colors[5] = 2;
					
					Player.CustomPlayer[1].Prop1 = 0;
					Player.CustomPlayer[1].Prop2 = 0;
					Player.CustomPlayer[1].Pattern = 0;
				}else
				{
					// CPU CUSTOMIZING
					if(Player.Stats.LastFoe!=null)
						Player.Stats.LastFoe.PasteCustom(Player.CustomPlayer[1]);
					else
						Player.CustomPlayer[1].Randomize();
					// This runs after the LastFoe or random choice, so a saved checkpoint foe
					// overrides it.
					if(Player.Stats.CheckPointFoe!=null)
						Player.Stats.CheckPointFoe.PasteCustom(Player.CustomPlayer[1]);
					
					game.ChooseFamousFoe();
				}
				
				// SAVE STATUS
				Player.SaveStatus();
			}
			// Both fighters take their CustomPlayer entry and get "ready"; in two-player games
			// CustomPlayer[1] already holds the second player's look.
			game.Players[0].Customize(0);
			game.Players[1].Customize(1);
			
			game.Players[0].Get_Msg("ready",game);
			game.Players[1].Get_Msg("ready",game);
			
			// LEARN MODE OFF
			game.TrainingStage.SetActiveRecursively(false);
			break;
			
		// Strength training dresses player 1 as a fixed training partner and switches the ring to
		// the training texture and floor light.
		case GAMETYPE.TRAIN_STRENGHT:
			
			Shader.SetGlobalColor("_Floor",game.TrainFloorLight);
			game.TrainingRing.sharedMaterial.mainTexture = game.TrainingTexture;
			
			//player contro
			Player.CustomPlayer[1].Colors[0] = 14;
			Player.CustomPlayer[1].Colors[1] = 14;
			Player.CustomPlayer[1].Colors[2] = 14;
			
			Player.CustomPlayer[1].Colors[3] = 0;
			Player.CustomPlayer[1].Colors[4] = 14;
			Player.CustomPlayer[1].Colors[5] = 14;
			
			Player.CustomPlayer[1].Prop1 = 5;
			Player.CustomPlayer[1].Prop2 = 0;
			Player.CustomPlayer[1].Pattern = 0;
			
			game.Players[0].Customize(0);
			game.Players[1].Customize(1);
			
			game.Players[0].Get_Msg("ready",game);
			game.Players[1].Get_Msg("ready",game);
			
			// LEARN MODE
			game.TrainingStage.SetActiveRecursively(false);
			break;
			
		// Endurance training uses the same setup as strength with a different fixed colour set.
		case GAMETYPE.TRAIN_ENDURANCE:
			Shader.SetGlobalColor("_Floor",game.TrainFloorLight);
			game.TrainingRing.sharedMaterial.mainTexture = game.TrainingTexture;
			
			Player.CustomPlayer[1].Colors[0] = 11;
			Player.CustomPlayer[1].Colors[1] = 11;
			Player.CustomPlayer[1].Colors[2] = 11;
			
			Player.CustomPlayer[1].Colors[3] = 0;
			Player.CustomPlayer[1].Colors[4] = 11;
			Player.CustomPlayer[1].Colors[5] = 11;
			
			Player.CustomPlayer[1].Prop1 = 5;
			Player.CustomPlayer[1].Prop2 = 0;
			Player.CustomPlayer[1].Pattern = 0;
			
			game.Players[0].Customize(0);
			game.Players[1].Customize(1);
			
			game.Players[0].Get_Msg("ready",game);
			game.Players[1].Get_Msg("ready",game);
			
			// LEARN MODE
			game.TrainingStage.SetActiveRecursively(false);
			break;
			
		// Speed training sets up only player 0 and turns on the training stage; player 1 gets its
		// AI later in TrainSpeed_StateEnter.
		case GAMETYPE.TRAIN_SPEED:
			Shader.SetGlobalColor("_Floor",game.TrainFloorLight);
			game.TrainingRing.sharedMaterial.mainTexture = game.TrainingTexture;
			
			// LEARN MODE
			game.TrainingStage.SetActiveRecursively(true);
			
			// PLAYER
			game.Players[0].Customize(0);
			game.Players[0].Get_Msg("ready",game);
		
			// 5.115 / 10 = 0.5115, so player 0 stands at local x +0.5115 and player 1 at -0.5115,
			// the same distance either side of the centre.
			Vector3 ringUnit = new Vector3(5.115f/10f,0f,0f);
			game.Players[0]._transform.localPosition = ringUnit;
			game.Players[1]._transform.localPosition = -ringUnit;
		
			break;
		}
		
		// CAMERA ANIM
		game._animation.Play("MatchBegins");
		
		// Rewinds the intro clip so that the timers below, which use its length, line up with what
		// is shown.
		game._animation["MatchBegins"].time = 0;
		
		Game_SC.FadeIn();
		game.ActivatePlayers(true);
		
		// ENERGY
		game.currEnergy1 = game.Players[0].Energy;
		game.currEnergy2 = game.Players[1].Energy;
		
		game.s_GloveBarGlow.SetEnable(false);
		
		D_DrakkarGUI.Show("GUI_VS");
		switch(Game_SC.GameType)
		{
		case GAMETYPE.NORMAL:
			
			// The match label reads "MATCH n / 50"; MatchNumber 0 gives "MATCH 1 / 50", and from
			// 50 on the suffix is dropped.
			D_DrakkarGUI.Table["GUI_VS"].SpriteTable["Match"].SetText("MATCH "+(game.MatchNumber+1)+(game.MatchNumber>49?string.Empty:" / 50"));
			D_DrakkarGUI.Table["GUI_VS"].SpriteTable["VS"].SetEnable(true);
			D_DrakkarGUI.Table["GUI_VS"].SpriteTable["Tonight"].SetEnable(game.IsFamousFoe());
			D_DrakkarGUI.Table["GUI_VS"].SpriteTable["You"].SetEnable(game.IsFamousFoe());
			D_DrakkarGUI.Table["GUI_VS"].SpriteTable["Foe"].SetEnable(game.IsFamousFoe());
			D_DrakkarGUI.Table["GUI_VS"].SpriteTable["Foe"].SetText(DrakkarText.Tables["Foes"][game.FamousFoeIndex()]["<name>"]);
				
			// The foe name bar shows a famous foe's name, the online opponent's name in a GC game,
			// or nothing.
			if(game.IsFamousFoe())
				game.s_FoeName.SetText(DrakkarText.Tables["Foes"][game.FamousFoeIndex()]["<name>"]);
			else
				if(Player.GCMultiplayer)
				game.s_FoeName.SetText(game.FoeName);else
					game.s_FoeName.SetText(string.Empty);
			
			// Crowd and applause start, applause on channel 2 and the match loop on channel 0,
			// then the music fades in.
			game.PlayCrowd();
			game._audioM.PlaySound(game.Applause,2);
			game._audioM.PlaySound(game.MatchLoop,0);
			
			// FIGHT begins by timer once the MatchBegins clip ends.
			game.FadeInMusic();
			
			// CHANGE TO FIGTH STATE
			base.Set_Timer_ChangeState(game._animation["MatchBegins"].length,(byte)STATES.FIGHT);
	
			break;
		case GAMETYPE.TRAIN_STRENGHT:
			D_DrakkarGUI.Table["GUI_VS"].SpriteTable["Match"].SetText(DrakkarText.Tables["Menu"][0]["<train_strength>"]);
			D_DrakkarGUI.Table["GUI_VS"].SpriteTable["VS"].SetEnable(false);
			D_DrakkarGUI.Table["GUI_VS"].SpriteTable["Tonight"].SetEnable(false);
			D_DrakkarGUI.Table["GUI_VS"].SpriteTable["You"].SetEnable(false);
			D_DrakkarGUI.Table["GUI_VS"].SpriteTable["Foe"].SetEnable(false);
			
			
			// Training modes use the gym sound instead of music, and also switch to their next
			// state once MatchBegins ends.
			game.PlayGym();
			game.StopMusic();
			// CHANGE TO FIGTH STATE
			base.Set_Timer_ChangeState(game._animation["MatchBegins"].length,(byte)STATES.FIGHT);
			
			break;
		case GAMETYPE.TRAIN_ENDURANCE:
			D_DrakkarGUI.Table["GUI_VS"].SpriteTable["Match"].SetText(DrakkarText.Tables["Menu"][0]["<train_endurance>"]);
			D_DrakkarGUI.Table["GUI_VS"].SpriteTable["VS"].SetEnable(false);
			D_DrakkarGUI.Table["GUI_VS"].SpriteTable["Tonight"].SetEnable(false);
			D_DrakkarGUI.Table["GUI_VS"].SpriteTable["You"].SetEnable(false);
			D_DrakkarGUI.Table["GUI_VS"].SpriteTable["Foe"].SetEnable(false);
			
			
			game.PlayGym();
			game.StopMusic();
			// CHANGE TO FIGTH STATE
			base.Set_Timer_ChangeState(game._animation["MatchBegins"].length,(byte)STATES.FIGHT);
			
			break;
		case GAMETYPE.TRAIN_SPEED:
			D_DrakkarGUI.Table["GUI_VS"].SpriteTable["Match"].SetText(DrakkarText.Tables["Menu"][0]["<train_speed>"]);
			D_DrakkarGUI.Table["GUI_VS"].SpriteTable["VS"].SetEnable(false);
			D_DrakkarGUI.Table["GUI_VS"].SpriteTable["Tonight"].SetEnable(false);
			D_DrakkarGUI.Table["GUI_VS"].SpriteTable["You"].SetEnable(false);
			D_DrakkarGUI.Table["GUI_VS"].SpriteTable["Foe"].SetEnable(false);
			
			// Speed training goes to TRAIN_SPEED instead of FIGHT.
			game.PlayGym();
			game.StopMusic();
			// CHANGE TO TRAIN_SPEED STATE
			base.Set_Timer_ChangeState(game._animation["MatchBegins"].length,(byte)STATES.TRAIN_SPEED);
			break;
		}
	
		// The match label is hidden in two-player games, where the counter starts at
		// MAX_MATCHES_NUMBER.
		D_DrakkarGUI.Table["GUI_VS"].SpriteTable["Match"].SetEnable(Player.Number!=2);
		
		// Refresh is called after every sprite change above.
		D_DrakkarGUI.Table["GUI_VS"].Refresh();
		
		// Schedules the main GUI entry so that the MainGUI_Enter clip ends 0.5 seconds before
		// MatchBegins does; clips of 4 s and 1 s give a call at 2.5 s.
		Tweener.DelayCall(game,MainGUIEnter,(game._animation["MatchBegins"].length)-D_DrakkarGUI.MainGUI._animation["MainGUI_Enter"].length-0.5f);
		game.HideAllDestinyButtons();
	}
	private void Ready_StateExit()
	{
		// The match clock restarts when the intro ends.
		Game_SC.MatchTime = 0f;
	}
	/// <summary>
	/// Swaps the VS banner for the in-match GUI and turns on the GUI camera that Ready_StateEnter
	/// and FirstBoot turned off.
	/// </summary>
	private void MainGUIEnter(float t)
	{
		D_DrakkarGUI.Hide("GUI_VS");
		
		D_DrakkarGUI.MainGUI.cam.enabled = true;
		D_DrakkarGUI.MainGUI.FadeIn();
	}
	// BOXING
	private void Boxing_StateEnter()
	{
		// canStruggle stays false during the 1-second delay, so Boxing_StateUpdate returns at once
		// until Boxing_Challenge sets it.
		game.canStruggle = false;
		game.StruggleTime = 0f;
		game.BoxingDelta = 0f;
		game.KeepDistance = true;
		// -1 means no winner yet; CheckPunching sets 0 or 1 before PUNCHING is entered.
		game.destinyWinner = -1;
		game.Players[0].Get_Msg("wait",game);
		game.Players[1].Get_Msg("wait",game);
		
		// DELAY TIMER
		base.Set_Timer(1f, Boxing_Challenge);
		
		if(Player.Multiplayer)
			game.MPBoxingInc = 0.0f;
			
		D_DrakkarGUI.MainGUI.SetRender(true);
		
		// HIDE ALL BUTTONS
		game.HideAllDestinyButtons();
		
		game.PlayChallenge();
		
		game.s_GloveBarGlow.SetEnable(true);
		// The progress glow starts empty and is grown by Boxing_StateUpdate.
		game.s_GloveBarGlow.SetScaleX(0);
		game.s_GloveBarGlow.SetUVScale(0,1);
		
		// An online player sends its own energy when the struggle starts.
		if(Player.Multiplayer)
			game.MPSendMessage("MPHealth",D_TextFiles.Float(game.Players[0].Energy));
				
	}
	/// <summary>
	/// Runs 1 second after BOXING is entered: it starts the struggle, turns off pausing, shows the
	/// glove bar and switches to the bullet-time camera, which Boxing_StateExit switches back.
	/// </summary>
	private void Boxing_Challenge()
	{
		// TUTORIAL
		Tutorial.Add(TUTORIALS.CHALLENGE);
		
		game.canStruggle = true;
		game.Players[0].Get_Msg("boxe!",game);
		game.Players[1].Get_Msg("boxe!",game);
		
		// Pause stays disabled through the struggle until Fight_StateEnter enables it again.
		game.s_Pause.SetEnableButton(false);
		
		game.s_GloveBar.SetEnable(true);
		game.s_Glove.SetEnable(true);
		game.s_GloveAura.SetEnable(true);

		game.BulletTimeCamera.enabled = true;
		game.MainCamera.enabled = false;
		
		// The camera animation is stopped, then the Struggle clip is played and rewound to its
		// start.
		game._animation.Stop();
		game._animation.Play("Struggle");
		
		// SOUND
		game._audioM.PlaySound(game.StruggleSound,2);
		
		// TIME
		game._animation["Struggle"].time = 0;
        
       game.Players[0].Customization.CustomSetting.s_Roll.touchedOn = false;//Reset not to Pause
       game.Players[1].Customization.CustomSetting.s_Roll.touchedOn = false;
	}
	/// <summary>
	/// Each frame the stronger player's power sets the pace: t = deltaTime times power clamped to
	/// [1.5, 4], so power 1 gives 1.5 x deltaTime and power 6 gives 4 x deltaTime, and both
	/// fighters advance by t.
	/// </summary>
	private void Boxing_StateUpdate()
	{
		
		if(!game.canStruggle)
			return;
		
		// POWER MULTIPLIER
		game.Players[0].HandleBoxingPower();
		game.Players[1].HandleBoxingPower();
		
		
		game.BoxingPower = Mathf.Max(game.Players[0].BoxingPower,game.Players[1].BoxingPower);
		
		float t=(Time.deltaTime*Mathf.Clamp(game.BoxingPower,1.5f,4f));
		game.BoxingAnimation+=t;
		
		game.Players[0].Fight(t);
		game.Players[1].Fight(t);
		
		// The balance is kept in [-17, 17]; the glove moves 0.03 per unit, so at most 0.51 from
		// its start.
		game.BoxingDelta = Mathf.Clamp(game.BoxingDelta,-17f,17f);
		
		float x = game.s_Glove.InitialState.Position.x + 0.03f*game.BoxingDelta;
		
		game.s_Glove.SetPositionX(x);
		
		// Aura frame 0 shows while player 0 leads (delta above 0), frame 1 otherwise.
		game.s_GloveAura.SetState(game.BoxingDelta>0?0:1);
		game.s_GloveAura.SetPositionX(x);
		
		// The glow fills as StruggleTime nears STRUGGLE_TIME and stays full once it passes.
		game.s_GloveBarGlow.SetScaleX(Mathf.Clamp01(game.StruggleTime / Game_SC.STRUGGLE_TIME));
		game.s_GloveBarGlow.SetUVScale(Mathf.Clamp01(game.StruggleTime / Game_SC.STRUGGLE_TIME),1);
		
		// Pitch is 0.8 + 0.2 x power with no clamp, so power 1.5 gives 1.1.
		game._audioM.SetPitch(2,0.8f+game.BoxingPower*0.2f);
		
		// Offline games and the online server decide the outcome; a client skips the check, while
		// the server sends "MPPunching". StruggleTime grows after the check, so each check sees
		// the total up to the previous frame.
		if(!Player.Multiplayer)
			CheckPunching();else
				if(Player.IsServer)
				CheckPunching();
				
		// TIMER
		// CHALLENGE 6 SEC 
		game.StruggleTime += DrakkarTime.DeltaTime();
	}
	/// <summary>
	/// When time runs out, the sign of the balance picks the winner, and exactly 0 goes to player
	/// 0. Offline only, reaching +-16.666668, just inside the clamp of 17, ends it early. In each
	/// case a winner with fatalBlow regains CHALLENGE_ENERGY_RECOVER, and AI and input are turned
	/// back on before PUNCHING.
	/// </summary>
	void CheckPunching()
	{
		if(game.StruggleTime >= Game_SC.STRUGGLE_TIME)
		{
			game.s_GloveBar.SetEnable(false);
			game.s_Glove.SetEnable(false);
			game.s_GloveAura.SetEnable(false);
			game.destinyWinner = game.BoxingDelta>=0?0:1;
			if(game.Players[game.destinyWinner].fatalBlow)
			{
					game.Players[game.destinyWinner].Energy+=Game_SC.CHALLENGE_ENERGY_RECOVER;
			}
			
			ArtificialIntelligence.enabled = true;
			
			game.Players[0].acceptInput = true;
			game.Players[1].acceptInput = true;
			
			if(Player.Multiplayer)
			{
				game.MPSendMessage("MPHealth",D_TextFiles.Float(game.Players[0].Energy));
				// The index is sent as 1 - destinyWinner, so a winner 0 is sent as 1.
				game.MPSendMessage("MPPunching",D_TextFiles.Int(1-game.destinyWinner));
			}
			
			Change_State((byte)STATES.PUNCHING);
								}else
									if(!Player.Multiplayer)
			{
				// A balance of 16.7 ends the struggle at once with player 0 as winner; -16.7 makes
				// player 1 the winner.
				if(game.BoxingDelta>=16.666668f)
				{
					game.s_GloveBar.SetEnable(false);
					game.s_Glove.SetEnable(false);
					game.s_GloveAura.SetEnable(false);
					
					ArtificialIntelligence.enabled = true;
					
					game.Players[0].acceptInput = true;
					game.Players[1].acceptInput = true;
					game.destinyWinner = 0;
					if(game.Players[game.destinyWinner].fatalBlow)
			{
					game.Players[game.destinyWinner].Energy+=Game_SC.CHALLENGE_ENERGY_RECOVER;
			}
					Change_State((byte)STATES.PUNCHING);
				}else if(game.BoxingDelta<=-16.666668f)
				{
					game.s_GloveBar.SetEnable(false);
					game.s_Glove.SetEnable(false);
					game.s_GloveAura.SetEnable(false);
					
					ArtificialIntelligence.enabled = true;
					
					game.Players[0].acceptInput = true;
					game.Players[1].acceptInput = true;
					
					game.destinyWinner = 1;
					
					if(game.Players[game.destinyWinner].fatalBlow)
			{
					game.Players[game.destinyWinner].Energy+=Game_SC.CHALLENGE_ENERGY_RECOVER;
			}
					Change_State((byte)STATES.PUNCHING);
				}
			}
	}
	/// <summary>
	/// Undoes the camera swap from Boxing_Challenge and hides the glow.
	/// </summary>
	private void Boxing_StateExit()
	{
		game.s_GloveBarGlow.SetEnable(false);
		game.BulletTimeCamera.enabled = false;
		game.MainCamera.enabled = true;
	}
	// FIGHT STATE
	private void Fight_StateEnter()
	{
		// KEEP DISTANCE PLAYERS
		game.KeepDistance = true;
		// Clears any punching winner while the fighters exchange blows.
		game.destinyWinner = -1;
		
		game.Players[0].Get_Msg("fight!",game);
		game.Players[1].Get_Msg("fight!",game);
		
		// GONG TIMER
		game.GongTimer = game.MaxGongTimer;
		
		// PLAY GONG
		game.PlayGong();
		
		// ENABLE PAUSE
		game.s_Pause.SetEnableButton(true);
		
		// First-round punch tutorial in match 0 only; strength and endurance training show their
		// own tutorials on every fight entry.
		switch(Game_SC.GameType)
		{
		case GAMETYPE.NORMAL:
			if(game.MatchNumber==0&&game.round == 0)
				Tutorial.Add(TUTORIALS.PUNCH);
			break;
		case GAMETYPE.TRAIN_STRENGHT:
			Tutorial.Add(TUTORIALS.T_STRENGTH);
			break;
		case GAMETYPE.TRAIN_ENDURANCE:
			Tutorial.Add(TUTORIALS.T_ENDURANCE);
			break;
		}
	}
	private void Fight_StateUpdate()
	{
		// game.UpdateTime advances the round clock; no state change is made here.
		game.UpdateTime();
	}
	// PUNCHING STATE
	private void Punching_StateEnter()
	{
		// Stops channel 2, which carries the struggle sound.
		game._audioM.StopSound(2);
		// KeepDistance is turned off so the punching fighter can close in.
		game.KeepDistance = false;
		
		game.Players[0].IsCombo = false;
		game.Players[1].IsCombo = false;
				
		// destinyWinner must be 0 or 1 here; -1 would index Players[-1] and throw
		// IndexOutOfRangeException.
		game.Players[game.destinyWinner].Get_Msg("punch!",game);
		game.Players[1-game.destinyWinner].Get_Msg("waitpunch",game);
		
		// Only the server repeats health and outcome here, in the same mirrored form as
		// CheckPunching.
		if(Player.Multiplayer&&Player.IsServer)
		{
				game.MPSendMessage("MPHealth",D_TextFiles.Float(game.Players[0].Energy));
				game.MPSendMessage("MPPunching",D_TextFiles.Int(1-game.destinyWinner));
		}
	}
	/// <summary>
	/// Ends the round: gong, fighters told to wait, GUI hidden, and the outcome resolved 1 second
	/// later.
	/// </summary>
	private void MatchEnd_StateEnter()
	{
		game.PlayGong();
		
		game.HideAllDestinyButtons();
	
			game.Players[0].Get_Msg("wait",game);
		game.Players[1].Get_Msg("wait",game);
		
			// RESOLUTION IN 1 SEC
			base.Set_Timer(1f, MatchEnd_Resolution);
			
			D_DrakkarGUI.MainGUI.HideWithAnim();
			if(Game_SC.GameType!=GAMETYPE.NORMAL)
				game.PlayGong();
	}
	/// <summary>
	/// In NORMAL games player 0 wins only with strictly more energy, so a tie makes player 1 the
	/// winner; RESUME follows 2.5 seconds later. Training modes turn performance into a stat gain,
	/// use up one training, save, and go to TRAIN_END.
	/// </summary>
	private void MatchEnd_Resolution()
	{
		float speed_reward = 0f;
		
		if(Game_SC.GameType==GAMETYPE.NORMAL)
		{
			
			bool win = game.Players[0].Energy>game.Players[1].Energy;
			game.Players[0].Get_Msg(win?"win":"lose",game);
			game.Players[1].Get_Msg(!win?"win":"lose",game);
			
			if(Player.Multiplayer)
			{
				game.MPSendMessage("MPHealth",D_TextFiles.Float(game.Players[0].Energy));
				
				// Resume data is three ints in this order: punches, successful punches, and the
				// longest combo.
				game.MPSendMessage("MPResumeData",D_TextFiles.Ints(new int[]{game.Players[0].Punches,
			                                      	game.Players[0].SuccPunches,
													game.Players[0].comboMaxCounter}));
			}
	
				// CHANGE TO RESUME SCREEN
				base.Set_Timer(2.5f, MatchEnd_ShowResume);
			
		}else
		{
			switch(Game_SC.GameType)
			{
			case GAMETYPE.TRAIN_STRENGHT:
				
				// SuccPunches divided by 40f is float division: 20 punches give 0.5, multiplied by
				// TRAIN_STRENGTH_SCALE.
				speed_reward = game.Players[0].SuccPunches / 40f;
				
				Confirm_SC.ShowAlert(DrakkarText.Tables["Menu"][0]["<strengthincreased>"],game,"closeconf");
				
				// All three training branches use the same reward variable; the stat each one
				// raises differs.
				Player.Stats.T_Strength += Game_SC.TRAIN_STRENGTH_SCALE*speed_reward;
				
				// DECREASE TRAINING COUNTER
				Player.Stats.Trainings--;
				// INCRESE TOTAL TRAINING COUNTER
				Player.Stats.TrainingsNum++;
				Player.Stats.Train_StrengthNum++;
				Achievements.CheckTraining();
				Player.Save();
				break;
			case GAMETYPE.TRAIN_ENDURANCE:
				
				// With 5 guard breaks and 20 parries, the reward is 5 / 25 + 20 / 100 = 0.4.
				speed_reward = game.Players[0].Guardbreaks / 25f + game.Players[0].Parried / 100f;
					
				Confirm_SC.ShowAlert(DrakkarText.Tables["Menu"][0]["<enduranceincreased>"],game,"closeconf");
			
				Player.Stats.T_Endurance += Game_SC.TRAIN_ENDURANCE_SCALE*speed_reward;
			
				// DECREASE TRAINING COUNTER
				Player.Stats.Trainings--;
				// INCRESE TOTAL TRAINING COUNTER
				Player.Stats.TrainingsNum++;
				Player.Stats.Train_EnduranceNum++;
				Achievements.CheckTraining();
				Player.Save();
				break;
			case GAMETYPE.TRAIN_SPEED:
				// REWARD
				speed_reward = game.Players[0].SuccPunches / 100f;
				
				Confirm_SC.ShowAlert(DrakkarText.Tables["Menu"][0]["<speedincreased>"],game,"closeconf");
				
				Player.Stats.T_Speed += Game_SC.TRAIN_SPEED_SCALE*speed_reward;
			
				// DECREASE TRAINING COUNTER
				Player.Stats.Trainings--;
				// INCRESE TOTAL TRAINING COUNTER
				Player.Stats.TrainingsNum++;
				Player.Stats.Train_SpeedNum++;
				Achievements.CheckTraining();
				Player.Save();
				break;
			}
			
			BarStats.UpdateStats();
			BarStats.UpdateBars();
			
			// TRAIN_END then waits for the alert's "closeconf" or for "backtocustom".
			Change_State((byte)STATES.TRAIN_END);
		}	
	}
	void MatchEnd_ShowResume()
	{
			// Shared timed target for MatchEnd_Resolution and KO_Resolution.
			Change_State((byte)STATES.RESUME);
	
	}
	/// <summary>
	/// The fighter with more energy wins, and a tie goes to player 1; the stun effect appears 0.3
	/// seconds later and the resolution follows after 1 second.
	/// </summary>
	private void KO_StateEnter()
	{
		game.HideAllDestinyButtons();
		
		// WINNER
		game.destinyWinner = (game.Players[0].Energy>game.Players[1].Energy)?0:1;
		game.Players[game.destinyWinner].Get_Msg("wait",game);
		
			// RESOLUTION IN 1 SEC
			base.Set_Timer(1f, KO_Resolution);
		
		Tweener.DelayCall(game,ShowStunnedFX,0.3f);
	}
	void ShowStunnedFX(float t)
	{
		game.StunnedFX.SetActiveRecursively(true);
		// The stun effect sits on the loser's head and is turned 180 degrees when the winner is
		// player 1.
		game.StunnedFX.transform.position = game.Players[1-game.destinyWinner].Customization.HeadProp.position;
		game.StunnedFX.transform.localRotation = Quaternion.Euler(0f,game.destinyWinner==1?180:0,0f);
	}
	/// <summary>
	/// A KO counts toward Player.Stats.KOs only in single-player games when the foe's energy is at
	/// or below 0. Online games wait 5 seconds before RESUME, other games 2.5 seconds.
	/// </summary>
	private void KO_Resolution()
	{
		// INCRESE KOS WIN COUNTER
		if(Player.Number==1)
			if(Game_SC.instance.Players[1].Energy<=0)
				Player.Stats.KOs++;
		
		D_DrakkarGUI.MainGUI.HideWithAnim();
		
		game.Players[game.destinyWinner].Get_Msg("win",game);
		//Rendiamo Partecipi i giocatori
		
		if(Player.Multiplayer)
			{
				game.MPSendMessage("MPHealth",D_TextFiles.Float(game.Players[0].Energy));
				game.MPSendMessage("MPResumeData",D_TextFiles.Ints(new int[]{game.Players[0].Punches,
			                                      	game.Players[0].SuccPunches,
													game.Players[0].comboMaxCounter}));
				
				base.Set_Timer(5f, MatchEnd_ShowResume);
			}
		else
		
			// CHANGE TO RESUME SCREEN
			base.Set_Timer(2.5f, MatchEnd_ShowResume);
		
		
	}
	// RESUME
	private void Resume_StateEnter()
	{
		// Single player saves and sees the one-player summary with the rating prompt; two-player
		// games show the two-player summary.
		if(Player.Number==1)
		{
			Player.Save();
			D_DrakkarGUI.Show("GUI_Resume");
			RateApp.Show();
		}
		else
			D_DrakkarGUI.Show("GUI_Resume2P");
	}
	
	#region State Train Speed
	// TRAIN SPEED
	private void TrainSpeed_StateEnter()
	{
		// TUTORIAL
		Tutorial.Add(TUTORIALS.T_SPEED);
		
		// PLAY GONG
		game.PlayGong();
		
		// SET TIMER
		game.SetGongTimer(game.MaxGongTimer);
		
		// Only player 0 receives "train"; player 1 is driven by the AI set up next.
		game.Players[0].Get_Msg("train",game);
		
		// AVVIO IA
		game.Players[1].SetAI();
	}
	private void TrainSpeed_StateUpdate()
	{
		game.UpdateTime();
	}
	#endregion

	
	/// <summary>
	/// Runs on every frame in any state: it centres the camera rig between the fighters, updates
	/// distance and GUI, slows the crowd pitch during bullet time, and polls for pause.
	/// </summary>
	private void ExternalUpdate()
	{
		game.Handle_Freeze();
		game.Handle_BulletTime();
		// UPDATE CENTER CAMERA ROPE
		Vector3 v = (game.Players[0]._transform.position-game.Players[1]._transform.position)*0.5f;
		// v is half the gap between the fighters, so player 1's position plus v is the midpoint;
		// with fighters at x 2 and -2, v is (2,0,0) and the rig sits at 0.
		game._transform.position = game.Players[1]._transform.position+v;
		
		
		// The distance uses local x only, ignoring height and depth.
		game.PlayersDistance = Mathf.Abs(game.Players[1]._transform.localPosition.x-game.Players[0]._transform.localPosition.x);
		// GUI
		game.UpdatePlayersGUI();
		
		// CAMERA TILT
		game.HandleCameraTilt();
		
		// Channel 1 takes the slow pitch while any bullet time is left.
		if(Game_SC.BulletTime>0)
			game._audioM.SetPitch(1,Game_SC.BULLETTIME_SOUND_SLOW);
		else
			game._audioM.SetPitch(1,1f);
		
		// DISABLED PAUSE DURING TUTORIAL
		if(!Tutorial.visible)
			// CHECK BUTTON PRESSING
			switch((STATES)game.current_state)
		   {
			// Pausing is ignored in these states; any other state allows it while no tutorial is
			// visible.
			case STATES.READY:
			case STATES.BOXING:
			case STATES.PUNCHING:
			case STATES.MATCH_END:
		 	case STATES.KO:
			case STATES.RESUME:
			case STATES.MAIN_MENU:
				break;
			default:
				// PAUSE
				if(!DrakkarTime.Pause&&D_DrakkarGUI.MainGUI.gameObject.active&&DrakkarInput.Button(game.s_Pause) && !D_DrakkarGUI.Table["GUI_Tut"].gameObject.active)
				{
				// Online, the other side is told to pause first, then the pause screen opens.
				if(Player.Multiplayer)
					Game_SC.instance.MPSendMessage("MPPause");
				
				PauseManager_SC.Show();
				}
				break;
		    }
	}
	#endregion
}
