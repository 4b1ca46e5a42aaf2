/*
 * Holds the app's global configuration as static fields: per-platform store identifiers, ad
 * network keys, and lists of leaderboards, achievements, cross-promoted apps, languages and
 * unlocks. Callers reach these through the class name without needing an instance, even though the
 * class derives from MonoBehaviour. Leaderboards, Achievements and Unlocks start as empty arrays,
 * so loops over them do nothing until they are filled.
 */
using UnityEngine;

[System.Serializable]
public class App : MonoBehaviour {
	public static string Name = "Solitaire Zen";
	public static string AppleID = "523520602";
	public static string BundleID = "com.evbebex.solitairezenlite";
	public static string GoogleBundleID = "com.evbebex.solitaireZen";
	public static string AmazonBundleID = "com.evbebex.solitaireZen";
	public static string WindowsStoreBundleID = "com.evbebex.solitairezen";
	public static string WindowsPhoneBundleID = string.Empty;
	public static string EvbebexURL = "solitaire-zen";
	public static string SystemName = "SolitaireZen";
	public static string PushName = "SolitaireZen";
	
	public static string GoogleChartboostID = "YOUR_GOOGLE_CHARTBOOST_APP_ID";
	public static string GoogleChartboostSig = "YOUR_GOOGLE_CHARTBOOST_APP_SIGNATURE";
	
	public static string AmazonChartboostID = "YOUR_AMAZON_CHARTBOOST_APP_ID";
	public static string AmazonChartboostSig = "YOUR_AMAZON_CHARTBOOST_APP_SIGNATURE";
	
	public static LeaderboardClass[] Leaderboards = new LeaderboardClass[0];
	
	public static AchievementClass[] Achievements = new AchievementClass[0];
	
	/// <summary>
	/// Each entry gives an image name, an Apple ID, then Google, Amazon, Windows Store and Windows
	/// Phone bundle IDs, with empty strings where a platform is left unset.
	/// </summary>
	public static MoreApp[] MoreApps = new MoreApp[] {new MoreApp("MonsterCrafter","660928091",
			"com.evbebex.monstercrafter",
			"com.evbebex.monstercrafter",
			"com.evbebex.monstercrafter",string.Empty),
		new MoreApp("ShootingShowdown","533969469",
			"com.evbebex.shootingshowdown",
			"com.evbebex.shootingshowdown",
			"com.evbebex.shootingshowdown",string.Empty),
		new MoreApp("Guncrafter","606711756",
			"com.evbebex.guncraft",
			"com.evbebex.guncraft",
			string.Empty,string.Empty),
		new MoreApp("Fiend","572389697",
			"com.evbebex.GunCollector",
			string.Empty,string.Empty,string.Empty),
		new MoreApp("Soccer2014","599502359",
			"com.evbebex.soccershowdown2014",
			string.Empty,string.Empty,string.Empty),
		new MoreApp("BasketballShowdown","567631021",
			"com.evbebex.basketballshowdown",
			string.Empty,string.Empty,string.Empty)};
	
	/// <summary>
	/// Not initialized, so it reads false until something assigns it.
	/// </summary>
	public static bool IsPortrait;
	
	public static SystemLanguage[] SupportedLanguages = new SystemLanguage[] {SystemLanguage.English,
		SystemLanguage.Spanish, SystemLanguage.French, SystemLanguage.Chinese};
	
	public static UnlockClass[] Unlocks = new UnlockClass[0];
}
