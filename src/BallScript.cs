/*
 * Drives one physics ball. Setup caches the rigidbody and layer ids and picks a material by color.
 * It must run before the first FixedUpdate, which reads the rigidbody. FixedUpdate slows the ball
 * and, once it stops, checks the baskets. Collision callbacks damp speed on soil, store the
 * contact angle that Update applies to rotateObject, start the squash animation, basket highlight,
 * haptics and impact sounds. Stay and exit drive a looping roll sound that fades out. Pause and
 * Resume freeze and restore the velocity, and RecordChanges and Playback exchange position frames
 * keyed by index.
 */
using UnityEngine;
using System.Collections;
using DigIt;


public class BallScript : MonoBehaviour {
	[HideInInspector]
	public bool inBasket = false;
	[HideInInspector]
	public bool isMoving = false;
	[HideInInspector]
	public BallItem ballItem;
	[HideInInspector]
	public float speed = 0;
	
	public Material materialGreen;
	public Material materialYellow;
	public Material materialBlue;
	
	public Renderer renderer;
	public Renderer shine;
	public Transform scaleObject;
	public Transform rotateObject;
	public Transform shineObject;	

	[HideInInspector]
	public Material currentMaterial;
	
	public AudioSource rollSource;
	
	public AudioClip sandLoop;
	public AudioClip wallLoop;
	public AudioClip woodLoop;
	
	public AudioSource audioSource;
	
	public AudioClip[] sandClips;
	public AudioClip[] woodClips;
	public AudioClip[] wallClips;
	public AudioClip[] ballClips;
	
	private AudioClip[] audioClips;
	
	private Rigidbody2D rigidbody;
	/// <summary>
	/// Resolved by name in Setup; until then it is 0.
	/// </summary>
	private int soilLayer = 0;
	private int basketLayer = 0;
	/// <summary>
	/// Velocity sampled in the last FixedUpdate, so in a collision callback it still holds the
	/// direction from before the contact.
	/// </summary>
	private Vector2 vel = Vector2.zero;

	[HideInInspector]
	public bool paused = false;
	private Vector2 savedVelocity;
	/// <summary>
	/// Z angle from the ball's center toward its latest contact point, applied to rotateObject in
	/// Update.
	/// </summary>
	private Vector3 ballAngle;
	private float savedAngularVelocity;
	/// <summary>
	/// Starts at the zero vector, so a ball sitting at the origin is not recorded until it moves.
	/// </summary>
	private Vector3 lastPos;
	public int index;
	
	public void Setup(BallItem ballItem, int index)
	{
		this.ballItem = ballItem;
		this.index = index;
		// Render queue 2000 is Unity's opaque geometry queue.
		shine.material.renderQueue = 2000;
		
		rigidbody = GetComponent<Rigidbody2D>();
		soilLayer = LayerMask.NameToLayer("soil");
		basketLayer = LayerMask.NameToLayer("basket_ball");

		// Green stays the default when the color matches none of the cases.
		currentMaterial = materialGreen;
		switch(ballItem.ballColor)
		{
		case BallItem.BallColor.Green:
			currentMaterial = materialGreen;
			break;
		case BallItem.BallColor.Yellow:
			currentMaterial = materialYellow;
			break;
		case BallItem.BallColor.Blue:
			currentMaterial = materialBlue;
			break;
		}
		renderer.material = currentMaterial;
		// The roll loop stays silent until a stay contact sets its volume.
		rollSource.volume = 0f;
	}	

	void Update() {
		// Uses world euler angles, so the contact direction holds however the body rotates.
		rotateObject.eulerAngles = ballAngle;
	}
	
