/*
 * A stage section in the stage grid. Setup builds one LevelCellButtonScript per level of the
 * stage, tinted with the theme's stage color, and unlocks levels by the stage's required score and
 * by a solved previous level. UpdateStage refreshes the cells from the database each time the
 * section is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DigIt;

public class StageSectionScript : MonoBehaviour
{
    [HideInInspector]
    public int stage_id;
    public GameObject levelGrid, levelCellPrefab;
    public Text stageTitle;
    public Image topImage;
    public Image bgImage;
    public LocalDB.Stage stage;
    [HideInInspector]
    public List<LevelCellButtonScript> cells;

    // Use this for initialization
    void Start()
    {
    }

    void OnEnable()
    {
        UpdateStage();
    }

    public void Setup(int stage_id, int stageNumber, string title, Theme theme, LocalDB.Stage stage)
    {
        this.stage_id = stage_id;
        this.stage = stage;
        topImage.color = theme.stageColor;
        stageTitle.text = stageNumber + ". " + title;

        IEnumerable<LocalDB.Level> levels = GameManager.instance.localDB.GetStageLevels(stage_id);
        cells = new List<LevelCellButtonScript>();
        int index = 0;
        LevelStats lastStats = null;

        foreach (LocalDB.Level level in levels)
        {
            GameObject cellObject = Instantiate(levelCellPrefab, levelGrid.transform);
            cellObject.name = "level " + level.id;
            bool unlocked = false;
            bool solved = false;

            LevelStats stats = GameManager.instance.localDB.GetLevelStats(level.id);
            // With enough score the first level is always written as unlocked. When it has no
            // stats row, stats stays null, so unlocked stays true but the next level is not
            // unlocked through it.
            if (index == 0 && GameManager.instance.playerData.score >= stage.required_score_to_unlock)
            {
                if (stats != null)
                {
                    stats = GameManager.instance.localDB.GetOrCreateLevelStats(level.id);
                    stats.unlocked = 1;
                }
                Debug.Log("Unlock first level in next stage");
                GameManager.instance.localDB.UnlockLevel(level.id);
                unlocked = true;
            }
            if (stats != null)
            {
                unlocked = stats.unlocked > 0;
                solved = stats.solved > 0;
            }
            //if last stat was solved
            if (lastStats != null && lastStats.solved == 1 && !unlocked)
            {
                GameManager.instance.localDB.UnlockLevel(level.id);
                unlocked = true;
            }
            // Setup and UpdateCell are virtual, so a LevelCellScript on the prefab runs its own
            // overrides.
            LevelCellButtonScript cellScript = cellObject.GetComponent<LevelCellButtonScript>();
            string cellLabel = (index + 1).ToString() + ".";
            cellScript.Setup(level.id,cellLabel, unlocked, solved, theme.stageColor);
            cells.Add(cellScript);
            lastStats = stats;
            index++;
        }
        // The template is hidden after cloning, so only the clones show.
        levelCellPrefab.SetActive(false);
    }

    public void UpdateStage()
    {
        if (cells == null || cells.Count == 0)
        {
            return;
        }
        Debug.Log("Update stage section:" + stage_id);
        foreach (LevelCellButtonScript cellScript in cells)
        {
            LevelStats stats = GameManager.instance.localDB.GetLevelStats(cellScript.level_id);
            if (stats != null)
            {
                // Uses == 1 where Setup tests > 0. Cells without a stats row keep their state.
                cellScript.UpdateCell(stats.unlocked == 1, stats.solved == 1);
            }
        }
    }
}
