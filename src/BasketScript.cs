/*
 * Flashes a basket's first material emission toward a fixed tint and back when BallScript reports
 * a matching-color hit, at most once per 0.5 s. Setup stores the ball item whose color is
 * compared.
 */
using UnityEngine;
using System.Collections;
using DigIt;

public class BasketScript : MonoBehaviour {
	[HideInInspector]
	public BallItem ballItem;
	private int index;
	
	
	public Renderer rend;
	private float lastHit = 0;
	private Color srcColor;
	private Color dstColor;
	// Use this for initialization
	void Start () {
		// The resting emission color is captured in Start, which must run before any highlight.
		srcColor = rend.materials[0].GetColor("_EmissionColor");
		dstColor = new Color(176f / 255f, 240f / 255f, 192f / 255f);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Setup(BallItem ballItem, int index) {
		this.ballItem = ballItem;
		this.index = index;
	}
	
	public void HiliteBasket() {
		// Hits within 0.5 s of the last highlight are ignored; later ones restart the flash from
		// the beginning.
		if (Time.time < (lastHit + 0.5f)) return;
		
		lastHit = Time.time;
		
		StopCoroutine("HiliteBasketCR");
		StartCoroutine("HiliteBasketCR");
		
	}

	/// <summary>
	/// Tweens 0.08 s up and 0.3 s back using scaled deltaTime, so the flash freezes while the time
	/// scale is zero.
	/// </summary>
	IEnumerator HiliteBasketCR()
	{
		float elapsedTime = 0.0f;
		float duration = 0.08f;
		Debug.Log ("srcColor:" + srcColor);
		
		while(elapsedTime < duration)
		{
			Color newColor = RSLerp.LinearTween(srcColor, dstColor, elapsedTime, duration);
			rend.materials[0].SetColor("_EmissionColor", newColor);
			//update the timer
			elapsedTime = Mathf.Min(duration, elapsedTime+Time.deltaTime);
 
			yield return new WaitForEndOfFrame();
		}
		
		
		elapsedTime = 0.0f;
		duration = 0.3f;		
		while(elapsedTime < duration)
		{
			Color newColor = RSLerp.LinearTween(dstColor, srcColor, elapsedTime, duration);
			rend.materials[0].SetColor("_EmissionColor", newColor);
			//update the timer
			elapsedTime = Mathf.Min(duration, elapsedTime+Time.deltaTime);
 
			yield return new WaitForEndOfFrame();
		}

	}
}
