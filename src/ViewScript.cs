/*
 * Base for UI views. Each view hides its container on Awake, Show and Hide toggle the container
 * together with an optional layout group, and the button handlers forward to UIManager's state
 * machine.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
	
public class ViewScript : MonoBehaviour
{
	public GameObject container;
	public LayoutGroup layout;
	public Image fade;

	public virtual void Awake(){

		Hide();
	}

	public virtual void Hide(){

		container.SetActive (false);
		if (layout != null) {
			layout.enabled = false;
		}
	}

	public virtual void Show() {

		container.SetActive (true);
		if (layout != null) {
			layout.enabled = true;
		}
	}

	/// <summary>
	/// Fades the overlay alpha from 0 to 0.5 over one second of unscaled time, ending exactly at
	/// 0.5.
	/// </summary>
	IEnumerator ShowFade() {

		float elapsedTime = 0;
		float duration = 1f;
		float startAlpha = 0f;
		float endAlpha = 0.5f;
		Color c = fade.color;
		c.a = startAlpha;
		fade.color = c;

		while (elapsedTime < duration)
		{
			float alpha = RSLerp.EaseInOut(startAlpha, endAlpha, elapsedTime, duration);
			c.a = alpha;
			fade.color = c;
			
			yield return new WaitForEndOfFrame();
			elapsedTime = Mathf.Min(duration, elapsedTime + Time.unscaledDeltaTime);
		}

		c.a = endAlpha;
		fade.color = c;
	}
	
	public virtual void HomeButtonTapped() {
		
		UIManager.StateDidChange(GameState.mainView);
	}
	
	public virtual void BackButtonTapped() {
		
		// Back goes through the UIManager instance because only it holds the stored back state.
		UIManager.instance.BackButtonTapped();
	}
	
	public virtual void StageButtonTapped() {
		
		UIManager.StateDidChange(GameState.stageView);
	}

	public virtual void ShopButtonTapped() {
		
		UIManager.StateDidChange(GameState.shopView);
	}

	public virtual void SettingsButtonTapped() {
		
		UIManager.StateDidChange(GameState.settingsView);
	}
}
