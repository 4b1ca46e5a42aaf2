using UnityEngine;

[System.Serializable]
public static class Settings
{
	/// <summary>
	/// The GUI scale against a screen 320 pixels on its shorter side.
	/// </summary>
	public static float Scale
	{
		get { return (App.IsPortrait ? Screen.width : Screen.height) / 320.0f; }
	}

	public static float DPI
	{
		get { return Screen.dpi == 0 ? 160 : Screen.dpi; }
	}

	public static string Suffix
	{
		get { return Scale >= 2 ? "@2x" : string.Empty; }
	}
}
