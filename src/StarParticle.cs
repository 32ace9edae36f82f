/*
 * Animates one star that starts on the edge of a rectangle, flies outward under a steady downward
 * pull, and shrinks away before destroying itself. Init picks the start point from the particle's
 * index and sets the velocity. Update moves the star and stretches the optional tail along its
 * motion, and Count_CR runs the shrink. All timing uses unscaled delta time.
 */
using UnityEngine;
using System.Collections;

public class StarParticle : MonoBehaviour {
	
	public Vector3 pos;
	public Vector3 move;
	public Vector3 tailScale;
	
	public RectTransform rectTRN;
	public Transform star;
	public Transform tail;
	
	float scale = 1;
	float speed;

	public bool onlyUp = false;
	#region PUBLIC METHODS

	/// <summary>
	/// Maps index/amount plus up to 0.1 of jitter onto the rectangle's perimeter: the top edge left
	/// to right, the right edge downward, the bottom right to left, then the left edge upward. For
	/// a 200 by 100 rect, p1 = 1/3 and p2 = 1/6, so r = 0.4 lands on the right edge 0.4 of the way
	/// down. Values above 1 extend past the end of the left edge.
	/// </summary>
	public void Init(RectTransform rectTransform, int index, int amount, float scale, float maxSpeed){

		this.scale = scale;
		
		pos = rectTransform.position;

		float r = 1f * index / amount;
		float totalLength = (rectTransform.rect.height + rectTransform.rect.width) * 2;
		float p1 = rectTransform.rect.width * 1f / totalLength;
		float p2 = rectTransform.rect.height * 1f / totalLength;
		r += Random.value * 0.1f;
		if (r <= p1) {
			
			this.pos = GetPos (rectTransform.position + Vector3.right * -0.5f * rectTransform.rect.width * scale + Vector3.up * 0.5f * rectTransform.rect.height * scale, rectTransform.position + Vector3.right * 0.5f * rectTransform.rect.width * scale + Vector3.up * 0.5f * rectTransform.rect.height * scale, 0f, p1, r);
		}
		else if (r <= p1 + p2) {
			
			this.pos = GetPos (rectTransform.position + Vector3.right * 0.5f * rectTransform.rect.width * scale + Vector3.up * 0.5f * rectTransform.rect.height * scale, rectTransform.position + Vector3.right * 0.5f * rectTransform.rect.width * scale + Vector3.up * -0.5f * rectTransform.rect.height * scale, p1, p1 + p2, r);
		}
		else if (r <= p1 + p2 + p1) {
			
			this.pos = GetPos (rectTransform.position + Vector3.right * 0.5f * rectTransform.rect.width * scale + Vector3.up * -0.5f * rectTransform.rect.height * scale, rectTransform.position + Vector3.right * -0.5f * rectTransform.rect.width * scale + Vector3.up * -0.5f * rectTransform.rect.height * scale, p1 + p2, p1 + p2 + p1, r);
		}
		else {
			
			this.pos = GetPos (rectTransform.position + Vector3.right * -0.5f * rectTransform.rect.width * scale + Vector3.up * -0.5f * rectTransform.rect.height * scale, rectTransform.position + Vector3.right * -0.5f * rectTransform.rect.width * scale + Vector3.up * 0.5f * rectTransform.rect.height * scale, p1 + p2 + p1, 1f, r);
		}
		move = pos - rectTransform.position;
		move *= Random.Range(0.5f, 1f);
		
		// Dividing x by width/height makes wide rectangles throw stars more steeply.
		float ratio = rectTransform.rect.width / rectTransform.rect.height;
		if (ratio > 0){
			move.x /= ratio;
		}
		else {
			move.y /= ratio;
		}

		if (onlyUp) {
			move.y = Mathf.Abs(move.y);
		}
		
		speed = Random.Range(maxSpeed * 0.25f, maxSpeed);
		// After normalizing, speed alone sets the magnitude, between 75 and 300 times maxSpeed.
		move = move.normalized * speed * 300;
		
		if (tail != null) {

			tailScale = tail.localScale;
		}
		star.localScale = Vector3.one * Random.Range(0.5f, 1.5f);


		StartCoroutine ("Count_CR");
	}
	
	#endregion
	
	#region PRIVATE METHODS

	void Update () {

		// The pull is 400 units per second squared; the canvas scale is applied when the velocity
		// moves the position.
		move += Vector3.down * 400f * Time.unscaledDeltaTime;
		pos += move * scale * Time.unscaledDeltaTime;
		rectTRN.position = pos;

		if (tail != null) {

			// Tail length follows speed: one unit of y scale for every 150 of velocity.
			tailScale.y = move.magnitude / 150;
			tail.localScale = tailScale;
			tail.eulerAngles = Vector3.forward * RSMath.GetAngle(move.x, -move.y, true);
		}
	}

	Vector3 GetPos (Vector3 pos1, Vector3 pos2, float p1, float p2, float p) {
		
		float r = (p - p1) / (p2 - p1);
		Vector3 v = pos2 - pos1;
		return pos1 + v * r;
	}
	
	IEnumerator Count_CR () {
		// Faster stars shrink more slowly, taking three seconds per unit of speed.
		float duration = 3f * speed;
		float elapsedTime = 0;
		float startSize = 1; 
		float endSize = 0.001f;
		float size = startSize;
		while (elapsedTime < duration)
		{
			size = RSLerp.EaseInOutCubic(startSize, endSize, elapsedTime, duration);
			transform.localScale = Vector3.one * size;
			
			yield return new WaitForEndOfFrame();
			elapsedTime = Mathf.Min(duration, elapsedTime + Time.unscaledDeltaTime);
		}
		
		Destroy(gameObject);
	}
	
	#endregion
}
