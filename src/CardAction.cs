/*
 * Component storing a card's suit and number as plain integers.
 */
using UnityEngine;

[System.Serializable]
public class CardAction : MonoBehaviour {
	public int Suit;
	public int Number;
}
