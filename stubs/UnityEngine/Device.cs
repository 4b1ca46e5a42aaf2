// A stand-in for the Unity engine: the device, its input and keyboard, the host application, saves, resources, the log and the web.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum RuntimePlatform { IPhonePlayer, Android, MetroPlayerX86, MetroPlayerX64, MetroPlayerARM, WP8Player }

	public enum SystemLanguage { English, Spanish, French, Chinese }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum TouchScreenKeyboardType { ASCIICapable, EmailAddress }

	public static class Screen
	{
		public static int width { get; set; }
		public static int height { get; set; }
		public static float dpi { get; set; }
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public class Gyroscope
	{
		public Quaternion attitude = Quaternion.identity;
		public bool enabled;
	}

	public static class Input
	{
		static bool Down, WasDown;
		public static Touch[] touches { get; set; } = new Touch[0];
		public static int touchCount { get { return touches.Length; } }
		public static Vector3 mousePosition { get; set; }
		public static Gyroscope gyro { get; } = new Gyroscope();

		// The host sets the pointer once a frame.
		public static void SetPointer(Vector3 position, bool down)
		{
			WasDown = Down;
			Down = down;
			mousePosition = position;
		}

		/// <summary>
		/// Only button 0 is tracked here, unlike Unity, where buttons 1 and 2 read the other mouse
		/// buttons.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && Down; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && Down && !WasDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !Down && WasDown; }
	}

	public static class SystemInfo
	{
		public static bool supportsGyroscope { get; set; }
	}

	public class TouchScreenKeyboard
	{
		// The keyboard that the host types into.
		public static TouchScreenKeyboard Last { get; private set; }
		public string text;
		public bool done;

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type)
		{
			Last = new TouchScreenKeyboard { text = text };
			return Last;
		}
	}

	public static class Application
	{
		public static RuntimePlatform platform { get; set; }
		public static string persistentDataPath { get; set; }
		/// <summary>
		/// Prints the URL instead of opening it, as Unity would.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Kept in memory only and lost at exit, unlike Unity, which stores PlayerPrefs on disk.
		/// </summary>
		static Dictionary<string, string> Values = new Dictionary<string, string>();
		public static string GetString(string key) { string v; return Values.TryGetValue(key, out v) ? v : string.Empty; }
		public static void SetString(string key, string value) { Values[key] = value; }
	}

	public static class Resources
	{
		// The game's Resources folder, copied beside the build.
		public static Object Load(string path)
		{
			// Loads only a PNG file from a folder beside the build and returns a Texture2D sized
			// from the PNG header; Unity's Load takes any asset type built into the game.
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png");
			if (!File.Exists(file))
				return null;
			byte[] png = File.ReadAllBytes(file);
			return new Texture2D(BigEndian(png, 16), BigEndian(png, 20)) { name = Path.GetFileName(path) };
		}

		static int BigEndian(byte[] b, int at) { return b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]; }

		public static Object[] FindObjectsOfTypeAll(Type type) { return GameObject.Find(type, true).ToArray(); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
	}

	public class WWW
	{
		static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
		static List<Task> Pending = new List<Task>();
		readonly Task Request;
		public string text { get; private set; } = string.Empty;
		public string error { get; private set; }
		public bool isDone { get { return Request.IsCompleted; } }

		public WWW(string url)
		{
			Request = Fetch(url);
			Pending.Add(Request);
		}

		async Task Fetch(string url)
		{
			try
			{
				HttpResponseMessage response = await Client.GetAsync(url);
				text = await response.Content.ReadAsStringAsync();
				if (!response.IsSuccessStatusCode)
					error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }

		// A frame waits for the requests in flight for at most its own length, so that time runs as on a device while they do.
		internal static void WaitForFrame()
		{
			Pending.RemoveAll(t => t.IsCompleted);
			if (Pending.Count > 0)
				Task.WhenAll(Pending).Wait(TimeSpan.FromSeconds(Time.deltaTime));
		}
	}
}
