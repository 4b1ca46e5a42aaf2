/*
 * Helpers for the tests: Run writes the whole script to the player's standard input, closes it and
 * returns all the player printed, while Screens and Last cut that output at each "menus:" marker.
 * Server starts the score server on a loopback port and waits until it accepts connections.
 */
using System.Diagnostics;
using System.Net.Sockets;

// Runs the player as its own process, a fresh start of the game, and hands back what it printed on standard output.
static class Play
{
	public const string ToMenu = "tap TitleButton\nwait 2\n";
	public const string Offline = ToMenu + "tap SignPlay\ntap LoginPlayOffline\ntap OfflineContinue\nwait 2\n";

	public static string Run(string script, string args = "", string proxy = "http://127.0.0.1:9")
	{
		if (!args.Contains("--data"))
			args += " --data " + Folder();
		ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Player.dll") + " --seed 4 " + args)
			{ RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
		start.Environment["http_proxy"] = proxy;
		using Process p = Process.Start(start);
		// Stderr is drained asynchronously so a full error pipe cannot stall the player while
		// stdout is read to the end.
		p.BeginErrorReadLine();
		p.StandardInput.Write(script);
		p.StandardInput.Close();
		string output = p.StandardOutput.ReadToEnd();
		p.WaitForExit();
		return output;
	}

	// Each screen that the script asked for, in order.
	public static string[] Screens(string output) => output.Split("menus:").Skip(1).ToArray();

	public static string Last(string output) => Screens(output).Last();

	public static string Folder() => Directory.CreateTempSubdirectory().FullName;
}

// The score server stand-in on a free loopback port.
sealed class Server : IDisposable
{
	public readonly string Url;
	readonly Process P;

	public Server()
	{
		TcpListener free = new TcpListener(System.Net.IPAddress.Loopback, 0);
		free.Start();
		int port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		Url = "http://127.0.0.1:" + port;
		string bin = AppContext.BaseDirectory.TrimEnd('/');
		// bin ends in the configuration and framework folders: from .../bin/Debug/net10.0 the name
		// taken is Debug, so the server is looked up under its own bin/Debug.
		string dll = Path.GetFullPath(Path.Combine(bin, "../../../../stubs/ScoreServer/bin", Path.GetFileName(Path.GetDirectoryName(bin)), "net10.0/ScoreServer.dll"));
		P = Process.Start(new ProcessStartInfo("dotnet", dll + " --urls " + Url) { RedirectStandardOutput = true });
		// Polls up to 100 times, 100 ms apart, about ten seconds, and returns quietly even if the
		// port never opens.
		for (int i = 0; i < 100; i++)
		{
			try
			{
				new TcpClient("127.0.0.1", port).Dispose();
				return;
			}
			catch (SocketException)
			{
				Thread.Sleep(100);
			}
		}
	}

	public string Get(string page) => new HttpClient().GetStringAsync(Url + "/solitaire-zen/" + page).Result;

	public void Dispose() => P.Kill();
}
