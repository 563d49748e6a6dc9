/*
 * Drives one of the two boxing fighters: it sets up the fighter's look, input sprites and CPU
 * tuning, reads attack, block and guard-break intents from touch buttons, keyboard or the AI,
 * applies incoming damage, and runs the struggle phase in which both sides build BoxingPower.
 * Customize must run first for each player, because it sets playerID, foe, CustomSetting and the
 * sprite references that the other methods read; SetAI then tunes the CPU side from the match
 * number and game type. Damage runs on the fighter being hit and reads the attacker through foe.
 * Shared match state, such as BoxingDelta, StruggleVictim and MatchNumber, lives in
 * Game_SC.instance.
 */
using UnityEngine;
using Drakkar;

public class Monkey_SC : State_Controller{
	
	internal int playerID;
	public Transform Center;
	public Transform HitSpot;
	public Transform BlockSpot;
	public Transform AuraSpot;
	
	public GameObject LeftHand;
	public GameObject RightHand;
	
	private float vel;
	
	internal Monkey_SC foe;
	
	public MonkeyCustomize Customization;
	public MonkeySound Sounds;
	
	internal float[] hitFreezes = new float[]{0.05f,0.08f,0.1f,0.12f,0};
	/// <summary>
	/// Indexed by punchtype in Damage, so punchtype must be 0 to 4; the heavier entries cost the
	/// victim more energy.
	/// </summary>
	internal float[] hitDamage = new float[]{1f,2f,4f,7f,12f};

	public const float STRUGGLE_HANDICAP = 0.9f;
	public const float BONUS_DURATION = 12f;
	public const float BLOCK_DAMAGE = 0.2f;
	public const float CHALLENGE_ENERGY_LIMIT = 10f;
	public const float GUARD_BREAK_TIME = 0.2f;
	public const float FIGHT_ANIM_BLEND = 0.06f;
	public const float FREEZETIME_MULT = 0.7f;
	public const float DAMAGE_MULT = 0.7f;
	public const float COMBO_TIME = 1f;
	public const float SHIELDBONUS = 0.5f;
	public const int MAX_NUMBER_MATCHES = 50;
	
	private GameObject headProp;
	private GameObject faceProp;
	
	internal bool Boxing;
		
	internal float BoxingPower;
	internal float BoxingAnimation;
	
	internal float PunchPower;
	internal float currentPunchTime;
	internal int currentAttackMode;
	internal int moveMode;
	
	internal string[] attack_names = new string[]{"Punch_1","Punch_2","Punch_3","Punch_4"};
	/// <summary>
	/// Three rows of twelve values from 0 to 3; for a CPU opponent, Customize stores a random row
	/// index in currentAttackMode.
	/// </summary>
	internal int[][] attack_pow = new int[][]{new int[12]{0,0,1,0,1,2,3,1,2,3,2,3},new int[12]{0,1,0,0,1,2,3,2,3,1,0,2},new int[12]{0,1,1,0,1,2,3,0,1,2,3,2}};
	
	internal bool acceptInput = true;
	
	internal string[] Hits = new string[]{"Hit_1a","Hit_1b","Hit_2a","Hit_2b","Hit_3a","Hit_4","Hit"};
	internal string hitanim;
    internal float AttackTime;
    internal int lastAttackAnim;
	internal bool IsCombo;
	internal int ComboStep;
	internal float BlockTime;
	internal bool IsBlocking;
	internal bool IsAttacking;
	internal bool IsHit;
	internal int lastHitBlow;
	internal float lastHitTime;
	internal int comboCounter;
	internal int comboMaxCounter;
	
	internal bool fatalBlow;
	
	internal int Punches;
	internal int SuccPunches;
	internal int Parried;
	internal int Guardbreaks;
	
	internal int UnlockedAchievements;
	internal float HandicapTime;
	internal float ShieldBonusTime;
	internal float StrenghtBonusTime;
	internal float SpeedBonusTime;
	
	internal float CPUpunchTime = 0.15f;
	internal float CPUchance = 0.7f;
	
	/// <summary>
	/// Kept between 0 and 100; ApplyHealthBonus clamps to 100, and Damage can drive it to 0 or hold
	/// it at the challenge limit.
	/// </summary>
	internal float Energy = 100f;
	
	internal float PowerMultipler = 1f;
	internal float ResistanceMultiplier = 1f;
	internal float AttackSpeed = 1f;
	
	internal float comboScale = 1f;
	
	internal bool canStruggle = true;
	
	internal ArtificialIntelligence AI = new ArtificialIntelligence();
	
	/// <summary>
	/// Player 0 stands at +offset and player 1 at -offset, so the two fighters face each other
	/// across the origin.
	/// </summary>
	internal Vector3 offset = new Vector3(0.51f,0,0);
	
	/// <summary>
	/// Restores energy and the match counters and gives back the single struggle chance; bonus
	/// timers and HandicapTime are left as they are.
	/// </summary>
	public void ResetStats()
	{
		canStruggle = true;
		fatalBlow = false;
		Energy = 100f;
		Punches = 0 ;
		SuccPunches = 0 ;
		Parried = 0 ;
		Guardbreaks = 0 ;
		comboCounter = 0;
		comboMaxCounter = 0;
		ComboStep = 0;
		UnlockedAchievements = 0;
		BarStats.ApplyStats();
	}

