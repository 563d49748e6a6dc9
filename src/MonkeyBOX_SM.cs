/*
 * Drives one boxer through a fight as a state machine. Awake sizes the machine from the STATES
 * enum and picks the starting state. Setup_States binds enter, update, timer and exit handlers and
 * named messages to each state. Messages from the game controller, the opponent and the network
 * switch states, and the handlers read input or AI, play animations, apply damage and message the
 * opponent through sc.foe. Flags kept on the shared sc component, such as IsBlocking, IsAttacking,
 * IsHit and lastAttackAnim, are set in one state and read by later states and by the opponent's
 * machine.
 */
using UnityEngine;
using System;
using Drakkar;

public class Monkey_SM : StateMachine<Monkey_SC>{

/// <summary>
/// The values are cast to byte and int as state ids. NUM_STATES comes last, so its value (20) is
/// the state count handed to Init_StateMachine.
/// </summary>
public enum STATES : int{
	INIT,
	READY, // 1
	IDLE,  // 2
	BOXING,
	ATTACK,
	BLOCK,
	FALLBACK,
	PUNCH,
	WAIT_PUNCH,
	STRUGGLE,
	WAIT,
	RECEIVE_PUNCH,
	HIT,
	BLOCK_HIT,
	GUARD_BREAK,
	WIN,
	LOSE,
	KO,
	TRAIN_SPEED_IDLE,
	TRAIN_SPEED_TRAIN,
	NUM_STATES
}





/// <summary>
/// Starting state passed to Init_StateMachine in Awake.
/// </summary>
public STATES InitialState;

/// <summary>
/// Index of the attack sequence row in sc.attack_pow. It is a field so that it survives re-entering
/// ATTACK during a combo.
/// </summary>
private int seq;
/// <summary>
/// Length of the chosen sequence row, used to wrap ComboStep.
/// </summary>
private int seq_len;
/// <summary>
/// Name of the attack clip currently playing, taken from sc.attack_names.
/// </summary>
private string attacco = string.Empty;




void Awake()
{
// Configuro la macchina a stati con i parametri necessari
	Init_StateMachine(
		(byte)STATES.NUM_STATES,
		(byte)InitialState
		);
}







// Inizializzo gli stati della macchina
protected override void Setup_States(){
// Set dei metodi che possono essere chiamati esternamente (da controller o altre macchine)

// Genrale Gestione del personaggio
	Set_Event(SM_MACHINE_EVENT.FIRST_BOOT,		First_Boot);
	// Register_Msg entries apply whatever the current state is. Register_State_Msg entries are
	// attached to the state picked by the latest Edit_State, so the order of calls below decides
	// which state owns each handler.
	Set_Event(SM_MACHINE_EVENT.EXTERNAL_UPDATE, 	External_Update);

	
	Register_Msg("ready",			() => Change_State((int)STATES.READY));
	Register_Msg("boxe!",			() => Change_State((int)STATES.BOXING));
	Register_Msg("fight!",			() => Change_State((int)STATES.IDLE));
	Register_Msg("train",			() => Change_State((int)STATES.TRAIN_SPEED_IDLE));
	// The punch, wait-punch, win, lose and multiplayer messages use Force_Change_State. The others
	// go through Change_State.
	Register_Msg("punch!",			() => Force_Change_State((int)STATES.PUNCH));
	Register_Msg("waitpunch", 		() => Force_Change_State((int)STATES.WAIT_PUNCH));
	Register_Msg("hitted",			() => Change_State((int)STATES.HIT));
	Register_Msg("wait",			() => Change_State((int)STATES.WAIT));
	Register_Msg("win",			() => Force_Change_State((int)STATES.WIN));
	Register_Msg("lose",			() => Force_Change_State((int)STATES.LOSE));
	Register_Msg("struggle",		() => Change_State((int)STATES.STRUGGLE));
	Register_Msg("ko",			() => Change_State((int)STATES.KO));
	Register_Msg("gb",			() => Change_State((int)STATES.BLOCK_HIT));
	
	// These two messages come from the network. They replay the remote player's punch and guard on
	// this machine.
	Register_Msg("MPPunch",			() => Force_Change_State((int)STATES.ATTACK));
	Register_Msg("MPBlockON",		() => Force_Change_State((int)STATES.BLOCK));
	
	
// Stato :: READY ---------------- ---------------- ---------------- ---------------- 	
	Edit_State((byte)STATES.READY);
	
	Set_State_Event(SM_STATE_EVENT.ENTER, 	Ready_StateEnter);

	
//  Stato :: BOXING ---------------- ---------------- ---------------- ---------------- 
	Edit_State((byte)STATES.BOXING);
	
	Set_State_Event(SM_STATE_EVENT.ENTER, 	Boxing_StateEnter);
	Set_State_Event(SM_STATE_EVENT.EXIT, 	Boxing_StateExit);
	
	Register_Msg("snd",			() => sc._audioM.AddRandomSound(sc.Sounds.BlockL,0));
	
	
// Stato :: IDLE ---------------- ---------------- ---------------- ---------------- 
	Edit_State((byte)STATES.IDLE);

	Set_State_Event(SM_STATE_EVENT.ENTER, 		Idle_StateEnter);
	Set_State_Event(SM_STATE_EVENT.UPDATE, 		Idle_StateUpdate);
	// "hit" is registered separately for IDLE, ATTACK, BLOCK, BLOCK_HIT, GUARD_BREAK and HIT, so a
	// hit is handled only in those states.
	Register_State_Msg("hit", 			MSG_Hit);
	Register_State_Msg("punch",			() => Change_State((int)STATES.PUNCH));
	Register_State_Msg("block",			() => Change_State((int)STATES.BLOCK));
	
	
	
	
	
	
// Stato :: ATTACK ---------------- ---------------- ---------------- ------------- 
	Edit_State((byte)STATES.ATTACK);

	Set_State_Event(SM_STATE_EVENT.ENTER, 		Attack_StateEnter);
	Set_State_Event(SM_STATE_EVENT.UPDATE, 		Attack_StateUpdate);
	Set_State_Event(SM_STATE_EVENT.TIMER, 		Attack_StateTimer);
	Set_State_Event(SM_STATE_EVENT.EXIT, 		()=>sc.IsAttacking=false);
	
	// "att" is sent while the attack clip plays and checks reach before sending "hit" to the
	// opponent.
	Register_State_Msg("att", 			MSG_AttackDelivered);
	Register_State_Msg("hit", 			MSG_Hit);
	Register_State_Msg("break",			()=>Force_Change_State((int)STATES.GUARD_BREAK));




// Stato :: BLOCK ---------------- ---------------- ---------------- ---------------- 
	Edit_State((byte)STATES.BLOCK);

	Set_State_Event(SM_STATE_EVENT.ENTER, 		Block_StateEnter);
	Set_State_Event(SM_STATE_EVENT.UPDATE, 		Block_StateUpdate);
	Set_State_Event(SM_STATE_EVENT.EXIT, 		Block_StateExit);

	Register_State_Msg("hit", 		MSG_Hit);
	
	Register_State_Msg("MPBlockOFF",	() => Force_Change_State((int)STATES.IDLE));
	





// Stato :: BLOCK_HIT ---------------- ---------------- ---------------- ---------------- 
	Edit_State((byte)STATES.BLOCK_HIT);

	Set_State_Event(SM_STATE_EVENT.ENTER, 		BlockHit_StateEnter);
	Set_State_Event(SM_STATE_EVENT.UPDATE, 		BlockHit_StateUpdate);
	Set_State_Event(SM_STATE_EVENT.TIMER, 		BlockHit_StateTimer);
	Set_State_Event(SM_STATE_EVENT.EXIT, 		BlockHit_StateExit);

	Register_State_Msg("hit", 		MSG_Hit);






// Stato :: GUARD_BREAK ---------------- ---------------- ---------------- ---------------- 
	Edit_State((byte)STATES.GUARD_BREAK);

	Set_State_Event(SM_STATE_EVENT.ENTER,	GuardBreak_StateEnter);
	Set_State_Event(SM_STATE_EVENT.EXIT, 	GuardBreak_StateExit);
	
	Register_State_Msg("hit", 		MSG_Hit);




// Stato :: PUNCH ---------------- ---------------- ---------------- ---------------- 
	Edit_State((byte)STATES.PUNCH);

	Set_State_Event(SM_STATE_EVENT.ENTER, 	Punch_StateEnter);
	Set_State_Event(SM_STATE_EVENT.TIMER, 	Punch_StateTimer);

	// In PUNCH the message "_hit" goes to MSG_hit, which is a different method from the MSG_Hit
	// bound to "hit" in the other states.
	Register_State_Msg("_hit", 		MSG_hit);




// Stato :: WAIT_PUNCH ---------------- ---------------- ---------------- ---------------- 
	Edit_State((byte)STATES.WAIT_PUNCH);
	
	Set_State_Event(SM_STATE_EVENT.ENTER, 		WaitPunch_StateEnter);
	Set_State_Event(SM_STATE_EVENT.EXIT, 		WaitPunch_StateExit);





// Stato :: WAIT ---------------- ---------------- ---------------- ---------------- 
	Edit_State((byte)STATES.WAIT);

	Set_State_Event(SM_STATE_EVENT.ENTER, 		Wait_StateEnter);



// Stato :: HIT ---------------- ---------------- ---------------- ---------------- 
	Edit_State((byte)STATES.HIT);

	Set_State_Event(SM_STATE_EVENT.ENTER, 		Hit_StateEnter);
	Set_State_Event(SM_STATE_EVENT.UPDATE, 		Hit_StateUpdate);
	Set_State_Event(SM_STATE_EVENT.EXIT, 		Hit_StateExit);

	Register_State_Msg("hit", 		MSG_Hit);




// Stato :: WIN ---------------- ---------------- ---------------- ---------------- 
	Edit_State((byte)STATES.WIN);

	Set_State_Event(SM_STATE_EVENT.ENTER, 	Win_StateEnter);

	
	
	
// Stato :: LOSE ---------------- ---------------- ---------------- ---------------- 
	Edit_State((byte)STATES.LOSE);

	Set_State_Event(SM_STATE_EVENT.ENTER, 	Lose_StateEnter);





// Stato :: KO ---------------- ---------------- ---------------- ---------------- 
	Edit_State((byte)STATES.KO);

	Set_State_Event(SM_STATE_EVENT.ENTER, 		KO_StateEnter);
	
	
//  Stato :: TRAIN_SPEED_IDLE ---------------- ---------------- ---------------- ---------------- 
	Edit_State((byte)STATES.TRAIN_SPEED_IDLE);
	
	Set_State_Event(SM_STATE_EVENT.ENTER, 	TSpeed_Idle_StateEnter);
	Set_State_Event(SM_STATE_EVENT.UPDATE, 	TSpeed_Idle_StateUpdate);
	
	
// Stato :: TRAIN_SPEED_TRAIN ---------------- ---------------- ---------------- ---------------- 
	Edit_State((byte)STATES.TRAIN_SPEED_TRAIN);
	
	Set_State_Event(SM_STATE_EVENT.ENTER, 	TSpeed_Train_StateEnter);
	Set_State_Event(SM_STATE_EVENT.UPDATE, 	TSpeed_Train_StateUpdate);
	
	
	
	// This "pear" handler is registered while TRAIN_SPEED_TRAIN is being edited.
	Register_State_Msg("pear", 		MSG_Pear);
		
}




/// <summary>
/// Counts a successful bag punch and plays its sound. In speed training it also shows the running
/// total on the combo label, for example "+7" after seven hits, and stamps the time on the foe.
/// </summary>
void MSG_Pear(){
	
	sc.SuccPunches++;
	sc._audioM.AddRandomSound(sc.Sounds.BlockH);
	Pear.Hit();
	if(Game_SC.GameType == GAMETYPE.TRAIN_SPEED){
		sc.Customization.CustomSetting.s_Combo.SetText("+"+sc.SuccPunches.ToString());
		sc.Customization.CustomSetting.s_Combo.SetEnable(true);
		sc.comboScale = 1.5f;
		
		sc.foe.lastHitTime = Game_SC.MatchTime;
	}
}



void MSG_AttackDelivered(){
	// Light attacks (anim 0 and 1) use Game_SC.PUNCH_REACH as their range, and heavier ones (2 and
	// up) use 1.287. For example, at a distance of 1.2 a heavy punch lands, while a light one
	// lands only if PUNCH_REACH is at least 1.2.
	if(Game_SC.instance.PlayersDistance <= ( sc.lastAttackAnim>=2 ? 1.287f : Game_SC.PUNCH_REACH ))
		sc.foe.Get_Msg("hit",sc);
		
}
/// <summary>
/// Picks HIT or BLOCK_HIT for an incoming blow. A player-driven boxer who is already reeling
/// (IsHit) can still block by holding the block control. Otherwise only the current IsBlocking flag
/// decides.
/// </summary>
void MSG_Hit(){
	// Se il personaggio è player driven, vedo se sto premendo il tasto Block
	if(sc.Customization.CustomSetting.IsPlayerDriven){
		if(sc.IsHit && sc.CTRL_Block()){
			Change_State((int)STATES.BLOCK_HIT);
			return;
		}
		if(!sc.IsBlocking)
			Force_Change_State((int)STATES.HIT);
		else
			Force_Change_State((int)STATES.BLOCK_HIT);
	}else
	// Se il personaggio non è player driven, vedo se il suo attributo IsBlocking è true
	// Se è true passo allo stato BLOCK_HIT
		if(!sc.IsBlocking)
			Force_Change_State((int)STATES.HIT);
		else
			Force_Change_State((int)STATES.BLOCK_HIT);
}

/// <summary>
/// Runs when the finishing punch connects. It slows time and sends "hitted" to the foe, which moves
/// the foe into HIT through its global message.
/// </summary>
void MSG_hit(){
	Game_SC.BulletTime = 1.5f;
	sc.foe.Get_Msg("hitted", sc);
}


void First_Boot(){

}




/// <summary>
/// Resets the combo display and counters and the stats at the start of a bout. The combo label is
/// hidden only if it exists.
/// </summary>
void Ready_StateEnter(){
	sc.SetAI();
	
	sc._animation.Play("Idle");
	
	sc.comboCounter = 0;
	sc.comboScale = 1;
	if(sc.Customization.CustomSetting.s_Combo != null)
		sc.Customization.CustomSetting.s_Combo.SetEnable(false);
	sc.comboMaxCounter = 0;
	
	
	
	sc.ResetStats();
}


void Boxing_StateEnter(){
	Vector3 newPos = new Vector3(0.3f,0,0);

	sc._animation.Stop();
	sc.acceptInput = true;
	// Player 0 is placed at x = +0.3 and player 1 at x = -0.3, mirrored around the ring centre.
	sc._transform.localPosition = newPos * (sc.playerID==0 ? 1 : -1);
	
	Game_SC.instance.BoxingDelta = 0;
	
	sc.ClearTrails();
	sc.ClearCombo();
	
	sc.Customization.CustomSetting.s_Punch.SetEnableButton(false);
	sc.Customization.CustomSetting.s_Block.SetEnableButton(false);
	// The roll button is enabled for player 0, and for player 1 only in a local two-player game.
	sc.Customization.CustomSetting.s_Roll.SetEnableButton(sc.playerID==0 ? true : (Player.Number == 2 && !Player.Multiplayer));
}
/// <summary>
/// Hides the roll button again when boxing ends.
/// </summary>
void Boxing_StateExit(){
	sc.Customization.CustomSetting.s_Roll.SetEnableButton(false);
}



void Idle_StateEnter(){
	sc.fatalBlow = false;
	sc.ClearTrails();
	sc.ComboStep = 0;
	sc.acceptInput = true;
	sc._animation.CrossFade("Idle",0.1f);
	
	// Player 0 in multiplayer sends its z position and energy to the peer each time it enters
	// IDLE.
	if(Player.Multiplayer && sc.playerID == 0)
		Game_SC.instance.MPSendMessage("MPPos",D_TextFiles.Floats(sc._transform.localPosition.z,sc.Energy));
}
void Idle_StateUpdate(){
	// The AI runs only when no tutorial is showing. After it runs, the pause and tutorial check is
	// made again before movement and input.
	if(Tutorial.visible) return;
	sc.AI.RunAI();
	if(DrakkarTime.Pause || Tutorial.visible)return;
	// Moves forward (1) while the horizontal gap to the foe is larger than PUNCH_REACH, and stands
	// still (0) otherwise.
	sc.Move( Mathf.Abs(sc.foe._transform.localPosition.x-sc._transform.localPosition.x) > Game_SC.PUNCH_REACH ? 1 : 0);
	// In multiplayer player 1 reads no local input here. Its actions arrive as MPPunch and
	// MPBlockON messages.
	if(Player.Multiplayer && sc.playerID == 1)return;
	// Both controls are tested in the same frame, so if attack and block are both pressed the
	// block check runs last.
	if(sc.CTRL_Attack()){ Change_State((int)STATES.ATTACK); }
	if(sc.CTRL_Block()){  Change_State((int)STATES.BLOCK);  }
}


void Attack_StateEnter(){
	sc.fatalBlow = false;
	sc.IsAttacking = true;
	sc.AttackTime = Time.time;
	
	// Resets the foe AI's block chances each time this boxer starts an attack.
	sc.foe.AI.BlockChances = 0;
	
	sc.Move(0);
	if(!Player.Multiplayer || (Player.Multiplayer && sc.playerID == 0)){
		// A new sequence is drawn only when this attack does not continue a combo.
		// Random.Range(0,3) gives 0, 1 or 2, so attack_pow needs at least three rows.
		if(!sc.IsCombo){
			sc.ComboStep = 0;
			seq = UnityEngine.Random.Range(0,3);
			seq_len = sc.attack_pow[seq].Length;
		}
		
		// ComboStep wraps around the sequence. For example, with seq_len 3 and ComboStep 4 the
		// index is 1. The remote player 1 skips this block and keeps the lastAttackAnim it already
		// has.
		sc.lastAttackAnim = sc.attack_pow[seq] [sc.ComboStep % seq_len];
	}
	
	
	if(Player.Multiplayer && sc.playerID == 0)
		Game_SC.instance.MPSendMessage("MPPunch",D_TextFiles.Int(sc.lastAttackAnim));
	
	
	attacco = sc.attack_names[sc.lastAttackAnim];
	sc._animation.CrossFade(attacco,Monkey_SC.FIGHT_ANIM_BLEND);
	sc._animation[attacco].time = 0;
	// The clip speed is the attack speed remapped through SpeedRemap, with a 1.3 multiplier while
	// a speed bonus is active.
	sc._animation[attacco].speed = Game_SC.instance.SpeedRemap.Evaluate(sc.AttackSpeed * (sc.SpeedBonusTime>0?1.3f:1));
	// Light attacks (anim 0 and 1) are capped at a speed of 1.4.
	if(sc.lastAttackAnim <= 1)
		sc._animation[attacco].speed = Mathf.Clamp(sc._animation[attacco].speed,0.0f,1.4f);
	
	sc._animEvents.ResetAnimaz(attacco);

	// The state timer ends the attack 0.1 s before the clip length divided by the remapped speed.
	// Here the bonus multiplier is 1.5. For example, a 1.0 s clip at a remapped speed of 1.25
	// gives a 0.7 s timer.
	Set_Timer(sc._animation[attacco].length / Game_SC.instance.SpeedRemap.Evaluate(sc.AttackSpeed*(sc.SpeedBonusTime>0?1.5f:1)) - 0.1f);
	
	


	sc.Punches++;
	// IsCombo is cleared on each entry. A further combo press during this attack sets it again.
	sc.IsCombo = false;

	sc._audioM.AddRandomSound(sc.Sounds.Punches);
	
	// The tutorial is queued only when a non-player-driven boxer attacks within reach and its foe
	// is not attacking. It shows GUARDBREAK once the BLOCK tutorial flag is set, and BLOCK
	// otherwise.
	if(!sc.Customization.CustomSetting.IsPlayerDriven)
	if(Game_SC.instance.PlayersDistance <= Game_SC.PUNCH_REACH)
	if(!sc.foe.IsAttacking){
		if(Player.Tutorials[(int)TUTORIALS.BLOCK])
			Tutorial.Add(TUTORIALS.GUARDBREAK);
		else
			Tutorial.Add(TUTORIALS.BLOCK);
	}
		
}

void Attack_StateUpdate(){
	if(Tutorial.visible) return;
	sc.AI.RunAI();
	if(DrakkarTime.Pause || Tutorial.visible)return;
	if(Player.Multiplayer && sc.playerID == 1)return;
	// A single combo press is latched until the attack timer fires.
	if(!sc.IsCombo)
		if(sc.CTRL_Combo()) sc.IsCombo = true;
	
	if(sc.CTRL_Block()){
		Change_State((int)STATES.BLOCK);
	}
}

/// <summary>
/// At the end of the attack clip, a latched combo advances ComboStep and re-enters ATTACK with the
/// next blow of the same sequence. Otherwise the boxer returns to IDLE.
/// </summary>
void Attack_StateTimer(){

	if(Player.Multiplayer && sc.playerID == 0)
		Game_SC.instance.MPSendMessage("MPPos",D_TextFiles.Floats(sc._transform.localPosition.z,sc.Energy));
	
	

	if (sc.IsCombo){
		sc.ComboStep = sc.ComboStep + 1;
		Force_Change_State((int)STATES.ATTACK);
	}else{
		Change_State((int)(STATES.IDLE));
	}
}



void Block_StateEnter(){
	sc.ClearTrails();
	sc.Move(0);
	sc._animation.CrossFade("FallBack",Monkey_SC.FIGHT_ANIM_BLEND);
	// BlockTime is stamped only when a new guard starts. Returning from BLOCK_HIT with IsBlocking
	// still true keeps the first time.
	if(!sc.IsBlocking){
		sc.BlockTime = Time.time;
		sc.IsBlocking = true;
	}
	
	if(Player.Multiplayer && sc.playerID == 0)
		Game_SC.instance.MPSendMessage("MPBlockON");
}
void Block_StateUpdate(){
	sc.AI.RunAI();
	if(DrakkarTime.Pause || Tutorial.visible)return;
	if(Player.Multiplayer && sc.playerID == 1)return;
	// When the guard is released, player 0 tells the peer with MPBlockOFF and goes back to IDLE.
	// The attack check below still runs in the same frame.
	if(!sc.CTRL_StayBlock()){
		if(Player.Multiplayer)
			Game_SC.instance.MPSendMessage("MPBlockOFF");
		Change_State((int)STATES.IDLE);
	}
	if(sc.CTRL_Attack()){ Change_State((int)STATES.ATTACK); }
}
/// <summary>
/// Clears the guard flag and the AI's block state on every way out of BLOCK.
/// </summary>
void Block_StateExit(){
	sc.IsBlocking = false;
	sc.AI.BlockChances = 0;
	sc.AI.Blocked = false;
}








void BlockHit_StateEnter(){
	sc.IsBlocking = true;
	// The hit-stop length is read from hitFreezes by the foe's attack index, so hitFreezes needs
	// an entry for each index up to 4.
	Game_SC.Freeze = sc.hitFreezes[sc.foe.lastAttackAnim] * Monkey_SC.FREEZETIME_MULT;
	
	if(sc.foe.lastAttackAnim<=1)
		sc._animation.Play("B_Hit");
	else
		sc._animation.Play("B_Hit2");
	// The timer is measured on the B_Hit clip in both branches.
	Set_Timer(sc._animation["B_Hit"].length / sc._animation["B_Hit"].speed, BlockHit_StateTimer);
	
	// A guard break needs the input and, when tutorials are on, the guard break tutorial already
	// seen.
	if(sc.CTRL_GuardBreak() && (!Player.Stats.TutorialsOn || Player.Tutorials[(int)TUTORIALS.GUARDBREAK])){
		D_MainSpawner.spawn("P_Impact2",sc.AuraSpot);
		if(sc.playerID == 0){
			sc.Guardbreaks++;
			if(Game_SC.GameType == GAMETYPE.NORMAL && !Player.Multiplayer){
				Player.Stats.GuardBreaks++;
				Achievements.CheckGuardBreak();
			}
			if(Game_SC.GameType == GAMETYPE.TRAIN_ENDURANCE){
				// The endurance score counts a guard break as three parries. For example, 5
				// parries and 2 guard breaks show "+11".
				sc.Customization.CustomSetting.s_Combo.SetText("+"+(sc.Parried+sc.Guardbreaks*3).ToString());
				sc.Customization.CustomSetting.s_Combo.SetEnable(true);
				sc.comboScale = 1.5f;

				sc.foe.lastHitTime = Game_SC.MatchTime;
			}
		}
		sc.AI.ActivateNow();
		sc._animation.Stop();
		sc._animation.Play("BBreak");
		sc.foe.Get_Msg("break",sc);
		sc._animation["BBreak"].time = 0;
		Set_Timer(sc._animation["BBreak"].length / sc._animation["BBreak"].speed, BlockHit_StateTimer);
		sc._audioM.AddRandomSound(sc.Sounds.GuardBreak);
	}else{
		D_MainSpawner.spawn( "P_Block",sc.BlockSpot);
		if(sc.playerID == 0){
			sc.Parried++;
			if(Game_SC.GameType == GAMETYPE.NORMAL && !Player.Multiplayer){
				Player.Stats.ParriedPunches++;
			}
		}
			
		// A parried blow still calls Damage with the attack index.
		sc.Damage(sc.foe.lastAttackAnim);
		
		switch(Game_SC.GameType){
		// In strength training the attacker's label shows its successful punches. In endurance
		// training the defender's label shows its parry score.
		case GAMETYPE.TRAIN_STRENGHT:
			sc.foe.Customization.CustomSetting.s_Combo.SetText("+"+sc.foe.SuccPunches.ToString());
			sc.foe.Customization.CustomSetting.s_Combo.SetEnable(true);
			sc.foe.comboScale = 1.5f;

			sc.lastHitTime = Game_SC.MatchTime;
			break;
		case GAMETYPE.TRAIN_ENDURANCE:
			sc.Customization.CustomSetting.s_Combo.SetText("+"+(sc.Parried+sc.Guardbreaks*3).ToString());
			sc.Customization.CustomSetting.s_Combo.SetEnable(true);
			sc.comboScale = 1.5f;

			sc.foe.lastHitTime = Game_SC.MatchTime;

			break;
		}


		// Sets the hit effect value for this player's side (0.6 when blocked, against 1 or 1.2 for
		// a clean hit in HIT).
		if(sc.playerID == 0)
			Game_SC.instance.p1hit = 0.6f;
		else Game_SC.instance.p2hit = 0.6f;

	
	
	
		if(sc.foe.lastAttackAnim<=1)
			sc._audioM.AddRandomSound(sc.Sounds.BlockL);
		else sc._audioM.AddRandomSound(sc.Sounds.BlockH);
	}
	
	if(Player.Multiplayer && sc.playerID == 0)
		Game_SC.instance.MPSendMessage("MPHealth",D_TextFiles.Float(sc.Energy));
}

void BlockHit_StateUpdate(){
	if(DrakkarTime.Pause || Tutorial.visible)return;

	if(sc.CTRL_Attack()){ Change_State((int)STATES.ATTACK); }
}

/// <summary>
/// When the block reaction ends, holding block returns to BLOCK with the guard still up. Otherwise
/// the guard drops and the boxer goes to IDLE.
/// </summary>
void BlockHit_StateTimer(){
	if(sc.CTRL_Block()){ Change_State((int)STATES.BLOCK); }
	else{
		sc.IsBlocking = false;
		Change_State((int)STATES.IDLE);
	}
}
void BlockHit_StateExit(){
	sc.AI.guardBreak = false;
}



void GuardBreak_StateEnter(){
	sc.ClearTrails();
	sc._animation.Stop();
	sc._animation.Play("Break");

	Set_Timer(sc._animation["Break"].length/sc._animation["Break"].speed - 0.1f, GuardBreak_StateTimer);
}
/// <summary>
/// The stunned boxer returns to IDLE only while GongTimer is above zero. Otherwise it stays in
/// GUARD_BREAK.
/// </summary>
void GuardBreak_StateTimer(){
	if(Game_SC.instance.GongTimer>0)
		Change_State((int)STATES.IDLE);
}
void GuardBreak_StateExit(){
	// Leaving the stun resets the AI with -0.3 and adds a 0.3 s handicap, which External_Update
	// counts down.
	sc.AI.Clear(-0.3f);
	sc.HandicapTime = 0.3f;
}







/// <summary>
/// Plays the finishing punch. Index 4 marks it, so the foe's HIT state picks the heaviest reaction
/// and moves to WAIT_PUNCH afterwards. The GUI and the destiny buttons are hidden until the timer
/// fires.
/// </summary>
void Punch_StateEnter(){
	sc.ClearTrails();
	Game_SC.instance.HideAllDestinyButtons();
	D_DrakkarGUI.MainGUI.SetRender(false);

	sc.acceptInput = false;
	sc._animation.Stop();
	sc._animation.Play("Punch");
	sc._animation.CrossFadeQueued("Idle",0.1f);
	sc.Boxing = false;
	
	Set_Timer(sc._animation["Punch"].length + 0.5f);
	sc.lastAttackAnim = 4;
	sc._audioM.AddRandomSound(sc.Sounds.FinalPunch);
}
void Punch_StateTimer(){
	D_DrakkarGUI.MainGUI.SetRender(true);
	
	

	// The finishing punch starts a new fight up to round ROUND_NUMBER; after that the match ends
	// and the buttons are not re-enabled.
	if(Game_SC.instance.round  < Game_SC.ROUND_NUMBER){
		// For example, with ROUND_NUMBER 3 and round 2, the controller gets "fight" and round
		// becomes 3. The next finishing punch sends "end" instead.
		Game_SC.instance.Get_Msg("fight",sc);
		Game_SC.instance.round++;
	}else{
		Game_SC.instance.Get_Msg("end",sc);
		return;
	}
	
	if(sc.Customization.CustomSetting.IsPlayerDriven){
		// The remote player 1 in multiplayer never gets its punch and block buttons back.
		if(sc.playerID == 1 && Player.Multiplayer)return;
		sc.Customization.CustomSetting.s_Punch.SetEnableButton(true);
		sc.Customization.CustomSetting.s_Block.SetEnableButton(true);
	}

}


void WaitPunch_StateEnter(){
	sc._animation.CrossFade("Idle",0.1f);
	if(sc.Customization.CustomSetting.IsPlayerDriven){
		sc.Customization.CustomSetting.s_Punch.SetEnableButton(false);
		sc.Customization.CustomSetting.s_Block.SetEnableButton(false);
	}
}
/// <summary>
/// Buttons are re-enabled on leaving WAIT_PUNCH, except for the remote player 1 in multiplayer.
/// </summary>
void WaitPunch_StateExit(){
	if(sc.playerID == 1 && Player.Multiplayer)return;
	if(sc.Customization.CustomSetting.IsPlayerDriven){
		sc.Customization.CustomSetting.s_Punch.SetEnableButton(true);
		sc.Customization.CustomSetting.s_Block.SetEnableButton(true);
	}
}








void Wait_StateEnter(){
	sc._animation.CrossFade("Idle",0.1f);
	if(sc.Customization.CustomSetting.IsPlayerDriven){
		sc.Customization.CustomSetting.s_Punch.SetEnableButton(false);
		sc.Customization.CustomSetting.s_Block.SetEnableButton(false);
	}
}





void Hit_StateEnter(){
	
	sc.IsHit = true;
	sc.ClearTrails();
	
	// The AI is cleared with a chance of one minus Aggression. For example, with Aggression 0.7
	// about 30% of hits reset it.
	if(UnityEngine.Random.value > sc.AI.Aggression){
		sc.AI.Clear(0);
	}
	
	
	// Cancels any attack, guard or combo that was in progress when the blow landed.
	sc.Boxing = false;
	sc.IsAttacking = false;
	sc.IsBlocking = false;
	sc.IsCombo = false;
	
	

	// Light blows (index 0 or 1) set the hit effect value to 1, and heavier ones to 1.2.
	if(sc.playerID == 0)
		Game_SC.instance.p1hit = sc.foe.lastAttackAnim < 2 ? 1 : 1.2f;
	else
		Game_SC.instance.p2hit = sc.foe.lastAttackAnim < 2 ? 1 : 1.2f;

	// A fatal blow sets energy to zero and goes straight to KO. It returns before the freeze,
	// particles and damage below.
	if(sc.fatalBlow){
		sc.fatalBlow = false;
		sc.Energy = 0;
		Force_Change_State((int)STATES.KO);
		return;
	}else{
		sc.lastHitBlow = sc.foe.lastAttackAnim;
		sc.hitanim = GetHitAnim(sc.foe.lastAttackAnim);
		sc.CheckCombo();
		
		sc._animation.Stop();
		sc._animation.Play(sc.hitanim);
		sc._animation[sc.hitanim].time = 0;
		
		// After the reaction clip, minus 0.06 s, a finishing punch (index 4) leads to WAIT_PUNCH
		// and any other blow to IDLE.
		if(sc.foe.lastAttackAnim == 4){
			Set_Timer_ChangeState(sc._animation[sc.hitanim].length - 0.06f,(byte)STATES.WAIT_PUNCH);
		}else{
			Set_Timer_ChangeState(sc._animation[sc.hitanim].length - 0.06f,(byte)STATES.IDLE);
		}
	}
	Game_SC.Freeze = sc.hitFreezes[sc.foe.lastAttackAnim] * Monkey_SC.FREEZETIME_MULT;
	// If the spawner returns an object, the particle is parented to HitSpot and reset to its local
	// origin so it follows the body.
	if( D_MainSpawner.spawn( GetHitParticle(sc.foe.lastAttackAnim), sc.HitSpot) != null){
		D_MainSpawner.instance.tr.parent = sc.HitSpot;
		D_MainSpawner.instance.tr.localPosition = Vector3.zero;
		D_MainSpawner.instance.tr.localRotation = Quaternion.identity;
	}
	
	sc.Damage(sc.foe.lastAttackAnim); // Daneggio sc
	
	sc.ApplyHitSound();
	
	if(Player.Multiplayer && sc.playerID == 0)
		Game_SC.instance.MPSendMessage("MPHealth",D_TextFiles.Float(sc.Energy));
}
void Hit_StateUpdate(){
	if(DrakkarTime.Pause || Tutorial.visible)return;
	
	// A counterattack is allowed only with energy left, against blows with index below 3, and once
	// the reaction clip is at least 80% played.
	if(sc.Energy > 0){
		if(sc.foe.lastAttackAnim < 3){
			if(sc._animation[sc.hitanim].normalizedTime >= 0.8f){
				if(sc.CTRL_Attack()){ Change_State((int)STATES.ATTACK); }
			}
		}
	}
}
void Hit_StateExit(){
	sc.IsHit = false;
	// Heavier blows (index 2 and up) leave a 0.1 s handicap after recovery.
	if(sc.lastHitBlow>1)
		sc.HandicapTime = 0.1f;
}



/// <summary>
/// Maps the attack index to an impact particle name. Unknown indices fall back to the light impact.
/// </summary>
string GetHitParticle(int attackanim){
	switch(attackanim){
	case 0:	return "P_Impact";
	case 1: return "P_Impact";
	case 2: return "P_Impact2";
	case 3: return "P_Impact3";
	case 4: return "P_Impact3";
	default: return "P_Impact";
	}
}
/// <summary>
/// Hit_StateEnter calls this only after fatalBlow has been checked as false. Random.Range(0,2)
/// gives 0 or 1 and Range(2,4) gives 2 or 3, so Hits needs at least seven entries.
/// </summary>
string GetHitAnim(int attackanim){
	if(sc.fatalBlow){
		return "KO";
	}
	switch(attackanim){
	case 0:	return sc.Hits[UnityEngine.Random.Range(0,2)];
	case 1: return sc.Hits[UnityEngine.Random.Range(2,4)];
	case 2: return sc.Hits[4];
	case 3: return sc.Hits[5];
	case 4: return sc.Hits[6];
	default: return sc.Hits[0];
	}
}






void KO_StateEnter(){
	Game_SC.instance.PlayKO();
	sc._animation.Stop();
	sc._animation.Play("KO");
	sc._animation["KO"].time = 0;
	
	// When the KO clip ends, the controller is told with "ko".
	Set_Timer(sc._animation["KO"].length,
		()=>{Game_SC.instance.Get_Msg("ko",sc);}
		);
	
	Game_SC.Freeze = sc.hitFreezes[sc.foe.lastAttackAnim]*Monkey_SC.FREEZETIME_MULT;
	if( D_MainSpawner.spawn( GetHitParticle(sc.foe.lastAttackAnim), sc.HitSpot) != null){
		D_MainSpawner.instance.tr.parent = sc.HitSpot;
		D_MainSpawner.instance.tr.localPosition = Vector3.zero;
		D_MainSpawner.instance.tr.localRotation = Quaternion.identity;
	}
	
	// The two knockout sound groups are picked with equal chance.
	if(UnityEngine.Random.value <= 0.5f)
		sc._audioM.AddRandomSound(sc.Sounds.HitM);
	else
		sc._audioM.AddRandomSound(sc.Sounds.HitH);
}





void Win_StateEnter(){
	sc.ClearTrails();
	sc._animation.Stop();
	if(sc.playerID == 0){
		sc._animation.CrossFade("Win_1",0.1f); // PLAYER 1
		// Each winner's second clip is started by DelayCall 0.1 s before the first clip ends,
		// adjusted for its playback speed. Player 1 uses its own pair of win clips.
		Drakkar.Tweener.DelayCall(sc,(float t)=>{Game_SC.instance.Players[0]._animation.CrossFade("Win_2",0.1f);},
		(sc._animation["Win_1"].length-0.1f) / sc._animation["Win_1"].speed);
	}else{
		sc._animation.CrossFade("Win2_1",0.1f); // PLAYER 2
		Drakkar.Tweener.DelayCall(sc,(float t)=>{Game_SC.instance.Players[1]._animation.CrossFade("Win2_2",0.1f);},
		(sc._animation["Win2_1"].length-0.1f) / sc._animation["Win2_1"].speed );
	}
	
	Game_SC.instance._audioM.PlaySound(Game_SC.instance.Applause,2);
}




void Lose_StateEnter(){
	sc.ClearTrails();
	sc._animation.Stop();
	sc._animation.CrossFade("Lose_1",0.1f);
	if(sc.playerID == 0){
		// Both players use the same lose clips. Only the index in Players differs.
		Drakkar.Tweener.DelayCall(sc,(float t)=>{Game_SC.instance.Players[0]._animation.CrossFade("Lose_2",0.1f);},
		(sc._animation["Lose_1"].length-0.1f) / sc._animation["Lose_1"].speed);
	}else{
		Drakkar.Tweener.DelayCall(sc,(float t)=>{Game_SC.instance.Players[1]._animation.CrossFade("Lose_2",0.1f);},
		(sc._animation["Lose_1"].length-0.1f) / sc._animation["Lose_1"].speed);
	}


}




//  Stato :: TRAIN_SPEED_IDLE ---------------- ---------------- ---------------- ---------------- 
void TSpeed_Idle_StateEnter(){
	// In speed training each boxer stands at x = ±0.5115, mirrored as in BOXING.
	Vector3 pos = new Vector3(0.5115f,0,0);
	sc._transform.localPosition = pos * (sc.playerID==0 ? 1 : -1);
	sc.ClearTrails();
	sc.ComboStep = 0;
	sc.acceptInput = true;
	sc._animation.CrossFade("Idle",0.1f);
}
	
void TSpeed_Idle_StateUpdate(){
	sc.HandleHumanPlayer();
	// Training starts once BoxingPower, updated by HandleHumanPlayer, goes above 0.1.
	if(sc.BoxingPower > 0.1f)
	Change_State((int)STATES.TRAIN_SPEED_TRAIN);
}
	
	
// Stato :: TRAIN_SPEED_TRAIN ---------------- ---------------- ---------------- ---------------- 
void TSpeed_Train_StateEnter(){
	sc._animation["Train"].time = 0;
	sc._animation.CrossFade("Train",0.1f);
}
	
void TSpeed_Train_StateUpdate(){
	// smoothvel is local, so SmoothDamp starts from zero velocity on every frame.
	float smoothvel = 0;
	sc.HandleHumanPlayer();
	// The clip speed follows BoxingPower within 0.3 to 5. For example, a power of 2 gives 1.2 and
	// a power of 10 is capped at 5.
	sc._animation["Train"].speed = Mathf.Clamp(sc.BoxingPower * 0.6f,0.3f,5);
	// At 0.1 or below the power is zeroed and the boxer returns to idle. Otherwise the power
	// decays toward zero.
	if(sc.BoxingPower <= 0.1f){
		sc.BoxingPower = 0;
		Change_State((int)STATES.TRAIN_SPEED_IDLE);
	}else{
		sc.BoxingPower = Mathf.SmoothDamp(sc.BoxingPower,0,ref smoothvel,0.1f);
	}
}
















void External_Update(){
	// The audio pitch is set before the pause check, so it follows bullet time even while paused.
	if(Game_SC.BulletTime > 0)
		sc._audioM.SetPitch(0,Game_SC.BULLETTIME_SOUND_SLOW);
	else sc._audioM.SetPitch(0,1f);
	if(DrakkarTime.Pause || Tutorial.visible)return;
	// Each bonus timer runs down by frame time only while positive and may end slightly below
	// zero.
	if(sc.ShieldBonusTime>0)
		sc.ShieldBonusTime -= Time.deltaTime;
	if(sc.StrenghtBonusTime>0)
		sc.StrenghtBonusTime -= Time.deltaTime;
	if(sc.SpeedBonusTime>0)
		sc.SpeedBonusTime -= Time.deltaTime;
	if(sc.HandicapTime>0)
		sc.HandicapTime -= Time.deltaTime;
	
	
	// The counter goes 0, 1, 2, 3 and then sends, so player 0 sends its health on every fourth
	// update.
	if(Player.Multiplayer && sc.playerID == 0)
		if(Game_SC.instance.MPHealthSync >= 3){
			Game_SC.instance.MPHealthSync = 0;
			Game_SC.instance.MPSendMessage("MPHealth",D_TextFiles.Float(sc.Energy));
		}else{ Game_SC.instance.MPHealthSync++; }
	
}



}
