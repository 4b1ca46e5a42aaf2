/*
 * Drives the player end to end: each test hands Play.Run a script of taps, drags, typing, waits
 * and screen requests, then checks the printed screens, ad lines and OpenURL lines. Each run is a
 * new process with the same --seed 4 argument, and only the settings test gives two runs one data
 * folder.
 */
using Xunit;
using static Play;

// Each job through the player, from a fresh start of the game.
public class Jobs
{
	[Fact]
	public void TitleOpensTheMainMenuAndShowsTheFirstAdOnce()
	{
		string output = Run("screen\n" + ToMenu + "tap SignPlay\ntap LoginBack\ntap SignPlay\nscreen\n");
		Assert.Contains("TitleMenu", Screens(output)[0]);
		Assert.DoesNotContain("TitleMenu", Last(output));
		// Assert.Single with a value wants exactly one whole output line equal to "ad Startup", so
		// the trip to the login form and back must not show it again.
		Assert.Single(output.Split('\n'), "ad Startup");
	}

	[Fact]
	public void ADealShowsTheGameOverAdOnlyAfterThirtySeconds()
	{
		// The 20 and 31 second waits fall either side of the thirty seconds in the name.
		Assert.DoesNotContain("ad Game Over", Run(Offline + "wait 20\ntap ButtonsReshuffle\n"));
		Assert.Contains("ad Game Over\n", Run(Offline + "wait 31\ntap ButtonsReshuffle\n"));
	}

	[Fact]
	public void SignPlayWithNoUserShowsTheLoginForm()
	{
		// After "menus:" a screen lists the open menus on its first line, so this prefix means the
		// login form is the only one open.
		Assert.StartsWith(" LoginMenu\n", Last(Run(ToMenu + "tap SignPlay\nscreen\n")));
	}

	[Fact]
	public void SignHighScoresShowsTheListOrTheConnectionPopup()
	{
		// Play.Run passes its default loopback proxy, and this test expects the connect error
		// popup on top of the list.
		string screen = Last(Run(ToMenu + "tap SignHighScores\nwait 1\nscreen\n"));
		Assert.StartsWith(" HighScoresMenu PopupMenu\n", screen);
		Assert.Contains("PopupTitle: Couldn't connect to server", screen);
	}

	[Fact]
	public void SignSettingsShowsTheSettingsAndThePrivacyPolicy()
	{
		string output = Run(ToMenu + "tap SignSettings\nscreen\ntap SettingsPrivacyPolicy\n");
		Assert.StartsWith(" SettingsMenu\n", Last(output));
		Assert.DoesNotContain("SettingsUseGyro", output);
		Assert.EndsWith("OpenURL http://games.example/AppPrivacyPolicy.pdf\n", output);
	}

	[Fact]
	public void SignMoreListsTheAppsWithAListingAndOpensTheirPages()
	{
		string android = Run(ToMenu + "tap SignMore\nscreen\ntap Fiend\ntap MoreBack\nscreen\n");
		// n buttons split into n+1 pieces, so subtracting 2 counts all buttons but one: eight
		// pieces mean six apps beside one other button.
		Assert.Equal(6, Screens(android)[0].Split("button ").Length - 2);
		Assert.Contains("OpenURL market://details?id=com.evbebex.GunCollector\n", android);
		Assert.StartsWith("\n", Last(android));
		string windows = Run(ToMenu + "tap SignMore\nscreen\ntap ShootingShowdown\n", "--platform MetroPlayerX86");
		Assert.Contains("button MonsterCrafter", windows);
		Assert.DoesNotContain("button Fiend", windows);
		Assert.Contains("OpenURL ms-windows-store:PDP?PFN=com.evbebex.shootingshowdown", windows);
	}

	[Fact]
	public void SignHelpOpensTheRules()
	{
		Assert.EndsWith("OpenURL http://games.example/solitaire-zen/rules/\n", Run(ToMenu + "tap SignHelp\n"));
	}