	public void ClearTrails()
	{
		LeftHand.active = false;
		RightHand.active = false;
	}
	
	/// <summary>
	/// Runs on the fighter being hit. The loss is hitDamage[punchtype] / resistance * power * 0.7,
	/// scaled by 0.2 when blocking. For punchtype 3 with both multipliers at 1 the loss is 7 * 0.7
	/// = 4.9, or 0.98 while blocking. An active shield halves it to 2.45, and the attacker's
	/// strength bonus doubles it.
	/// </summary>
	public void Damage(int punchtype)
	{
		foe.SuccPunches ++ ;
		
		// In strength training, heavier attack animations earn extra credit: with lastAttackAnim 3
		// the attacker gains 1 + 2 = 3 successful punches.
		if(Game_SC.GameType == GAMETYPE.TRAIN_STRENGHT && foe.lastAttackAnim > 1)
		{
			foe.SuccPunches += foe.lastAttackAnim - 1;
		}
		
		float resistance = ShieldBonusTime > 0f ? ResistanceMultiplier * 2f  : ResistanceMultiplier;
		float power      = foe.StrenghtBonusTime > 0f ? foe.PowerMultipler * 2f : foe.PowerMultipler;
		
		// fatalBlow is set on the victim by GoToStruggle, so no energy is lost while the struggle
		// is pending or running; an open tutorial also suspends damage.
		if(!fatalBlow && !Tutorial.visible)Energy -= hitDamage[punchtype]/resistance * power * DAMAGE_MULT * (IsBlocking ? BLOCK_DAMAGE : 1f);
		
		// The first drop below 10 energy while the struggle chance is unspent triggers the
		// challenge instead of a knockout.
		if(canStruggle && Energy < CHALLENGE_ENERGY_LIMIT)
		{
			if(Game_SC.instance.showEventButtons)
			{
				// With event buttons shown, energy is pinned at the limit and canStruggle stays
				// true, so this path can repeat on every hit.
				Energy = CHALLENGE_ENERGY_LIMIT;
			}
			else
			{
				if(!Player.Multiplayer)
				{
					GoToStruggle();				
					// The null first delegate means nothing runs during the tween; the "struggle"
					// message is sent when the 1-second tween ends, after GoToStruggle has already
					// frozen input.
					Tweener.LerpCallGUI( this , null ,( float t)=> {
						Game_SC.instance.Get_Msg("struggle", this);
					} , 1f);				
				}
				else
				{
					// In multiplayer only player 0's instance starts the challenge, and it tells
					// the other side through MPChallenge before entering the struggle itself.
					if(playerID == 0 )
					{
						Game_SC.instance.MPSendMessage("MPChallenge");
						GoToStruggle();
						Tweener.LerpCallGUI( this , null ,( float t)=> {
							canStruggle  = false;
							Game_SC.instance.Get_Msg("struggle", this);
						} , 1f);	
					}
				}
			}
		}
		
		// A knockout needs the struggle chance to be spent, so a fighter always gets one challenge
		// before it can be KO'd.
		if(!canStruggle && Energy <= 0f)
		{
			if(Game_SC.instance.showEventButtons)
			{
				// With event buttons shown, the fighter is kept just above zero instead of being
				// knocked out.
				Energy  = 0.1f;
			}
			else
			{
				Energy = 0f;
				D_DrakkarGUI.MainGUI.SetRender(true);
				Game_SC.BulletTime = 1.3f;
				// The KO message goes through the base State_Controller handler rather than
				// Game_SC, after the GUI is turned back on and bullet time is set.
				base.Get_Msg("ko", this);
				if(Player.Multiplayer && playerID == 0 )
				{
					Game_SC.instance.MPSendMessage("MPKO");
				}
			}
		}
		
	}
	
	/// <summary>
	/// Puts this fighter in the victim's role: it records StruggleVictim, resets energy to the
	/// limit, and uses up canStruggle so that only one struggle happens per ResetStats. It also
	/// turns off the AI through its static flag, blocks input on both fighters and clears the
	/// attacker's combo. The fatalBlow flags make Damage ignore hits on the victim while leaving
	/// the attacker open.
	/// </summary>
	public void GoToStruggle()
	{
		Game_SC.instance.StruggleVictim = playerID;
		Energy = CHALLENGE_ENERGY_LIMIT;
		canStruggle = false;
		Game_SC.BulletTime = 1.3f;
		D_DrakkarGUI.MainGUI.SetRender(false);
		ArtificialIntelligence.enabled = false;
		acceptInput  = false;
		foe.acceptInput = false;
		foe.ComboStep = 0;
		foe.comboCounter = 0 ;
		fatalBlow = true;
		foe.fatalBlow = false;		
	}
	