	void FixedUpdate() {
		vel = rigidbody.velocity;
		speed = vel.magnitude;
		
		if ( !isMoving && speed > 0.5) {
			isMoving = true;
		}
		if (isMoving) {
			// Below speed 2, 0.01 is taken off each physics step and the velocity keeps its
			// direction. At speed 1.0, about 100 steps of this decrement alone reach zero.
			if (speed < 2) {
				speed -= 0.01f;
				if (speed < 0) speed = 0;
				rigidbody.velocity = speed * rigidbody.velocity.normalized;	
			}
		}
		
		// Runs only on the moving-to-stopped transition, so a resting ball checks the baskets
		// once.
		if (isMoving && speed < 0.01) {
			rigidbody.velocity = Vector3.zero;
			speed = 0;
			vel = Vector3.zero;
			isMoving = false;
			CheckBallInBasket();
		}		
		
	}
	
	void LateUpdate() {
		// Keeps the shine at zero world rotation after all Update calls, so the highlight doesn't
		// spin with the ball.
		shineObject.eulerAngles = Vector3.zero;
	}
	
	public void CheckBallInBasket()
	{
		if ( !inBasket) {
			foreach(BallItem basketBallItem in GameManager.instance.levelData.ballItems)
			{
				{
					// The target point is 0.67 above basketPos. For a basket at (2,3), the target
					// is (2,3.67); a ball at (2.1,3.7) is about 0.104 away, under 0.15, so it
					// counts as entered.
					float distance = ((Vector2)(transform.position) - (basketBallItem.basketPos + 0.67f * Vector2.up)).magnitude;
					if (distance < 4) {
					}
					if (distance < 0.15) {
						inBasket = true;
						// Success only when the basket and ball colors match. A wrong color still
						// sets inBasket and is reported.
						bool success = (basketBallItem.ballColor == this.ballItem.ballColor);
						GameManager.instance.BallEnteredBasket(this, basketBallItem, success);
					}					
				}
			}

		}
	}

	
	void OnCollisionEnter2D(Collision2D collision) {
		if (collision.gameObject.layer == soilLayer) {
			float startSpeed = rigidbody.velocity.magnitude;
			// m is the cosine between the directions before and after contact. Below 0.7 (about
			// 46°) it becomes 0, so the new speed is the post-contact speed minus 0.1.
			float m = Vector2.Dot(vel.normalized, rigidbody.velocity.normalized);
			if (m < 0.7)
				m = 0;
			// Blends toward the pre-contact speed. With startSpeed 3, prior speed 5 and m 0.9, the
			// result is 3+0.9*2-0.1 = 4.7.
			speed = startSpeed+m*(speed-startSpeed)-0.1f;
			if (speed < 0) speed = 0;
			rigidbody.velocity = speed * rigidbody.velocity.normalized;			
		}
	
		Vector2 point = collision.contacts[0].point;
		ballAngle = Vector3.forward * RSMath.GetAngle((point.x - transform.position.x),(point.y - transform.position.y), false);
		
		
		float relativeVelocity = collision.relativeVelocity.magnitude;
		// Impacts under 1 end here, after the soil damping and angle update but before any squash,
		// highlight, haptic or sound.
		if (relativeVelocity < 1) return;
		
		if ( relativeVelocity > 6 ) {
			// Squashes at most once per 0.3 s. lastSquish starts at -10, so the first hard hit
			// always qualifies.
			if (Time.time > (lastSquish + 0.3f)) {
				StopCoroutine("Squish_CR");
				StartCoroutine("Squish_CR", collision.contacts[0].relativeVelocity.magnitude);
				lastSquish = Time.time;
			}		
		}		
		
		if (collision.gameObject.layer == basketLayer) {
			Debug.Log ("collide with basket");
			BasketScript basket = collision.gameObject.GetComponent<BasketScript>();
			if ( basket.ballItem.ballColor == ballItem.ballColor ) {
				basket.HiliteBasket();
			}
			// The haptic pulse fires only for hard hits against baskets.
			if ( relativeVelocity > 12 && SettingsView.instance.vibrateOn) {
				TapticPlugin.TapticManager.Impact(TapticPlugin.ImpactFeedback.Medium);
			}
		}
		
		
		if ( SettingsView.instance.soundOn ) {
			// Untagged colliders fall back to the sand clips.
			AudioClip[] wantedSoundType = sandClips;
			if (collision.collider.tag == "sand") 	wantedSoundType = sandClips;
			if (collision.collider.tag == "soil") 	wantedSoundType = sandClips;
			if (collision.collider.tag == "wood") 	wantedSoundType = woodClips;
			if (collision.collider.tag == "wall") 	wantedSoundType = wallClips;
			if (collision.collider.tag == "stone") 	wantedSoundType = wallClips;
			if (collision.collider.tag == "ball") 	wantedSoundType = ballClips;
			
			// While a clip from another surface is playing, the new impact stays silent rather
			// than cutting it off; a hit on the same surface restarts the sound.
			if (audioSource.isPlaying && audioClips != wantedSoundType) {
				return;
			}
			
		    audioClips = wantedSoundType;

			// 0.01 volume per unit of relative speed, e.g. 30 gives 0.3.
			audioSource.volume = collision.relativeVelocity.magnitude * 0.01f;
						
			// Each clip array needs at least one clip. With more than one, the reroll avoids
			// repeating the clip that just played.
			AudioClip newClip = audioClips[Random.Range(0, audioClips.Length)];
		    while (audioClips.Length > 1 && newClip == audioSource.clip)
		        newClip = audioClips[Random.Range(0, audioClips.Length)];
		
		    audioSource.clip = newClip;
		    audioSource.Play();			
		}
	}

