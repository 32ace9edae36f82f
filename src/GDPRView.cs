/*
 * Decides at startup whether to show the consent view: only when the device region is in a fixed
 * country list and the stored "GDPR" preference is still 0. The terms button opens the terms page
 * and reveals the decline button. Declining limits ads to non-personalised ones, and both decline
 * and OK store 1 so the view never shows again.
 */
using UnityEngine;
using DigIt;
using UnityEngine.Events;

public class GDPRView : ViewScript
{
	public static GDPRView instance;
	public GameObject declineButton;
	GameState oldState;
	
	public override void Awake(){
		instance = this;
		base.Awake();
	}

	void Start(){
		// Decline stays hidden until TOSButtonTapped has opened the terms.
		declineButton.SetActive(false);
		
		string regionCode = PreciseLocale.GetRegion();
		
		
		string[] countries = new string[]
		{
			"AT","BE","BG","HR","CY","CZ",
			"DK","EE","FI","FR","DE","GR",
			"HU","IE","IT","LV","LT","LU",
			"MT","NL","PL","PT","RO","SK",
			"SI","ES","SE","GB"
		};
		
		// IndexOf gives -1 when the region is not in the list, so those players never see the
		// view.
		var found = System.Array.IndexOf(countries, regionCode);

		if(found>-1){
			Debug.Log("GDPC: Country "+regionCode+" is member of EU");
			if(PlayerPrefs.GetInt("GDPR",0)==0)Show();
		}
		else{
			Debug.Log("GDPC: Country "+regionCode+" is NOT member of EU");
		}
	}
	
	public void TOSButtonTapped(){
		var TOS_url = GameManager.instance.localDB.GetAppConfigString("TOS_url");
		var language = LocalizationManager.instance.language;
		Application.OpenURL(TOS_url+"?language="+language);
		declineButton.SetActive(true);
	}
	
	public void DeclineButtonTapped(){
		AdsManager.instance.GDPR_OnlyNonPersonalAdsAccepted();
		PlayerPrefs.SetInt("GDPR",1);
		this.Hide();
	}
	
	public void OKButtonTapped(){
		PlayerPrefs.SetInt("GDPR",1);
		this.Hide();
	}
}
