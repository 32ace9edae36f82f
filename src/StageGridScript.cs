/*
 * Builds the stage list. Start calls Populate, which clones prefab under this transform once per
 * stage from the local database and names the clones stage0, stage1 and so on. Each clone's
 * StageSectionScript receives the stage, its theme and a 1-based number.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DigIt;

public class StageGridScript : MonoBehaviour {

    public GameObject prefab;

    [HideInInspector]
    public int stageIndex;

	// Use this for initialization
	void Start () {
        Populate();
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void Populate()
	{
        GameObject stageObject;
		IEnumerable<LocalDB.Stage> stages = GameManager.instance.localDB.GetStages();
		int index = 0;
		foreach (LocalDB.Stage stage in stages)
		{
            stageObject = Instantiate(prefab, transform);
            stageObject.name = "stage" + index;
			StageSectionScript stageScript = stageObject.GetComponent<StageSectionScript>();
            Theme theme;
            // A theme_index past the end of themeList falls back to the first theme.
            if (stage.theme_index < GameManager.instance.themePack.themeList.Count)
            {
                theme = GameManager.instance.themePack.themeList[stage.theme_index];
            } else {
                Debug.Log("theme index was out of range");
                theme = GameManager.instance.themePack.themeList[0];
            }
            stageScript.Setup(stage.id, index+1, stage.title, theme, stage);
			index++;
		}
        // Clones copy prefab's active state when they are made, so hiding the template only after
        // the loop keeps them visible.
        prefab.SetActive(false);
	}
}
