using UnityEngine;

/// <summary>
/// How a computer fighter fights; Monkey_SC.SetAI tunes it for each match. Every ActivityIdle seconds
/// it decides: with the chance Activity it attacks once in reach, chaining each further punch with
/// half the chance Aggression. It blocks an attack with the chance Defense, and a block breaks the
/// attacker's guard with the chance GuardBreaking. StrugglePower scales the human's roll against it.
/// </summary>
public class ArtificialIntelligence
{
	/// <summary>Off while a challenge runs: then no computer fighter decides anything.</summary>
	public static bool enabled = true;

	public const int MAX_COMBO = 3;

	public Monkey_SC Monkey;
	public float Activity;
	public float ActivityIdle;
	public float Aggression;
	public float GuardBreaking;
	public float Defense;
	public float StrugglePower = 1f;

	/// <summary>Block decisions taken against the foe's current attack; its next attack clears them.</summary>
	public int BlockChances;
	public bool Blocked;
	public bool guardBreak;

	float timer;
	bool attack;
	int combo;

	public void InitAI()
	{
		Clear(ActivityIdle);
	}

	public void RunAI()
	{
		if (!enabled || Monkey == null || Monkey.Customization.CustomSetting.IsPlayerDriven)
			return;
		timer -= Time.deltaTime;
		if (timer > 0f)
			return;
		timer = ActivityIdle;
		attack = Random.value < Activity;
		combo = 0;
		while (attack && combo < MAX_COMBO && Random.value < Aggression * 0.5f)
			combo++;
	}

	public bool CanAttack()
	{
		if (!enabled || !attack || Game_SC.instance.PlayersDistance > Game_SC.PUNCH_REACH)
			return false;
		attack = false;
		return true;
	}

	public bool CanCombo()
	{
		if (!enabled || combo <= 0)
			return false;
		combo--;
		return true;
	}

	public bool CanBlock()
	{
		if (!enabled || Monkey == null || !Monkey.foe.IsAttacking || BlockChances > 0)
			return false;
		BlockChances++;
		Blocked = Random.value < Defense;
		guardBreak = Blocked && Random.value < GuardBreaking;
		return Blocked;
	}

	public bool CanStayBlock()
	{
		return enabled && Blocked && Monkey.foe.IsAttacking;
	}

	/// <summary>Drops the plans; the next decision comes after the given time (at once when not above 0).</summary>
	public void Clear(float time)
	{
		attack = false;
		combo = 0;
		Blocked = false;
		timer = time;
	}

	/// <summary>The next decision is taken at once.</summary>
	public void ActivateNow()
	{
		timer = 0f;
	}
}

/// <summary>An attack style that Game_SC lists in AttackModes.</summary>
[System.Serializable]
public class AttackBehaviour
{
}
