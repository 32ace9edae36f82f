/*
 * A level button in the stage list. Setup stores the level id, tints the button with the stage
 * color and sets its label, then UpdateCell picks the status sprite and the current-level marker.
 * Tapping opens an unlocked level through UIManager, and holding Left Alt while tapping toggles
 * the level's lock in the local database.
 */
using UnityEngine;
using DigIt;
using UnityEngine.UI;

public class LevelCellButtonScript : MonoBehaviour {

    [HideInInspector]
    public int level_id;
    public Text levelLabel;
    public Image buttonImage, statusImage, currentImage;
    public Sprite lockSprite, playSprite, checkSprite, starSprite;
    [HideInInspector]
    public bool unlocked, solved;

	void Start () {
        
	}

    public virtual  void Setup(int level_id, string title, bool unlocked, bool solved, Color stageColor)
    {
        this.level_id = level_id;
        buttonImage.color = stageColor;
        levelLabel.text = title;
        UpdateCell(unlocked, solved);
    }

    public virtual void UpdateCell(bool unlocked, bool solved)
    {
        this.unlocked = unlocked;
        this.solved = solved;
        if (!unlocked)
        {
            statusImage.sprite = lockSprite;
        }
        else if (solved)
        {
            bool isStar = false;
            // isStar is always false, so solved cells show checkSprite.
            statusImage.sprite = isStar ? starSprite : checkSprite;
        }
        else
        {
            statusImage.sprite = playSprite;
        }
        // The player's current level gets the marker, and StageView is asked to scroll to it on
        // every redraw.
        if (GameManager.instance.playerData.level_id == level_id)
        {
            currentImage.gameObject.SetActive(true);
            StageView.instance.ScrollToCell(this);
        }
        else
        {
            currentImage.gameObject.SetActive(false);
        }
    }

    public virtual void LevelCellButtonTapped()
    {
        if (Input.GetKey (KeyCode.LeftAlt)) {
            LevelStats stats = GameManager.instance.localDB.GetLevelStats (level_id);
            // A level with no stats row counts as locked, so an Alt-tap unlocks it.
            if (stats == null || stats.unlocked == 0) {
                GameManager.instance.localDB.UnlockLevel (level_id);
            } else {
                GameManager.instance.localDB.LockLevel (level_id);
            }
            UpdateCell (stats == null || stats.unlocked == 0, false);
        } else {
            if (unlocked) {
                UIManager.instance.LevelCellTapped (this);
            } else {
                Debug.Log ("Level was locked, hold down ALT to unlock it");
            }
        }
    }
	
	void Update () {
		
	}
}
