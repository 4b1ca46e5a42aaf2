/*
 * Serializable record for one leaderboard: its name, ID, score and visibility flags.
 */
using UnityEngine;

[System.Serializable]
public class LeaderboardClass {
	public string Name;
	public string ID;
	public int Score;
	public bool GameCenterOnly;
	public bool Invisible;
	
	/// <summary>
	/// Score is not set here, so it starts at 0.
	/// </summary>
	public LeaderboardClass(string N, string I, bool GCO, bool V){
		Name = N;
		ID = I;
		GameCenterOnly = GCO;
		Invisible = V;
	}
}