	void OnCollisionStay2D(Collision2D collision) {
		if ( SettingsView.instance.soundOn ) {
			AudioClip clip = null;
			if (collision.collider.tag == "wall")
				clip = wallLoop;		
			if (collision.collider.tag == "stone")
				clip = wallLoop;
			if (collision.collider.tag == "sand")
				clip = sandLoop;
			if (collision.collider.tag == "soil")
				clip = sandLoop;
			if (collision.collider.tag == "wood")
				clip = woodLoop;

			// Cancels a pending fade while contact continues, so the loop doesn't fade out during
			// a roll.
			StopCoroutine("FadeRoll");
			if (clip != rollSource.clip) {
				rollSource.clip = clip;
				rollSource.Play();
			}
			// 0.05 per unit of speed, clamped: speed 10 gives 0.5 and speed 20 or more gives full
			// volume.
			rollSource.volume = Mathf.Clamp01(rigidbody.velocity.magnitude * 0.05f);
		}
		Vector2 point = collision.contacts[0].point;
		ballAngle = Vector3.forward * RSMath.GetAngle((point.x - transform.position.x),(point.y - transform.position.y), false);
	}

	void OnCollisionExit2D(Collision2D collision) {
		AudioClip clip = null;
		if (collision.collider.tag == "wall")
			clip = wallLoop;		
		if (collision.collider.tag == "stone")
			clip = wallLoop;
		if (collision.collider.tag == "sand")
			clip = sandLoop;
		if (collision.collider.tag == "soil")
			clip = sandLoop;
		if (collision.collider.tag == "wood")
			clip = woodLoop;

		
		// Fades only if the surface being left owns the loop now playing, so leaving a surface
		// with a different loop doesn't silence the roll.
		if (rollSource.clip == clip) {
			StartCoroutine("FadeRoll");
		}
	}
	
	/// <summary>
	/// Eases the current volume to zero over 0.2 s of unscaled time, so it also finishes while the
	/// time scale is zero.
	/// </summary>
	IEnumerator FadeRoll() {
		float duration = 0.2f;
		float elapsedTime = 0.0f;
		float startVolume = rollSource.volume;
		while(elapsedTime < duration)
		{
			rollSource.volume = RSLerp.EaseInCubic(startVolume, 0f, elapsedTime, duration);
 
			//wait one frame before continuing
			yield return new WaitForEndOfFrame();
 
			//advance timer
			elapsedTime = Mathf.Min(duration, elapsedTime+Time.unscaledDeltaTime);
		}
		
		rollSource.volume = 0f;		
	}
	
	
	
