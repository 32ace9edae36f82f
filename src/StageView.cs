/*
 * Shows the stage list and, once the frame has rendered, scrolls the content so the button given
 * to ScrollToCell sits mid-view. ScrollToCell must be called before Show for the scroll to happen.
 * Unlock shows the view without scrolling.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StageView : ViewScript {
	public static StageView instance;
    public ScrollRect scrollRect;
	public StagePicker2 stagePicker;

    /// <summary>
    /// Stored by ScrollToCell and read only by the coroutine; if it is still null, Show does no
    /// scrolling.
    /// </summary>
    private LevelCellButtonScript levelButton;

	public override void Awake()
	{
		instance = this;
		base.Awake();
	}

	void Start () {

	}
	
	public override void Show() {
		base.Show();
		stagePicker.Init();
		stagePicker.Setup();
        StartCoroutine("ScrollToCell_CR");
	}

	public void Unlock(int stageIndex) {
		base.Show();
		stagePicker.Init();
		stagePicker.Unlock(stageIndex);
	}

    public void ScrollToCell(LevelCellButtonScript levelButton) {
        this.levelButton = levelButton;
    }

    IEnumerator ScrollToCell_CR() {
        // Waits until the frame renders so the cells that Setup builds have their final positions.
        yield return new WaitForEndOfFrame();

        if (levelButton != null) {
            var levelButtonPosition = levelButton.transform.localPosition.y;
            Debug.Log("levelButton position: " + levelButtonPosition);

            var levelGrid = levelButton.transform.parent;
            // Adds each parent's local y to get the button's offset within the content.
            levelButtonPosition += levelGrid.localPosition.y;
            Debug.Log("levelGrid position: " + levelGrid.localPosition);

            var stageObject = levelGrid.parent;
            levelButtonPosition += stageObject.localPosition.y;
            Debug.Log("stageObject position: " + (stageObject.localPosition + layout.padding.top * Vector3.up));

            var content = layout.transform as RectTransform;
            var viewport = layout.transform.parent as RectTransform;

            var viewportHeight = viewport.rect.height;
            // Adding half the viewport height centres the button. For example, y = -500 and height
            // 400 give -300.
            levelButtonPosition += viewportHeight / 2;

            // Clamps to between -content height and 0, so -300 moves the content's anchored y to
            // 300.
            levelButtonPosition = Mathf.Max(levelButtonPosition, -content.rect.height);
            levelButtonPosition = Mathf.Min(levelButtonPosition, 0);
            Debug.Log("Cell position: " + (-levelButtonPosition));

            content.anchoredPosition = Vector2.down * levelButtonPosition;
        }               
    }
}
