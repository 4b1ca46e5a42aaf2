/*
 * Pairs an unlockable item's name with an integer value.
 */
using UnityEngine;

[System.Serializable]
public class UnlockClass {
	public string Name;
	public int Value;
	
	public UnlockClass(string N, int V){
		Name = N;
		Value = V;
	}
}