	[Fact]
	public void LoginFormChecksWhatIsTyped()
	{
		string[] screens = Screens(Run(ToMenu + "tap SignPlay\ntap LoginTextBoxUser\ntype abc\nscreen\ntype ab$cd\nscreen\ntype alice\nenter\n" +
			"tap LoginTextBoxEmail\ntype alice.mail\nenter\nscreen\ntap LoginTextBoxEmail\ntype alice@mail.com\nenter\nscreen\n"));
		Assert.Contains("LoginUserTextSmall: MUST BE BETWEEN 4 AND 13 CHARACTERS", screens[0]);
		Assert.Contains("LoginUserTextSmall: CAN ONLY CONTAIN NUMBERS AND LETTERS", screens[1]);
		Assert.Contains("LoginEmailTextSmall: PLEASE ENTER A VALID ADDRESS", screens[2]);
		// The login button stays dark at 0.15 while a field is invalid and brightens to 0.5 once
		// both pass.
		Assert.Contains("button LoginButton RGBA(0.150, 0.150, 0.150, 1.000)", screens[2]);
		Assert.Contains("LoginUserTextSmall: \ntext LoginEmailText: alice@mail.com\ntext LoginEmailTextSmall: \n", screens[3]);
		Assert.Contains("button LoginButton RGBA(0.500, 0.500, 0.500, 1.000)", screens[3]);
	}

	[Fact]
	public void OfflinePlayDealsSevenPilesAndTheStock()
	{
		string screen = Last(Run(Offline + "screen\n"));
		// Seven piles take 1+2+...+7 = 28 cards, leaving 52 - 28 = 24 in the stock; pile i shows
		// i-1 face-down cards and one face-up card.
		Assert.Contains("stock: 24\n", screen);
		for (int i = 1; i <= 7; i++)
			Assert.Matches("tableau" + i + ":( ##){" + (i - 1) + "} [0-9AJQK]+[SCHD]\n", screen);
	}

	[Fact]
	public void PlayDrawsMovesAndScores()
	{
		string[] screens = Screens(Run(Offline + "tap stock\nwait 1\nscreen\ndrag AS foundation1\nwait 1\nscreen\ntap tableau2\nwait 1\nscreen\n" +
			"drag 10D JH\nwait 1\ndrag JH QS\nwait 1\nscreen\n" + string.Concat(Enumerable.Repeat("tap stock\n", 8)) + "wait 1\ntap stock\nwait 1\nscreen\n"));
		// One stock tap moves three cards, 24 to 21; the settings test switches to one at a time.
		Assert.Contains("stock: 21\nwaste: KC 2C 3D\n", screens[0]);
		Assert.Contains("foundation1: AS\n", screens[1]);
		// An ace on a foundation scores 10; AS came off tableau2, so tapping that pile turns its
		// hidden card, 6C, and adds 5 to reach 15.
		Assert.Contains("TableScore: 10\n", screens[1]);
		Assert.Contains("tableau2: 6C\n", screens[2]);
		Assert.Contains("TableScore: 15\n", screens[2]);
		// 10D stays on tableau1 because a red ten cannot go on a red jack, while JH does go on QS,
		// leaving tableau5 with only its four hidden cards.
		Assert.Contains("tableau1: 10D\n", screens[3]);
		Assert.Contains("tableau5: ## ## ## ##\n", screens[3]);
		Assert.Contains("tableau7: ## ## ## ## ## ## QS JH\n", screens[3]);
		// The later taps turn the waste back into the stock, and by then the score shows 10, down
		// from 15.
		Assert.Contains("stock: 24\nwaste:\n", screens[4]);
		Assert.Contains("TableScore: 10\n", screens[4]);
	}

