using UnityEngine;
using Drakkar;

// <summary>
// PauseManager_SC : Game menu
// </summary>
public class PauseManager_SC : State_Controller
{
	#region Public Variables
	/// <summary>
	/// Set in SC_Awake; the static Show and Dismiss go through it, so exactly one pause menu must
	/// exist in the scene.
	/// </summary>
	public static PauseManager_SC instance;
	
	#endregion
	
	internal DrakkarGUI gui;
	
	internal Drakkar.Sprite s_OK;
	internal Drakkar.Sprite s_Back;
	internal Drakkar.Sprite s_Options;
	internal Drakkar.Sprite s_Achi;

   	/// <summary>
   	/// Runs in Awake so gui is ready before SC_Start looks up the sprites.
   	/// </summary>
   	protected override void SC_Awake()
    {
		instance = this;
		gui = GetComponent<DrakkarGUI>();
	}
	
   	protected override void SC_Start()
	{
		s_OK = gui.GetSprite("Play");
		s_Back = gui.GetSprite("Back");
		s_Options = gui.GetSprite("Options");
		s_Achi = gui.GetSprite("Achievements");
		// Starts hidden; Show makes it visible when the game is paused.
		gui.Hide();	// Hide GUI	
	}
	
	public static void Show()
	{
		DrakkarTime.SetPause(true);
		instance.gui.Show();
		instance.gui.Refresh();	
	}	

	/// <summary>
	/// Closes the option and achievement screens as well, so none stays open over resumed play.
	/// </summary>
	public static void Dismiss()
	{
		DrakkarTime.SetPause(false);
		Options.Dismiss();
		AchieView.Dismiss();
		instance.gui.Hide();
	}	
}

public class PauseManager_SM : StateMachine<PauseManager_SC>
{
	public enum STATES 
	{ 
		INIT, 
		NUM_STATES
	};

	public STATES InitialState;

	void Awake ()
	{
		Init_StateMachine((byte)STATES.NUM_STATES, (byte)InitialState);
	}

	protected override void Setup_States()
	{	
		Register_Msg("back", Msg_Back);
		// Declining the back-to-menu confirmation brings the pause menu back, since it was hidden
		// before asking.
		Register_Msg("NO", () => { sc.gui.Show(); });
		// Reopens the pause menu after the achievements viewer closes.
		Register_Msg("CloseAchievements", () => { sc.gui.Show(); });
		
		Edit_State((byte)STATES.INIT);
			Set_State_Event(SM_STATE_EVENT.ON_UPDATE, Init_StateUpdate);
		
	}
	
	private void Msg_Back ()
	{
		// resume time before leaving the game
		DrakkarTime.SetPause(false);
		
		// revert the player 2 custom to the old one
		if(!Player.Multiplayer)
		{
			if(Player.Number == 2)
			{
				// Player 2's customization is restored so that changes made in this match are not
				// kept when leaving for the menu.
				Player.Stats.P2Custom.CopyCustom(Player.CustomPlayer[1]);
			}
		}
		else // in MP send a message because the other can have already resume
		{
			//game message to stop the character before going to menu
			Game_SC.instance.MPSendMessage("MPPauseOFF");
			
			//reset MP values
			Game_SC.instance.Disconnect();
		}
		
		// return to main menu	
		Game_SC.instance.Get_Msg("menu", sc);
	}

    private void Init_StateUpdate()
    {
		// More than one button may be checked in a single update; each branch stands alone.
		if(DrakkarInput.Button(sc.s_OK))
		{
			DrakkarTime.SetPause(false);
			sc.gui.HideWithAnim();

			// The other side must also be told to unpause, because the pause is shared.
			if(Player.Multiplayer)
			{
				Game_SC.instance.MPSendMessage("MPPauseOFF");
			}
		}
		
		if(DrakkarInput.Button(sc.s_Back))
		{
			sc.gui.HideWithAnim();
			// The "back" message comes back through Register_Msg to Msg_Back only if the player
			// confirms.
			Confirm_SC.Show(	DrakkarText.Tables["Menu"][0]["<backtomenu>"],
								sc,
								"back"
							);
		}

		if(DrakkarInput.Button(sc.s_Options))
		{
			// Hidden right away, with no animation, before the child screen opens; it is shown
			// again through messages.
			sc.gui.Hide();
			Options.Show();
		}

		if(DrakkarInput.Button(sc.s_Achi))
		{
			sc.gui.Hide();
			AchieView.Show(sc);
		}
	}
}
