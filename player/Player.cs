// The engine host's part: makes the objects the scene would hold, runs the frames, feeds touches and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

public class Player
{
	/// <summary>
	/// The constructor makes a GUITexture for each name here, so tap can reach it by name.
	/// </summary>
	static readonly string[] Buttons = { "TitleButton", "ButtonsPause", "GameOverExit", "GameOverShareBox", "GameOverTwitter", "PausedCashIn",
		"PausedMainMenu", "PausedExit", "SettingsAmbientSound", "SettingsPrivacyPolicy", "SettingsExit", "HighScoresExit", "LoginPlayOffline",
		"LoginBack", "OfflineContinue", "OfflineLogin", "OfflineExit", "MoreBack", "ViewingAngleExit", "LookingUpEye" };
	static readonly string[] Signs = { "SignPlay", "SignHighScores", "SignMore", "SignSettings", "SignHelp" };
	/// <summary>
	/// Find uses a name's index here as the index into Outlines(), so this order must match the
	/// order in which the outlines are found.
	/// </summary>
	static readonly string[] Spots = { "waste", "stock", "tableau1", "tableau2", "tableau3", "tableau4", "tableau5", "tableau6", "tableau7",
		"foundation1", "foundation2", "foundation3", "foundation4" };
	static readonly string[] Ranks = { "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K" };
	/// <summary>
	/// Suit letters are indexed by CardAction.Suit, as ranks are by Number minus 1: Number 12 with
	/// Suit 2 reads QH.
	/// </summary>
	const string Suits = "SCHD";

	public Game TheGame;
	Camera TheCamera;
	Dictionary<string, GameObject> Groups = new Dictionary<string, GameObject>();
	List<GUITexture> Textures = new List<GUITexture>();
	/// <summary>
	/// Last point touched, kept after release for idle frames and mousePosition.
	/// </summary>
	Vector2 Pointer;

