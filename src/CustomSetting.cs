using UnityEngine;
using Drakkar;

/// <summary>
/// A fighter's look (indices into ColorPool.Colors for gloves and clothes, PatternPool.Patterns,
/// Prop1Pool.Props1 for the head and Prop2Pool.Props2 for the face; 0 is no prop), who drives it, and
/// the sprites of its buttons in the fight.
/// </summary>
public class CustomSetting
{
	public int[] Colors = new int[6];
	public int Pattern;
	public int Prop1;
	public int Prop2;
	public bool IsPlayerDriven;

	public Drakkar.Sprite s_Punch;
	public Drakkar.Sprite s_Block;
	public Drakkar.Sprite s_Combo;
	public Drakkar.Sprite s_Roll;
	public Drakkar.Sprite s_Bonus;
	public Drakkar.Sprite s_BonusText;

	public void Randomize()
	{
		for (int i = 0; i < Colors.Length; i++)
		{
			Colors[i] = Random.Range(0, ColorPool.Colors.Length);
		}
		Pattern = Random.Range(0, PatternPool.Patterns.Length);
		Prop1 = Random.Range(0, Prop1Pool.Props1.Length);
		Prop2 = Random.Range(0, Prop2Pool.Props2.Length);
	}
}

/// <summary>A stored look: the famous foes, the saved looks of the players and of the foes met.</summary>
public class FoeCustom
{
	public int[] Colors = new int[6];
	public int Pattern;
	public int Prop1;
	public int Prop2;

	public void CopyCustom(CustomSetting look)
	{
		look.Colors.CopyTo(Colors, 0);
		Pattern = look.Pattern;
		Prop1 = look.Prop1;
		Prop2 = look.Prop2;
	}

	public void PasteCustom(CustomSetting look)
	{
		Colors.CopyTo(look.Colors, 0);
		look.Pattern = Pattern;
		look.Prop1 = Prop1;
		look.Prop2 = Prop2;
	}

	/// <summary>The nine numbers of the look, in the order P2Ready sends them.</summary>
	internal string ToText()
	{
		return D_TextFiles.Ints(new int[] { Colors[0], Colors[1], Colors[2], Colors[3], Colors[4], Colors[5], Pattern, Prop1, Prop2 });
	}

	/// <summary>None when the text does not hold a whole look.</summary>
	internal static FoeCustom FromText(string text)
	{
		int[] p = D_TextFiles.Ints(text);
		if (p == null || p.Length < 9)
			return null;
		FoeCustom f = new FoeCustom();
		System.Array.Copy(p, f.Colors, 6);
		f.Pattern = p[6];
		f.Prop1 = p[7];
		f.Prop2 = p[8];
		return f;
	}
}
