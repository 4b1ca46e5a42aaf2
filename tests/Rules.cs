/*
 * Checks single rules against one in-process Player that xUnit builds once for the Rules class, so
 * all its tests share one game and those needing a fresh table call Deal first. Scene presets an
 * old name and address and opens the login form; Top and Drag set up and try single moves, Count
 * reads pile sizes, and private Game fields are set by reflection.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

// One start of the game in this process, from an old install's saves to the table, for the rules the jobs rest on.
public sealed class Scene
{
	public readonly Player P;
	public readonly string LoginForm;

	public Scene()
	{
		// Saved before the Player exists, so the login form can show them.
		PlayerPrefs.SetString("Username", "OLDNAME");
		PlayerPrefs.SetString("Email", "old@mail.com");
		P = new Player(RuntimePlatform.Android, false, Play.Folder(), 4);
		foreach (string line in (Play.ToMenu + "tap SignPlay\n").Split('\n'))
			P.Run(line);
		LoginForm = P.Screen();
	}

	public void Deal()
	{
		P.TheGame.StartCoroutine(Game.Menu.LoadGame(-2));
		P.Run("wait 2");
	}

	// Gives the top card of a tableau pile another card's name, swapping with the card that had it.
	public void Top(int pile, string name)
	{
		// The last card in a pile list is its top; if no card has the name, nothing changes.
		CardAction top = P.TheGame.Piles[pile][P.TheGame.Piles[pile].Count - 1].GetComponent<CardAction>();
		foreach (GameObject card in P.TheGame.CardArray)
		{
			CardAction other = card.GetComponent<CardAction>();
			if (Player.CardName(card) == name)
			{
				(other.Suit, other.Number, top.Suit, top.Number) = (top.Suit, top.Number, other.Suit, other.Number);
				return;
			}
		}
	}

	public void Drag(string fromTo)
	{
		P.Run("drag " + fromTo);
		P.Run("wait 1");
	}

	public int Count(int pile) => P.TheGame.Piles[pile].Count;
}

public class Rules : IClassFixture<Scene>
{
	readonly Scene S;

	public Rules(Scene scene) => S = scene;

	[Fact]
	public void AnOldInstallsNameAndAddressShowOnTheLoginForm()
	{
		// Substring(6) skips the "menus:" marker that the screen text starts with.
		Assert.StartsWith(" LoginMenu\n", S.LoginForm.Substring(6));
		Assert.Contains("LoginUserText: OLDNAME\ntext LoginUserTextSmall: \ntext LoginEmailText: old@mail.com\n", S.LoginForm);
	}

	[Fact]
	public void TableauTakesOppositeColourOneLowerEmptyColumnsOnlyKingsAndFoundationsTakeTheSuitUpFromAce()
	{
		S.Deal();
		S.Top(1, "9H");
		S.Top(4, "10D");
		S.Drag("9H 10D");
		// 9H on 10D is red on red, so pile 1 keeps its card; on 10S it moves, pile 1 empties and
		// pile 4 goes from 4 cards to 5.
		Assert.Equal(1, S.Count(1));
		S.Top(4, "10S");
		S.Drag("9H 10S");
		Assert.Equal(0, S.Count(1));
		Assert.Equal(5, S.Count(4));
		S.Top(3, "7C");
		S.Drag("7C 9H");
		// 7C is two below 9H, so the move is refused.
		Assert.Equal(3, S.Count(3));
		S.Top(3, "2C");
		S.Drag("2C foundation1");
		// Pile 8 is the one foundation1 fills: 2C is refused there until AC lands, and 3S is
		// refused after 2C.
		Assert.Equal(0, S.Count(8));
		S.Top(2, "AC");
		S.Drag("AC foundation1");
		S.Drag("2C foundation1");
		Assert.Equal(2, S.Count(8));
		S.Top(7, "3S");
		S.Drag("3S foundation1");
		Assert.Equal(2, S.Count(8));
		S.Top(7, "QD");
		S.Drag("QD tableau1");
		// Only a king may fill the empty tableau1.
		Assert.Equal(0, S.Count(1));
		S.Top(7, "KD");
		S.Drag("KD tableau1");
		Assert.Equal(1, S.Count(1));
		Assert.Contains("TableScore: 20\n", S.P.Screen());
	}

	[Fact]
	public void AWonGameGetsItsBonusesAndTheSecondWinAsksForARating()
	{
		S.Deal();
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		S.P.TheGame.GameOver(true);
		Assert.Contains("GameOverScoreText: 0 / 1,000 / 300 / +0 (OFFLINE)", S.P.Screen());
		// The first win prints nothing; the second opens the rating page.
		Assert.Equal(string.Empty, output.ToString());
		S.P.TheGame.GameOver(true);
		Assert.Equal("OpenURL market://details?id=com.evbebex.solitaireZen\n", output.ToString());
	}

	[Fact]
	public void ALoggedInPlayerAtTheLastLevelSharesAndTheXPTextShowsTheFiftyMore()
	{
		FieldInfo name = typeof(Game).GetField("MainUsername", BindingFlags.Instance | BindingFlags.NonPublic);
		name.SetValue(S.P.TheGame, "ALICE");
		typeof(Game).GetField("MainExperience", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(S.P.TheGame, 6000000);
		try
		{
			S.P.TheGame.StartCoroutine(S.P.TheGame.Share(false));
			S.P.Run("wait 1");
			// 6000000 plus the fifty in the test's name gives 6000050; the finally block clears
			// the name so other tests see no logged-in player.
			Assert.Equal("6000050", S.P.TheGame.GameOverXPText.text);
		}
		finally
		{
			name.SetValue(S.P.TheGame, string.Empty);
		}
	}

	/// <summary>
	/// Experience edges: 0 and 1001 give level 1, 1002 and 2003 give 2, 2004 gives 3, and
	/// int.MaxValue stops at 40; the level is read back from the crest texture's name.
	/// </summary>
	[Theory]
	[InlineData(0, 1)]
	[InlineData(1001, 1)]
	[InlineData(1002, 2)]
	[InlineData(2003, 2)]
	[InlineData(2004, 3)]
	[InlineData(int.MaxValue, 40)]
	public void LevelsStepAtTheirExperienceEdges(int experience, int level)
	{
		typeof(Game).GetField("MainExperience", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(S.P.TheGame, experience);
		S.P.TheGame.GetLevel();
		Assert.Equal("Crest" + level, S.P.TheGame.TableCrest.sharedMaterial.mainTexture.name);
	}

	[Theory]
	[InlineData("Alice42", false, true)]
	[InlineData("alice_42", false, false)]
	[InlineData("al ice", false, false)]
	[InlineData("a.b-c_d+e@mail.com", true, true)]
	[InlineData("alice.mail.com", true, false)]
	[InlineData("a@b@mail.com", true, false)]
	[InlineData("a#b@mail.com", true, false)]
	public void CheckCharactersAllowsLettersDigitsAndOneAtForAnAddress(string text, bool isEmail, bool allowed)
	{
		Assert.Equal(allowed, S.P.TheGame.CheckCharacters(text, isEmail));
	}
}