	/// <summary>
	/// Called each frame during the struggle. BoxingPower decays by 0.9 per second and is clamped
	/// to 0 to 2; at 60 fps a value of 1.0 drops by 0.015. IncreaseBoxing does not clamp, so a
	/// value above 2 only comes back into range on the next decay.
	/// </summary>
	public void HandleBoxingPower()
	{
		if(BoxingPower > 0f)
		{
			BoxingPower = Mathf.Clamp(BoxingPower - STRUGGLE_HANDICAP * Time.deltaTime, 0f, 2f);
		}
		
		if(Customization.CustomSetting.IsPlayerDriven)
		{
			HandleHumanPlayer();
		}
		else
		{
			HandleCPUPlayer();
		}
	}
	
	/// <summary>
	/// The CPU gains up to 5 per second, scaled by one curve sampled over real time and another
	/// sampled over the elapsed StruggleTime.
	/// </summary>
	void HandleCPUPlayer()
	{
		IncreaseBoxing(5f * Time.deltaTime * Game_SC.instance.FoeRollCurve.Evaluate(Time.realtimeSinceStartup) * Game_SC.instance.FoeStartRollCurve.Evaluate(Game_SC.instance.StruggleTime));
	}
	
	internal void HandleHumanPlayer()
	{
		// The fighter who is not the victim rolls at 0.9 strength, which gives the victim a slight
		// edge.
		float handicap = Game_SC.instance.StruggleVictim != playerID ? STRUGGLE_HANDICAP : 1f;
		
		// For the remote player 1, the increment comes from MPBoxingInc, received over the
		// network, instead of from local roll input.
		if(playerID == 1 && Player.Multiplayer)
		{
			IncreaseBoxing(0.3f * Game_SC.instance.MPBoxingInc * handicap);
			return;
		}
		
		float rollSpeed = Mathf.Abs(DrakkarInput.RollingSpeed(Customization.CustomSetting.s_Roll));
		Customization.CustomSetting.s_Roll.SetEnable(true);
		
		// Power is only added while the roll sprite is touched. In single player the gain is
		// scaled by the CPU's StrugglePower: at match 0 that is 0.7, so a roll speed of 2 as the
		// victim gives 0.3 * 2 * 0.7 = 0.42.
		if(Customization.CustomSetting.s_Roll.touchedOn)
		{
			float strugglePower = Player.Number == 1 ? foe.AI.StrugglePower : 1f;
			IncreaseBoxing(0.3f * rollSpeed * strugglePower * handicap);
		}
	}
	
	internal void IncreaseBoxing(float inc)
	{
		BoxingPower += inc;
		// BoxingDelta is a single tug-of-war value: gains by player 0 raise it and gains by player
		// 1 lower it. In multiplayer, player 0 sends both the increment and the running delta.
		Game_SC.instance.BoxingDelta += playerID == 0 ? inc : -inc;
		
		if(Player.Multiplayer && playerID == 0)
		{
			Game_SC.instance.MPSendMessage("MPRoll", D_TextFiles.Floats(new float[]{inc, Game_SC.instance.BoxingDelta}));
		}
	}
	
	/// <summary>
	/// The gates run in order: endurance training disables player 0's attacks, then the handicap,
	/// then the tutorial lock, then acceptInput. Only after all of them pass is the button, the X
	/// key or the AI asked.
	/// </summary>
	public bool CTRL_Attack(){

		if(Game_SC.GameType == GAMETYPE.TRAIN_ENDURANCE && playerID == 0 )
		{
			return false;
		}
		
		if(HandicapTime > 0f)
		{
			return false;
		}
		
		// In single player with tutorials on, punching stays locked until the punch tutorial entry
		// is marked as done.
		if(Player.Number == 1 && Player.Stats.TutorialsOn && !Player.Tutorials[(int)TUTORIALS.PUNCH])
		{
			return false;
		}
		
		if(!acceptInput)return false;
		
		if(Customization.CustomSetting.IsPlayerDriven) 
		{
			// The X key shortcut counts only for player 0 here, while CTRL_Combo accepts it for
			// either fighter.
			return DrakkarInput.ButtonPress(Customization.CustomSetting.s_Punch,1,0) || ( playerID == 0 && Input.GetKeyDown(KeyCode.X));
		}
		else
		{
			return AI.CanAttack();
		}
	}
	/// <summary>
	/// Unlike CTRL_Attack, this skips the game-type, handicap and tutorial checks and only needs
	/// acceptInput.
	/// </summary>
	public bool CTRL_Combo()
	{
		if(!acceptInput)return false;
		if(Customization.CustomSetting.IsPlayerDriven) 
		{
			return DrakkarInput.ButtonPress(Customization.CustomSetting.s_Punch,1,0) || Input.GetKeyDown(KeyCode.X);
		}
		else
		{
			return AI.CanCombo();
		}
	}
	public bool CTRL_Block()
	{		
		
		// Strength training disables blocking for both fighters, whether human or CPU.
		if(Game_SC.GameType == GAMETYPE.TRAIN_STRENGHT )
		{
			return false;
		}
		
		if(HandicapTime > 0f)
		{
			return false;
		}
		
		if(!acceptInput)return false;
		
		if(Customization.CustomSetting.IsPlayerDriven) 
		{
			// The Z key counts only on the frame it goes down; CTRL_StayBlock uses GetKey so that
			// holding Z keeps the block up.
			return DrakkarInput.ButtonDown(Customization.CustomSetting.s_Block,1,0) || Input.GetKeyDown(KeyCode.Z);
		}
		else{
			return AI.CanBlock();
		}
	}
	public bool CTRL_StayBlock()
	{
		if(HandicapTime > 0f)
		{
			return false;
		}
		
		if(!acceptInput)return false;
		
		if(Customization.CustomSetting.IsPlayerDriven) 
		{
			return DrakkarInput.ButtonDown(Customization.CustomSetting.s_Block,1,0) || Input.GetKey(KeyCode.Z);
		}
		else{
			return AI.CanStayBlock();
		}
	}
	/// <summary>
	/// A human guard break counts only within 0.2 s of BlockTime. With BlockTime 10.0, a call at
	/// 10.15 returns true and one at 10.25 returns false.
	/// </summary>
	public bool CTRL_GuardBreak()
	{
		if(HandicapTime > 0f)
		{
			return false;
		}
		
		if(!acceptInput)return false;
		
		if(Customization.CustomSetting.IsPlayerDriven)
		{
			return Time.time - BlockTime <= GUARD_BREAK_TIME;
		}
		else{
			return AI.guardBreak;
		}
	}
	
