using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ChartboostSDK;

[System.Serializable]
public class Menus : MonoBehaviour
{
	/// <summary>
	/// 0 title, -1 main menu, -2 at the table.
	/// </summary>
	public static int GameMode;
	public static CustomTouch[] Touches = new CustomTouch[0];
	public static bool FirstOpen = true;
	public static bool WindowsExternalInput;
	public static AudioSource EffectsSource;

	public AudioClip TapSound;
	public GameObject[] AllMenus;
	public GameObject MoreMenu;
	public GameObject PopupMenu;
	public GUIText PopupTitle;
	public GUIText PopupMessage;

	public TouchScreenKeyboardType KeyboardLetNum = TouchScreenKeyboardType.ASCIICapable;
	public TouchScreenKeyboardType KeyboardEmail = TouchScreenKeyboardType.EmailAddress;
	TouchScreenKeyboard Keyboard;

	string PressedButton = string.Empty;
	List<int> ButtonTouches = new List<int>();

	void Awake()
	{
		WindowsExternalInput = Application.platform == RuntimePlatform.MetroPlayerX86 || Application.platform == RuntimePlatform.MetroPlayerX64 || 
			Application.platform == RuntimePlatform.MetroPlayerARM;

		EffectsSource = gameObject.AddComponent<AudioSource>();

		if (Application.platform == RuntimePlatform.Android)
		{
#if AMAZON
			Chartboost.StartWithAppId(App.AmazonChartboostID,App.AmazonChartboostSig);
#else
			Chartboost.StartWithAppId(App.GoogleChartboostID,App.GoogleChartboostSig);
#endif
		}
	}

	public void CheckButtons()
	{
		List<CustomTouch> NewTouches = new List<CustomTouch>();

		if (WindowsExternalInput)
		{
			if (Input.GetMouseButtonDown(0))
				AddTouch(NewTouches,0,Input.mousePosition,TouchPhase.Began);
			else if (Input.GetMouseButton(0))
				AddTouch(NewTouches,0,Input.mousePosition,TouchPhase.Moved);
			else if (Input.GetMouseButtonUp(0))
				AddTouch(NewTouches,0,Input.mousePosition,TouchPhase.Ended);
		}
		else
		{
			foreach (Touch TheTouch in Input.touches)
				AddTouch(NewTouches,TheTouch.fingerId,TheTouch.position,TheTouch.phase);
		}

		Touches = NewTouches.ToArray();
	}

	/// <summary>
	/// A touch that begins on a button, or closes a popup, is kept out of Touches until it ends.
	/// </summary>
	void AddTouch(List<CustomTouch> NewTouches, int Finger, Vector2 Position, TouchPhase Phase)
	{
		if (Phase == TouchPhase.Began)
		{
			ButtonTouches.Remove(Finger);

			if (PopupMenu.activeInHierarchy)
			{
				PopupMenu.SetActive(false);
				ButtonTouches.Add(Finger);
			}
			else
			{
				foreach (GUITexture Button in FindObjectsOfType(typeof(GUITexture)))
				{
					if (Button.HitTest(Position))
					{
						ButtonTouches.Add(Finger);
						EffectsSource.PlayOneShot(TapSound);
						PressedButton = Button.name;

						OpenMoreApp(PressedButton);
						GetComponent<Game>().ButtonWasPressed(PressedButton);
						break;
					}
				}
			}
		}

		if (!ButtonTouches.Contains(Finger))
			NewTouches.Add(new CustomTouch(Position,Phase));
		else if (Phase == TouchPhase.Ended || Phase == TouchPhase.Canceled)
			ButtonTouches.Remove(Finger);
	}

	public bool Began(CustomTouch TheTouch)
	{
		return TheTouch.phase == TouchPhase.Began;
	}

	public bool Begins(string Text)
	{
		return PressedButton.StartsWith(Text);
	}

	public IEnumerator LoadGame(int Mode)
	{
		GameMode = Mode;

		Game TheGame = GetComponent<Game>();
		TheGame.StopCoroutine("SetupGame");
		TheGame.StartCoroutine("SetupGame",Mode);

		yield break;
	}

