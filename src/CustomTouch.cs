/*
 * Holds one touch's screen position and phase.
 */
using UnityEngine;

[System.Serializable]
public class CustomTouch
{
	public Vector2 position;
	public TouchPhase phase;

	public CustomTouch(Vector2 Position, TouchPhase Phase)
	{
		position = Position;
		phase = Phase;
	}
}
