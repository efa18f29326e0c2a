using UnityEngine;

/// <summary>
/// The game's debug line helper: logs the line it is given.
/// </summary>
public class GuiTextDebug
{
	public static void debug(string text)
	{
		Debug.Log(text);
	}
}
