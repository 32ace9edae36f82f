/*
 * Freezes an obstacle's Rigidbody2D for a pause and restores its motion on resume, and records or
 * replays its pose for a solution playback. Setup must run first: it sets the index that playback
 * entries are matched by and the position that movement is measured from.
 */
using UnityEngine;

public class ObstacleScript : MonoBehaviour {
	[HideInInspector]
	public int index;
	[HideInInspector]
	public bool paused = false;
	protected Vector2 savedVelocity;
	protected float savedAngularVelocity;
	protected Vector3 lastPos;

	public virtual void Setup(Obstacle obstacle, int index)
	{
		this.index = index;
		lastPos = transform.position;
	}

	public virtual void Pause()
	{
		Rigidbody2D body = GetComponent<Rigidbody2D>();
		if ( body == null ) return;
		// Guards against a second Pause, which would overwrite the saved motion with the zeros set
		// below.
		if ( paused ) return;

		savedVelocity = body.velocity;
		savedAngularVelocity = body.angularVelocity;
		body.velocity = Vector2.zero;
		body.angularVelocity = 0;
		// Kinematic so that gravity and collisions don't move the body while it is paused.
		body.isKinematic = true;
		paused = true;
	}

	public virtual void Resume()
	{
		Rigidbody2D body = GetComponent<Rigidbody2D>();
		if ( body == null ) return;
		if ( !paused ) return;

		body.isKinematic = false;
		body.velocity = savedVelocity;
		body.angularVelocity = savedAngularVelocity;
		body.WakeUp();
		paused = false;
	}

	public virtual void RecordChanges(SolutionPlaybackFrame frame)
	{
		// An entry is added only after the obstacle has moved at least 0.01 units since the last
		// one; a turn without movement records nothing.
		if ((lastPos - transform.position).magnitude < 0.01f) {
			return;
		}
		frame.pList.Add(new SolutionPlayback(PlaybackItem.obstacle, index, transform.position, transform.eulerAngles.z));
		lastPos = transform.position;
	}

	public virtual void Playback(SolutionPlayback playback) {
		if (playback.item == PlaybackItem.obstacle && playback.i == index) {
			transform.position = playback.ToVector3(transform.position.z);
			transform.eulerAngles = playback.ToEulerAngle();
		}
	}
}
