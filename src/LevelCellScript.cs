/*
 * A level cell variant that colors itself by state and animates in and out. It overrides the base
 * cell's Setup, UpdateCell and tap handler. It adds instant and staggered Hide and Show, which
 * scale the cell to 0.0001 or 1 through two coroutines started by name. Each staggered call stops
 * both coroutines first, so only one animation runs per cell at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DigIt;
using UnityEngine.UI;

public class LevelCellScript : LevelCellButtonScript
{

    /// <summary>
    /// Button tints by state. lockedColor, solvedColor, currentColor or skippedColor replaces the
    /// stage color in every UpdateCell branch.
    /// </summary>
    public Color normalColor, solvedColor, skippedColor, lockedColor, currentColor;

    public override void Setup(int level_id, string title, bool unlocked, bool solved, Color stageColor)
    {
        this.level_id = level_id;
        // UpdateCell below sets buttonImage.color in every branch, so this stage color does not
        // stay visible.
        buttonImage.color = stageColor;
        levelLabel.text = title; 
        UpdateCell(unlocked, solved);
    }

    public override void UpdateCell(bool unlocked, bool solved)
    {
        this.unlocked = unlocked;
        this.solved = solved;
        // Locked cells hide their number.
        levelLabel.gameObject.SetActive(unlocked);
        if (!unlocked)
        {
            statusImage.sprite = lockSprite;
            buttonImage.color = lockedColor;
        }
        else if (solved)
        {
            bool isStar = false;
            statusImage.sprite = isStar ? starSprite : checkSprite;
            buttonImage.color = solvedColor;
        }
        else
        {
            statusImage.sprite = playSprite;
            // The current marker is only toggled for unlocked, unsolved cells. Such a cell that is
            // not the player's level gets skippedColor.
            if (GameManager.instance.playerData.level_id == level_id)
            {
                currentImage.gameObject.SetActive(true);
                buttonImage.color = currentColor;

            } else
            {
                currentImage.gameObject.SetActive(false);
                buttonImage.color = skippedColor;
            }
        }
    }

    public override void LevelCellButtonTapped()
    {
        if (Input.GetKey(KeyCode.LeftAlt))
        {
            LevelStats stats = GameManager.instance.localDB.GetLevelStats(level_id);
            if (stats == null || stats.unlocked == 0)
            {
                GameManager.instance.localDB.UnlockLevel(level_id);
                // Here the redraw matches the new lock state in both branches.
                UpdateCell(true, false);
            } else {
                GameManager.instance.localDB.LockLevel(level_id);
                UpdateCell(false, false);
            }
        }
        else
        {
            if (unlocked)
            {
                UIManager.instance.LevelCellTapped(this);
            }
            else
            {
                Debug.Log("Level was locked, hold down ALT to unlock it");
            }
        }
    }

    public void Hide(int waitIndex)
    {
        StopCoroutine("Hide_CR");
        StopCoroutine("Show_CR");
        // The delay is 0.02 s per waitIndex, so index 10 starts after 0.2 s.
        StartCoroutine("Hide_CR", waitIndex * 0.02f);
        currentImage.gameObject.SetActive(false);
    }

    public void HideNow()
    {
        transform.localScale = Vector3.one * 0.0001f;
        currentImage.gameObject.SetActive(false);
    }

    public void ShowNow()
    {
        transform.localScale = Vector3.one * 1f;
        currentImage.gameObject.SetActive(GameManager.instance.playerData.level_id == level_id);
    }

    public void Show(int waitIndex)
    {
        StopCoroutine("Hide_CR");
        StopCoroutine("Show_CR");
        StartCoroutine("Show_CR", waitIndex * 0.02f);
        currentImage.gameObject.SetActive(GameManager.instance.playerData.level_id == level_id);
    }

    IEnumerator Hide_CR(float wait)
    {
        float duration = 0.25f;
        float elapsedTime = 0f;
        // Starts from the current scale, so an interrupted Show reverses from where it stopped.
        float startSize = transform.localScale.x;
        float endSize = 0.0001f;

        yield return new WaitForSeconds(wait);
        while (elapsedTime < duration)
        {
            float size = RSLerp.EaseInOutCubic(startSize, endSize, elapsedTime, duration);
            transform.localScale = Vector3.one * size;
            yield return new WaitForEndOfFrame();
            // Time advances by Time.unscaledDeltaTime each frame, so Time.timeScale does not
            // affect it.
            elapsedTime = Mathf.Min(duration, elapsedTime + Time.unscaledDeltaTime);
        }
        // The loop exits before drawing the last step, so the end scale is set exactly here.
        transform.localScale = Vector3.one * endSize;
    }

    IEnumerator Show_CR(float wait)
    {
        // Showing takes 0.5 s, twice as long as hiding.
        float duration = 0.5f;
        float elapsedTime = 0f;
        float startSize = transform.localScale.x;
        float endSize = 1f;
        
        yield return new WaitForSeconds(wait);
        while (elapsedTime < duration)
        {
            float size = RSLerp.EaseInOutCubic(startSize, endSize, elapsedTime, duration);
            transform.localScale = Vector3.one * size;
            yield return new WaitForEndOfFrame();
            elapsedTime = Mathf.Min(duration, elapsedTime + Time.unscaledDeltaTime);
        }
        transform.localScale = Vector3.one * endSize;
    }
}
