/*
 * Keeps every save in one static dictionary, which the first call of any public method fills from
 * Saves.txt under Application.persistentDataPath; the file is not read again after that. Setters
 * change only memory until Save writes each entry back as key, tab and value.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The game's saves, one key and value a line in a plain text file.
/// </summary>
[System.Serializable]
public static class Saver
{
	static Dictionary<string,string> Values;

	static string SavePath
	{
		get { return Path.Combine(Application.persistentDataPath,"Saves.txt"); }
	}

	static Dictionary<string,string> Load()
	{
		if (Values == null)
		{
			Values = new Dictionary<string,string>();

			if (File.Exists(SavePath))
			{
				foreach (string Line in File.ReadAllLines(SavePath))
				{
					int Tab = Line.IndexOf('\t');
					// A line with no tab, or one that starts with a tab, is skipped; a repeated
					// key keeps its last value.
					if (Tab > 0)
						Values[Line.Substring(0,Tab)] = Line.Substring(Tab + 1);
				}
			}
		}

		return Values;
	}

	public static string Get(string Key)
	{
		string Value;
		return Load().TryGetValue(Key,out Value) ? Value : string.Empty;
	}

	public static bool GetBoolean(string Key)
	{
		// Matches what Set(bool) writes; any other stored text reads as false.
		return Get(Key) == true.ToString();
	}

	public static int GetInt(string Key)
	{
		int Value;
		// A missing or non-numeric value gives 0.
		int.TryParse(Get(Key),out Value);
		return Value;
	}

	public static void Set(string Key, string Value)
	{
		Load()[Key] = Value;
	}

	public static void Set(string Key, bool Value)
	{
		Set(Key,Value.ToString());
	}

	public static void Set(string Key, int Value)
	{
		Set(Key,Value.ToString());
	}

	public static void Save()
	{
		List<string> Lines = new List<string>();
		foreach (KeyValuePair<string,string> Entry in Load())
			Lines.Add(Entry.Key + "\t" + Entry.Value);

		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllLines(SavePath,Lines);
	}
}