	public void RestartMenus()
	{
		foreach (GameObject TheMenu in AllMenus)
			TheMenu.SetActive(false);
	}

	GameObject FindMenu(string Name)
	{
		foreach (GameObject TheMenu in AllMenus)
		{
			if (TheMenu.name == Name + "Menu")
				return TheMenu;
		}

		return null;
	}

	public void Show(string Name)
	{
		FindMenu(Name).SetActive(true);

		if (Name == "More")
		{
			foreach (MoreApp TheApp in App.MoreApps)
				MoreMenu.transform.Find(TheApp.ImageName).gameObject.SetActive(AppPage(TheApp) != string.Empty);
		}
	}

	public void Hide(string Name)
	{
		FindMenu(Name).SetActive(false);
	}

	public void Popup(string Title, string Message)
	{
		PopupMenu.SetActive(true);
		PopupTitle.text = Title;
		PopupMessage.text = Message;
	}

	public IEnumerator KeyboardEntry(GUIText Text, int MaxLength, TouchScreenKeyboardType Type)
	{
		Keyboard = TouchScreenKeyboard.Open(Text.text,Type);

		while (true)
		{
			Text.text = Keyboard.text.Length > MaxLength ? Keyboard.text.Substring(0,MaxLength) : Keyboard.text;

			if (Keyboard.done)
				break;

			yield return null;
		}

		Keyboard = null;
	}

	public bool KeyboardIsOpen()
	{
		return Keyboard != null;
	}

	public IEnumerator FadeAudio(AudioSource Source, float Volume, float Seconds)
	{
		float StartVolume = Source.volume;
		float StartTime = Time.time;

		while (Time.time - StartTime < Seconds)
		{
			Source.volume = Mathf.Lerp(StartVolume,Volume,(Time.time - StartTime) / Seconds);
			yield return null;
		}

		Source.volume = Volume;
	}

	public void FirstAd()
	{
		Chartboost.ShowInterstitial("Startup");
	}

	public void GameOverAd()
	{
		Chartboost.ShowInterstitial("Game Over");
	}

	public void RateApp()
	{
		string Page = StorePage(App.AppleID,App.GoogleBundleID,App.AmazonBundleID,App.WindowsStoreBundleID,App.WindowsPhoneBundleID);

		if (Page != string.Empty)
			Application.OpenURL(Page);
	}

	void OpenMoreApp(string Name)
	{
		if (!MoreMenu.activeInHierarchy)
			return;

		foreach (MoreApp TheApp in App.MoreApps)
		{
			if (TheApp.ImageName == Name)
				Application.OpenURL(AppPage(TheApp));
		}
	}

	string AppPage(MoreApp TheApp)
	{
		return StorePage(TheApp.AppleID,TheApp.BundleIDGoogle,TheApp.BundleIDAmazon,TheApp.BundleIDWindowsStore,TheApp.BundleIDWindowsPhone);
	}

	/// <summary>
	/// An app's store page on this platform, or string.Empty where it has no listing here.
	/// </summary>
	string StorePage(string AppleID, string GoogleID, string AmazonID, string WindowsStoreID, string WindowsPhoneID)
	{
		string ID = string.Empty;
		string Page = string.Empty;

		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			ID = AppleID;
			Page = "itms-apps://itunes.apple.com/app/id";
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
#if AMAZON
			ID = AmazonID;
			Page = "amzn://apps/android?p=";
#else
			ID = GoogleID;
			Page = "market://details?id=";
#endif
		}
		else if (WindowsExternalInput)
		{
			ID = WindowsStoreID;
			Page = "ms-windows-store:PDP?PFN=";
		}
		else if (Application.platform == RuntimePlatform.WP8Player)
		{
			ID = WindowsPhoneID;
			Page = "zune:navigate?appid=";
		}

		if (ID == string.Empty)
			return string.Empty;

		return Page + ID;
	}
}
