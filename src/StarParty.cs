/*
 * Bursts a set number of StarParticle copies around a target rectangle, and can do so on enable.
 * When moveOnEnable is set, it first reparents itself under the game view and turns its world
 * position into canvas coordinates.
 */
using UnityEngine;

public class StarParty : MonoBehaviour {
	
	#region PUBLIC FIELDS
	
	public Transform particlePrefab;
	public RectTransform rectTRN;
	public RectTransform partyTRN;

	public bool playOnEnable;
	
	public int amount = 20;
	public float maxSpeed = 1f;
	#endregion
	public bool moveOnEnable;
	#region PUBLIC METHODS
	
	void OnEnable () {

		if (moveOnEnable) {
			
			RectTransform viewTRN = GameView.instance.transform as RectTransform;
			RectTransform canvasTRN = UIManager.instance.canvasTransform;
			transform.SetParent(viewTRN);
			transform.localScale = Vector3.one;

			Vector2 canvasSize = canvasTRN.sizeDelta;
			// Viewport coordinates minus the canvas pivot, scaled by canvas size, give an anchored
			// position: viewport (0.5, 0.5) with pivot (0.5, 0.5) maps to (0, 0).
			Vector3 screenPos = Camera.main.WorldToViewportPoint(transform.position) - (Vector3)canvasTRN.pivot;
			screenPos.x *= canvasTRN.sizeDelta.x;
			screenPos.y *= canvasTRN.sizeDelta.y;
			screenPos.z = -1;
			rectTRN.anchoredPosition3D = screenPos;



		}
		if (playOnEnable) {

			Show();
		}
	}
	void Start () {
	
	}
	
	public void Show(){

		if (DigIt.GameManager.instance == null) return;
		float canvasScale = UIManager.instance.canvasTransform.localScale.x;

		for (int i = 0; i < amount; i++) {
			
			Transform particleTRN = particlePrefab;
			RectTransform particle = Instantiate (particlePrefab) as RectTransform;
			particle.SetParent (transform);
			particle.gameObject.SetActive(true);
			particle.localScale = Vector3.one;
			
			StarParticle starParticle = particle.GetComponent <StarParticle> ();
			// Passing each index spreads the particles evenly around the edges of partyTRN.
			starParticle.Init(partyTRN, i, amount, canvasScale, maxSpeed);
		}


	}
	
	#endregion
}
