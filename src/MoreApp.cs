/*
 * Holds one cross-promoted app's image name and per-store identifiers.
 */
using UnityEngine;

[System.Serializable]
public class MoreApp {
	public string ImageName;
	public string AppleID;
	public string BundleIDGoogle;
	public string BundleIDAmazon;
	public string BundleIDWindowsStore;
	public string BundleIDWindowsPhone;
	
	/// <summary>
	/// Arguments are stored in field order, so callers must pass the store IDs in that same order.
	/// </summary>
	public MoreApp(string N, string A, string BG, string BA, string W, string P){
		ImageName = N;
		AppleID = A;
		BundleIDGoogle = BG;
		BundleIDAmazon = BA;
		BundleIDWindowsStore = W;
		BundleIDWindowsPhone = P;
	}
}
