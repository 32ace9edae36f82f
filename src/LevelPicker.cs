/*
 * Level-select screen that shows the saved level on a slider, saves the chosen level to player
 * prefs, and loads the Main scene either to play or with video recording flagged.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelPicker : MonoBehaviour {
    public Slider slider;
    public Text label;
    public Text versionLabel;

    float successRatio;

	void Start () {
        Debug.Log("LevelPicker Start");
        int level = PlayerPrefs.GetInt("level",1);
        int maxLevel = PlayerPrefs.GetInt("bestLevel",level);
        slider.value = level;
        slider.minValue = 1;
        slider.maxValue = 20;
        label.text = "Level " + level;

        // Defaults to 0.6 when no ratio has been saved.
        successRatio = PlayerPrefs.GetFloat("successRatio", 0.6f);

        UpdateTexts();
	}

    void UpdateTexts() {
        versionLabel.text = Application.productName + " v" + Application.version;
    }

    public void SetLevel()
    {
        int level = (int)slider.value;
        Debug.Log("LevelPicker SetLevel: " + level);
        PlayerPrefs.SetInt("level", level);
        label.text = "level " + level;
        
        // Choosing level 1 resets the saved ratio to 0.6 and the saved rank level, rank score and
        // stage index to zero.
        if (level == 1)
        {
            successRatio = 0.6f;
            PlayerPrefs.SetFloat("successRatio", successRatio);
            PlayerPrefs.SetInt("RankLevel", 0);
            PlayerPrefs.SetInt("RankScore", 0);
            PlayerPrefs.SetInt("stageIndex", 0);
            UpdateTexts();
        }
        
    }
    	
    public void PlayButtonTapped()
    {
        // Single mode unloads the picker scene when Main loads.
        SceneManager.LoadScene("Main", LoadSceneMode.Single);
    }

    public void VideoButtonTapped()
    {
        // Sets the videoRecording flag, then loads the same Main scene as the play button.
        PlayerPrefs.SetInt("videoRecording", 1);
        SceneManager.LoadScene("Main", LoadSceneMode.Single);
    }

        

}
