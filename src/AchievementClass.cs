/*
 * Serializable record describing one achievement and its tracked progress.
 */
using UnityEngine;

[System.Serializable]
public class AchievementClass {
	public string Name;
	public string Description;
	public string ID;
	public float Progress;
	public int Value;
	public bool LocalReported;
	public bool GameCenterOnly;
	
	/// <summary>
	/// Progress and LocalReported are not set here, so they start at 0 and false.
	/// </summary>
	public AchievementClass(string N, string D, string I, int V, bool GCO){
		Name = N;
		Description = D;
		ID = I;
		Value = V;
		GameCenterOnly = GCO;
	}
}
