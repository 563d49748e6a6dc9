/// <summary>
/// Declares the shared game types: enums for achievements, bonus kinds, custom colour slots, game
/// modes, prop kinds, root-motion axes and tutorials. It also declares a struct holding two flags
/// and a class with no members.
/// </summary>
internal class EmptyMarker
{
}

/// <summary>
/// Members take implicit values from 0 upward in declaration order, so inserting or reordering
/// entries shifts every later value.
/// </summary>
public enum ACHIEVEMENTS
{
	p_viking,
	p_cannibal,
	p_cyborg,
	p_ranger,
	p_rogue,
	p_party,
	p_cool,
	p_quarterback,
	p_devil,
	p_mutant,
	p_fashion,
	p_pirate,
	cup_1,
	cup_2,
	cup_3,
	cup_4,
	cup_5,
	champion_1,
	champion_2,
	champion_3,
	champion_4,
	champion_5,
	warm_up,
	trainee_1,
	trainee_2,
	trainee_3,
	trainee_4,
	trainee_5,
	strength_master,
	endurance_master,
	speed_master,
	real_steel,
	strength_train_1,
	strength_train_2,
	strength_train_3,
	endurance_train_1,
	endurance_train_2,
	endurance_train_3,
	speed_train_1,
	speed_train_2,
	speed_train_3,
	ko_1,
	ko_2,
	ko_3,
	ko_4,
	ko_5,
	ko_6,
	ko_7,
	gbreak_1,
	gbreak_2,
	gbreak_3,
	gbreak_4,
	gbreak_5,
	gbreak_6,
	gbreak_7,
	combo_1,
	combo_2,
	combo_3,
	combo_4,
	combo_5,
	combo_6,
	punch_1,
	punch_2,
	punch_3,
	punch_4,
	punch_5,
	punch_6,
	punch_7,
	played_1,
	played_2,
	played_3,
	played_4,
	played_5,
	played_6,
	win_1,
	win_2,
	win_3,
	win_4,
	win_5,
	lose_1,
	lose_2,
	lose_3,
	colin,
	rasta,
	alan,
	malaysia,
	leprechaun,
	batchimp,
	midas,
	shark,
	mp_1,
	mp_2,
	mp_3,
	mp_win_1,
	mp_win_2,
	mp_win_3,
	mp_win_4,
	mp_win_5,
	mp_win_6,
	/// <summary>
	/// ACHIEVEMENT_NUM equals the count of entries above it, so new entries belong before it.
	/// </summary>
	ACHIEVEMENT_NUM
}

internal enum BONUSTYPE
{
	/// <summary>
	/// NONE is 0, so an unset BONUSTYPE field reads as NONE.
	/// </summary>
	NONE,
	HEALTH,
	SHIELD,
	STRENGTH,
	SPEED
}

public enum CustomColors
{
	Gloves_Col_1,
	Gloves_Col_2,
	Gloves_Col_3,
	Clothes_Col_1,
	Clothes_Col_2,
	Clothes_Col_3
}

/// <summary>
/// A default instance has both flags false.
/// </summary>
internal struct Destiny_Button
{
	internal bool active;
	internal bool saved;
}

public enum GAMETYPE
{
	NORMAL,
	TRAIN_STRENGHT,
	TRAIN_SPEED,
	TRAIN_ENDURANCE
}

public enum PROPKIND
{
	ALL,
	RANGER,
	CYBORG,
	DEVIL,
	CANNIBAL,
	FASHION,
	ROGUE,
	PIRATE,
	PARTY,
	MUTANT,
	QUARTERBACK,
	VIKING,
	COOL,
	CROWN,
	MAVERICK,
	SUB,
	INDIAN,
	LAFORGE,
	DRAGONBALL,
	FIREFIGHTER,
	/// <summary>
	/// PROP_NUM equals the count of entries above it.
	/// </summary>
	PROP_NUM
}

public enum RootMotionType
{
	Z,
	XZ,
	XYZ
}

public enum TUTORIALS
{
	CUSTOMIZATION,
	PUNCH,
	BLOCK,
	DESTINY,
	BONUS,
	CHALLENGE,
	STATS,
	T_STRENGTH,
	T_ENDURANCE,
	T_SPEED,
	TRAIN,
	GUARDBREAK
}