	private float lastSquish = -10;
	/// <summary>
	/// Maps the impact speed over 0 to 40 into a deformation up to 0.1, narrows and heightens
	/// scaleObject by that amount, then bounces it back to 1 over 1 s of unscaled time.
	/// </summary>
	IEnumerator Squish_CR(float speed) {
		float deform = RSLerp.EaseInCubic(0f, 0.1f, RSMath.ProgressInIntervall(speed, 0, 40), 1);
		float duration = 1;
		float elapsedTime = 0.0f;
		
		float startWidth = 1f - deform;
		float startHeight = 1f + deform;
		
		while(elapsedTime < duration)
		{
			float width = RSLerp.EaseOutBounce(startWidth, 1, elapsedTime, duration);
			float height = RSLerp.EaseOutBounce(startHeight, 1, elapsedTime, duration);
			
			scaleObject.localScale = Vector3.up * height + Vector3.right * width + Vector3.forward;
 					
			//wait one frame before continuing
			yield return new WaitForEndOfFrame();
 
			//advance timer
			elapsedTime = Mathf.Min(duration, elapsedTime+Time.unscaledDeltaTime);
		}
		
		scaleObject.localScale = Vector3.one;
	}
	
	void OnTriggerEnter2D(Collider2D other) {
		// Deactivates any trigger object on layer 14 that the ball touches.
		if (other.gameObject.layer == 14) {
			other.gameObject.SetActive(false);
		}
	}

	public void BombDidExplode(BombScript bomb)
	{
		// The distance is clamped to at least 6, so every ball within 6 gets the full impulse.
		// With bombForce 300, a ball 3 away gets 300/6 = 50 and one 12 away gets 25, pushed
		// directly away from the bomb.
		Vector3 distance = transform.position - bomb.transform.position;
		float totDistance = distance.magnitude;
		if (totDistance < 6)
			totDistance = 6;
		if (totDistance == 0) return;

		Vector3 force = GameGlobals.bombForce * distance.normalized / totDistance;
		
		if (rigidbody != null)
			rigidbody.AddForce(force, ForceMode2D.Impulse);
	}
	
	public void DidTilt(Vector3 tilt)
	{		
		if (rigidbody != null) {

			// Vertical tilt gets 1.2 times the weight. With tiltForce 200, a tilt of (0.1,0.5)
			// pushes with (20,120).
			tilt.y *= 1.2f;
			rigidbody.AddForce(GameGlobals.tiltForce * tilt, ForceMode2D.Force);
		}
	}

	public void Pause()
	{
		Rigidbody2D body = GetComponent<Rigidbody2D>();
		if ( body == null ) return;
		// A second Pause returns here, so the saved velocities are not overwritten with zeros.
		if ( paused ) return;
		
			savedVelocity = body.velocity;
			savedAngularVelocity = body.angularVelocity;

			body.velocity = Vector2.zero;
			body.angularVelocity = 0;
			// Kinematic mode keeps the physics from moving the ball until Resume.
			body.isKinematic = true;
			paused = true;
	}
	
	public void Resume()
	{
		Rigidbody2D body = GetComponent<Rigidbody2D>();
		if ( body == null ) return;
		if ( !paused ) {
			Debug.Log ("not paused");
			return;
		}		
		body.isKinematic = false;
		body.velocity = savedVelocity;
		body.angularVelocity = savedAngularVelocity;
		// Wakes the body so the restored velocity takes effect even if it was asleep.
		body.WakeUp();
		paused = false;
		
		// Gives a ball that is resting at a basket point another basket check.
		CheckBallInBasket();
	}
	
	public void RecordChanges(SolutionPlaybackFrame frame)
	{
		// Skips moves under 0.01, and rotation-only changes are never recorded.
		if ((lastPos - transform.position).magnitude < 0.01f) {
			return;
		}
		frame.pList.Add(new SolutionPlayback(PlaybackItem.ball, index, transform.position, transform.eulerAngles.z, PlaybackAction.Default));
		lastPos = transform.position;
	}
	
	public void Playback(SolutionPlayback playback) {
		if (playback.item == PlaybackItem.ball && playback.i == index) {
			// Keeps the current z and takes x and y from the frame.
			transform.position = playback.ToVector3(transform.position.z);
			transform.eulerAngles = playback.ToEulerAngle();		
		}
	}	
}
