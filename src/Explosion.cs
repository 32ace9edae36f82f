/*
 * Turns an effect spawned at a world position into a UI element. Start reparents it under the game
 * view, maps its viewport point to anchored canvas coordinates and destroys it after 3 s. Grow
 * scales it up by half while fading it out over 0.25 s, then destroys it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Explosion : MonoBehaviour {
	public Image image;
	private RectTransform rTRN;
	
	private RectTransform parentTRN;
	private RectTransform canvasTRN;
	
	private float offset;
	private Vector3 currentPos;
	private Vector2 sizeDelta;
	
	void Awake()
	{
		// Cached in Awake so it is ready when Start positions the element.
		rTRN = transform as RectTransform;
	}
	
	// Use this for initialization
	void Start ()
	{
		parentTRN = GameView.instance.transform as RectTransform;
		canvasTRN = UIManager.instance.canvasTransform;
		transform.SetParent(parentTRN);
		transform.localScale = Vector3.one;
		sizeDelta = canvasTRN.sizeDelta;
		// Viewport point (0.75,0.5) with pivot (0.5,0.5) on a 1080×1920 canvas gives the anchored
		// position (270,0).
		currentPos = (Vector2)Camera.main.WorldToViewportPoint(transform.position) - canvasTRN.pivot;
		currentPos.x *= canvasTRN.sizeDelta.x;
		currentPos.y *= canvasTRN.sizeDelta.y;
		currentPos.z = -1;
		rTRN.anchoredPosition3D = currentPos;		
		Destroy(gameObject, 3);
		
	}
	
	IEnumerator Grow()
	{
		float elapsedTime = 0f;
		float duration = 0.25f;
		float startSize = 1;
		float endSize = 1.5f;
		while(elapsedTime < duration)
		{
			float size = RSLerp.EaseOutCubic(startSize, endSize, elapsedTime, duration);
			float alpha = RSLerp.EaseInCubic(1, 0, elapsedTime, duration);
			transform.localScale = Vector3.one * size;
			Color color = Color.white; color.a = alpha;
			image.color = color;
			yield return new WaitForEndOfFrame();
 
			//advance timer
			elapsedTime = Mathf.Min(duration, elapsedTime+Time.deltaTime);
 
		}
		Destroy(gameObject);
	}
}
