/*
 * A stage panel with its level cells, unlock rules and reveal effects. Setup replaces any earlier
 * cells with one LevelCellScript per level from the local database, decides each cell's lock state
 * and writes unlocks back. UpdateStage, run from OnEnable, later refreshes the cells from the
 * database. Init, Unlock and the Hide and Show methods drive the lock overlay and cell animations.
 * Every one of them except Unlock hides nextLevelButton, so Unlock must come last for the button
 * to stay visible.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DigIt;

public class StageScript : MonoBehaviour
{

    [HideInInspector]
    public int stage_id;
    public GameObject  levelGrid, nextLevelButton, levelCellPrefab;
    public Text stageTitle, stageBody;
    public Image illustration, background;
    public LocalDB.Stage stage;
    public RectTransform rTRN;
    public Text titleLabel, stageLabel, starLabel;
    public Transform container;
    public Image lockImage;
    public StarParty party;
    public int stageIndex;
    [HideInInspector]
    public List<LevelCellScript> cells = new List<LevelCellScript>();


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
        foreach (LevelCellScript cell in cells)
        {
            Destroy(cell.gameObject);
        }
        cells.Clear();
        illustration.sprite = theme.illustration;
        background.sprite = theme.background;
        this.stage_id = stage_id;
        this.stage = stage;
        // The template is enabled while cloning so the new cells start active, and it is disabled
        // again after the loop.
        levelCellPrefab.SetActive(true);
        stageTitle.text = stageNumber + ". " + title;
        // Stage state 1 shows the localized test-stage note and hides the illustration.
        if (stage.state == 1)
        {
            stageBody.text = LocalizationManager.GetLocalizedValue("Test Stage","Here are some new levels we want you to test, please let us know what you think about them");
            illustration.gameObject.SetActive(false);
        } else {
            stageBody.text = string.Empty;
            illustration.gameObject.SetActive(true);
        }

        IEnumerable<LocalDB.Level> levels = GameManager.instance.localDB.GetStageLevels(stage_id);
        cells = new List<LevelCellScript>();
        int index = 0;
        LevelStats lastStats = null;

        foreach (LocalDB.Level level in levels)
        {
            GameObject cellObject = Instantiate(levelCellPrefab, levelGrid.transform);
            cellObject.name = "level " + level.id;
            bool unlocked = false;
            bool solved = false;

            LevelStats stats = GameManager.instance.localDB.GetLevelStats(level.id);
            // The first level of a stage is unlocked once the player's score reaches the stage's
            // required_score_to_unlock. Its stats row is created if needed.
            if (index == 0 && GameManager.instance.playerData.score >= stage.required_score_to_unlock)
            {
                stats = GameManager.instance.localDB.GetOrCreateLevelStats(level.id);
                if (stats.unlocked == 0)
                {
                    Debug.Log("Unlock first level in next stage");
                    GameManager.instance.localDB.UnlockLevel(level.id);
                    stats.unlocked = 1;
                }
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
                // A level after a solved one is unlocked. lastStats holds the previous level's
                // stats and is null when that level had no row. For example, with A solved and B
                // without a row, B unlocks but C is not unlocked through B.
                GameManager.instance.localDB.UnlockLevel(level.id);
                unlocked = true;
            }
            LevelCellScript cellScript = cellObject.GetComponent<LevelCellScript>();
            // Cells are labelled by position ("1.", "2.", …) and not by level id.
            string cellLabel = (index + 1).ToString() + ".";
            cellScript.Setup(level.id, cellLabel, unlocked, solved, theme.stageColor);
            cells.Add(cellScript);
            lastStats = stats;
            index++;
        }
        levelCellPrefab.SetActive(false);
        nextLevelButton.SetActive(false);
    }

    public void UpdateStage()
    {
        if (cells == null || cells.Count == 0)
        {
            return;
        }
        Debug.Log("Update stage section:" + stage_id);
        foreach (LevelCellScript cellScript in cells)
        {
            LevelStats stats = GameManager.instance.localDB.GetLevelStats(cellScript.level_id);
            // Cells without a stats row keep the state Setup gave them.
            if (stats != null)
            {
                cellScript.UpdateCell(stats.unlocked == 1, stats.solved == 1);
            }
        }
        nextLevelButton.SetActive(false);
    }

    public void Init(bool locked)
    {
        // Locked stages show the lock icon and a half-transparent black illustration.
        lockImage.gameObject.SetActive(locked);
        Color lockColor = Color.black;
        lockColor.a = 0.5f;
        illustration.color = locked ? lockColor : Color.white;
    }

    public void HideNow()
    {
        for (int i = 0; i < cells.Count; i++)
        {
            cells[i].HideNow();
        }
        nextLevelButton.SetActive(false);
    }

    public void ShowNow()
    {
        for (int i = 0; i < cells.Count; i++)
        {
            cells[i].ShowNow();
        }
        nextLevelButton.SetActive(false);
    }

    public void Hide()
    {
        for (int i = 0; i < cells.Count; i++)
        {
            // Staggered in reverse, so the last cell goes first. With 5 cells, cell 0 waits 0.1 s
            // and cell 4 waits 0.02 s.
            cells[i].Hide(cells.Count - i);
        }
        nextLevelButton.SetActive(false);
    }

    public void Show()
    {
        for (int i = 0; i < cells.Count; i++)
        {
            // The first cell appears at once, and each later cell follows 0.02 s after the one
            // before it.
            cells[i].Show(i);
        }
        nextLevelButton.SetActive(false);
    }

    public void Unlock()
    {
        lockImage.gameObject.SetActive(false);
        party.Show();
        illustration.color = Color.white;
        nextLevelButton.SetActive(true);
    }
}
