/*
 * Implements a horizontal stage carousel. Init clones one card per stage from the local database
 * and lays the cards out, and Setup then scrolls to the player's current stage, so Init must run
 * before Setup. UpdateScroll computes motion as a velocity term (speedX times speedFactor) plus a
 * pull toward a snap position, weighted by magnetFactor. Dragging drives the velocity directly; on
 * release, the SlowDown and Magnet coroutines ease the velocity out and the pull in. The free flag
 * decides whether the snap target is the nearest card or the card at index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DigIt;
using UnityEngine.EventSystems;


public class StagePicker : MonoBehaviour
, IBeginDragHandler
, IDragHandler
, IEndDragHandler {

    public RectTransform rTRN;
    public GameObject prefab;

    public List<StageScript> stageSections=new List<StageScript>();
    private float speedX;
    private float speedFactor;
    private float magnetFactor=0f;
    private float min;
    private float max;
    private float width;
    private float magnetStep;
    private float margin;
    /// <summary>
    /// This is the card the pull targets while free is false. While free is true, MagnetPos
    /// rewrites it to the nearest card.
    /// </summary>
    public int index;
    public int lastIndex;
    public bool free;
    public Button leftButton;
    public Button rightButton;
    public Button closeButton;
    public Light light;
    private float scale;
    private Vector2 pos;

    public void Init() {

        for(int c=0; c<stageSections.Count; c++) {
            Destroy(stageSections[c].gameObject);
        }
        stageSections.Clear();

        // The template is activated so that clones start active, then deactivated again at the end
        // so it stays hidden.
        prefab.SetActive(true);

        IEnumerable<LocalDB.Stage> ienum=GameManager.instance.localDB.GetStages();
        int stages_count=0;

        // The stage sequence is walked twice, once to count and once to build, so both passes must
        // yield the same stages.
        foreach(LocalDB.Stage stage in ienum) {
            stages_count++;
        }

        Vector2 size=rTRN.sizeDelta;
        float view_width=(StageView.instance.transform as RectTransform).rect.width;
        float prefab_width=(prefab.transform as RectTransform).rect.width;
        // The margin centres one card in the view. For example, a 1080 view and an 800 card give
        // margin 140 and an inner gap of 70, so three stages need 800*3 + 70*2 + 280 = 2820 of
        // content width.
        margin=(view_width-prefab_width)/2.0f; // cell margin = screen margin
        float innerMargin=margin/2.0f;
        size.x=prefab_width*stages_count + innerMargin*(stages_count-1) + margin*2.0f;
        rTRN.sizeDelta=size;

        // Converts pointer deltas from screen pixels into the view's rect units.
        scale=view_width/Screen.width;
        GameObject go;
        int i=0;
        foreach(LocalDB.Stage stage in ienum) {

            go=Instantiate(prefab, transform);
            go.name = "stage"+i;
            StageScript stageScript=go.GetComponent<StageScript>();
            Theme theme;
            // Only indexes at or past the end of the list fall back to the first theme.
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
            // Continuing the example, the cards sit at x = 140, 1010 and 1880.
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
        // Stage IDs are treated as one-based; a result of zero or less leaves index unchanged.
        if(stageIndex>0) {
            index=stageIndex-1;
        }

        width=rTRN.rect.width;
        pos=rTRN.anchoredPosition;
        // Snapping puts a card's left edge at the margin. For the card at 1010, the content moves
        // to x = -1010 + 140 = -870.
        pos.x=-stageSections[index].rTRN.anchoredPosition.x + margin;
        rTRN.anchoredPosition=pos;
        UpdateButtons();
        lastIndex=index;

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
        // The content starts at the previous card's snap position, so the coroutine visibly slides
        // over to the unlocked stage. The arrows and close button stay hidden until a later
        // UpdateButtons call.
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
        // String-named stops match the string-named starts, so any running drag easing is
        // cancelled before the unlock animation begins.
        StopCoroutine("SlowDown");
        StopCoroutine("Magnet");
        StartCoroutine("Unlock_CR", stageIndex);
    }


    // CoRoutine
    IEnumerator Unlock_CR(int stageIndex) {

        // magnet

        float elapsedTime=0;
        float duration=1.0f;
        const float startPower=0.0f;
        const float endPower=1.0f;
        yield return new WaitForSeconds(0.5f);

        // Because free is false, the pull targets index while magnetFactor eases from 0 to 1 over
        // one second.
        while(elapsedTime<duration) {
            magnetFactor=RSLerp.EaseOutCubic(startPower, endPower, elapsedTime, duration);
            UpdateScroll();
            yield return new WaitForEndOfFrame();
            elapsedTime=Mathf.Min(duration, elapsedTime + Time.deltaTime);
        }

        magnetFactor=endPower;
        yield return new WaitForSeconds(0.5f);
        // The card's unlock effect plays only after the pull has settled and a further half second
        // has passed.
        stageSections[stageIndex].Unlock();
        UpdateScroll();
        free=true;
    }

    //==========================================================================
    // DRAGGING

    public void OnBeginDrag(PointerEventData eventData) {
        SetDraggedPosition(eventData);
    }

    public void OnDrag(PointerEventData data) {
        SetDraggedPosition(data);
    }
    private void SetDraggedPosition(PointerEventData data) {
        free=false;
        // While dragging, the pull is off and full velocity applies, so each drag event moves the
        // content by the scaled pointer delta.
        speedFactor=1.0f;
        magnetFactor=0.0f;
        speedX=data.delta.x * scale;
        StopCoroutine("SlowDown");
        StopCoroutine("Magnet");
        UpdateScroll();
    }

    public void OnEndDrag(PointerEventData eventData) {
        // On release, twice the last delta is kept as fling speed, and setting free lets MagnetPos
        // choose the nearest card.
        speedX=eventData.delta.x * scale * 2.0f;
        free=true;
        // Both coroutines call UpdateScroll every frame, so while both are running the scroll step
        // is applied twice per frame.
        StartCoroutine("SlowDown");
        StartCoroutine("Magnet");
    }

    //--------------------------------------------------------------------------
    private float MagnetPos() {

        // Determine index from screen position
        float p=pos.x;
        // The snap position for card i is -(x - margin), so the distance is |sectionPos + pos.x|.
        // For example, cards at 140, 1010 and 1880 with pos.x = -600 give distances 600, 270 and
        // 1140, so index becomes 1 and p = -870.
        if(free) {
            float minDistance=10000.0f;
            int ii=index;
            for(int i=0; i<stageSections.Count; i++) {
                float sectionPos=stageSections[i].rTRN.anchoredPosition.x-margin;
                float distance=Mathf.Abs(sectionPos + pos.x);
                if(distance<minDistance) {
                    minDistance=distance;
                    p=-sectionPos;
                    ii=i;
                }
            }
            index=ii;
            
        }else {
            p=-(stageSections[index].rTRN.anchoredPosition.x-margin);
        }
        return p;
    }

	//--------------------------------------------------------------------------
    private void UpdateScroll() {

        float mp=MagnetPos();

        // The step is half the remaining gap, scaled by Time.deltaTime * 60 so that it equals half
        // per frame at 60 fps. With mp = -870 and pos.x = -600, that is -135.
        float d=(mp-pos.x)*0.5f * Time.deltaTime * 60.0f;

        pos.x+=speedX*speedFactor + d*magnetFactor;

        rTRN.anchoredPosition=pos;

        // Only a change of index swaps which card is shown.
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

    // CoRoutine
    IEnumerator SlowDown() {
        float elapsedTime=0;
        float duration=0.5f;
        float startSpeed=1.0f;
        float endSpeed=0.0f;

        while(elapsedTime<duration) {
            speedFactor=RSLerp.EaseOutCubic(startSpeed, endSpeed, elapsedTime, duration);
            UpdateScroll();
            yield return new WaitForEndOfFrame();
            elapsedTime=Mathf.Min(duration, elapsedTime + Time.deltaTime);
        }
        speedFactor=endSpeed;
        UpdateScroll();
        // Arrow visibility is updated only when an easing finishes, not while it runs.
        UpdateButtons();

    }


    IEnumerator Magnet() {
        float elapsedTime=0;
        float duration=1.5f;
        float startPower=0.0f;
        float endPower=1.0f;

        while(elapsedTime<duration) {
            magnetFactor=RSLerp.EaseOutCubic(startPower, endPower, elapsedTime, duration);
            UpdateScroll();
            yield return new WaitForEndOfFrame();
            elapsedTime=Mathf.Min(duration, elapsedTime + Time.deltaTime);
        }
        magnetFactor=endPower;
        UpdateScroll();
        UpdateButtons();
        // Leaves free set, so later MagnetPos calls choose the nearest card again.
        free=true;
    }

    //--------------------------------------------------------------------------
    // BUTTONS
    //--------------------------------------------------------------------------

    public void LeftButtonTapped() {
        // With free false, Magnet pulls toward the new index instead of the nearest card; Magnet
        // sets free back when it finishes.
        free=false;
        index=Mathf.Max(0, index-1);

        StopCoroutine("SlowDown");
        StopCoroutine("Magnet");
        StartCoroutine("Magnet");
        UpdateButtons();
    }

    public void RightButtonTapped() {

        free=false;
        // The index is clamped, so a tap at either end restarts the pull without moving to another
        // card.
        index=Mathf.Min(stageSections.Count-1, index+1);

        StopCoroutine("SlowDown");
        StopCoroutine("Magnet");
        StartCoroutine("Magnet");
        UpdateButtons();
    }
}
