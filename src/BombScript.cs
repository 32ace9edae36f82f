/*
 * A bomb arms, with a blinking warning, on an impact above relative speed 5 or on contact while
 * moving faster than 2.1. Once armed, FixedUpdate detonates it as soon as its speed drops below
 * 2.1, and any impact above 15 detonates it at once. ExplodeNow acts only if GameManager accepts
 * the explosion: it moves the bomb to the hidden layer, stops simulating it, and plays sound and
 * haptics as the settings allow. The exploding flag ends all further checks.
 */
using UnityEngine;
using System.Collections;
using DigIt;

public class BombScript : MonoBehaviour {
    public AudioSource audioSource;
    public AudioClip[] bombClips;
    public AudioClip beepClip;
	public Renderer renderer;
	
	private Rigidbody2D rigidBody;
	private int soilLayer = 0;
	private Vector2 vel = Vector2.zero;
	private float speed = 0;
	private bool aboutToExplode = false;
	private bool exploding = false;
	// Use this for initialization
	void Start () {
		rigidBody = GetComponent<Rigidbody2D>();
		soilLayer = LayerMask.NameToLayer("soil");		
	}

	void FixedUpdate() {
		if (exploding) return;
		
		vel = rigidBody.velocity;
		speed = vel.magnitude;
			
		// A hard hit that leaves the bomb nearly still detonates it on the next physics step.
		if (aboutToExplode && speed < 2.1f) {
			ExplodeNow();
		}		
	}
	
	public void ExplodeNow() {
		// If the request is declined, the bomb stays armed and FixedUpdate asks again on later
		// steps.
		if (GameManager.instance.TriggerBombExplosion(this)) {
			StopCoroutine("Blink_CR");
			exploding = true;
			aboutToExplode = true;
			gameObject.layer = LayerMask.NameToLayer("hidden");
			rigidBody.simulated = false;
			aboutToExplode = false;
			if (SettingsView.instance.soundOn) {
			    AudioClip newClip = bombClips[Random.Range(0, bombClips.Length)];
				audioSource.clip = newClip;	
				audioSource.Play();
			}
			if (SettingsView.instance.vibrateOn)
				TapticPlugin.TapticManager.Impact(TapticPlugin.ImpactFeedback.Medium);
		}
	}
	
	void OnCollisionStay2D(Collision2D other) {
		float speed = rigidBody.velocity.magnitude;
		if (speed > 2.1f && !aboutToExplode && !exploding) {
			StartCoroutine("Blink_CR");
			aboutToExplode = true;
		}
	}


	void OnCollisionEnter2D(Collision2D other) {
		float speed = rigidBody.velocity.magnitude;
		if (other.relativeVelocity.magnitude > 5f && !aboutToExplode) {
			StartCoroutine("Blink_CR");
			aboutToExplode = true;
		}
		if (other.relativeVelocity.magnitude > 15f) {
			ExplodeNow();
		}
	}

	/// <summary>
	/// The cycle shortens from 0.5 s to 0.1 s over 2 s, half red and half dim, with a beep when
	/// sound is on. Elapsed time is capped at the duration and the loop test is &lt;=, so after 2 s
	/// it keeps blinking every 0.1 s until ExplodeNow stops it.
	/// </summary>
	IEnumerator Blink_CR() {
		float elapsedTime = 0.0f;
		float duration = 2;
		float startWait = 0.5f;
		float startTime = Time.time;
		float endWait = 0.1f;
            
		while(elapsedTime <= duration)
		{
			float wait = RSLerp.EaseOutCubic(startWait, endWait, elapsedTime, duration);
			yield return new WaitForSeconds(wait * 0.5f);
			renderer.materials[1].SetColor("_EmissionColor", Color.red);
			if (SettingsView.instance.soundOn) {
			    audioSource.clip = beepClip;
				audioSource.Play();
			}
			yield return new WaitForSeconds(wait * 0.5f);
			renderer.materials[1].SetColor("_EmissionColor", Color.red * 0.1f);
			
			//update the timer
			elapsedTime = Mathf.Min(duration, Time.time - startTime);
		}
	}	

}
