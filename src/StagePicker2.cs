/*
 * Implements a horizontal stage carousel with the same Init layout and Setup snapping as
 * StagePicker, but movement here is a timed tween rather than velocity plus pull. ScrollToIndex
 * records the start position, start time and target, then sets free; Update eases pos.x toward the
 * target while free is true. Dragging clears free and moves the content directly, while keeping a
 * smoothed speed. On release, that speed is projected forward and the content tweens to the card
 * nearest the projected position. Init must run before Setup, Unlock or any scroll.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DigIt;
using UnityEngine.EventSystems;


public class StagePicker2 : MonoBehaviour
, IBeginDragHandler
, IDragHandler
, IEndDragHandler {

    public RectTransform rTRN;
    public GameObject prefab;

    [HideInInspector]
    public List<StageScript> stageSections=new List<StageScript>();
    /// <summary>
    /// This is the fling projection factor: on release, the content is treated as if it would
    /// travel 13 times the smoothed per-event speed.
    /// </summary>
    private float speedFactor=13.0f;
    private float speedX;
    private float min;
    private float max;
    private float width;
    private float margin;
    [HideInInspector]
    public int index;
    [HideInInspector]
    public int lastIndex;
    [HideInInspector]
    public bool free;
    public Button leftButton;
    public Button rightButton;
    public Button closeButton;

    private float scale;

    /// <summary>
    /// Tween state, written by ScrollToIndex and read by Update.
    /// </summary>
    float aimPosX;
    float fromPosX;
    float fromTime;
    float scrollDuration;

    private Vector2 pos;

    public void Init() {

        for(int c=0; c<stageSections.Count; c++) {
            Destroy(stageSections[c].gameObject);
        }
        stageSections.Clear();

        prefab.SetActive(true);

        IEnumerable<LocalDB.Stage> ienum=GameManager.instance.localDB.GetStages();
        int stages_count=0;

        foreach(LocalDB.Stage stage in ienum) {
            stages_count++;
        }

        Vector2 size=rTRN.sizeDelta;
        float view_width=(StageView.instance.transform as RectTransform).rect.width;
        float prefab_width=(prefab.transform as RectTransform).rect.width;
        // As in StagePicker, the margin centres one card, gaps are half the margin, and the
        // content width covers all cards plus both margins.
        margin=(view_width-prefab_width)/2.0f; // cell margin = screen margin
        float innerMargin=margin/2.0f;
        size.x=prefab_width*stages_count + innerMargin*(stages_count-1) + margin*2.0f;
        rTRN.sizeDelta=size;

        scale=view_width/Screen.width;
        Debug.Log("scale:"+scale);
        GameObject go;
        int i=0;
        foreach(LocalDB.Stage stage in ienum) {

            go=Instantiate(prefab, transform);
            go.name = "stage"+i;
            StageScript stageScript=go.GetComponent<StageScript>();
            Theme theme;
            if(stage.theme_index<GameManager.instance.themePack.themeList.Count) {
                theme=GameManager.instance.themePack.themeList[stage.theme_index];
            }else {
                Debug.Log("theme index was out of range");
                theme=GameManager.instance.themePack.themeList[0];
            }

            stageScript.Setup(stage.id, i+1, stage.title, theme, stage);

            stageSections.Add(stageScript);

            // set position
            RectTransform go_rTRN=stageSections[i].transform as RectTransform;
            float pos_x=margin + i* (prefab_width + innerMargin);
            go_rTRN.anchoredPosition=Vector2.right * pos_x;

            // set graphics
            stageSections[i].Init(GameManager.instance.localDB.IsStageLocked(stage.id));

            i++;
        }

        prefab.SetActive(false);
    }

    public void Setup() {

        // display currently selected stage

        int stageIndex=GameManager.instance.localDB.GetStageIDforLevel(GameManager.instance.playerData.level_id);
        if(stageIndex>0) {
            index=stageIndex-1;
        }

        width=rTRN.rect.width;
        pos=rTRN.anchoredPosition;
        pos.x=-stageSections[index].rTRN.anchoredPosition.x + margin;
        rTRN.anchoredPosition=pos;
        UpdateButtons();
        lastIndex=index;
        // Aligning the aim with the snapped position stops Update from easing toward an outdated
        // target if free is still set.
        aimPosX=pos.x;

        for(int i=0; i<stageSections.Count; i++) {
            if(i!=index) {
                stageSections[i].HideNow();
            }
        }
        stageSections[index].ShowNow();
    }

    public void Unlock(int stageID) {
        Setup();
        int stageIndex=stageID-1;
        index=stageIndex;
        lastIndex=stageIndex;
        free=false;
        // The content starts one card back, so the tween that Unlock_CR starts moves over to the
        // unlocked stage. The arrows and close button stay hidden until Update finishes that
        // tween.
        pos.x=-(stageSections[stageIndex-1].rTRN.anchoredPosition.x - margin);
        rTRN.anchoredPosition=pos;
        if(leftButton!=null) {
            leftButton.gameObject.SetActive(false);
        }
        if(rightButton!=null) {
            rightButton.gameObject.SetActive(false);
        }
        if(closeButton!=null) {
            closeButton.gameObject.SetActive(false);
        }
        for(int i=0; i<stageSections.Count; i++) {
            if(i!=index) {
                stageSections[i].HideNow();
            }
        }
        // Stopping by name first means a repeated Unlock restarts the sequence instead of running
        // two at once.
        StopCoroutine("Unlock_CR");
        StartCoroutine("Unlock_CR", stageIndex);
    }


    // CoRoutine
    IEnumerator Unlock_CR(int stageIndex) {

        yield return new WaitForSeconds(0.5f);
        // ScrollToIndex sets free, which starts the tween in Update.
        ScrollToIndex(stageIndex);

        // 1.2 s exceeds the tween duration for any distance under 10,000 units, so the card
        // unlocks after the scroll has settled.
        yield return new WaitForSeconds(1.2f);
        stageSections[stageIndex].Unlock();
        UpdateScroll();
        free=true;
    }

    //==========================================================================
    // DRAGGING

    public void OnBeginDrag(PointerEventData eventData) {
        free=false;
        // Clearing free stops any tween, and the speed estimate starts fresh for this drag.
        speedX=0.0f;
        UpdateScroll();
    }

    public void OnDrag(PointerEventData data) {
        free=false;
        // This is a smoothed speed weighted 70% old and 30% new. For example, speedX 10 and a
        // scaled delta of 20 give 13.
        speedX=0.7f * speedX + 0.3f * data.delta.x * scale;
        // The content follows the pointer exactly; the smoothed speed is used only on release.
        pos.x+=data.delta.x * scale;
        UpdateScroll();
    }

    public void OnEndDrag(PointerEventData eventData) {
        free=true;
        // Look for closest index
        float shortest=10000.0f;
        int c=index;
        for(int i=0; i<stageSections.Count; i++) {
            float sectionPos=stageSections[i].rTRN.anchoredPosition.x-margin;
            // Measures each card's snap position against the projected position pos.x + 13 *
            // speedX. With speedX = 20, the projection lands 260 units past where the drag
            // stopped, in the drag direction.
            float dist=Mathf.Abs(sectionPos + pos.x + speedFactor*speedX);
            if(dist<shortest) {
                shortest=dist;
                c=i;
            }
        }

        ScrollToIndex(c);
    }

    public void ScrollToIndex(int toIndex) {
        index=toIndex;
        fromPosX=pos.x;
        fromTime=Time.time;
        aimPosX=margin-stageSections[index].rTRN.anchoredPosition.x;
        // Duration grows with the square root of the distance: 0.2 s for no distance, and about
        // 0.5 s for 870 units (sqrt ≈ 29.5).
        scrollDuration=0.2f + 0.01f*Mathf.Sqrt(Mathf.Abs(fromPosX-aimPosX));
        // Setting free hands the motion to Update.
        free=true;
    }

	//--------------------------------------------------------------------------
	void Update () {
		if(free) {
            float elapsedTime=Time.time - fromTime;

            // Elapsed time is measured with Time.time from fromTime, so the tween's length does
            // not depend on frame rate.
            if(elapsedTime<scrollDuration) {
                pos.x=RSLerp.EaseOutCubic(fromPosX, aimPosX, elapsedTime, scrollDuration);

                UpdateScroll();
            }else {
                // Once the duration has passed, the position is pinned to the target and the
                // arrows are refreshed every frame while free stays set.
                pos.x=aimPosX;
                UpdateButtons();
            }
        }
    }

	//--------------------------------------------------------------------------
    private void UpdateScroll() {

        rTRN.anchoredPosition=pos;

        // The index changes in ScrollToIndex, so the card swap happens on the next UpdateScroll
        // call from Update or a drag.
        if(index!=lastIndex) {
            stageSections[lastIndex].Hide();
            stageSections[index].Show();
            lastIndex=index;
        }
    }

    private void UpdateButtons() {

        if(rightButton!=null) {
            rightButton.gameObject.SetActive(index<stageSections.Count-1);
        }
        if(leftButton!=null) {
            leftButton.gameObject.SetActive(index>0);
        }
        if(closeButton!=null) {
            closeButton.gameObject.SetActive(true);
        }
    }

    //--------------------------------------------------------------------------
    // BUTTONS
    //--------------------------------------------------------------------------

    public void LeftButtonTapped() {

        // The index is clamped at both ends. ScrollToIndex is called even when the index did not
        // change, which restarts a short tween to the current card.
        index=Mathf.Max(0, index-1);

        ScrollToIndex(index);
        // The arrows update immediately, so they match the new index before the tween ends.
        UpdateButtons();
    }

    public void RightButtonTapped() {

        index=Mathf.Min(stageSections.Count-1, index+1);

        ScrollToIndex(index);
        UpdateButtons();
    }
 }