	public Player(RuntimePlatform platform, bool gyro, string data, int seed)
	{
		// Invariant culture makes float.Parse in Run, and the numbers Screen prints, behave the
		// same under any machine's locale.
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		// Fixed frame length: wait turns seconds into frames with it, so wait 2 runs 60 frames.
		Time.deltaTime = 1.0f / 30;
		UnityEngine.Screen.width = 1280;
		UnityEngine.Screen.height = 720;
		Application.platform = platform;
		Application.persistentDataPath = data;
		SystemInfo.supportsGyroscope = gyro;
		UnityEngine.Random.seed = seed;

		GameObject main = new GameObject("Main Camera");
		TheCamera = main.AddComponent<Camera>();
		TheGame = main.AddComponent<Game>();
		Menus menus = main.AddComponent<Menus>();
		main.AddComponent<Gyro>();

		// First pass: each public GameObject field declared on Game or Menus, apart from Card and
		// Emitter, gets a new object of its own name, also kept in Groups; those two stay null so
		// the second pass sends them to Make.
		object[] owners = { TheGame, menus };
		foreach (object owner in owners)
			foreach (FieldInfo field in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				if (field.FieldType == typeof(GameObject) && field.Name != "Card" && field.Name != "Emitter")
					field.SetValue(owner, Groups[field.Name] = new GameObject(field.Name));
		foreach (GameObject group in Groups.Values)
			group.transform.parent = Parent(group.name);
		// Second pass: each field that is still null goes to Make, and stays null if Make does not
		// know its type; DeclaredOnly skips inherited fields.
		foreach (object owner in owners)
			foreach (FieldInfo field in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				if (field.GetValue(owner) == null)
					field.SetValue(owner, Make(field.Name, field.FieldType));
		foreach (string name in Buttons)
			Gui(name, typeof(GUITexture));
		// App images become buttons under the MoreMenu group, where Menus.Show finds them by name.
		foreach (MoreApp app in App.MoreApps)
			Gui(app.ImageName, typeof(GUITexture)).transform.parent = Groups["MoreMenu"].transform;
		// Every GUITexture made so far goes into four columns at x 0, 105, 1075 and 1180, with
		// rows 40 px apart and cells 100 by 34, so no two cells overlap; texture 5 lands at (105,
		// 40).
		for (int i = 0; i < Textures.Count; i++)
			Textures[i].pixelInset = new Rect(new[] { 0, 105, 1075, 1180 }[i % 4], i / 4 * 40, 100, 34);
		// This strip lies between the second and third columns, so it overlaps no grid cell.
		TheGame.ButtonsEye.pixelInset = new Rect(240, 680, 800, 40);

		List<GameObject> all = new List<GameObject>();
		foreach (GameObject group in Groups.Values)
			if (group.name.EndsWith("Menu"))
				all.Add(group);
		menus.AllMenus = all.ToArray();

		for (int i = 0; i < Signs.Length; i++)
			Box(Signs[i], 0, new Vector3(21.93f + i, 2.61f, 10.08f), new Vector3(0.9f, 0.9f, 0.1f));
		Engine.Frame();
	}

	// The group whose name, less "Menu", is the longest start of NAME.
	Transform Parent(string name)
	{
		Transform best = null;
		int longest = -1;
		foreach (GameObject group in Groups.Values)
		{
			// For PausedExit, a group named PausedMenu gives the prefix Paused and beats any
			// shorter match; with no match the result is null, and a group is never its own
			// parent.
			string prefix = group.name.EndsWith("Menu") ? group.name.Substring(0, group.name.Length - 4) : group.name;
			if (group.name != name && name.StartsWith(prefix) && prefix.Length > longest)
			{
				best = group.transform;
				longest = prefix.Length;
			}
		}
		return best;
	}

	Component Gui(string name, Type type)
	{
		GameObject g = new GameObject(name);
		g.transform.parent = Parent(name);
		Component c = g.AddComponent(type);
		// Only GUITextures join Textures, so only they get a grid cell and are found as buttons.
		if (c is GUITexture)
			Textures.Add((GUITexture)c);
		return c;
	}

	static GameObject Box(string name, int layer, Vector3 position, Vector3 scale)
	{
		GameObject g = new GameObject(name);
		g.AddComponent<BoxCollider>();
		g.layer = layer;
		g.transform.position = position;
		g.transform.localScale = scale;
		return g;
	}

	static Renderer AddRenderer(GameObject g)
	{
		Renderer r = g.AddComponent<MeshRenderer>();
		r.sharedMaterial = new Material();
		return r;
	}

	object Make(string name, Type type)
	{
		Vector3 away = new Vector3(1000, -1000, 1000);
		if (type == typeof(GUITexture) || type == typeof(GUIText))
			return Gui(name, type);
		if (type == typeof(AudioClip))
			return new AudioClip { name = name };
		if (type == typeof(AudioClip[]))
		{
			// ShuffleSounds gets five clips and any other array four, named by index:
			// ShuffleSounds0 upward.
			AudioClip[] clips = new AudioClip[name == "ShuffleSounds" ? 5 : 4];
			for (int i = 0; i < clips.Length; i++)
				clips[i] = new AudioClip { name = name + i };
			return clips;
		}
		if (type == typeof(Texture[]))
		{
			Texture[] cards = new Texture[52];
			for (int i = 0; i < 52; i++)
				cards[i] = new Texture2D(1, 1) { name = Ranks[i % 13] + Suits[i / 13] };
			return cards;
		}
		if (type == typeof(Texture2D[]))
		{
			Texture2D[] crests = new Texture2D[40];
			for (int i = 0; i < 40; i++)
				crests[i] = new Texture2D(1, 1) { name = "Crest" + (i + 1) };
			return crests;
		}
		// Card and Emitter arrive here by name, since the first pass left them null.
		if (name == "Card")
		{
			GameObject card = Box(name, 9, away, new Vector3(1, 1, 1));
			card.AddComponent<CardAction>();
			AddRenderer(card);
			GameObject shadow = new GameObject("Shadow");
			shadow.transform.parent = card.transform;
			AddRenderer(shadow);
			return card;
		}
		if (name == "Emitter")
		{
			GameObject emitter = new GameObject(name);
			emitter.SetActive(false);
			return emitter;
		}
		if (name == "Table")
			return Box(name, 8, new Vector3(0, 0, -3), new Vector3(8, 0.02f, 8)).transform;
		if (type == typeof(Transform))
		{
			GameObject g = new GameObject(name);
			g.transform.position = away;
			if (name == "Loading")
				AddRenderer(g);
			return g.transform;
		}
		if (type == typeof(Camera) || type == typeof(AudioSource) || type == typeof(TextMesh))
		{
			GameObject g = new GameObject(name);
			g.SetActive(type != typeof(Camera));
			return g.AddComponent(type);
		}
		if (type == typeof(Renderer))
			return AddRenderer(new GameObject(name));
		return null;
	}

	public static string CardName(GameObject card)
	{
		CardAction a = card.GetComponent<CardAction>();
		return Ranks[a.Number - 1] + Suits[a.Suit];
	}

	List<Transform> Outlines()
	{
		List<Transform> found = new List<Transform>();
		foreach (Transform t in Resources.FindObjectsOfTypeAll(typeof(Transform)))
			if (t.name == "Outline(Clone)")
				found.Add(t);
		return found;
	}

	// Where NAME is: a button's screen point, or a point in the world, with the centre of what is touched.
	bool Find(string name, out GUITexture button, out Vector3 point, out Vector3 centre)
	{
		button = null;
		point = centre = Vector3.zero;
		// Lookup order is buttons, spot names, cards in Piles, then colliders by object name; the
		// first match wins.
		foreach (GUITexture t in Textures)
			if (t.name == name)
			{
				button = t;
				return true;
			}
		int spot = Array.IndexOf(Spots, name);
		if (spot >= 0)
		{
			point = centre = Outlines()[spot].position;
			return true;
		}
		foreach (List<GameObject> pile in TheGame.Piles)
			for (int i = 0; i < pile.Count; i++)
				if (CardName(pile[i]) == name)
				{
					point = centre = pile[i].transform.position;
					// A card followed by another in its pile is touched between the two: z becomes
					// their middle z plus half this card's z scale, so z 0 and 0.2 with scale 1
					// give 0.6; centre keeps the card's own position.
					if (i < pile.Count - 1)
						point.z = (point.z + pile[i + 1].transform.position.z) / 2 + pile[i].transform.localScale.z / 2;
					return true;
				}
		foreach (BoxCollider box in Resources.FindObjectsOfTypeAll(typeof(BoxCollider)))
			if (box.name == name)
			{
				point = centre = box.transform.position;
				return true;
			}
		Console.WriteLine("unknown " + name);
		return false;
	}

	Vector2 OnScreen(GUITexture button, Vector3 point)
	{
		if (button != null)
			return new Vector2(button.pixelInset.x + button.pixelInset.width / 2, button.pixelInset.y + button.pixelInset.height / 2);
		return TheCamera.WorldToScreenPoint(point);
	}

	void Frame(Vector2 position, TouchPhase phase, bool touching)
	{
		// Pointer moves only while touching, so release and idle frames reuse the last point.
		if (touching)
			Pointer = position;
		// On the Metro platforms Menus reads the mouse, which is held down for Began, Moved and
		// Stationary and released on Ended, so a tap shows as down on its first frame and up on
		// its second.
		if (Menus.WindowsExternalInput)
			Input.SetPointer(Pointer, touching && phase != TouchPhase.Ended);
		else
		{
			Input.touches = touching ? new[] { new Touch { position = position, phase = phase } } : new Touch[0];
			Input.mousePosition = Pointer;
		}
		Engine.Frame();
	}

	void Idle(int frames)
	{
		for (int i = 0; i < frames; i++)
			Frame(Pointer, TouchPhase.Ended, false);
	}

	public void Run(string line)
	{
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return;
		GUITexture button, to;
		Vector3 point, centre, end, endCentre;
		switch (words[0])
		{
			case "tap":
				if (!Find(words[1], out button, out point, out centre))
					return;
				Frame(OnScreen(button, point), TouchPhase.Began, true);
				Frame(OnScreen(button, point), TouchPhase.Ended, true);
				Idle(1);
				break;
			case "drag":
				if (!Find(words[1], out button, out point, out centre) || !Find(words[2], out to, out end, out endCentre))
					return;
				// Keeps the grab offset: a card pressed, say, 0.6 in z from its centre is dropped
				// 0.6 in z from the target's centre.
				end = endCentre + (point - centre);
				Frame(OnScreen(button, point), TouchPhase.Began, true);
				// Frames 1 to 6 reach the end at t = 1; Lerp clamps t, so frames 7 to 10 hold
				// there as Stationary. A button target is pressed at its centre on every frame.
				for (int i = 1; i <= 10; i++)
					Frame(OnScreen(to, Vector3.Lerp(point, end, i / 6.0f)), i <= 6 ? TouchPhase.Moved : TouchPhase.Stationary, true);
				Frame(OnScreen(to, end), TouchPhase.Ended, true);
				Idle(1);
				break;
			case "type":
				if (TouchScreenKeyboard.Last != null)
					TouchScreenKeyboard.Last.text = line.Trim().Substring(4).Trim();
				Idle(1);
				break;
			case "enter":
				if (TouchScreenKeyboard.Last != null)
					TouchScreenKeyboard.Last.done = true;
				Idle(1);
				break;
			case "wait":
				Idle((int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / Time.deltaTime));
				break;
			case "tilt":
				// No frame runs here, so the new attitude counts only from the next command that
				// runs frames.
				Input.gyro.attitude = Quaternion.Euler(float.Parse(words[1]), float.Parse(words[2]), float.Parse(words[3]));
				break;
			case "screen":
				Console.Write(Screen());
				break;
			default:
				Console.WriteLine("unknown " + words[0]);
				break;
		}
	}

	public string Screen()
	{
		List<string> lines = new List<string>();
		// Lists every active group, menu or not, in Groups' order.
		string shown = "menus:";
		foreach (GameObject group in Groups.Values)
			if (group.activeInHierarchy)
				shown += " " + group.name;
		lines.Add(shown);
		foreach (GUIText t in UnityEngine.Object.FindObjectsOfType(typeof(GUIText)))
			if (t.enabled)
				lines.Add("text " + t.name + ": " + (t.text ?? string.Empty).Replace("\n", " / "));
		foreach (TextMesh t in UnityEngine.Object.FindObjectsOfType(typeof(TextMesh)))
			lines.Add("text " + t.name + ": " + t.text);
		foreach (GUITexture t in UnityEngine.Object.FindObjectsOfType(typeof(GUITexture)))
			lines.Add("button " + t.name + " " + t.color);
		// Piles are read as 0 stock, shown only as a count, 1 to 7 tableaux, 8 to 11 foundations
		// and 12 waste.
		lines.Add("stock: " + TheGame.Piles[0].Count);
		lines.Add("waste:" + Pile(12));
		for (int i = 1; i <= 4; i++)
			lines.Add("foundation" + i + ":" + Pile(i + 7));
		for (int i = 1; i <= 7; i++)
			lines.Add("tableau" + i + ":" + Pile(i));
		return string.Join("\n", lines) + "\n";
	}

	string Pile(int index)
	{
		string text = string.Empty;
		foreach (GameObject card in TheGame.Piles[index])
			text += " " + (card.transform.eulerAngles.z == 0 ? CardName(card) : "##");
		return text;
	}

	public static void Main(string[] args)
	{
		RuntimePlatform platform = RuntimePlatform.Android;
		bool gyro = false;
		string data = "saves";
		// Without --seed, each run gets a new seed from the tick count.
		int seed = Environment.TickCount;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--platform")
				platform = Enum.Parse<RuntimePlatform>(args[++i]);
			else if (args[i] == "--gyro")
				gyro = true;
			else if (args[i] == "--data")
				data = args[++i];
			else if (args[i] == "--seed")
				seed = int.Parse(args[++i]);
		}
		Player player = new Player(platform, gyro, data, seed);
		string line;
		// Runs one command per line until the end of input or a line reading quit.
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
			player.Run(line);
	}
}