	/// <summary>
	/// The local BoxingAnimation accumulates speed, but the pose is taken from the shared
	/// Game_SC.instance.BoxingAnimation modulo the clip length, so both fighters play the Fight
	/// clip in step.
	/// </summary>
	public void Fight  (float speed )
	{
		if(!acceptInput)
		{
			return;
		}
		
		AnimationState state = _animation["Fight"];
		
		Boxing = true;
		BoxingAnimation += speed;
		state.enabled = true;
		state.weight = 1f;
		state.time = (Game_SC.instance.BoxingAnimation) % state.length;
		
	}
	
	public void Customize(int player  )
	{
		playerID = player;
		Energy = 100 ;
		
		// In single player, player 1 becomes the CPU; in local two-player play it is human-driven.
		if(playerID == 1 && Player.Number == 1)
		{
			// Random.Range with ints excludes the upper bound, so this yields any of the attack_pow patterns.
			currentAttackMode = Random.Range(0,attack_pow.Length);
			Player.CustomPlayer[player].IsPlayerDriven = false;
		}
		
		if(playerID == 1 && Player.Number == 2)
		{
			Player.CustomPlayer[player].IsPlayerDriven = true;
		}
		
		transform.localPosition = playerID == 0 ? offset : -offset;
		transform.localRotation = Quaternion.Euler(0, (playerID == 0 ? - 90 : 90), 0);
		
		// MatchNumber is clamped to 20 to give a 0 to 1 blend, so match 5 gives 0.25. The CPU's
		// punch timing and chance reach their maximum values from match 20 on.
		float chanceScale = Mathf.Clamp(Game_SC.instance.MatchNumber,0,20)/20f;
		
		CPUpunchTime =  Mathf.Lerp(Game_SC.BOXING_MIN_PUNCH_TIME,Game_SC.BOXING_MAX_PUNCH_TIME,chanceScale);
		CPUchance    =  Mathf.Lerp(Game_SC.BOXING_MIN_CHANCE,Game_SC.BOXING_MAX_CHANCE, chanceScale);
		
		// Requires Game_SC.instance.Players to hold both fighters before Customize runs.
		foe = player == 0 ? Game_SC.instance.Players[1] : Game_SC.instance.Players[0];
		
		// The per-player materials are shared, so the colors set below reach every renderer using
		// them. Glove2 shares Glove1's material and gets the same colors. Setting indices 0 to 2
		// tint the gloves and 3 to 5 tint the body.
		Customization.Glove1.sharedMaterial = CustomizableModel.gloves[player];
		Customization.Glove2.sharedMaterial = CustomizableModel.gloves[player];
		Customization.Body.sharedMaterial = CustomizableModel.bodies[player];
		Customization.CustomSetting = Player.CustomPlayer[player];
		
		Customization.Glove1.sharedMaterial.SetColor("_Col1", ColorPool.Colors[Customization.CustomSetting.Colors[0]]);
		Customization.Glove1.sharedMaterial.SetColor("_Col2", ColorPool.Colors[Customization.CustomSetting.Colors[1]]);
		Customization.Glove1.sharedMaterial.SetColor("_Col3", ColorPool.Colors[Customization.CustomSetting.Colors[2]]);
		
		Customization.Body.sharedMaterial.SetColor("_Col1", ColorPool.Colors[Customization.CustomSetting.Colors[3]]);
		Customization.Body.sharedMaterial.SetColor("_Col2", ColorPool.Colors[Customization.CustomSetting.Colors[4]]);
		Customization.Body.sharedMaterial.SetColor("_Col3", ColorPool.Colors[Customization.CustomSetting.Colors[5]]);
		
		Customization.Body.sharedMaterial.SetTexture("_PatternTex", PatternPool.Patterns[Customization.CustomSetting.Pattern]);
		
		// Earlier props are destroyed first, so calling Customize again does not stack hats or
		// masks.
		CleanProp1();
		CleanProp2();
		
		// A prop index of 0 means no prop; other values are clamped to 100 before indexing the
		// pool.
		if(Customization.CustomSetting.Prop1 != 0)
		{
			headProp = Instantiate(Prop1Pool.Props1[Mathf.Clamp(Customization.CustomSetting.Prop1,0,100)]) as GameObject;
			
			headProp.GetComponent<Prop>().ShowUnlocked();
			
			// The Prop component is disabled after ShowUnlocked, and the prop is snapped onto the
			// anchor. A colorable head prop takes glove color 0 and a colorable face prop takes
			// body color 3.
			headProp.GetComponent<Prop>().enabled = false;
			
			headProp.transform.parent = Customization.HeadProp;
			headProp.transform.localPosition = Vector3.zero;
			headProp.transform.localRotation = Quaternion.identity;
			
			if(headProp.GetComponent<Prop>().Colorable)
			{
				headProp.GetComponent<Prop>()._renderer.material.color = ColorPool.Colors[Customization.CustomSetting.Colors[0]];
			}
		}
		
		if(Customization.CustomSetting.Prop2 != 0)
		{
			faceProp = Instantiate(Prop2Pool.Props2[Mathf.Clamp(Customization.CustomSetting.Prop2,0,100)]) as GameObject;
			
			faceProp.GetComponent<Prop>().ShowUnlocked();
			
			faceProp.GetComponent<Prop>().enabled = false;
			
			faceProp.transform.parent = Customization.FaceProp;
			faceProp.transform.localPosition = Vector3.zero;
			faceProp.transform.localRotation = Quaternion.identity;
			
			if(faceProp.GetComponent<Prop>().Colorable)
			{
				faceProp.GetComponent<Prop>()._renderer.material.color = ColorPool.Colors[Customization.CustomSetting.Colors[3]];
			}
		}
		
		
		switch(player)
		{
		case 0 :
			Customization.CustomSetting.s_Punch = D_DrakkarGUI.MainGUI.SpriteTable["Punch_1"];
			Customization.CustomSetting.s_Block = D_DrakkarGUI.MainGUI.SpriteTable["Block_1"];
		    Customization.CustomSetting.s_Combo = D_DrakkarGUI.MainGUI.SpriteTable["Combo1"];
			Customization.CustomSetting.s_Roll  = D_DrakkarGUI.MainGUI.SpriteTable["Roll_1"];
			Customization.CustomSetting.s_Bonus = D_DrakkarGUI.MainGUI.SpriteTable["Bonus_1"];
			Customization.CustomSetting.s_BonusText = D_DrakkarGUI.MainGUI.SpriteTable["BonusText_1"];
			
			// The punch button is only enabled in the enum's default mode and in strength
			// training; block is off in strength and speed training; roll is only enabled in speed
			// training.
			if( Game_SC.GameType == default(GAMETYPE) || Game_SC.GameType == GAMETYPE.TRAIN_STRENGHT)
			{
				Customization.CustomSetting.s_Punch.SetEnableButton(true);
			}
			else
			{
				Customization.CustomSetting.s_Punch.SetEnableButton(false);
			}
			
			if( Game_SC.GameType == GAMETYPE.TRAIN_STRENGHT || Game_SC.GameType == GAMETYPE.TRAIN_SPEED)
			{
				Customization.CustomSetting.s_Block.SetEnableButton(false);
			}
			else
			{
				Customization.CustomSetting.s_Block.SetEnableButton(true);
			}

			Customization.CustomSetting.s_Roll.SetEnableButton( Game_SC.GameType == GAMETYPE.TRAIN_SPEED);
			
			// GUI anchors 1 and 4 move to positions 2 and 5 when player 0 is human-controlled, and
			// to positions 3 and 6 otherwise.
			if(Player.Number == 1 || Player.Multiplayer)
			{
				Customization.CustomSetting.IsPlayerDriven = true;
				D_DrakkarGUI.MainGUI.CustomTransforms[1].position = D_DrakkarGUI.MainGUI.CustomTransforms[2].position;
				D_DrakkarGUI.MainGUI.CustomTransforms[4].position = D_DrakkarGUI.MainGUI.CustomTransforms[5].position;
			}
			else
			{
				D_DrakkarGUI.MainGUI.CustomTransforms[1].position = D_DrakkarGUI.MainGUI.CustomTransforms[3].position;
				D_DrakkarGUI.MainGUI.CustomTransforms[4].position = D_DrakkarGUI.MainGUI.CustomTransforms[6].position;
			}
			break;
		case 1: 
			Customization.CustomSetting.s_Punch = D_DrakkarGUI.MainGUI.SpriteTable["Punch_2"];
			Customization.CustomSetting.s_Block = D_DrakkarGUI.MainGUI.SpriteTable["Block_2"];
			Customization.CustomSetting.s_Roll = D_DrakkarGUI.MainGUI.SpriteTable["Roll_2"];
			Customization.CustomSetting.s_Combo = D_DrakkarGUI.MainGUI.SpriteTable["Combo2"];
			Customization.CustomSetting.s_Bonus = D_DrakkarGUI.MainGUI.SpriteTable["Bonus_2"];
			Customization.CustomSetting.s_BonusText = D_DrakkarGUI.MainGUI.SpriteTable["BonusText_2"];
			// Player 1's buttons are only usable in local two-player play; its roll sprite starts
			// hidden.
			Customization.CustomSetting.s_Punch.SetEnableButton(Player.Number == 2 && !Player.Multiplayer);
			Customization.CustomSetting.s_Block.SetEnableButton(Player.Number == 2 && !Player.Multiplayer);
			Customization.CustomSetting.s_Roll .SetEnable(false);
			if(Player.Number == 2 )Customization.CustomSetting.IsPlayerDriven = true;	
			break;
		}
	}
	
