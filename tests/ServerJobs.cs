/*
 * Runs scripted player sessions against a local score server and checks login, score posting and
 * the high-score list. Each test builds a script of taps, typing, waits and screen captures, and
 * runs it with the server's URL. It then asserts on the captured screens. Some tests also call the
 * server directly to seed rival players or read rankings back, and each server is disposed at the
 * end of its test.
 */
using Xunit;
using static Play;

// The jobs that talk to the score server, through the player against the server stand-in.
public class ServerJobs
{
	/// <summary>
	/// Starts from the menu, fills in name and email, taps login and waits two seconds before
	/// capturing one screen, so tests can append more steps after it.
	/// </summary>
	static string Login(string name, string email) => ToMenu + "tap SignPlay\ntap LoginTextBoxUser\ntype " + name + "\nenter\ntap LoginTextBoxEmail\ntype " + email +
		"\nenter\ntap LoginButton\nwait 2\nscreen\n";

	[Fact]
	public void ANewNameLogsInAndATakenOneIsRefused()
	{
		using Server server = new Server();
		string screen = Last(Run(Login("alice", "alice@mail.com"), "", server.Url));
		Assert.StartsWith(" ButtonsMenu\n", screen);
		Assert.Contains("TableText: ALICE\n", screen);
		Assert.Contains("stock: 24\n", screen);
		// The same name with a different email on the same server is refused. The first screen
		// holds the popup, and the second is the one after tapping back.
		string[] screens = Screens(Run(Login("alice", "other@mail.com") + "tap LoginBack\nscreen\n", "", server.Url));
		Assert.StartsWith(" LoginMenu PopupMenu\n", screens[0]);
		Assert.Contains("PopupTitle: Username in use\n", screens[0]);
		Assert.StartsWith(" LoginMenu\n", screens[1]);
	}

	[Fact]
	public void LoginWithNoServerShowsAConnectionError()
	{
		// No server URL is given, so the login cannot reach a server.
		Assert.Contains("PopupTitle: Connection error\n", Last(Run(Login("alice", "alice@mail.com"))));
	}

	[Fact]
	public void GameOverPostsTheScoreAndShowsTheWorldRank()
	{
		using Server server = new Server();
		// Seeds a rival, BOBBY, with a score of 50, whose entry marks where ALICE's part of the
		// reply ends.
		server.Get("UserLogin.php?Username=BOBBY&Email=B&TheDate=8&TheYear=1");
		server.Get("ScoresPost.php?Username=BOBBY&Email=B&Score=50&TheDate=848&TheYear=1");
		string[] screens = Screens(Run(Login("alice", "alice@mail.com") + "tap stock\nwait 1\ntap stock\nwait 1\ndrag AS foundation1\nwait 1\n" +
			"tap ButtonsPause\ntap PausedCashIn\nwait 2\nscreen\ntap GameOverTwitter\nwait 1\nscreen\n", "", server.Url));
		Assert.Contains("GameOverScoreText: 10 / 0 / 0 / +10 /  /  /  / 2\n", screens[1]);
		Assert.Contains("GameOverXPText: 10\n", screens[1]);
		Assert.Contains("GameOverXPText: 60\n", screens[2]);
		// The reply text before BOBBY's entry must be exactly ALICE's rank and score.
		Assert.Equal("2,10", server.Get("GetHighScores.php?Username=ALICE&ScoreList=0").Split(",BOBBY")[0]);
	}

	[Fact]
	public void HighScoresListThePlayersAndFetchMorePastTheFirstHundred()
	{
		using Server server = new Server();
		// Player i scores i, so PLAYER120 ranks first and ALICE, with no score, makes 121 players.
		for (int i = 1; i <= 120; i++)
		{
			server.Get("UserLogin.php?Username=PLAYER" + i.ToString("D3") + "&Email=P&TheDate=24&TheYear=1");
			server.Get("ScoresPost.php?Username=PLAYER" + i.ToString("D3") + "&Email=P&Score=" + i + "&TheDate=" + 16 * (i + 3) + "&TheYear=1");
		}
		string[] screens = Screens(Run(Login("alice", "alice@mail.com") + "tap ButtonsPause\ntap PausedMainMenu\nwait 2\ntap SignHighScores\nwait 1\nscreen\n" +
			"tap HighScoresArrowDown\nscreen\ntap HighScoresArrowDownBig\nwait 1\nscreen\n", "", server.Url));
		Assert.Contains("HighScoresScoreText: 121 (0 XP)\n", screens[1]);
		Assert.Contains("HighScoresScores: 1. PLAYER120.......120 XP / 2. ", screens[1]);
		// Eleven parts mean ten entries are shown on screen.
		Assert.Equal(11, screens[1].Split(" XP / ").Length);
		Assert.Contains("HighScoresScores: 11. PLAYER110.......110 XP / ", screens[2]);
		// Rank 101 is PLAYER020, since 120 - 100 = 20, showing that the big arrow fetches entries
		// past the first hundred.
		Assert.Contains("HighScoresScores: 101. PLAYER020.......20 XP / ", screens[3]);
	}
}
