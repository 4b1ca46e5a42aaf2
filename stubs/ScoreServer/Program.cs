// A stand-in for the game's score server: the login, score and high-score pages, with the players kept in memory.
// It takes a request in the proxy form (http_proxy pointed here) as it is, and refuses one whose TheDate check fails.
Dictionary<string, (string Email, int XP)> players = new Dictionary<string, (string Email, int XP)>();
WebApplication app = WebApplication.Create(args);

string Rank(string name)
{
	if (!players.ContainsKey(name))
		return "0,0";
	int xp = players[name].XP;
	return (1 + players.Values.Count(p => p.XP > xp)) + "," + xp;
}

app.MapGet("/solitaire-zen/UserLogin.php", (string Username, string Email, int TheDate, int TheYear) =>
{
	if (TheDate != (int)(MathF.Pow(2, TheYear) * (Username.Length - 3) * 2))
		return Results.StatusCode(403);
	lock (players)
	{
		if (players.TryGetValue(Username, out var player))
			return Results.Text(player.Email == Email ? player.XP.ToString() : "Exists");
		players[Username] = (Email, 0);
		return Results.Text("0");
	}
});

app.MapGet("/solitaire-zen/ScoresPost.php", (string Username, string Email, int Score, int TheDate, int TheYear) =>
{
	if (TheDate != (int)(MathF.Pow(2, TheYear + 2) * (Score + 3) * 2))
		return Results.StatusCode(403);
	lock (players)
	{
		players.TryGetValue(Username, out var player);
		players[Username] = (player.Email ?? Email, player.XP + Score);
		return Results.Text(Rank(Username));
	}
});

app.MapGet("/solitaire-zen/GetHighScores.php", (string Username, int ScoreList) =>
{
	lock (players)
	{
		IEnumerable<string> list = players.OrderByDescending(p => p.Value.XP).ThenBy(p => p.Key).Skip(ScoreList).Take(100).Select(p => p.Key + "," + p.Value.XP);
		return Results.Text(string.Join(",", list.Prepend(Rank(Username ?? string.Empty))));
	}
});

app.Run();