	void CleanProp1()
	{
		if(headProp != null)
		{
			DestroyImmediate(headProp);
			headProp = null;
		}
	}
		
	void CleanProp2()
	{
		if(faceProp != null)
		{
			DestroyImmediate(faceProp);
			faceProp = null;
		}
	}
	
	/// <summary>
	/// d is -1 for back, 0 for stop and 1 for forward; asking for the current mode again does
	/// nothing.
	/// </summary>
	public void Move(int d)
	{
		if(moveMode != d)
		{
			switch(d)
			{
			case 0:
				// Stopping fades the walk of the current mode out over 0.1 s and then disables it.
				string walk = moveMode == -1 ? "Back" : "Forward";
				moveMode = 0;
				Tweener.LerpCall(this,delegate(float t){ 
					_animation[walk].weight = 1-t; }, delegate(float t){
					
					_animation[walk].enabled = false;
				}, 0.1f);
				
				break;
			case 1:
				moveMode = 1;
				// Walk speed comes from SpeedRemap evaluated at AttackSpeed, multiplied by 1.5
				// while the speed bonus runs; AttackSpeed 2 with the bonus samples the curve at 3.
				_animation["Forward"].speed = Game_SC.instance.SpeedRemap.Evaluate(AttackSpeed * (SpeedBonusTime > 0f ? 1.5f : 1f));
				_animation.CrossFade("Forward",FIGHT_ANIM_BLEND);
				break;
			case -1:
				moveMode = -1;
				_animation["Back"].speed = Game_SC.instance.SpeedRemap.Evaluate(AttackSpeed * (SpeedBonusTime > 0f ? 1.5f : 1f));
				_animation.CrossFade("Back",FIGHT_ANIM_BLEND);
				break;
			}
		}
	}
	public void ClearCombo()
	{
		comboCounter = 0;
		
		Customization.CustomSetting.s_Combo.SetEnable(false);
	}

