/*
 * Runs a 3D solitaire table. Start builds 52 card objects, 13 pile outlines and 13 pile lists (0
 * stock, 1–7 tableau, 8–11 foundations, 12 waste). Update steers the camera for the Menus.GameMode
 * value (0 title, -1 menu, -2 game) from the gyroscope or the pointer. In game mode it turns
 * touches into a pick-up (raycast, GetPile, CreateMovingCardArray), a drag, and a DropCard that
 * checks the move, updates the lists in MovedCards and animates through SetupAnimation and
 * AnimateCard. Game over turns score and bonuses into XP, and several coroutines exchange login,
 * score and ranking data with a web server while the ConnectionTimer coroutine watches for a
 * timeout.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;
using UnityScript.Lang;

[System.Serializable]
public partial class Game : MonoBehaviour
{
	/// <summary>
	/// Filled in Start from the Menus component on the same GameObject, so Start must run before
	/// any method here that goes through Menu; being static, it is shared with other scripts.
	/// </summary>
	[System.NonSerialized]
	public static Menus Menu;
	public Camera CameraGUI;
	
	public AudioSource AmbientSound;
	public GameObject TitleMenu;
	
	public GameObject ButtonsMenu;
	public GUITexture ButtonsReshuffle;
	public GUITexture ButtonsAutocomplete;
	public GUITexture ButtonsEye;
	
	public GameObject FirstTimeMenu;
	
	public GameObject LookingUpMenu;
	
	public GameObject PausedMenu;
	public GUITexture PausedSetViewingAngle;
	
	public GameObject SettingsMenu;
	public GUITexture SettingsUseGyro;
	public GUITexture SettingsUseGyroYes;
	public GUITexture SettingsUseGyroNo;
	public GUITexture SettingsDraw;
	public GUITexture SettingsDraw1;
	public GUITexture SettingsDraw3;
	public GUITexture SettingsAmbientSoundYes;
	public GUITexture SettingsAmbientSoundNo;
	
	public GameObject ViewingAngleMenu;
	public Transform Loading;
	
	public Transform TableCardShadow;
	Transform[] TableShadowArray = new Transform[13];
	Vector2 TableCardShadowOffset;

	//Sound
	public AudioClip TurnCard;
	public AudioClip WinPile;
	public AudioClip WinSound;
	public AudioClip[] FlipSounds;
	public AudioClip[] SlideSounds;
	public AudioClip[] ShuffleSounds;

	public GameObject Emitter;
	/// <summary>
	/// Score at the last ShootParticle call; a coin puff only spawns when MainScore has risen since
	/// then, and each new deal resets this to 0.
	/// </summary>
	int ScoreAtLastEmission = 0;

	/// <summary>
	/// Set once stock and waste are both empty, so MovedCards starts the blinking Autocomplete
	/// invoke only once per deal; SetupGame(-2) and GameOver clear it and cancel the invoke.
	/// </summary>
	bool FlashAutoComplete;
	string MainUsername = string.Empty;
	/// <summary>
	/// MainScore is the real score, never below 0; TargetScore is the value on the table, which
	/// UpdateScore steps by one per frame until it equals MainScore.
	/// </summary>
	int MainScore;
	int TargetScore;
	int MainTime;
	int MainLevel = 1;
	/// <summary>
	/// Total XP on record; a win or cash-in adds to it, and a successful PostScore replaces it with
	/// the server's figure.
	/// </summary>
	int MainExperience;
	/// <summary>
	/// XP earned but not yet accepted by the server; PostScore sends this sum and zeroes it only
	/// when the request succeeds, so XP from a failed post is sent again with the next one.
	/// </summary>
	int MainExperienceToAdd;
	int MainXPPreviousLevel;
	int MainXPNextLevel;
	int MainMaxLevel = 40;
	int LiteCap = 3;
	int StartTime;
	public TextMesh TableScore;
	public Renderer TableCrest;
	public Texture2D[] Crests;

	Color NormBoxColor;
	Color FocusBoxColor;
	Color DownColor;

	/// <summary>
	/// Base pitch and yaw that MoveToPosition lerps toward each target; Update adds sway, pointer
	/// look and pile-length pitch on top of them.
	/// </summary>
	float CameraOffsetX;
	float CameraOffsetY;
	/// <summary>
	/// Phase values for the sine and cosine camera sway, advanced every frame in Update.
	/// </summary>
	float CycleValueX = 1.0f;
	float CycleValueY;

	public GameObject Card;
	public GameObject[] CardArray;
	Transform[] TempOutlineArray;
	public Texture[] CardTextures;
	/// <summary>
	/// Index order is set in Start: 0 stock, 1–7 tableau columns, 8–11 foundations, 12 waste;
	/// GetPile's numbers and every pile check in this class use these indexes.
	/// </summary>
	public List<GameObject>[] Piles;
	public Transform Table;
	public Transform Outline;

	bool GetStart;
	Vector2 StartPos;
	/// <summary>
	/// Card thickness is 0.5/StackSpacing + 0.001, so a card stays a little thicker than the height
	/// step between stacked cards.
	/// </summary>
	Vector3 CardSize;
	float CardTilt;
	float HorizontalSpacing;
	float VerticalSpacing;
	/// <summary>
	/// Cards fanned in a tableau column or a dragged run step 1/PileVerticalSpacing (1/9 of a unit)
	/// along z, one per card.
	/// </summary>
	float PileVerticalSpacing;
	/// <summary>
	/// Height step per card inside a pile: card n of a pile sits n/520 above YOffset.
	/// </summary>
	float StackSpacing;
	float DeckOffset;
	float XOffset;
	float YOffset;
	float ZOffset;
	float LinePilesOffset;
	float LiftHeight;

	public List<GameObject> PileMain;
	public List<GameObject> Pile1;
	public List<GameObject> Pile2;
	public List<GameObject> Pile3;
	public List<GameObject> Pile4;
	public List<GameObject> Pile5;
	public List<GameObject> Pile6;
	public List<GameObject> Pile7;
	public List<GameObject> PileWin1;
	public List<GameObject> PileWin2;
	public List<GameObject> PileWin3;
	public List<GameObject> PileWin4;
	public List<GameObject> PileBurn;

	/// <summary>
	/// Parallel lists: entry k holds a card and its target position, and k is the index handed to
	/// AnimateCard; FinishAnimation and a new deal clear both lists together.
	/// </summary>
	List<GameObject> AnimatingCardsObjects;
	List<Vector3> AnimatingCardsPositions;
	Vector3 AnimationTargetPosition;

	bool HoldingCard;
	/// <summary>
	/// HeldCard[0] is the card that was grabbed and HeldCard[k] is the card k places above it in
	/// the pile; HeldCardInitialPositions uses the same indexing so ResetStack can send each card
	/// back.
	/// </summary>
	Transform[] HeldCard;
	/// <summary>
	/// Both hold GetPile's layout {suit, number, faceUp, pile index, cards above}; DropCard
	/// overwrites the target's first three with its top card.
	/// </summary>
	int[] HeldCardInfo;
	int[] TargetCardInfo;
	Vector3[] HeldCardInitialPositions;

	LayerMask GroundMask;
	LayerMask CardMask;
	/// <summary>
	/// X position per pile index. Index 0 sits far off the table at -6.89, so stock cards never
	/// match a position in GetPile and end up in its all-zero default (pile 0).
	/// </summary>
	float[] StackPositions;
	float AnimationSpeed;

	int TouchCount;
	Vector2 TouchPosition;
	bool TouchBegan;
	/// <summary>
	/// Cards drawn so far in the running TouchedDeck call; above 0 means a draw is still going, and
	/// a new touch restarts it to finish the rest at once.
	/// </summary>
	int DeckCounter;
	public bool KingsOnlyOnLinePile = true;

	/// <summary>
	/// Pitch correction taken from SetTilt and added to the camera in gyro game mode.
	/// </summary>
	float Tilt;
	/// <summary>
	/// Middle z of all cards from LongestPile; Update eases LongestUsable toward it and pitches the
	/// camera to keep the piles in view.
	/// </summary>
	float Longest;
	float LongestUsable;
	float XUsable;
	float YUsable;
	/// <summary>
	/// True while the player is looking around after pressing the eye button; it stops gyro
	/// pitching and uses free pointer look.
	/// </summary>
	bool LookingUp;
	bool IsMenu;
	bool FirstThrough = true;

	public GameObject HighScoresMenu;
	public GUITexture HighScoresArrowUpBig;
	public GUITexture HighScoresArrowUp;
	public GUITexture HighScoresArrowDownBig;
	public GUITexture HighScoresArrowDown;
	public GUIText HighScoresScoreText;
	public GUIText HighScoresScores;
	public GUIText HighScoresInfoText;
	string WorldRank;
	int ScoresToShowAtOnce = 10;
	/// <summary>
	/// Flat list fed by GetRank: name at even indexes, score at the odd index after it.
	/// </summary>
	Array ScoresArray;
	/// <summary>
	/// First visible entry on the high-score page, counted in entries, not array items.
	/// </summary>
	int StartingPoint;
	bool ReachedScoreLimit;

	public GameObject OfflineMenu;
	public GameObject LoginMenu;
	public TextMesh TableText;
	[System.NonSerialized]
	public static char[] StringCheck;
	public GUITexture LoginTextBoxUser;
	public GUITexture LoginTextBoxEmail;
	public GUITexture LoginButton;
	GUITexture ExitButton;
	Font LoginFont;
	public GUIText LoginUserText;
	public GUIText LoginUserTextSmall;
	public GUIText LoginEmailText;
	public GUIText LoginEmailTextSmall;
	string TextUsername;
	string TextEmail;
	string UserTextLastFrame = "Username";
	string EmailTextLastFrame = "Email";
	int MaxVisibleEmailText = 16;
	bool KeyboardJustLeft;
	Rect LoginTouchCoords;
	Rect PlayOfflineTouchCoords;
	Rect TextBoxUserTouchCoords;
	Rect TextBoxEmailTouchCoords;
	int LoginPlacement;

	float TimeSinceLastCheck;
	int WinBonus;
	int TimeBonus;
	int TotalXPEarned;
	string OfflineString;
	public GameObject GameOverMenu;
	public GameObject GameOverShare;
	public GUIText GameOverXPText;
	public GUITexture GameOverFullGame;
	public GUITexture GameOverXPBar;
	public GUITexture GameOverXPFill;
	public GUITexture GameOverCrest1;
	public GUITexture GameOverCrest2;
	public GUIText GameOverScoreText;

	[System.NonSerialized]
	public static int XPMultiplier = 1;

	public void Start()
	{
		Menu = GetComponent<Menus>();
		
		// The orthographic size is half the view height in world units, so the GUI camera spans
		// twice the screen height in units.
		CameraGUI.orthographicSize = Screen.height;
		
		NormBoxColor = new Color(0.5f,0.5f,0.5f);
		FocusBoxColor = new Color(1.0f,1.0f,1.0f);
		DownColor = new Color(0.15f,0.15f,0.15f);
		
		StackSpacing = 520;
		
		// Ground is layer 8 and cards are layer 9; Update casts against cards first and only tries
		// the ground when no card was hit.
		GroundMask = 1<<8;
		CardMask = 1<<9;
		
		// Sized for pile indexes 0–11; the waste (12) has no own entry because GetPile reaches it
		// by remapping index 1.
		StackPositions = new float[12];
		HeldCard = new Transform[13];
		HeldCardInfo = new int[5];
		HeldCardInitialPositions = new Vector3[13];
		
		TargetCardInfo = new int[5];

		//Set the location of all the card piles
		XOffset = -0.84f;
		YOffset = 1.73f;
		ZOffset = -2.71f;
		
		DeckOffset = -0.34f;
		
		HorizontalSpacing = 3;
		VerticalSpacing = 40.5f;
		PileVerticalSpacing = 9;
		
		LinePilesOffset = -0.42f;
		
		LiftHeight = 0.05f;
		
		//Instantiate the cards and outlines
		CardSize = new Vector3(0.27f,0.5f/StackSpacing+0.001f,0.35f);
		CardTilt = -3.0f;
		
		// Offset of half a card plus a small margin from the card's centre toward one corner.
		TableCardShadowOffset = new Vector2(-CardSize.x/2-0.01f,CardSize.z/2+0.015f);

		// The table top sits 0.1 below the lifted card height, so cards lie on it and dragged
		// cards stay above it.
		float NewYValue = YOffset+LiftHeight-0.1f;
		Table.position = new Vector3(Table.position.x, NewYValue, Table.position.z);
		
		// Worked example: 6/3 + (-0.84) = 1.16 for the right foundation. Foundations 8–11 share
		// the x values of tableau columns 4–7 and differ only in z.
		StackPositions[11] = 6/HorizontalSpacing+XOffset;
		StackPositions[10] = 5/HorizontalSpacing+XOffset;
		StackPositions[9] = 4/HorizontalSpacing+XOffset;
		StackPositions[8] = 3/HorizontalSpacing+XOffset;
		
		StackPositions[7] = 6/HorizontalSpacing+XOffset;
		StackPositions[6] = 5/HorizontalSpacing+XOffset;
		StackPositions[5] = 4/HorizontalSpacing+XOffset;
		StackPositions[4] = 3/HorizontalSpacing+XOffset;
		StackPositions[3] = 2/HorizontalSpacing+XOffset;
		StackPositions[2] = 1/HorizontalSpacing+XOffset;
		StackPositions[1] = 0+XOffset;
		
		// Stock cards are placed at XOffset + DeckOffset, about -1.18, outside every range GetPile
		// tests, so they fall through to pile 0.
		StackPositions[0] = -6.89f;
		
		PileMain = new List<GameObject>();
		Pile1 = new List<GameObject>();
		Pile2 = new List<GameObject>();
		Pile3 = new List<GameObject>();
		Pile4 = new List<GameObject>();
		Pile5 = new List<GameObject>();
		Pile6 = new List<GameObject>();
		Pile7 = new List<GameObject>();

		PileWin1 = new List<GameObject>();
		PileWin2 = new List<GameObject>();
		PileWin3 = new List<GameObject>();
		PileWin4 = new List<GameObject>();
		
		PileBurn = new List<GameObject>();
		
		AnimatingCardsObjects = new List<GameObject>();
		AnimatingCardsPositions = new List<Vector3>();

		// This order fixes the pile indexes used everywhere, so adding or moving a list here
		// shifts every index check.
		Piles = new List<GameObject>[] { PileMain, Pile1, Pile2, Pile3, Pile4, Pile5, Pile6, Pile7, PileWin1, PileWin2, PileWin3, PileWin4, PileBurn};


		CardArray = new GameObject[52];
		
		TempOutlineArray = new Transform[13];
		
		for (int i = 0; i < 13; i++)
		{
			// Outline 0 marks the waste at XOffset and outline 1 the stock at XOffset +
			// DeckOffset; outlines 2–8 mark tableau columns 0–6, and 9–12 mark the foundations
			// through StackPositions[8..11].
			TempOutlineArray[i] = (Transform)Instantiate(Outline, new Vector3(0,0,0), Quaternion.identity);

			if (i < 2)
				TempOutlineArray[i].position = new Vector3(XOffset + DeckOffset*i, -10, ZOffset);
			else if (i < 9)
				TempOutlineArray[i].position = new Vector3((i-2)/HorizontalSpacing+XOffset, -10, LinePilesOffset + ZOffset);
			else
				TempOutlineArray[i].position = new Vector3(StackPositions[i-1], -10, ZOffset);

			TempOutlineArray[i].localScale = CardSize * 1.1f;
			
			// The -10 height set above is replaced here, so every outline ends 0.003 below the
			// cards' resting height.
			TempOutlineArray[i].position = new Vector3(TempOutlineArray[i].position.x, YOffset-0.003f, TempOutlineArray[i].position.z);
		}

		for (int i = 0; i < 52; i++)
		{
			// Cards start 10 units below the table, out of view, until SetupGame(-2) places them
			// on the stock.
			CardArray[i] = (GameObject)Instantiate(Card, new Vector3(XOffset + DeckOffset, -10, ZOffset), Quaternion.identity);

			CardArray[i].transform.localScale = CardSize;

			// CardTextures must be ordered like the card indexes: four runs of 13, ace to king,
			// one run per suit.
			CardArray[i].renderer.material.SetTexture("_MainTex", CardTextures[i]);

			// Suit is i / 13 and number is i % 13 + 1; for example i = 27 gives suit 2, number 2.
			// DropCard treats suits 0–1 and 2–3 as the two colours.
			if (i < 13)
			{
				CardArray[i].GetComponent<CardAction>().Suit = 0;
				CardArray[i].GetComponent<CardAction>().Number = i + 1;
			}
			else if (i < 26)
			{
				CardArray[i].GetComponent<CardAction>().Suit = 1;
				CardArray[i].GetComponent<CardAction>().Number = i - 13 + 1;
			}
			else if (i < 39)
			{
				CardArray[i].GetComponent<CardAction>().Suit = 2;
				CardArray[i].GetComponent<CardAction>().Number = i - 26 + 1;
			}
			else if (i < 52)
			{
				CardArray[i].GetComponent<CardAction>().Suit = 3;
				CardArray[i].GetComponent<CardAction>().Number = i - 39 + 1;
			}
		}

		//Setup Variables
		StringCheck = new char[] {'q', 'w', 'e', 'r', 't', 'y', 'u', 'i', 'o', 'p', 'a', 's', 'd', 'f', 'g', 'h', 'j', 'k', 'l', 'z', 'x', 'c', 'v', 'b', 'n', 'm', 'Q', 'W', 'E', 'R', 'T', 'Y', 'U', 'I', 'O', 'P', 'A', 'S', 'D', 'F', 'G', 'H', 'J', 'K', 'L', 'Z', 'X', 'C', 'V', 'B', 'N', 'M', 
			'1','2','3','4','5','6','7','8','9','0'};

		// Copies username and email from PlayerPrefs into Saver once; the saved flag stops this
		// from running again.
		if (!Saver.GetBoolean("UpdatedToNewVersion"))
		{
			//Update from old to new version
			if (PlayerPrefs.GetString("Username") != string.Empty)
				Saver.Set("Username",PlayerPrefs.GetString("Username"));
			if (PlayerPrefs.GetString("Email") != string.Empty)
				Saver.Set("Email",PlayerPrefs.GetString("Email"));

			Saver.Set("UpdatedToNewVersion",true);

			Saver.Save();
		}

		//Saves
		if (Saver.Get("Username") == string.Empty)
			LoginUserText.text = "Username";
		else
			LoginUserText.text = Saver.Get("Username");
		if (Saver.Get("Email") == string.Empty)
		{
			LoginEmailText.text = "Email";
			LoginEmailTextSmall.text = "(WE WILL NEVER SHARE YOUR EMAIL!)";
		}
		else
		{
			LoginEmailText.text = Saver.Get("Email");
			LoginEmailTextSmall.text = string.Empty;
		}

		// Both checks fill the small hint texts; the login button is only shown as active when
		// both hints come out empty.
		VerifyUsername(LoginUserText.text);
		VerifyEmail(LoginEmailText.text);

		if (LoginUserTextSmall.text == string.Empty && LoginEmailTextSmall.text == string.Empty)
			LoginButton.color = NormBoxColor;
		else
			LoginButton.color = DownColor;

		KeyboardJustLeft = true;
		
		if (Saver.GetBoolean("MuteAmbientSound"))
			AmbientSound.enabled = false;
		else
			AmbientSound.enabled = true;
	
		//Game Menu is the default state
		StartCoroutine(Menu.LoadGame(0));
	}

	public IEnumerator ResolutionChanged()
	{
		// Waits one frame before reading the texture and setting the Loading scale.
		yield return null;

		if (!SystemInfo.supportsGyroscope)
		{
			Loading.gameObject.renderer.sharedMaterial.mainTexture = (Texture)Resources.Load("Loading" + Settings.Suffix);
			Loading.localScale = new Vector3(Loading.gameObject.renderer.material.mainTexture.width, Loading.gameObject.renderer.material.mainTexture.height, 1);
		}
	}

	void Update() 
	{
		// Menu.CheckButtons runs first each frame, before this frame's camera and touch handling.
		Menu.CheckButtons();

		// The phase advances every frame in every mode; in menu mode without gyro it is advanced a
		// second time below, so the sway runs twice as fast there.
		CycleValueX += 0.38f * Time.deltaTime;
		CycleValueY += 0.38f * Time.deltaTime;

		if (Menus.GameMode != 0)
		{
			if (Gyro.UseGyro)
			{
				GetComponent<Gyro>().UpdateGyro();
				// In the menu the gyro's pitch is kept and yaw and roll are zeroed.
				if (Menus.GameMode == -1)
					transform.rotation = Quaternion.Euler(new Vector3(transform.eulerAngles.x,0,0));
				else if (Menus.GameMode == -2 && !LookingUp)
				{
					// In the game, yaw and roll are dropped and the SetTilt correction is added to
					// the gyro's pitch.
					transform.rotation = Quaternion.Euler(new Vector3(transform.eulerAngles.x,0,0));
					transform.Rotate(new Vector3(Tilt,0,0));

					// The camera's x is below 10 only at the table (the menu spot is at x 23.93);
					// the eye button shows while pitch is under 64 degrees.
					if (transform.position.x < 10 && transform.eulerAngles.x < 64)
						ButtonsEyeFadeIn();
					else
						ButtonsEyeFadeOut();
				}
			}
			else
			{
				if (Menus.GameMode == -1)
				{
					if (Menus.Touches.Length > 0 || Menus.WindowsExternalInput)
					{
						// Pointer offset from screen centre converted to inches through
						// Settings.DPI and eased in, so the menu view drifts toward the pointer.
						XUsable = Mathf.Lerp(XUsable,(Input.mousePosition.x - Screen.width/2) / Settings.DPI,Time.deltaTime * 4);
						YUsable = Mathf.Lerp(YUsable,(Input.mousePosition.y - Screen.height/2) / Settings.DPI,Time.deltaTime * 4);
					}
					
					CycleValueX += 0.38f * Time.deltaTime;
					CycleValueY += 0.38f * Time.deltaTime;
					
					// Worked example: with offsets 0, a phase of 0 and a centred pointer, pitch is
					// 0 + 0 + 3 = 3 and yaw is 0 + 2.5 + 5 = 7.5 degrees.
					transform.eulerAngles = new Vector3(CameraOffsetX + Mathf.Sin(CycleValueX) * 2.5f + 3 + YUsable * -3, CameraOffsetY + Mathf.Cos(CycleValueY) * 2.5f + 5 + XUsable * 3, 0);
				}
				else
				{
					if (!LookingUp)
					{
						// Eased toward Longest at rate 1 so the camera tilts slowly as columns
						// grow or shrink.
						LongestUsable = Mathf.Lerp(LongestUsable,Longest,Time.deltaTime * 1);

						if (Menus.Touches.Length > 0 || Menus.WindowsExternalInput)
						{
							XUsable = Mathf.Lerp(XUsable,(Input.mousePosition.x - Screen.width/2) / Settings.DPI,Time.deltaTime * 20);
							YUsable = Mathf.Lerp(YUsable,(Input.mousePosition.y - Screen.height/2) / Settings.DPI,Time.deltaTime * 20);
						}
						
						// The target rotation is built on the transform, read back, and the
						// current rotation is restored, so the camera only lerps a part of the way
						// each frame.
						Quaternion CurrentRotation = transform.rotation;
						
						// Pitch drops as the piles' middle z moves away: with CameraOffsetX 90 and
						// LongestUsable -3.13, pitch is 90 + 2.34 - 12 = 80.34 before pointer
						// offset.
						transform.eulerAngles = new Vector3(CameraOffsetX + YUsable * -3 - (LongestUsable+3) * 18 - 12, CameraOffsetY, 0);
						transform.Rotate(new Vector3(0,XUsable * 2,XUsable * -3));
						
						Quaternion TargetRotation = transform.rotation;
						
						transform.rotation = CurrentRotation;
						
						transform.rotation = Quaternion.Lerp(transform.rotation, TargetRotation, Time.deltaTime * 3);


						// Outside gyro mode the eye button appears when the pointer is within 50
						// scaled pixels of the top edge.
						if (transform.position.x < 10 && Input.mousePosition.y > Screen.height - 50 * Settings.Scale)
							ButtonsEyeFadeIn();
						else
							ButtonsEyeFadeOut();
					}
					else
					{
						// Free look while looking up: the pointer offset in inches turns to yaw
						// ×60, pitch ×-40 and roll ×-5 degrees.
						XUsable = Mathf.Lerp(XUsable,(Input.mousePosition.x - Screen.width/2) / Settings.DPI,Time.deltaTime * 20);
						YUsable = Mathf.Lerp(YUsable,(Input.mousePosition.y - Screen.height/2) / Settings.DPI,Time.deltaTime * 20);

						transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(new Vector3(-YUsable * 40,XUsable * 60,-XUsable * 5)), Time.deltaTime * 3);
					}
				}
			}
		}

		//Touches
		if (Menus.GameMode == -2)
		{
			//Track and calculate touches
			TouchCount = Menus.Touches.Length;
			print(Input.touchCount);

			// A touch that begins drops any held card and snaps all running animations to their
			// ends before new input is handled; only the first touch in the list sets
			// TouchPosition.
			bool AtLeastOneBegan = false;
			bool HaveChosenATouchPosition = false;
			foreach (CustomTouch TheTouch in Menus.Touches)
			{
				if (Menu.Began(TheTouch))
				{
					DropCard();
					FinishAnimation();

					TouchBegan = true;
					AtLeastOneBegan = true;
				}
				
				if (!HaveChosenATouchPosition)
				{
					TouchPosition = TheTouch.position;
					HaveChosenATouchPosition = true;
				}
				HaveChosenATouchPosition = true;
			}

			//Was there one touch just now?
			if (!AtLeastOneBegan)
			{
				TouchBegan = false;
			}
			
			// The block below runs only on frames where a touch began, not while a finger stays
			// down.
			if (TouchCount > 0 && TouchBegan == true)
			{
				// Restarting with an empty string makes TouchedDeck skip its waits, and since
				// DeckCounter is kept it only draws the cards still owed.
				if (DeckCounter > 0)
				{
					StopCoroutine("TouchedDeck");
					StartCoroutine("TouchedDeck",string.Empty);
				}
				
				RaycastHit hit = new RaycastHit();
				Ray ray = camera.ScreenPointToRay(TouchPosition);
				// Cards are tested first; the ground is tested only when no card collider is hit
				// within 300 units.
				if (Physics.Raycast(ray, out hit, 300, CardMask))
				{
					HeldCardInfo = GetPile(hit.collider.gameObject,false);

					// Piles 1–11 (tableau and foundations) can be picked from; the waste is
					// handled below and the stock only draws.
					if (HeldCardInfo[3] > 0 && HeldCardInfo[3] < 12)
					{
						// A face-up card is grabbed along with every card above it, as counted in
						// HeldCardInfo[4].
						if (HeldCardInfo[2] == 1)
						{
							HoldingCard = true;
							
							CreateMovingCardArray();
						}
						else
						{
							// A face-down card was touched, so the pile is scanned from the
							// bottom: a face-down top card is flipped in place for 5 points,
							// otherwise the first face-up card found is grabbed with all above it,
							// and i = 100 ends the loop.
							for (int i = 0; i < Piles[HeldCardInfo[3]].Count; i++)
							{
								GameObject TheCard = Piles[HeldCardInfo[3]][i];
								
								if (i == Piles[HeldCardInfo[3]].Count - 1)
								{
									// Face-up means z rotation exactly 0; AnimateCard turns a
									// card's z toward 0, so animating it to its own position flips
									// it.
									if (TheCard.transform.eulerAngles.z != 0)
									{
										SetupAnimation(TheCard.transform,TheCard.transform.position);
										StartCoroutine(UpdateScore(5));
										continue;
									}
								}
								
								if (TheCard.transform.eulerAngles.z == 0)
								{
									HeldCardInfo = GetPile(TheCard,false);
									CreateMovingCardArray();
									i = 100;
									HoldingCard = true;
								}
							}
						}
					}
					else if (HeldCardInfo[3] == 12)//Top right pile
					{
						// Only the waste's top card is lifted, whichever waste card was hit;
						// GetPile reports 0 cards above for the waste, so one card is dragged.
						HoldingCard = true;
						
						GameObject TheCard = Piles[12][Piles[12].Count - 1];
						
						HeldCard[0] = TheCard.transform;
						HeldCardInitialPositions[0] = HeldCard[0].position;
						
						foreach (Transform child in TheCard.transform)
						{
							Renderer TheShadow = child.gameObject.renderer;

							TheShadow.enabled = true;
							Color NewColor = TheShadow.sharedMaterial.color;
							NewColor.a = 1.0f;
							TheShadow.sharedMaterial.color = NewColor;
						}
					}

					// Touching the stock starts a draw with short pauses between cards.
					if (HeldCardInfo[3] == 0)
					{
						StopCoroutine("TouchedDeck");
						StartCoroutine("TouchedDeck","false");
					}

					PlaySound(0);
				}
				else if (Physics.Raycast(ray, out hit, 300, GroundMask))
				{
					// With the stock empty, a tap inside the stock's rectangle on the table moves
					// every waste card back, face down, for -5 points.
					if (Piles[0].Count == 0)
					{
						if (hit.point.x > XOffset + DeckOffset - CardSize.x/2 && hit.point.x < XOffset + DeckOffset + CardSize.x/2 && 
						    hit.point.z > ZOffset - CardSize.z/2 && hit.point.z < ZOffset + CardSize.z/2)
						{
							int TotalCards = Piles[12].Count;

							PlaySound(0);

							// This stops every coroutine on this component, including card
							// animations and score counters, before the -5 update starts.
							StopAllCoroutines();
							StartCoroutine(UpdateScore(-5));

							for (int i = 0; i < TotalCards; i++)
							{
								GameObject TheCard = Piles[12][Piles[12].Count - 1];

								Piles[0].Add(TheCard);
								Piles[12].RemoveAt(Piles[12].Count - 1);
								
								// Taking from the waste's top and appending to the stock reverses
								// the order again, so the stock deals in the same order as before.
								TheCard.transform.position = new Vector3(XOffset + DeckOffset, i/StackSpacing + YOffset, ZOffset);
								TheCard.transform.eulerAngles = new Vector3(CardTilt,0,179.9f);
							}
						}
					}
				}
			}

			// Dragging: the first ground hit becomes StartPos, and each held card moves by the
			// pointer's ground delta from its start point.
			if (TouchCount > 0 && HoldingCard == true)
			{
				RaycastHit hit = new RaycastHit();
				Ray ray = camera.ScreenPointToRay(TouchPosition);
				if (Physics.Raycast(ray, out hit, 300, GroundMask))
				{
					if (!GetStart)
					{
						StartPos = new Vector2(hit.point.x,hit.point.z);
						GetStart = true;
					}
					// Every card is placed from HeldCardInitialPositions[0], raised by LiftHeight,
					// with card k stepped k/9 along z, so the run is re-fanned under the finger.
					for (int i = 0; i < HeldCardInfo[4] + 1; i++)
					{
						Vector2 DifCoord = new Vector2(StartPos.x - hit.point.x,StartPos.y - hit.point.z);
						HeldCard[i].position = new Vector3(HeldCardInitialPositions[0].x - DifCoord.x,LiftHeight + HeldCardInitialPositions[0].y,HeldCardInitialPositions[0].z - DifCoord.y - 1/PileVerticalSpacing*i);
					}
				}
			}

			// Lifting all fingers releases the card; DropCard returns at once when nothing is
			// held.
			if (TouchCount == 0)
				DropCard();
		}
	}

	/// <summary>
	/// Alpha rises 1 per second and is capped at 0.25.
	/// </summary>
	public void ButtonsEyeFadeIn()
	{
		ButtonsEye.gameObject.SetActive(true);

		float EyeAlpha = Mathf.Clamp(ButtonsEye.color.a + Time.deltaTime * 1,0,0.25f);
		Color EyeColor = ButtonsEye.color;
		EyeColor.a = EyeAlpha;
		ButtonsEye.color = EyeColor;

	}
	/// <summary>
	/// Alpha falls 1 per second; the button object is deactivated once alpha reaches 0.
	/// </summary>
	public void ButtonsEyeFadeOut()
	{
		float EyeAlpha = Mathf.Clamp(ButtonsEye.color.a - Time.deltaTime * 1,0,0.25f);
		Color EyeColor = ButtonsEye.color;
		EyeColor.a = EyeAlpha;
		ButtonsEye.color = EyeColor;
		
		if (ButtonsEye.color.a == 0)
			ButtonsEye.gameObject.SetActive(false);
	}

	public void DropCard()
	{
		if (!HoldingCard) return;

		GetStart = false;
		HoldingCard = false;

		// Only the pile index is read from where HeldCard[0] was dropped; the suit, number and
		// face of the target's top card are filled in below.
		TargetCardInfo = GetPile(HeldCard[0].gameObject,true);
		
		GameObject TheTarget = null;

		// For an empty target, TargetCardInfo[2] stays 0, so the tableau branch goes to the
		// empty-column rule below.
		if (Piles[TargetCardInfo[3]].Count != 0)
		{
			TheTarget = Piles[TargetCardInfo[3]][Piles[TargetCardInfo[3]].Count-1];
			TargetCardInfo[0] = TheTarget.GetComponent<CardAction>().Suit;
			TargetCardInfo[1] = TheTarget.GetComponent<CardAction>().Number;
			
			if (TheTarget.transform.eulerAngles.z == 0)
				TargetCardInfo[2] = 1;
			else
				TargetCardInfo[2] = 0;
		}

		// Tableau target (1–7): alternate colour and one rank lower, or a king (or any card if
		// KingsOnlyOnLinePile is false) on an empty column.
		if (TargetCardInfo[3] > 0 && TargetCardInfo[3] < 8)
		{
			if (TargetCardInfo[2] == 1)
			{
				// Colour test: suits 0–1 form one group and 2–3 the other; a card must land on the
				// other group.
				if ((TargetCardInfo[0] < 2 && HeldCardInfo[0] > 1) || (TargetCardInfo[0] > 1 && HeldCardInfo[0] < 2))
				{
					// Worked example: a held 6 (number 6) fits only on a target 7 (number 7),
					// since 6 == 7 - 1.
					if (HeldCardInfo[1] == TargetCardInfo[1] - 1)
					{
						MovedCards();
						
						for (int i = 0; i < HeldCardInfo[4] + 1; i++)
						{
							// Card k of the run lands (k+1)/9 below the target's z, just after the
							// target card in the column.
							AnimationTargetPosition = TheTarget.transform.position - new Vector3(0,0,1/PileVerticalSpacing*(i+1));

							SetupAnimation(HeldCard[i],AnimationTargetPosition);
						}
					}
					else
						ResetStack();
				}
				else
					ResetStack();
			}
			else if (Piles[TargetCardInfo[3]].Count == 0 && (!KingsOnlyOnLinePile || HeldCardInfo[1] == 13))
			{
				// The run starts at the empty column's x, at its base z, stepping 1/9 per card.
				for (int i = 0; i < HeldCardInfo[4] + 1; i++)
				{
					AnimationTargetPosition = new Vector3(StackPositions[TargetCardInfo[3]], YOffset, ZOffset + LinePilesOffset - i/PileVerticalSpacing);

					SetupAnimation(HeldCard[i],AnimationTargetPosition);
				}
				
				MovedCards();
			}
			else
				ResetStack();
			
			PlaySound(1);
		}
		else if (TargetCardInfo[3] > 7 && TargetCardInfo[3] < 12)
		{
			// Foundation target (8–11): same suit, one rank higher, and a single card only
			// (nothing above it).
			if (HeldCardInfo[0] == TargetCardInfo[0] && HeldCardInfo[1] == TargetCardInfo[1] + 1 && HeldCardInfo[4] == 0)
			{
				MovedCards();
				
				AnimationTargetPosition = new Vector3(StackPositions[TargetCardInfo[3]], YOffset + Piles[TargetCardInfo[3]].Count/StackSpacing, ZOffset);

				SetupAnimation(HeldCard[0],AnimationTargetPosition);
			}
			else if (Piles[TargetCardInfo[3]].Count == 0 && HeldCardInfo[1] == 1 && HeldCardInfo[4] == 0)
			{
				// An empty foundation takes only an ace (number 1), again as a single card.
				AnimationTargetPosition = new Vector3(StackPositions[TargetCardInfo[3]], YOffset + Piles[TargetCardInfo[3]].Count/StackSpacing, ZOffset);
				SetupAnimation(HeldCard[0],AnimationTargetPosition);
				MovedCards();
			}
			else
				ResetStack();

			PlaySound(0);
		}
		else
		{
			// A drop on the stock, the waste or off the piles sends the cards back.
			ResetStack();

			PlaySound(0);
		}
	}

	/// <summary>
	/// Worked example: for a run of 3 (HeldCardInfo[4] = 2) in a pile of 5, i = 0 takes pile[4]
	/// into HeldCard[2], and i = 2 takes pile[2] into HeldCard[0].
	/// </summary>
	public void CreateMovingCardArray()
	{
		for (int i = 0; i < HeldCardInfo[4] + 1; i++)
		{
			GameObject TheCard = Piles[HeldCardInfo[3]][Piles[HeldCardInfo[3]].Count - i - 1];
			
			foreach (Transform child in TheCard.transform)
			{
				Renderer TheShadow = child.gameObject.renderer;
				
				TheShadow.enabled = true;
				Color NewColor = TheShadow.sharedMaterial.color;
				NewColor.a = 1.0f;
				TheShadow.sharedMaterial.color = NewColor;
			}
			
			// Shadows are switched on at full alpha first so the lifted run casts them while
			// dragged.
			HeldCard[HeldCardInfo[4] - i] = TheCard.transform;
			
			HeldCardInitialPositions[HeldCardInfo[4] - i] = HeldCard[HeldCardInfo[4] - i].position;
		}
	}
	
	public void MovedCards()
	{
		int InitialPile = HeldCardInfo[3];
		int TargetPile = TargetCardInfo[3];
		
		// Scores: waste to tableau +5, waste to foundation +10, tableau to foundation +10,
		// foundation to tableau -15; other moves score nothing.
		if (InitialPile == 12)
		{
			if (TargetPile > 0 && TargetPile < 8)
				StartCoroutine(UpdateScore(5));
			else if (TargetPile > 7 && TargetPile < 12)
				StartCoroutine(UpdateScore(10));
		}
		else if (InitialPile > 0 && InitialPile < 8 && TargetPile > 7 && TargetPile < 12)
			StartCoroutine(UpdateScore(10));
		else if (InitialPile > 7 && InitialPile < 12 && TargetPile > 0 && TargetPile < 8)
			StartCoroutine(UpdateScore(-15));

		// HeldCard[0] is the deepest card, so appending in index order keeps the run's order, and
		// each pass removes one card from the source's end.
		for (int i = 0; i < HeldCardInfo[4] + 1; i++)
		{
			Piles[TargetCardInfo[3]].Add(HeldCard[i].gameObject);

			if (Piles[HeldCardInfo[3]].Count != 0)
				Piles[HeldCardInfo[3]].RemoveAt(Piles[HeldCardInfo[3]].Count - 1);
		}
		
		// With stock and waste both empty, every card left is on the table, so reshuffle gives way
		// to a blinking autocomplete button.
		if (Piles[0].Count == 0 && Piles[12].Count == 0 && !FlashAutoComplete)
		{
			ButtonsReshuffle.gameObject.SetActive(false);
			ButtonsAutocomplete.gameObject.SetActive(true);
			FlashAutoComplete = true;
			InvokeRepeating("Autocomplete",0.5f,0.5f);
		}
		
		// All four foundations at 13 cards means all 52 are placed, which ends the game as a win.
		if (Piles[8].Count == 13 && Piles[9].Count == 13 && Piles[10].Count == 13 && Piles[11].Count == 13)
		{
			GameOver(true);
		}

		LongestPile();
	}

	public IEnumerator UpdateScore(int Points)
	{
		MainScore += Points;

		if (Points == 5)
			AudioSource.PlayClipAtPoint(TurnCard,Vector3.zero,0.5f);
		else if (Points == 10)
			AudioSource.PlayClipAtPoint(WinPile,Vector3.zero,0.7f);
			
		// The score never goes below 0.
		if (MainScore < 0)
			MainScore = 0;
			
		// Several copies can run at once; each moves the shown value one step per frame toward the
		// current MainScore and stops when they are equal.
		while (TargetScore != MainScore)
		{
			if (TargetScore < MainScore)
				TargetScore++;
			else
				TargetScore--;
			
			TableScore.text = TargetScore.ToString();
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Animates every held card back to the spot recorded when it was picked up.
	/// </summary>
	public void ResetStack()
	{
		for (int i = 0; i < HeldCardInfo[4]+1; i++)
			SetupAnimation(HeldCard[i],HeldCardInitialPositions[i]);
	}
	
	//Moving camera

	public IEnumerator MoveToPosition(string NewLocation)
	{
		// "Game" and "Menu" pick a position and base pitch and yaw, and Gyro.TiltOffset is set to
		// 0 or 24. Any other string keeps the zero target, so the camera heads for the origin.
		Vector2 TargetAngle = new Vector2(0,0);
		Vector3 NewPosition = new Vector3(0,0,0);

		if (NewLocation == "Game")
		{
			GetComponent<Gyro>().TiltOffset = 0;

			IsMenu = false;

			if (Gyro.UseGyro)
			{
				NewPosition = new Vector3(0,3.37f,-3.6f);
				TargetAngle = new Vector2(0,0);
			}
			else
			{
				NewPosition = new Vector3(0,3.57f,-3.54f);
				TargetAngle = new Vector2(90,0);
			}
		}
		else if (NewLocation == "Menu")
		{
			GetComponent<Gyro>().TiltOffset = 24;

			IsMenu = true;

			if (Gyro.UseGyro)
			{
				NewPosition = new Vector3(23.93f,2.61f,6.08f);
				TargetAngle = new Vector2(-24,0);
			}
			else
			{
				NewPosition = new Vector3(23.93f,2.61f,6.08f);
				TargetAngle = new Vector2(0,0);
			}
		}

		// The loop ends when position is within 0.01 and pitch offset within 0.01; the yaw offset
		// is lerped but not waited for.
		while ((transform.position - NewPosition).magnitude > 0.01f || Mathf.Abs(TargetAngle.x - CameraOffsetX) > 0.01f)
		{
			transform.position = Vector3.Lerp(transform.position, NewPosition, Time.deltaTime * 4);
			CameraOffsetX = Mathf.LerpAngle(CameraOffsetX, TargetAngle.x, Time.deltaTime * 4);
			CameraOffsetY = Mathf.LerpAngle(CameraOffsetY, TargetAngle.y, Time.deltaTime * 4);
			yield return null;
		}
	}

	public IEnumerator ShowViewingAngle()
	{
		ViewingAngleMenu.SetActive(true);

		// Waits for any touch still held to lift first, so the tap that opened this screen does
		// not also close it.
		while (Menus.Touches.Length > 0)
			yield return null;
		
		// Then waits for a new touch or for the menu to be hidden elsewhere before measuring the
		// tilt.
		while (Menus.Touches.Length == 0 && ViewingAngleMenu.activeInHierarchy)
			yield return null;

		SetTilt();

		ViewingAngleMenu.SetActive(false);
		ButtonsMenu.SetActive(true);
	}

	public void ShowSettings()
	{
		SettingsMenu.SetActive(true);

		// Without a gyroscope the gyro row and both of its states are hidden.
		if (SystemInfo.supportsGyroscope)
		{
			if (Gyro.UseGyro)
			{
				SettingsUseGyroNo.gameObject.SetActive(false);
				SettingsUseGyroYes.gameObject.SetActive(true);
			}
			else
			{
				SettingsUseGyroNo.gameObject.SetActive(true);
				SettingsUseGyroYes.gameObject.SetActive(false);
			}
		}
		else
		{
			SettingsUseGyro.gameObject.SetActive(false);

			SettingsUseGyroNo.gameObject.SetActive(false);
			SettingsUseGyroYes.gameObject.SetActive(false);
		}

		if (Saver.GetBoolean("Draw1"))
		{
			SettingsDraw1.gameObject.SetActive(true);
			SettingsDraw3.gameObject.SetActive(false);
		}
		else
		{
			SettingsDraw1.gameObject.SetActive(false);
			SettingsDraw3.gameObject.SetActive(true);
		}

		if (Saver.GetBoolean("MuteAmbientSound"))
		{
			SettingsAmbientSoundNo.gameObject.SetActive(true);
			SettingsAmbientSoundYes.gameObject.SetActive(false);
		}
		else
		{
			SettingsAmbientSoundNo.gameObject.SetActive(false);
			SettingsAmbientSoundYes.gameObject.SetActive(true);
		}
	}
	
	public void SetTilt()
	{
		float ExistingCorrection = GetComponent<Gyro>().TiltOffset;
		GetComponent<Gyro>().TiltOffset = 0;
		Quaternion ExistingRotation = transform.rotation;
		
		GetComponent<Gyro>().UpdateGyro();
		
		// Reads the raw gyro pitch with TiltOffset cleared; Tilt is what brings it to 80 degrees.
		// For a raw pitch of 50, Tilt is 30. Rotation and offset are restored after.
		Tilt = 80 - transform.eulerAngles.x;
		
		transform.rotation = ExistingRotation;
		
		GetComponent<Gyro>().TiltOffset = ExistingCorrection;
	}

	public void LongestPile()
	{
		float MaxZ = -999.0f;
		float MinZ = 999.0f;
		
		for (int i = 0; i < CardArray.Length; i++)
		{
			if (CardArray[i].transform.position.z < MinZ)
				MinZ = CardArray[i].transform.position.z;
			if (CardArray[i].transform.position.z > MaxZ)
				MaxZ = CardArray[i].transform.position.z;
		}

		// Middle of the nearest and farthest card z over all 52 cards; for z from -4.5 to -2.71
		// this gives about -3.6.
		Longest = (MaxZ + MinZ) / 2;
	}

	public IEnumerator TouchedDeck(string GoInstantly)
	{
		int DrawNumber = 3;

		if (Saver.GetBoolean("Draw1"))
			DrawNumber = 1;

		// Draws 3 cards, or 1 when Draw1 is set; it counts from DeckCounter, so a restarted call
		// only draws the cards still owed.
		while (DeckCounter < DrawNumber)
		{
			// An empty stock ends the draw early and resets the counter.
			if (Piles[0].Count == 0)
			{
				DeckCounter = 0;
				yield break;
			}
			
			GameObject TheCard = Piles[0][Piles[0].Count - 1];
			
			Piles[12].Add(TheCard);
			Piles[0].RemoveAt(Piles[0].Count - 1);
			
			foreach (Transform child in TheCard.transform)
			{
				Renderer TheShadow = child.gameObject.renderer;
				
				TheShadow.enabled = true;
				Color NewColor = TheShadow.sharedMaterial.color;
				NewColor.a = 1.0f;
				TheShadow.sharedMaterial.color = NewColor;
			}
			
			// The card moves to the waste x at a height set by the waste's new count; it starts
			// face down, so AnimateCard flips it on the way.
			SetupAnimation(TheCard.transform,new Vector3(XOffset,YOffset + Piles[12].Count/StackSpacing,TheCard.transform.position.z));
			
			DeckCounter++;
			
			// Only "false" waits 0.12 s between cards; any other string draws the rest in the same
			// frame.
			if (GoInstantly == "false")
				yield return new WaitForSeconds(0.12f);
			
			if (DeckCounter > 0)
				PlaySound(0);
		}
		
		DeckCounter = 0;
	}

	public void SetupAnimation(Transform TheCard, Vector3 TargetPosition)
	{
		AnimatingCardsObjects.Add(TheCard.gameObject);
		AnimatingCardsPositions.Add(TargetPosition);

		// Started by name with its list index, so FinishAnimation can stop every running card
		// animation with one StopCoroutine by name.
		StartCoroutine("AnimateCard",AnimatingCardsObjects.Count - 1);
	}

	public IEnumerator AnimateCard(int TheIndex)
	{
		Renderer TheShadowRenderer = null;
		Material TheShadowMaterial = null;

		GameObject TheCardObject = AnimatingCardsObjects[TheIndex];
		Transform TheCard = TheCardObject.transform;
		Vector3 TargetPosition = AnimatingCardsPositions[TheIndex];
		
		foreach (Transform child in TheCard)
		{
			TheShadowRenderer = child.gameObject.renderer;
			TheShadowMaterial = TheShadowRenderer.sharedMaterial;
		}
		
		float InitialAngle = TheCard.transform.eulerAngles.z;
		float CurrentAngle = InitialAngle;
		
		float HeightOffset = 0;
		
		int Counter = 0;
		
		// Runs until the card is within 0.001 of its target and its z rotation is at 0.
		while ((TheCard.position - TargetPosition).magnitude > 0.001f || TheCard.eulerAngles.z > 0.001f)
		{
			// The puff is spawned on the second frame, at the destination rather than the card.
			if (Counter == 1)
				ShootParticle(TargetPosition);

			if (CurrentAngle > 0.01f)
			{
				// The card turns 1000 degrees per second and lifts by sin(angle)/2, so a flip from
				// about 180 peaks 0.5 up at 90 degrees and lands at 0.
				CurrentAngle -= (1000) * Time.deltaTime;
				HeightOffset = Mathf.Clamp((Mathf.Sin(Mathf.Deg2Rad*CurrentAngle)/2),0,100);
			}
			else
			{
				CurrentAngle  = 0;
				HeightOffset = 0;
			}

			TheCard.eulerAngles = new Vector3(CardTilt,0,CurrentAngle);
			TheCard.position = Vector3.Lerp(TheCard.transform.position, TargetPosition + new Vector3(0,HeightOffset,0), Time.deltaTime * 10);
			
			// The shadow fades as the card nears its target (fully visible beyond 1/15 unit away)
			// and dims further while the card is still turned.
			float ShadowAlpha = Mathf.Clamp((TheCard.position - TargetPosition).magnitude * 15,0,1) - TheCard.eulerAngles.z / 90;
			
			Color NewColor = TheShadowMaterial.color;
			NewColor.a = ShadowAlpha;
			TheShadowMaterial.color = NewColor;
			
			Counter++;
			
			yield return null;
		}
		
		foreach (Transform child in TheCard)
		{
			TheShadowRenderer.enabled = false;
		}
	}

	/// <summary>
	/// Every listed card is placed at its target face up with its shadows off, then both lists are
	/// cleared so no index refers to an old entry.
	/// </summary>
	public void FinishAnimation()
	{
		StopCoroutine("AnimateCard");

		for (int i = 0; i < AnimatingCardsObjects.Count; i++)
		{
			GameObject TheCard = AnimatingCardsObjects[i];
			
			TheCard.transform.position = AnimatingCardsPositions[i];
			TheCard.transform.eulerAngles = new Vector3(CardTilt,0,0);

			foreach (Transform child in TheCard.transform)
				child.gameObject.renderer.enabled = false;
		}

		AnimatingCardsObjects.Clear();
		AnimatingCardsPositions.Clear();
	}

	//Setup Game
	public IEnumerator SetupGame(int Mode)
	{
		// Runs for all modes: menus reset, ambient audio fades, and the autocomplete button is
		// shown again.
		Menu.RestartMenus();
		StartCoroutine(Menu.FadeAudio(AmbientSound,0.771f,1.0f));
		ButtonsAutocomplete.enabled = true;

		// Mode 0 (title): the camera orbits a point above the table forever, until this coroutine
		// is stopped.
		if (Mode == 0)
		{
			TitleMenu.SetActive(true);

			StartCoroutine(ResolutionChanged());
			
			while (true)
			{
				transform.position = new Vector3(-Mathf.Sin(CycleValueX) * 10, 12 ,0 + Mathf.Sin(CycleValueY) * 15);
				transform.LookAt(new Vector3(0,10+Mathf.Sin(CycleValueX) * 2 ,0));
				
				yield return null;
			}
		}

		// Mode -1 (menu): the camera heads to the menu spot, and its current angles become the
		// base offsets so it starts turning from where it is.
		if (Mode == -1)
		{
			TitleMenu.SetActive(false);
			
			StartCoroutine("MoveToPosition","Menu");
			CameraOffsetX = transform.eulerAngles.x;
			CameraOffsetY = transform.eulerAngles.y;

			// Only the first visit to the menu waits half a second and then measures the tilt.
			if (FirstThrough)
			{
				yield return new WaitForSeconds(0.5f);
				SetTilt();
				
				FirstThrough = false;
			}

			yield return new WaitForSeconds(0.35f);

			StartCoroutine(GetComponent<Gyro>().ReorientGyro());

			while (true)
			{
				// The touched menu sign is found by the name of the collider hit; playing without
				// a saved username opens login first.
				foreach (CustomTouch TheTouch in Menus.Touches)
				{
					if (Menu.Began(TheTouch))
					{
						RaycastHit hit = new RaycastHit();
						Ray ray = camera.ScreenPointToRay(TheTouch.position);
						if (Physics.Raycast(ray, out hit, 300))
						{
							Menus.EffectsSource.PlayOneShot(Menu.TapSound);

							if (hit.collider.gameObject.name == "SignPlay")
							{
								if (MainUsername == string.Empty)
									ShowLogin();
								else
									StartCoroutine(Menu.LoadGame(-2));
							}
							else if (hit.collider.gameObject.name == "SignHighScores")
								ShowHighScores();
							else if (hit.collider.gameObject.name == "SignMore")
								Menu.Show("More");
							else if (hit.collider.gameObject.name == "SignSettings")
								ShowSettings();
							else if (hit.collider.gameObject.name == "SignHelp")
								Application.OpenURL("http://games.example/solitaire-zen/rules/");
						}
					}
				}
				
				yield return null;
			}
		}

		// Mode -2: a new deal.
		if (Mode == -2)
		{
			if (Gyro.UseGyro && !Saver.GetBoolean("SeenFirstTimeMessage"))
			{
				Saver.Set("SeenFirstTimeMessage",true);
				Saver.Save();
				FirstTimeMenu.SetActive(true);
			}
			
			ButtonsMenu.SetActive(true);

			StartCoroutine("MoveToPosition","Game");
			// Random.Range with ints leaves out the upper bound, so index 0–4 is chosen and
			// ShuffleSounds needs at least 5 clips.
			AudioSource.PlayClipAtPoint(ShuffleSounds[Random.Range(0,5)],Vector3.zero);

			ButtonsReshuffle.gameObject.SetActive(true);
			ButtonsAutocomplete.gameObject.SetActive(false);
			FlashAutoComplete = false;
			CancelInvoke("Autocomplete");

			// The level and crest are set from the current XP before play starts.
			GetLevel();

			StartTime = (int)Time.time;

			MainScore = 0;
			TargetScore = 0;
			TableScore.text = "0";
			ScoreAtLastEmission = 0;
			
			//Clear piles
			AnimatingCardsObjects.Clear();
			AnimatingCardsPositions.Clear();
			
			// Every pile list is emptied before the 52 cards are put back onto the stock in index
			// order.
			for (int i = 0; i < Piles.Length; i++)
				Piles[i].Clear();
			
			//Move all cards to main pile in reverse order
			for (int i = 0; i < 52; i++)
			{
				CardArray[i].transform.position = new Vector3(XOffset + DeckOffset,YOffset,ZOffset);
				
				CardArray[i].transform.eulerAngles = new Vector3(CardTilt,0,179.9f);
				
				PileMain.Add(CardArray[i]);
			}
			
			//Shuffle the main pile down to a minimum of 0
			for (int i = 0; i < PileMain.Count; i++)
			{
				// Fisher–Yates shuffle: slot i swaps with a random slot from i to the end, and
				// each card gets height i/520 in its new place.
				GameObject TheTarget = PileMain[i];
				
				int RandomInt = Random.Range(i,PileMain.Count);
				
				PileMain[i] = PileMain[RandomInt];
				PileMain[RandomInt] = TheTarget;
				
				PileMain[i].transform.position = new Vector3(PileMain[i].transform.position.x,i/StackSpacing + YOffset,PileMain[i].transform.position.z);
			}
			
			//Distribute cards to their proper positions
			for (int i = 0; i < 7; i++)
			{
				// Column i (0–6) gets i+1 cards from the stock's top: 1+2+…+7 = 28 dealt, 24 left
				// in the stock.
				for (int j = 0; j < i + 1; j++)
				{
					GameObject TheCard = PileMain[PileMain.Count - 1];
					
					// Card j of a column is placed j/40.5 further along z from the stock's z,
					// offset by LinePilesOffset; the column x equals StackPositions[i+1].
					TheCard.transform.position = new Vector3(i/HorizontalSpacing+XOffset,YOffset,TheCard.transform.position.z-(j/VerticalSpacing)+LinePilesOffset);
					
					// Only the last card of each column is turned face up; the rest keep the 179.9
					// face-down turn.
					if (j == i)
						TheCard.transform.eulerAngles = new Vector3(CardTilt,0,0);
					
					PileMain.RemoveAt(PileMain.Count-1);
					Piles[i+1].Add(TheCard);
				}
			}
			
			// Called once per deal.
			CheckGameOverAd();
			
			// LongestUsable is set at once so the camera does not ease in from the last game's
			// value.
			LongestPile();
			LongestUsable = Longest;
		}
	}
	
	public void ShowHighScores()
	{
		HighScoresMenu.SetActive(true);
		
		// Paging restarts from an empty list, and the first page is requested by name so the exit
		// button can stop it.
		ScoresArray = new Array();
		StartingPoint = 0;
		ReachedScoreLimit = false;
		HighScoresScores.text = string.Empty;
		
		Loading.position = new Vector3(280 * Settings.Scale,-175 * Settings.Scale,1);
		StartCoroutine("GetRank");
	}
	
	public void UpdateVisibleScores(int IncrementStartingPoint)
	{
		int EntireArrayLength = ScoresArray.length;
		
		// Worked example: 200 items is 100 entries, so the start is clamped to floor(100/10)*10 =
		// 100. The integer half is taken before the float multiply.
		StartingPoint = (int)Mathf.Clamp(StartingPoint + IncrementStartingPoint,0,Mathf.Floor(EntireArrayLength/2 * 1.0f / ScoresToShowAtOnce) * ScoresToShowAtOnce);
		
		// A start past the loaded entries (100*2 > 199) fetches the next page unless a short page
		// has already been seen.
		if (StartingPoint * 2 > EntireArrayLength - 1 && !ReachedScoreLimit)
			StartCoroutine(GetRank());
		else
		{
			string NewText = null;
			
			// Ten entries from StartingPoint are shown, numbered from 1; scores are formatted with
			// group separators.
			for (int i = StartingPoint * 2; i < (StartingPoint + ScoresToShowAtOnce) * 2 && i < EntireArrayLength; i += 2)
			{
				NewText += i/2 + 1 + ". " + ScoresArray[i] + ".......";
				NewText += int.Parse((string)ScoresArray[i + 1]).ToString("n0") + " XP\n";
			}
			
			HighScoresScores.text = NewText;
		}
	}
	
	public IEnumerator GetRank()
	{
		CameraGUI.gameObject.SetActive(true);
		StartCoroutine("ConnectionTimer",Time.time);
		
		// ScoreList is how many entries are already loaded, so each request asks for the next
		// page.
		string url = "http://games.example/solitaire-zen/GetHighScores.php?Username=" + MainUsername + "&ScoreList=" + (ScoresArray.length / 2);
		
		WWW www = new WWW(url);
		
		print(url);
		
		yield return www;
		
		StopCoroutine("ConnectionTimer");
		CameraGUI.gameObject.SetActive(false);

		print(www.text);

		if (www.error == null)
		{
			// The reply is split on commas: the first two fields are the player's rank and XP, and
			// the rest are name, score pairs.
			Array AllData = (Array)www.text.Split(',');

			if (MainUsername != string.Empty)
				HighScoresScoreText.text = AllData[0] + " (" + AllData[1] + " XP)";
			else
				HighScoresScoreText.text = "OFFLINE (0XP)";
				
			AllData.RemoveAt(0);
			AllData.RemoveAt(0);
			
			ScoresArray = ScoresArray.Concat(AllData);
			// Fewer than 200 fields means fewer than 100 entries came back, so no more pages are
			// requested.
			if (AllData.length < 200)
				ReachedScoreLimit = true;
			
			UpdateVisibleScores(0);
		}
		else
			Menu.Popup("Couldn't connect to server","Please check your internet connection");
	}

	public void GetLevel()
	{
		int ExpNeeded = MainExperience;
		
		int Experience = 0;
		int ExperienceLast = 0;
		
		for (int i = 1; i <= MainMaxLevel; i++)
		{
			ExperienceLast = Experience;
			// Thresholds add up i + 1000*2^(i/4), with i/4 in integers: 1001, 2003, 3006, 5010 for
			// levels 1–4. With 2500 XP the level is 3, between 2003 and 3006.
			Experience += (int)Mathf.Floor(i + 1000 * Mathf.Pow(2,i/4));
			
			// The cap at MainMaxLevel holds any XP beyond the last threshold at level 40.
			if (ExpNeeded <= Experience || i >= MainMaxLevel)
			{
				MainLevel = i;
				MainXPPreviousLevel = ExperienceLast;
				MainXPNextLevel = Experience;
				
				// Crests is indexed by level minus 1, so it needs MainMaxLevel entries.
				TableCrest.sharedMaterial.mainTexture = Crests[MainLevel - 1];
				
				break;
			}
		}
	}
	
	public void ShowLogin()
	{
		LoginMenu.SetActive(true);
		
		// The Loading sprite is placed where it shows on the login screen.
		Loading.position = new Vector3(-188 * Settings.Scale,-94 * Settings.Scale,1);
	}

	public IEnumerator CreateEntry(string Username, string Email)
	{
		string EmailEscaped = WWW.EscapeURL(Email);
		
		CameraGUI.gameObject.SetActive(true);
		StartCoroutine("ConnectionTimer",Time.time);

		// The username and escaped email are upper-cased before sending, and the stored username
		// keeps that case.
		Username = Username.ToUpper();
		EmailEscaped = EmailEscaped.ToUpper();

		// TheYear is random from 1 to 7; TheDate is 2^TheYear × (name length − 3) × 2, so a
		// 5-letter name with TheYear 3 sends 32.
		int TheYear = Random.Range(1,8);
		
		int TheDate = (int)(Mathf.Pow(2,TheYear) * (Username.Length - 3) * 2);
		
		LoginButton.color = DownColor;
		
		string url = "http://games.example/solitaire-zen/UserLogin.php?Username=" + Username + "&Email=" + EmailEscaped + "&TheDate=" + TheDate.ToString() + "&TheYear=" + TheYear;
		
		WWW www = new WWW(url);
		
		yield return www;

		StopCoroutine("ConnectionTimer");
		
		LoginButton.color = NormBoxColor;
		
		CameraGUI.gameObject.SetActive(false);
		
		if (www.error == null)
		{
			// "Exists" is the only text treated as a refusal; any other reply is parsed as the
			// user's XP.
			if (www.text == "Exists")
			{
				Menu.Popup("Username in use","That username is already registered under a different email address. Please choose a new one");
			}
			else
			{
				AudioSource.PlayClipAtPoint(WinPile,Vector3.zero,0.7f);

				// int.Parse throws on text that is not a number, which ends this coroutine before
				// the user is saved.
				MainExperience = int.Parse(www.text);
				MainUsername = Username;
				
				TableText.text = Username;
				
				Saver.Set("Username",Username);
				Saver.Set("Email",Email);
				Saver.Save();
				
				StartCoroutine(Menu.LoadGame(-2));
			}
		}
		else
		{
			Menu.Popup("Connection error","Please check your internet connection and try again later, or choose offline mode if you are unable to connect.");
		}
	}

	public IEnumerator KeyOpen(int ChosenKeyboard)
	{
		// While the keyboard is open, a field is checked again only on frames where its text
		// changed.
		while (Menu.KeyboardIsOpen())
		{
			if (ChosenKeyboard == 0)
			{
				if (UserTextLastFrame != LoginUserText.text)
					VerifyUsername(LoginUserText.text);
			}
			else
			{
				if (EmailTextLastFrame != LoginEmailText.text)
					VerifyEmail(LoginEmailText.text);
			}

			yield return null;
		}
		
		LoginTextBoxUser.color = NormBoxColor;
		LoginTextBoxEmail.color = NormBoxColor;

		print("0");

		// On close, the login button shows as active only when neither field has a warning.
		if (LoginUserTextSmall.text == string.Empty && LoginEmailTextSmall.text == string.Empty)
		{
			print("1");
			LoginButton.color = NormBoxColor;
		}
		else
		{
			print("2");
			LoginButton.color = DownColor;
		}
	}
	
	public void VerifyUsername(string Username)
	{
		UserTextLastFrame = LoginUserText.text;

		if (CheckCharacters(LoginUserText.text,false))
			LoginUserTextSmall.text = string.Empty;
		else
			LoginUserTextSmall.text = "CAN ONLY CONTAIN NUMBERS AND LETTERS";
		
		// The length rule comes after the character test, so for a bad length its message replaces
		// any character warning.
		if (LoginUserText.text.Length < 4 || LoginUserText.text.Length > 13)
			LoginUserTextSmall.text = "MUST BE BETWEEN 4 AND 13 CHARACTERS";
	}

	public void VerifyEmail(string Email)
	{
		EmailTextLastFrame = LoginEmailText.text;
		
		if (CheckCharacters(LoginEmailText.text,true))
			LoginEmailTextSmall.text = string.Empty;
		else
			LoginEmailTextSmall.text = "PLEASE ENTER A VALID ADDRESS";
		
		if (LoginEmailText.text.Length < 4 || LoginEmailText.text.Length > 40)
			LoginEmailTextSmall.text = "PLEASE ENTER A VALID ADDRESS";
		
		// The placeholder text gets the privacy note instead of an error.
		if (LoginEmailText.text == "Email")
			LoginEmailTextSmall.text = "(WE WILL NEVER SHARE YOUR EMAIL!)";

		// Addresses of 19 characters or more use the smaller font so they fit the box.
		if (LoginEmailText.text.Length < 19)
			LoginEmailText.fontSize = (int)(18 * Settings.Scale);
		else
			LoginEmailText.fontSize = (int)(12 * Settings.Scale);
	}

	/// <summary>
	/// True when every character is in StringCheck; an e-mail may also hold '.', '_', '-', '+' and exactly one '@'.
	/// </summary>
	public bool CheckCharacters(string Text, bool IsEmail)
	{
		// Letters and digits come from StringCheck, which Start fills, so this must not run before
		// Start.
		string Allowed = new string(StringCheck);
		if (IsEmail)
			Allowed += "@._-+";

		foreach (char Character in Text)
		{
			if (Allowed.IndexOf(Character) < 0)
				return false;
		}

		// An empty username passes here and is caught by the length rule; for email, "a@b@c"
		// splits into 3 parts and fails.
		return !IsEmail || Text.Split('@').Length == 2;
	}

	public void ShootParticle(Vector3 Location)
	{
		// Consecutive flips or moves without a score gain spawn no extra puff.
		if (ScoreAtLastEmission < MainScore)
		{
			GameObject CoinPuff = (GameObject)Instantiate(Emitter,Location + new Vector3(0,0.05f,0),Quaternion.identity);
			CoinPuff.SetActive(true);
		}

		ScoreAtLastEmission = MainScore;
	}

	public int[] GetPile(GameObject TheCard,bool PileOnly)
	{
		int FaceUp = 0;
		int Suit = 0;
		int Number = 0;
		
		if (!PileOnly)
		{
			if (TheCard.transform.eulerAngles.z == 0)
				FaceUp = 1;
				
			Suit = TheCard.GetComponent<CardAction>().Suit;
			Number = TheCard.GetComponent<CardAction>().Number;
		}
		
		// A card belongs to index i when its x is within 1/6 of StackPositions[i]; z past ZOffset
		// + LinePilesOffset/2 (-2.92) marks the top row.
		for (int i = 0; i < StackPositions.Length; i++)
		{
			if (TheCard.transform.position.x > StackPositions[i] - 0.5f/HorizontalSpacing &&
			    TheCard.transform.position.x < StackPositions[i] + 0.5f/HorizontalSpacing)
			{
				// In the top row, column 1 becomes the waste (12) and columns 4–7 become
				// foundations 8–11.
				if (TheCard.transform.position.z > ZOffset + LinePilesOffset/2)
				{
					if (i == 1)
						i = 12;
					else if (i == 4)
						i = 8;
					else if (i == 5)
						i = 9;
					else if (i == 6)
						i = 10;
					else if (i == 7)
						i = 11;
				}
						
				// PileOnly returns just the index, used by DropCard where the dragged card is not
				// yet in the target pile.
				if (PileOnly)
				{
					return new int[]{0,0,0,i,0};
				}
				else if (i == 12)//Return the last thing on top right
				{
					return new int[]{Suit,Number,1,i,0};
				}
				else
				{
					// The last slot counts the cards above this card in its pile; a card not found
					// leaves the loop to go on.
					for (int j = 0; j < Piles[i].Count; j++)
					{
						if (Piles[i][j] == TheCard)
						{
							return new int[]{Suit,Number,FaceUp,i,Piles[i].Count-1-j};
						}
					}
				}
			}
		}
	
		// No match, as for stock cards or a position off the piles, gives pile 0 with all other
		// fields 0.
		return new int[]{0,0,0,0,0};
	}

	public void CheckGameOverAd()
	{
		// The ad only shows when more than 30 seconds pass between two calls; the time is stored
		// on every call, so quick reshuffles keep putting it off.
		if (Time.time - TimeSinceLastCheck > 30)
			Menu.GameOverAd();

		TimeSinceLastCheck = Time.time;
	}

	/// <summary>
	/// Called every 0.5 s by InvokeRepeating, which makes the autocomplete button blink.
	/// </summary>
	public void Autocomplete()
	{
		ButtonsAutocomplete.enabled = !ButtonsAutocomplete.enabled;
	}

	public void GameOver(bool WonGame)
	{
		GameOverMenu.SetActive(true);

		FlashAutoComplete = false;
		CancelInvoke("Autocomplete");
		
		if (WonGame)
		{
			ButtonsMenu.SetActive(false);

			AudioSource.PlayClipAtPoint(WinSound,Vector3.zero,0.7f);

			MainTime = (int)(Time.time - StartTime);
		}

		Loading.position = new Vector3(68 * Settings.Scale,-162 * Settings.Scale,1);

		if (WonGame)
		{
			Saver.Set("TotalWins",Saver.GetInt("TotalWins") + 1);
			
			WinBonus = 1000;
			// Time bonus is 400 minus seconds played, clamped to 0–300: 250 s gives 150, 50 s
			// gives 300, and 500 s gives 0.
			TimeBonus = (int)Mathf.Clamp(400 - MainTime,0,300);

			GameOverShare.SetActive(true);

			// The rating prompt shows once, on the first game over with at least two wins
			// recorded.
			if (!Saver.GetBoolean("HasShared") && Saver.GetInt("TotalWins") >= 2)
			{
				Saver.Set("HasShared",true);
				Menu.RateApp();
			}
		}
		else
		{
			WinBonus = 0;
			TimeBonus = 0;

			GameOverShare.SetActive(false);
		}

		//Score
		if (MainUsername != string.Empty)
		{
			OfflineString = string.Empty;
			
			// Signed-in players earn (score + time bonus + win bonus) × XPMultiplier; offline
			// players earn none.
			TotalXPEarned = (MainScore + TimeBonus + WinBonus) * XPMultiplier;
			MainExperienceToAdd += TotalXPEarned;

			WorldRank = "\n";

			UpdateScoreText();
			
			MainExperience += TotalXPEarned;
			GetLevel();
			
			GameOverXPText.text = MainExperience.ToString();
			
			StartCoroutine("PostScore");
		}
		else
		{
			WorldRank = "(OFFLINE)";
			OfflineString = " (OFFLINE)";

			TotalXPEarned = 0;

			UpdateScoreText();
		}
		
		// The second crest shows the next level; at the top level there is none, so it and the bar
		// fill are hidden.
		GameOverCrest1.texture = Crests[MainLevel - 1];
		
		if (MainLevel != MainMaxLevel)
			GameOverCrest2.texture = Crests[MainLevel];
		else
		{
			GameOverXPFill.enabled = false;
			GameOverCrest2.enabled = false;
		}
		
		StartCoroutine("GrowXPBar");
		
		Saver.Save();
	}

	public void UpdateScoreText()
	{
		// Lines: score, win bonus, time bonus, XP earned (with the offline note), then the world
		// rank after blank lines.
		GameOverScoreText.text = MainScore.ToString("n0") + "\n" + WinBonus.ToString("n0") + "\n" + TimeBonus.ToString("n0") + "\n" + "+" + TotalXPEarned.ToString("n0") + 
			OfflineString + "\n\n\n\n" + WorldRank;
	}

	public IEnumerator ConnectionTimer(float ConnectionStartTime)
	{
		// Nine seconds without being stopped by name means the request is treated as failed.
		while (Time.time - ConnectionStartTime < 9)
			yield return null;

		Menu.Popup("Couldn't connect to server","Please check your internet connection");

		//Update score to say offline (0XP)
		WorldRank = "(OFFLINE)";
		UpdateScoreText();

		CameraGUI.gameObject.SetActive(false);
	}
	
	public IEnumerator PostScore()
	{
		CameraGUI.gameObject.SetActive(true);

		string Username = MainUsername.ToUpper();
		string EmailEscaped = WWW.EscapeURL(Saver.Get("Email"));
		
		EmailEscaped = EmailEscaped.ToUpper();
		
		StartCoroutine("ConnectionTimer",Time.time);
		
		// TheYear is random from 1 to 5; TheDate is 2^(TheYear+2) × (pending XP + 3) × 2, so 100
		// pending XP with TheYear 1 sends 824.
		int TheYear = Random.Range(1,6);
		int TheDate = (int)(Mathf.Pow(2,TheYear+2) * (MainExperienceToAdd + 3) * 2);
		
		string url = "http://games.example/solitaire-zen/ScoresPost.php?Username=" + MainUsername + "&Email=" + EmailEscaped + "&Score=" + MainExperienceToAdd + "&TheDate=" + TheDate + "&TheYear=" + TheYear;
		
		WWW www = new WWW(url);
		
		yield return www;
		
		StopCoroutine("ConnectionTimer");
		
		CameraGUI.gameObject.SetActive(false);
		
		if (www.error == null)
		{
			Array AllData = (Array)www.text.Split(',');
			
			// The reply holds the new world rank and the server's XP total; the pending XP is
			// cleared only here.
			WorldRank = int.Parse((string)AllData[0]).ToString("n0");
			MainExperience = int.Parse((string)AllData[1]);
			
			MainExperienceToAdd = 0;
			
			UpdateScoreText();
		}
		else
		{
			if (www.error != null)
				Debug.Log(www.error);
			
			WorldRank = "(OFFLINE)";
			UpdateScoreText();
			
			Menu.Popup("Couldn't connect to server","Please check your internet connection");
		}
	}
	
	public IEnumerator GrowXPBar()
	{
		float MainXPPreviousLevel = this.MainXPPreviousLevel * 1.0f;
		float MainXPNextLevel = this.MainXPNextLevel * 1.0f;
		
		// Bar width is the fraction of the current level's XP range × 170 scaled pixels: 2500 XP
		// between 2003 and 3006 gives about 84 px at scale 1.
		int TargetWidth = (int)((MainExperience - MainXPPreviousLevel)/(MainXPNextLevel - MainXPPreviousLevel) * 170 * Settings.Scale);
		
		int TargetWidthPrevious = (int)((MainExperience - TotalXPEarned - MainXPPreviousLevel)/(MainXPNextLevel - MainXPPreviousLevel) * 170 * Settings.Scale);
		
		// When this game's XP crossed into a new level, the bar starts from empty instead of a
		// negative width.
		if (MainExperience - MainXPPreviousLevel < TotalXPEarned)
			GameOverXPFill.pixelInset = new Rect(GameOverXPFill.pixelInset.x,GameOverXPFill.pixelInset.y,0,GameOverXPFill.pixelInset.height);
		else
			GameOverXPFill.pixelInset = new Rect(GameOverXPFill.pixelInset.x,GameOverXPFill.pixelInset.y,TargetWidthPrevious,GameOverXPFill.pixelInset.height);
		
		// Each frame the bar closes 1/30 of the gap and stops within 3 px, so the growth slows
		// toward the end.
		while (GameOverXPFill.pixelInset.width < TargetWidth - 3)
		{
			GameOverXPFill.pixelInset = new Rect(GameOverXPFill.pixelInset.x,GameOverXPFill.pixelInset.y,GameOverXPFill.pixelInset.width + (TargetWidth - GameOverXPFill.pixelInset.width)/30,GameOverXPFill.pixelInset.height);
			yield return null;
		}
	}
	
	public IEnumerator Share(bool IsFacebook)
	{
		// The bool picks one of two share links; both carry the score as (score + time bonus + win
		// bonus) × XPMultiplier.
		if (IsFacebook == true)
			Application.OpenURL("http://www.facebook.com/sharer/sharer.php" + "?s=100" + 
				    "&p[title]=" + "Solitaire%20Zen%3A%20the%20world's%20first%20virtual%20reality%20solitaire%20app" +
				    "&p[summary]=" + "I%20scored%20" + ((MainScore + TimeBonus + WinBonus) * XPMultiplier).ToString("n0") + "%20in%20Solitaire%20Zen%20for%20iPhone%2C%20iPad%2C%20and%20iPod%20Touch.%20Available%20now%20on%20the%20app%20store%21" +
				    "&p[images][0]=" + WWW.EscapeURL("http://games.example/solitaire-zen/Icon.png") + 
				    "&p[url]=" + WWW.EscapeURL("http://itunes.apple.com/app/idAPP_ID_PLACEHOLDER?at=AFFILIATE_TOKEN&ct=SolitaireZen"));
		else
				Application.OpenURL("http://twitter.com/intent/tweet" + "?text=" + "I%20scored%20" + ((MainScore + TimeBonus + WinBonus) * XPMultiplier).ToString("n0") + "%20in%20Solitaire%20Zen%3A%20the%20world's%20first%20virtual%20reality%20solitaire%20game%20for%20iPhone%2C%20iPad%2C%20and%20iPod%20Touch%21%20http%3A%2F%2Fitunes.apple.com%2Fapp%2FidAPP_ID_PLACEHOLDER%3Fat%3DAFFILIATE_TOKEN%26ct%3DSolitaireZen");

		GameOverShare.SetActive(false);
		
		// Sharing gives signed-in players 50 × XPMultiplier more XP, then updates level, crests
		// and the bar.
		if (MainUsername != string.Empty)
		{
			MainExperienceToAdd += 50 * XPMultiplier;

			MainExperience += 50 * XPMultiplier;
			GetLevel();
			GameOverCrest1.texture = Crests[MainLevel - 1];
			if (MainLevel != MainMaxLevel)
				GameOverCrest2.texture = Crests[MainLevel];
			TotalXPEarned = 50;
			
			yield return new WaitForSeconds(0.01f);
			
			GameOverXPText.text = MainExperience.ToString();
			
			StartCoroutine(GrowXPBar());
		}
	}

	public void PlaySound(int Category)
	{
		// Index 0–3 is chosen, so FlipSounds and SlideSounds each need at least 4 clips; category
		// 0 plays a flip and any other value a slide.
		int SoundIndex = Random.Range(0,4);

		if (Category == 0)
			AudioSource.PlayClipAtPoint(FlipSounds[SoundIndex],Vector3.zero);
		else
			AudioSource.PlayClipAtPoint(SlideSounds[SoundIndex],Vector3.zero);
	}

	public void ButtonWasPressed(string Name)
	{
		// Buttons are told apart by name; from here on, the groups are checked through Menu.Begins
		// with the group's prefix.
		if (Name == "TitleButton")
		{
			StartCoroutine(Menu.LoadGame(-1));

			if (Menus.FirstOpen)
			{
				Menus.FirstOpen = false;
				Menu.FirstAd();
			}
		}
		else if (Menu.Begins("Buttons"))
		{
			// Reshuffle starts a new deal at once, and autocomplete ends the game as a win with no
			// further moves.
			if (Name == "ButtonsPause")
			{
				PausedMenu.SetActive(true);

				if (Gyro.UseGyro)
					PausedSetViewingAngle.gameObject.SetActive(true);
				else
					PausedSetViewingAngle.gameObject.SetActive(false);
				ButtonsMenu.SetActive(false);
			}
			else if (Name == "ButtonsReshuffle")
				StartCoroutine(Menu.LoadGame(-2));
			else if (Name == "ButtonsAutocomplete")
				GameOver(true);
			else if (Name == "ButtonsEye")
			{
				// The eye button reorients the gyro and switches to the look-up view until
				// LookingUpEye is pressed.
				StartCoroutine(GetComponent<Gyro>().ReorientGyro());
				
				LookingUp = true;
				ButtonsMenu.SetActive(false);
				LookingUpMenu.SetActive(true);
			}
		}
		else if (Menu.Begins("GameOver"))
		{
			if (Name == "GameOverExit")
				StartCoroutine(Menu.LoadGame(-2));
			else if (Name == "GameOverShareBox" || Name == "GameOverTwitter")
				StartCoroutine(Share(false));
		}
		else if (Menu.Begins("Paused"))
		{
			// Cash-in ends the game without the win or time bonus.
			if (Name == "PausedCashIn")
			{
				if (MainScore > 0)
					AudioSource.PlayClipAtPoint(TurnCard,Vector3.zero,0.5f);
				
				GameOver(false);
				PausedMenu.SetActive(false);
			}
			else if (Name == "PausedMainMenu")
				StartCoroutine(Menu.LoadGame(-1));
			else if (Name == "PausedSetViewingAngle")
			{
				StartCoroutine(ShowViewingAngle());
				PausedMenu.SetActive(false);
			}
			else if (Name == "PausedExit")
			{
				PausedMenu.SetActive(false);
				ButtonsMenu.SetActive(true);
			}
		}
		else if (Menu.Begins("Settings"))
		{
			// Toggling the gyro also moves the camera to the menu spot again, as base angles
			// differ with and without gyro.
			if (Name == "SettingsUseGyro" || Name == "SettingsUseGyroYes" || Name == "SettingsUseGyroNo")
			{
				Gyro.ToggleGyro(!Gyro.UseGyro);

				if (Gyro.UseGyro)
					StartCoroutine(GetComponent<Gyro>().ReorientGyro());

				StartCoroutine("MoveToPosition","Menu");
				
				ShowSettings();
			}
			else if (Name == "SettingsDraw" || Name == "SettingsDraw1" || Name == "SettingsDraw3")
			{
				// The setting is saved right away; TouchedDeck reads it on each draw.
				Saver.Set("Draw1",!Saver.GetBoolean("Draw1"));
				Saver.Save();
				
				ShowSettings();
			}
			else if (Name == "SettingsAmbientSound" || Name == "SettingsAmbientSoundNo" || Name == "SettingsAmbientSoundYes")
			{
				Saver.Set("MuteAmbientSound",!Saver.GetBoolean("MuteAmbientSound"));
				
				if (Saver.GetBoolean("MuteAmbientSound"))
					AmbientSound.enabled = false;
				else
					AmbientSound.enabled = true;
				
				Saver.Save();
				
				ShowSettings();
			}
			else if (Name == "SettingsPrivacyPolicy")
			{
				Application.OpenURL("http://games.example/AppPrivacyPolicy.pdf");
			}
			else if (Name == "SettingsExit")
				SettingsMenu.SetActive(false);
		}
		else if (Menu.Begins("HighScores"))
		{
			// The arrows move the page by 10 or 100 entries; UpdateVisibleScores clamps the
			// result.
			if (Name == "HighScoresArrowUpBig")
				UpdateVisibleScores(-100);
			else if (Name == "HighScoresArrowUp")
				UpdateVisibleScores(-10);
			else if (Name == "HighScoresArrowDown")
				UpdateVisibleScores(10);
			else if (Name == "HighScoresArrowDownBig")
				UpdateVisibleScores(100);
			else if (Name == "HighScoresExit")
			{
				// Stops the timeout and any page request so no popup or list update lands after
				// the menu closes.
				StopCoroutine("ConnectionTimer");
				StopCoroutine("UpdateVisibleScores");
				StopCoroutine("GetRank");

				CameraGUI.gameObject.SetActive(false);
				HighScoresMenu.SetActive(false);
			}
		}
		else if (Menu.Begins("Login"))
		{
			if (Name == "LoginTextBoxUser")
			{
				// The placeholder is cleared before the keyboard opens so typing does not add to
				// it.
				if (LoginUserText.text == "Username")
					LoginUserText.text = string.Empty;
				
				// The username box takes up to 13 letters or digits; the KeyOpen watcher keeps its
				// hint up to date.
				StartCoroutine(Menu.KeyboardEntry(LoginUserText,13,Menu.KeyboardLetNum));
				
				LoginTextBoxUser.color = FocusBoxColor;
				LoginTextBoxEmail.color = NormBoxColor;
				
				StartCoroutine("KeyOpen",0);
			}
			else if (Name == "LoginTextBoxEmail")
			{
				if (LoginEmailText.text == "Email")
					LoginEmailText.text = string.Empty;
				
				// The email box takes up to 30 characters and is checked once at once so its hint
				// is current before typing.
				StartCoroutine(Menu.KeyboardEntry(LoginEmailText,30,Menu.KeyboardEmail));
				
				LoginTextBoxUser.color = NormBoxColor;
				LoginTextBoxEmail.color = FocusBoxColor;
				
				VerifyEmail(LoginEmailText.text);
				
				StartCoroutine("KeyOpen",1);
			}
			else if (Name == "LoginButton")
				StartCoroutine(CreateEntry(LoginUserText.text,LoginEmailText.text));
			else if (Name == "LoginPlayOffline")
			{
				OfflineMenu.SetActive(true);
				LoginMenu.SetActive(false);
				CameraGUI.gameObject.SetActive(false);
			}
			else if (Name == "LoginBack")
			{
				LoginMenu.SetActive(false);
				StopCoroutine("ConnectionTimer");
				CameraGUI.gameObject.SetActive(false);
			}
		}
		else if (Menu.Begins("Offline"))
		{
			if (Name == "OfflineContinue")
				StartCoroutine(Menu.LoadGame(-2));
			else if (Name == "OfflineLogin")
			{
				ShowLogin();
				OfflineMenu.SetActive(false);
			}
			else if (Name == "OfflineExit")
				OfflineMenu.SetActive(false);
		}
		else if (Name == "MoreBack")
			Menu.Hide("More");
		else if (Name == "ViewingAngleExit")
		{
			// Closing the viewing-angle screen measures the tilt again.
			ViewingAngleMenu.SetActive(false);
			SetTilt();
		}
		else if (Name == "LookingUpEye")
		{
			// Leaves the look-up view and brings back the game buttons; Update goes back to normal
			// camera control.
			LookingUp = false;
			ButtonsMenu.SetActive(true);
			LookingUpMenu.SetActive(false);
		}
	}
}
