using UnityEngine;
using System;

/// <summary>
/// A text in the player's language, set by the scene; some hold "%1$d" or "%1$s" for the caller
/// to replace.
/// </summary>
[Serializable]
public class TranslatedString
{
	public string str=string.Empty;
}

/// <summary>
/// Marks a field that holds an achievement id.
/// </summary>
public class achievment:PropertyAttribute
{
}

public static class Utils
{
	/// <summary>
	/// True when the screen's diagonal is 7 inches or more.
	/// </summary>
	public static bool isBigTablet
	{
		get
		{
			float w=Screen.width/Screen.dpi,h=Screen.height/Screen.dpi;
			return w*w+h*h>=7*7;
		}
	}
}