	/// <summary>
	/// Runs on the fighter that was hit and counts combos for the attacker. Hits at 3.2 s and 3.9 s
	/// are under 1 s apart and extend the combo; a next hit at 5.0 s resets it. The hit time is
	/// stored in both cases.
	/// </summary>
	public void CheckCombo()
	{
		if(Game_SC.MatchTime - lastHitTime < COMBO_TIME)
		{
			foe.TriggerCombo();
		}
		else
		{
			foe.comboCounter  = 0;
			foe.Customization.CustomSetting.s_Combo.SetEnable(false);
		}
		lastHitTime = Game_SC.MatchTime; 
	}
	
	void TriggerCombo()
	{
		
		// CPU fighters keep no combo count.
		if(!Customization.CustomSetting.IsPlayerDriven) return ;
		
		comboCounter++;
		// The counter only shows from the second chained hit, as "X2"; the max-combo stat, the
		// achievements check and the 1.5 comboScale are also updated.
		if(comboCounter>1)
		{	
			comboMaxCounter = Mathf.Max(comboMaxCounter,comboCounter);
			Player.Stats.MaxCombo = Mathf.Max(Player.Stats.MaxCombo, comboMaxCounter);
			
			Achievements.CheckCombo();
			
			Customization.CustomSetting.s_Combo.SetText("X"+comboCounter.ToString());
			Customization.CustomSetting.s_Combo.SetEnable(true);
			
			comboScale = 1.5f;
		}
	}
	
	/// <summary>
	/// t runs from 0 to 1, widening the text to 1.4 times its width while it fades to transparent.
	/// </summary>
	void FlyBonusText(float t, Sprite s)
	{
		s.SetScaleX( (1+t*0.4f) );
		s.SetAlpha( (1f-t) );
	}
	/// <summary>
	/// Each bonus can be used once per button enable because the bonus button is disabled first.
	/// Health adds 10 energy, capped at 100. The effect is parented to the fighter only if it
	/// spawned, and the label flies for 1.5 s and is then hidden.
	/// </summary>
	public void ApplyHealthBonus()
	{
		Customization.CustomSetting.s_Bonus.SetEnableButton(false);
		Energy = Mathf.Clamp(Energy + CHALLENGE_ENERGY_LIMIT,0,100f);
		
		if( D_MainSpawner.spawn("P_Health") )
		{
			D_MainSpawner.instance.tr.parent = transform;
			D_MainSpawner.instance.tr.localPosition = Vector3.zero;
			D_MainSpawner.instance.tr.localRotation = Quaternion.identity;
		}
		
		Customization.CustomSetting.s_BonusText.SetEnable(true);
		Customization.CustomSetting.s_BonusText.SetColor(Color.red);
		Customization.CustomSetting.s_BonusText.SetText(DrakkarText.Tables["Menu"][0]["<+energy>"]);
		Tweener.LerpSpriteCall(this, FlyBonusText , delegate(float t, Sprite s){
				Customization.CustomSetting.s_BonusText.SetEnable(false);
		},1.5f,null,Customization.CustomSetting.s_BonusText);
	}
	
