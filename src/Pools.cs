using UnityEngine;

// What the fighters' looks are made of; the scene fills these when it is built.

/// <summary>The glove and body materials of each fighter, by player index.</summary>
public static class CustomizableModel
{
	public static Material[] gloves;
	public static Material[] bodies;
}

public static class ColorPool
{
	public static Color[] Colors;
}

public static class PatternPool
{
	public static Texture[] Patterns;
}

/// <summary>Head props; entry 0 stands for no prop.</summary>
public static class Prop1Pool
{
	public static GameObject[] Props1;
}

/// <summary>Face props; entry 0 stands for no prop.</summary>
public static class Prop2Pool
{
	public static GameObject[] Props2;
}
