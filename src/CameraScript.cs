/*
 * Places the camera so a 40-unit width fits the screen, recomputing only when the aspect changes,
 * with the aspect capped at 9:16.
 */
using UnityEngine;


public class CameraScript : MonoBehaviour {
	private float aspect;
	public Canvas canvas;
	private float fWidth = 40;
	// Use this for initialization
	void Start () {
		aspect = 0;
		Update ();
		
	}
	
	// Update is called once per frame
	void Update () {
		float newAspect = Screen.width * 1.0f / Screen.height;
		newAspect = Mathf.Min(newAspect, 9.0f / 16.0f);
		if (aspect == newAspect)
			return;
	
		aspect = newAspect;
		// At 9:16 the visible height is 71.1. With a 60° field of view, the distance is
		// 71.1/(2·tan 30°) ≈ 61.6, the height is 27.4 and the canvas plane is at 41.6.
		float distance = fWidth / aspect;
		distance /= (2.0f * Mathf.Tan(0.5f * Camera.main.fieldOfView * Mathf.Deg2Rad));
		
		Vector3 point = Camera.main.transform.position;
		point.z = -distance;
		point.y = distance / 2.25f;
		transform.position = point;
		
		canvas.planeDistance = Mathf.Abs(point.z) - 20;
	}
}