	public void ApplyShieldBonus()
	{
		Customization.CustomSetting.s_Bonus.SetEnableButton(false);
		// Damage doubles this fighter's resistance while ShieldBonusTime is positive.
		ShieldBonusTime = BONUS_DURATION;
		
		if( D_MainSpawner.spawn("P_Shield") )
		{
			D_MainSpawner.instance.tr.parent = transform;
			D_MainSpawner.instance.tr.localPosition = Vector3.zero;
			D_MainSpawner.instance.tr.localRotation = Quaternion.identity;
		}
		
		Customization.CustomSetting.s_BonusText.SetEnable(true);
		Customization.CustomSetting.s_BonusText.SetColor(new Color(0,1f,0,1f));
		Customization.CustomSetting.s_BonusText.SetText(DrakkarText.Tables["Menu"][0]["<+shield>"]);
		Tweener.LerpSpriteCall(this, FlyBonusText , delegate(float t, Sprite s){
				Customization.CustomSetting.s_BonusText.SetEnable(false);
		},1.5f,null,Customization.CustomSetting.s_BonusText);
	}
	
	public void ApplyStrengthBonus()
	{
		Customization.CustomSetting.s_Bonus.SetEnableButton(false);
		// Damage doubles this fighter's power against its foe while StrenghtBonusTime is positive.
		StrenghtBonusTime = BONUS_DURATION;
		
		if( D_MainSpawner.spawn("P_Strenght") )
		{
			D_MainSpawner.instance.tr.parent = transform;
			D_MainSpawner.instance.tr.localPosition = Vector3.zero;
			D_MainSpawner.instance.tr.localRotation = Quaternion.identity;
		}
		
		Customization.CustomSetting.s_BonusText.SetEnable(true);
		Customization.CustomSetting.s_BonusText.SetColor(new Color(1f,0f,1f,1f));
		Customization.CustomSetting.s_BonusText.SetText(DrakkarText.Tables["Menu"][0]["<+strenght>"]);
		Tweener.LerpSpriteCall(this, FlyBonusText , delegate(float t, Sprite s){
				Customization.CustomSetting.s_BonusText.SetEnable(false);
		},1.5f,null,Customization.CustomSetting.s_BonusText);
	}
	
	public void ApplySpeedBonus()
	{
		Customization.CustomSetting.s_Bonus.SetEnableButton(false);
		// Move speeds up walking by 1.5 times while SpeedBonusTime is positive.
		SpeedBonusTime = BONUS_DURATION;
		if( D_MainSpawner.spawn("P_Speed") )
		{
			D_MainSpawner.instance.tr.parent = transform;
			D_MainSpawner.instance.tr.localPosition = Vector3.zero;
			D_MainSpawner.instance.tr.localRotation = Quaternion.identity;
		}
		
		Customization.CustomSetting.s_BonusText.SetEnable(true);
		Customization.CustomSetting.s_BonusText.SetColor(new Color(0f,1f,1f,1f));
		Customization.CustomSetting.s_BonusText.SetText(DrakkarText.Tables["Menu"][0]["<+speed>"]);
		Tweener.LerpSpriteCall(this, FlyBonusText , delegate(float t, Sprite s){
				Customization.CustomSetting.s_BonusText.SetEnable(false);
		},1.5f,null,Customization.CustomSetting.s_BonusText);
	}
	
	public void ApplyHitSound()
	{
		// In bullet time every hit uses the heavy sound at a slowed pitch; otherwise the sound
		// follows the attacker's last animation.
		if(Game_SC.BulletTime > 0 )
		{
			_audioM.AddRandomSound(Sounds.HitH,0);
			_audioM.SetPitch(0,Game_SC.BULLETTIME_SOUND_SLOW);
			return ;
		}
		
		switch(foe.lastAttackAnim)
		{
		case 0:
			_audioM.AddRandomSound(Sounds.HitL,0);//lowsounds
			break;
		case 1:
			_audioM.AddRandomSound(Sounds.HitL,0);//lowsounds
			break;
		case 2:
			_audioM.AddRandomSound(Sounds.HitM,0);//midsounds
			break;
		case 3:
			_audioM.AddRandomSound(Sounds.HitH,0);//highsounds
			break;
		case 4:
			// Animation 4 picks mid or heavy with equal odds; values outside 0 to 4 play nothing.
			if(Random.value <= 0.5f )
			{
				_audioM.AddRandomSound(Sounds.HitM,0);//midsounds;
			}
			else
			{
				_audioM.AddRandomSound(Sounds.HitH,0);//highsounds;
			}
			break;
		}
	}
	
