/*
 * Tracks a smoothed frame rate every frame and switches QualitySettings between levels 0 and 1
 * when the rate crosses a low or high threshold, optionally showing the rate in a text label built
 * at start under the UI Manager object.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptimizeFPS : MonoBehaviour
{
	/// <summary>
	/// Set by the first instance to wake; later instances leave it unchanged.
	/// </summary>
	public static OptimizeFPS instance = null;
	
	private const float lowerThreshold = 40f;
	/// <summary>
	/// The gap between 40 and 56 keeps a rate sitting near one bound from flipping quality back and
	/// forth every frame.
	/// </summary>
	private const float higherThreshold = 56f;
	
	private Text debugText;
	private int counter, changeNum;
	public float fps = 60f;
	bool debugFPS = true;
	public bool isHighEnd = true;
	
	void Awake(){
		if (instance == null){
			instance = this;
		}
	}
	
	void Start(){
		QualitySettings.SetQualityLevel (0);
		debugFPS = (PlayerPrefs.GetInt("ShowFPS", 0)==1);
		if (Debug.isDebugBuild)
			debugFPS = true;
		if (debugFPS){
			debugText = CreateText(transform, 0, 0, "FPS", 11, Color.blue);
		}
	}
	
	void Update(){

		// Guards the division below, since deltaTime is zero while time is paused.
		if (Time.deltaTime == 0)
					return;
		counter ++;

		// Moving average that gives each new frame 2% weight: at 60, one 0.05 s frame gives
		// 0.98*60 + 0.02*20 = 59.2, so brief stalls barely move it.
		fps = 0.98f * fps + 0.02f * (1.0f / Time.deltaTime);

		if (counter % 20 == 0 && debugText){
			debugText.text = fps.ToString("0.0");
		}
		
		if (isHighEnd && fps < lowerThreshold){
			isHighEnd = false;
			QualitySettings.SetQualityLevel(1);
			Debug.Log ("LOW end fps:"+fps);
			changeNum ++;
		}
		// changeNum counts drops, so after the second drop quality stays at level 1.
		if (!isHighEnd && fps > higherThreshold && changeNum < 2){
			isHighEnd = true;
			QualitySettings.SetQualityLevel(0);
			Debug.Log ("high end fps:"+fps);
		}

	}
	
	private Text CreateText(Transform canvas_transform, float x, float y, string text_to_print, int font_size, Color text_color){
		GameObject UItextGO = new GameObject("Text2");
		GameObject uiManager = GameObject.Find("Game Manager/UI Manager");
		if (uiManager==null){
			Debug.Log ("UI Manager not found");
			Destroy(UItextGO);
			return null;
		}
		UItextGO.transform.SetParent(uiManager.transform);
		RectTransform trans = UItextGO.AddComponent<RectTransform>();
		trans.sizeDelta = new Vector2(80, 30);
		trans.localPosition = new Vector3(0,0,0);
		trans.localEulerAngles = Vector3.zero;
		trans.localScale = new Vector2(1, 1);
		trans.anchorMin = new Vector2(0.0015f, 0.0015f);
		trans.anchorMax = new Vector2(0.0015f, 0.0015f);
		trans.anchoredPosition = new Vector2(1, 0);
		trans.pivot = new Vector2(.5f, .5f);
		
		Text uiText = UItextGO.AddComponent<Text>();
		uiText.text = text_to_print;
		uiText.fontSize = font_size;
		uiText.alignment = TextAnchor.UpperRight;
		uiText.GetComponent<Text>().font = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
		uiText.color = text_color;
		uiText.name="DebugFPS";
		
		UItextGO.layer = LayerMask.NameToLayer("UI");
		
		return uiText;
	}
}