	[Fact]
	public void PauseResumesLeavesAndCashesIn()
	{
		string[] screens = Screens(Run(Offline + "tap ButtonsPause\nscreen\ntap PausedExit\nscreen\ntap ButtonsReshuffle\nwait 1\nscreen\n" +
			"tap ButtonsPause\ntap PausedCashIn\nwait 1\nscreen\ntap GameOverTwitter\ntap GameOverExit\nwait 1\ntap ButtonsPause\ntap PausedMainMenu\nwait 2\ntap SignPlay\nscreen\n"));
		Assert.StartsWith(" PausedMenu\n", screens[0]);
		Assert.StartsWith(" ButtonsMenu\n", screens[1]);
		// The reshuffle deals anew: tableau1 no longer shows the seeded 10D and the stock is full
		// again.
		Assert.DoesNotContain("tableau1: 10D\n", screens[2]);
		Assert.Contains("stock: 24\n", screens[2]);
		Assert.StartsWith(" GameOverMenu\n", screens[3]);
		Assert.Contains("GameOverScoreText: 0 / 0 / 0 / +0 (OFFLINE) /  /  /  / (OFFLINE)\n", screens[3]);
		Assert.StartsWith(" LoginMenu\n", screens[4]);
	}

	[Fact]
	public void ShareOpensTheTweetPage()
	{
		Assert.Contains("OpenURL http://twitter.com/intent/tweet?text=I%20scored%200%20in%20Solitaire%20Zen", Run(Offline + "tap ButtonsPause\ntap PausedCashIn\ntap GameOverTwitter\n"));
	}

	[Fact]
	public void SettingsAreSavedForTheNextStart()
	{
		// Both runs get this one folder; Play.Run adds a fresh one only when the arguments lack
		// --data.
		string data = " --data " + Folder();
		Run(ToMenu + "tap SignSettings\ntap SettingsDraw\ntap SettingsAmbientSound\n", data);
		string output = Run(ToMenu + "tap SignSettings\nscreen\ntap SettingsExit\ntap SignPlay\ntap LoginPlayOffline\ntap OfflineContinue\nwait 2\ntap stock\nwait 1\nscreen\n", data);
		Assert.Contains("button SettingsDraw1", Screens(output)[0]);
		Assert.Contains("button SettingsAmbientSoundNo", Screens(output)[0]);
		// One card per tap now: 24 becomes 23 and the waste holds one card.
		Assert.Contains("stock: 23\nwaste: KC\n", Last(output));
	}

	[Fact]
	public void LookingUpShowsTheEyeNearTheTopEdge()
	{
		string[] screens = Screens(Run(Offline + "screen\ntap ButtonsEye\nwait 0.5\nscreen\ntap ButtonsEye\nscreen\ntap LookingUpEye\nscreen\n"));
		Assert.DoesNotContain("ButtonsEye", screens[0]);
		Assert.Contains("button ButtonsEye", screens[1]);
		Assert.StartsWith(" LookingUpMenu\n", screens[2]);
		Assert.StartsWith(" ButtonsMenu\n", screens[3]);
	}

	[Fact]
	public void GyroscopeShowsTheFirstTimeMessageAndSetsTheViewingAngle()
	{
		string[] screens = Screens(Run(ToMenu + "tap SignSettings\nscreen\ntap SettingsExit\ntap SignPlay\ntap LoginPlayOffline\ntap OfflineContinue\nwait 2\nscreen\n" +
			"tap ButtonsPause\nscreen\ntilt 30 0 0\ntap PausedSetViewingAngle\nwait 0.5\nscreen\ntap tableau1\nwait 0.5\nscreen\n", "--gyro"));
		Assert.Contains("button SettingsUseGyroYes", screens[0]);
		Assert.Contains("FirstTimeMenu", screens[1]);
		Assert.Contains("button PausedSetViewingAngle", screens[2]);
		Assert.Contains("ViewingAngleMenu", screens[3]);
		Assert.StartsWith(" ButtonsMenu FirstTimeMenu\n", screens[4]);
	}
}
