/*
 * Stores a touch id with its current and previous positions.
 */
using UnityEngine;

public class RSTouch {
	
	private int touchID;
	private Vector2 touchPos;
	private Vector2 lastTouchPos;

}
