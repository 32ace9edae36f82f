/*
 * An obstacle whose physics sits on a separate door object. It freezes and restores the door's
 * rigidbody on pause, records and replays the door's rotation for solution playback, and pushes
 * the door away from bomb explosions.
 */
using UnityEngine;

public class TrapDoorScript : ObstacleScript {
	public GameObject door;
	float lastRotation;

	void Start () {
	
	}
	
	void Update () {
	
	}

	/// <summary>
	/// Saves the velocities before making the body kinematic; the paused flag keeps a second call
	/// from overwriting them with zeros.
	/// </summary>
	public override void Pause() {

		Rigidbody2D body = door.GetComponent<Rigidbody2D>();
		if (body == null) {
			return;
		}

		if (paused) {
			Debug.Log ("already paused");
			return;
		}

		savedVelocity = body.velocity;
		savedAngularVelocity = body.angularVelocity;
		
		body.velocity = Vector2.zero;
		body.angularVelocity = 0f;
		body.isKinematic = true;
		paused = true;
	}

	public override void Resume() {

		Rigidbody2D body = door.GetComponent<Rigidbody2D>();
		if (body == null) {
			return;
		}

		if (!paused) {
			Debug.Log ("not paused");
			return;
		}
		
		body.isKinematic = false;
		body.velocity = savedVelocity;
		body.angularVelocity = savedAngularVelocity;
		body.WakeUp();
		paused = false;
	}

	public override void RecordChanges(SolutionPlaybackFrame frame) {

		// Records only when the door has turned 0.1 degrees or more since the last record. Euler
		// angles wrap at 360, so a move from 359.95 to 0.02 counts as a large change.
		if (Mathf.Abs(lastRotation - door.transform.eulerAngles.z) < 0.1) {
			return;
		}
		Debug.Log ("trapdoor record: " + door.transform.eulerAngles.z + " index:" + index);
		frame.pList.Add(new SolutionPlayback(PlaybackItem.obstacle, index, transform.position, door.transform.eulerAngles.z)); 
		lastPos = transform.position;
		lastRotation = door.transform.eulerAngles.z;
	}

	public override void Playback(SolutionPlayback playback) {

		if (playback.item == PlaybackItem.obstacle && playback.i == index) {
			
			transform.position = playback.ToVector3(transform.position.z);
			door.transform.eulerAngles = playback.ToEulerAngle();			
		}
	}

	public void BombDidExplode(BombScript bomb) {
		
		Debug.Log ("here");
		Vector3 diff = transform.position - bomb.transform.position;
		float dist = diff.magnitude;
		// The minimum distance of 6 caps the impulse, which falls off as 1/distance; it is applied
		// 12 units left of the obstacle's position.
		if (dist < 6) {
			dist = 6;
		}
		
		Rigidbody2D body = door.GetComponent<Rigidbody2D>();
		if (body != null) {
			Debug.Log ("here");
			
			Vector2 offset = new Vector2 (-12f, 0f);
			body.AddForceAtPosition (GameGlobals.bombForce * diff.normalized / dist, (Vector2)transform.position + offset, ForceMode2D.Impulse);
		}
	}
}
