/*
 * Slides a skip button between a hidden height of y 70 and a shown height of y -35 with a
 * half-second eased coroutine, and hides it when it is dragged upward. The moving flag and
 * isShowing together decide whether Show or Hide may start a slide, so calls made during a slide
 * are dropped.
 */
using UnityEngine;
using System.Collections;
using DigIt;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

public class SkipButton : MonoBehaviour, IDragHandler {


	public RectTransform trn;
	bool moving;
	[HideInInspector]
	public bool isShowing;

	/// <summary>
	/// Starts at the hidden height, which matches the false default of isShowing.
	/// </summary>
	void Awake() {
		Vector2 pos = trn.anchoredPosition;
		pos.y = 70f;
		trn.anchoredPosition = pos;
	}

	// Leaving the view stops the slide's coroutine, so the next Show or Hide may start another.
	void OnDisable() {
		moving = false;
	}

	public void OnDrag(PointerEventData data) {

		// Only an upward drag of more than one unit in a single event hides the button.
		if (data.delta.y > 1f) {
			Hide();
		}
	}

	public void Show() {
		
		if (moving) return;
		if (isShowing) return;
		StopCoroutine("MoveSkipButton_CR");
		StartCoroutine("MoveSkipButton_CR", -35f);
		isShowing = true;
	}
	
	public void Hide() {
		
		if (moving) return;
		if (!isShowing) return;
		if (!gameObject.activeInHierarchy) return;
		StopCoroutine("MoveSkipButton_CR");
		StartCoroutine("MoveSkipButton_CR", 70);

		isShowing = false;
	}

	IEnumerator MoveSkipButton_CR (float targetY) {

		moving = true;
		
		float duration = 0.5f;
		float elapsedTime = 0;

		Vector2 pos = trn.anchoredPosition;
		float startY = pos.y;

		while (elapsedTime < duration)
		{
			pos.y = RSLerp.EaseInOutCubic(startY, targetY, elapsedTime, duration);
			trn.anchoredPosition = pos;
			
			yield return new WaitForEndOfFrame();
			// Unscaled time keeps the slide running while the time scale is zero.
			elapsedTime = Mathf.Min(duration, elapsedTime + Time.unscaledDeltaTime);
		}

		pos.y = targetY;
		trn.anchoredPosition = pos;
		
		moving = false;
	}

}