	public void SetAI()
	{
		// Multiplayer returns before AI.Monkey is set. Human-driven fighters get AI.Monkey set but
		// no tuning.
		if(Player.Multiplayer)return;
		
		// For example, match 10 gives 0.2, so Activity becomes 0.55 + 0.35 * 0.2 = 0.62.
		float difficulty = Game_SC.instance.MatchNumber/50f;
		
		AI.Monkey = this;
		if(Customization.CustomSetting == null || Customization.CustomSetting.IsPlayerDriven)return ;
		
		switch(Game_SC.GameType)
		{
			case GAMETYPE.TRAIN_STRENGHT:
				AI.Activity 	 = 0f;
				AI.ActivityIdle 	 = 3f;
				AI.Aggression    = 0f;
				AI.GuardBreaking = 0f;
				AI.Defense       = 1f;
				AI.StrugglePower = 0f;
			
				// Training opponents deal no damage because PowerMultipler is 0. The huge
				// resistance in strength and endurance training makes the player's hits
				// negligible: 12 / 100000000 per blow.
				PowerMultipler   = 0f;
				ResistanceMultiplier = 100000000f;
				AttackSpeed      = 1f;
				break;
			case GAMETYPE.TRAIN_ENDURANCE:
				AI.Activity 	 = 1f;
				AI.ActivityIdle 	 = 0.1f;
				AI.Aggression    = 1f;
				AI.GuardBreaking = 0f;
				AI.Defense       = 1f;
				AI.StrugglePower = 0f;
			
				PowerMultipler   = 0f;
				ResistanceMultiplier = 10000000f;
				AttackSpeed      = 1.2f;
				break;
			case GAMETYPE.TRAIN_SPEED:
				AI.Activity 	 = 0f;
				AI.ActivityIdle  = CHALLENGE_ENERGY_LIMIT;
				AI.Aggression    = 0f;
				AI.GuardBreaking = 0f;
				AI.Defense       = 0f;
				AI.StrugglePower = 1f;
			
				PowerMultipler   = 0f;
				ResistanceMultiplier = 0f;
				AttackSpeed      = 1f;
				break;
			default:
				float famousBonus = Game_SC.instance.IsFamousFoe() ? Game_SC.BOSS_MULTIPLIER : 1f; 
				// Matches 0 to 49 use the first range; from match 50, difficulty restarts as
				// (MatchNumber - 50) / 100. Match 70 gives 0.2, and Mathf.Lerp clamps the factor,
				// so values stop growing at match 150.
				if(Game_SC.instance.MatchNumber <= 49)
				{
					AI.Activity 	 = Mathf.Lerp(0.55f,	0.9f, difficulty		);
					AI.ActivityIdle  = Mathf.Lerp(0.35f  ,	0.1f, difficulty		);				
					AI.Aggression	 = Mathf.Lerp(0.5f , 	1.0f, difficulty) * famousBonus;
					// Guard breaking starts at match 2; matches 0 and 1 never guard-break.
					AI.GuardBreaking = Game_SC.instance.MatchNumber >= 2 ?Mathf.Lerp(0.02f, 	0.5f, difficulty) : 0f;
					AI.Defense       = Mathf.Lerp(0.2f , 	0.55f, difficulty)* famousBonus;
					// The famous-foe bonus raises aggression, defense, power and resistance but
					// divides StrugglePower, which in HandleHumanPlayer scales the human's roll
					// gain.
					AI.StrugglePower = Mathf.Lerp(0.7f , 	0.5f, difficulty) / famousBonus;
				
					PowerMultipler   = Mathf.Lerp(1 , 3.8f, difficulty)*famousBonus;
					ResistanceMultiplier     = Mathf.Lerp(1 , 3.5f, difficulty)*famousBonus;
					AttackSpeed      = Mathf.Lerp(1 , 2f, difficulty);
				}
				else
				{
					difficulty = (Game_SC.instance.MatchNumber-50f )/100f;
				
					AI.Activity 	 = Mathf.Lerp(0.9f , 1f, difficulty		);
					AI.ActivityIdle  = Mathf.Lerp(0.1f , 0.07f, difficulty		);
				
					AI.Aggression	 = famousBonus;
					AI.GuardBreaking = Mathf.Lerp(0.5f , 0.7f, difficulty		);
					AI.Defense       = Mathf.Lerp(0.55f , 0.6f, difficulty) *famousBonus;
					AI.StrugglePower = Mathf.Lerp(0.5f , 0.4f, difficulty) / famousBonus;
				
					PowerMultipler   = Mathf.Lerp(3.8f , 5f, difficulty)*famousBonus;
					ResistanceMultiplier     = Mathf.Lerp(3.5f , 4.5f, difficulty)*famousBonus;
					AttackSpeed      = Mathf.Lerp(2f , 2.5f, difficulty);				
				}
				
				// Matches below 10 get 2 destiny touches, those below 30 get 3, and the rest get
				// 4.
				if(Game_SC.instance.MatchNumber < 10)
				{
					Game_SC.instance.DestinyTouches = 2;
				}
				else if(Game_SC.instance.MatchNumber < 30)
				{
					Game_SC.instance.DestinyTouches = 3;
				}
				else
				{
					Game_SC.instance.DestinyTouches = 4;
				}
				
				// InitAI runs only for regular matches; training opponents keep the fixed values
				// set above.
				AI.InitAI();
				break;
		}
	}
}
