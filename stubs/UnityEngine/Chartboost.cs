// A stand-in for the Chartboost ad service: it records being started and, once started, prints each interstitial it is asked to show.
using System;

namespace ChartboostSDK
{
	public static class Chartboost
	{
		public static bool Started { get; private set; }

		public static void StartWithAppId(string appId, string appSignature)
		{
			Started = appId != string.Empty && appSignature != string.Empty;
		}

		public static void ShowInterstitial(string location)
		{
			if (Started)
				Console.WriteLine("ad " + location);
		}
	}
}
