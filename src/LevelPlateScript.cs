/*
 * Fades a level banner in and out through its canvas group, using coroutines started and stopped
 * by name. Show waits half a second, fades in over 0.4 s, holds for 1.8 s of real time, then fades
 * out over 0.6 s; Hide cuts that short with its own fade. The isShowing flag gates Hide so it acts
 * only during the first part of a show.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelPlateScript : MonoBehaviour
{
    public Text levelLabel;

    [HideInInspector]
    public bool isShowing;
    [HideInInspector]
    public bool isMoving;
    CanvasGroup canvasGroup;

    const float defaultY = 110f;
    const float targetY = -3f;


    void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        // The banner starts invisible and non-interactive.
        canvasGroup.alpha = 0;
        canvasGroup.interactable = false;
    }

    public void Show(string levelText)
    {
        levelLabel.text = levelText;
        // Stopping by name first makes a repeated Show restart the sequence instead of running a
        // second copy.
        StopCoroutine("ShowPlate_CR");       
        StartCoroutine("ShowPlate_CR",targetY);

        isShowing = true;
    }

    public void Hide(float duration = 0.2f)
    {
        // Hide does nothing once the show sequence reaches its fade-out, because that step clears
        // isShowing.
        if (isShowing == false)
        {
            return;
        }
        
        // Unity cannot start a coroutine on an inactive object, so the call returns early and
        // isShowing stays set.
        if(gameObject.activeInHierarchy == false)
        {
            return;
        }

        StopCoroutine("ShowPlate_CR");
        StopCoroutine("HidePlate_CR");
        StartCoroutine("HidePlate_CR",duration);
        
        isShowing = false;
    }

    IEnumerator ShowPlate_CR(float toY)
    {
        yield return new WaitForSeconds(.5f);
        float duration = 0.4f;
        float elapsedTime = 0f;
        canvasGroup.alpha = 0;

        while (elapsedTime < duration)
        {
            // Alpha follows elapsed over duration, e.g. 0.2 s into the 0.4 s fade gives 0.5;
            // elapsed is capped at the duration so the loop ends.
            canvasGroup.alpha = elapsedTime / duration;
            yield return new WaitForEndOfFrame();
            elapsedTime = Mathf.Min(duration, elapsedTime + Time.deltaTime);
        }

        // This hold uses real time, so it lasts 1.8 s whatever the time scale, while the fades
        // advance by scaled delta time.
        yield return new WaitForSecondsRealtime(1.8f);

        elapsedTime = 0f;
        duration = 0.6f;
        // Cleared before the fade-out begins, so a later Hide call leaves this fade alone.
        isShowing = false;
        while (elapsedTime < duration)
        {            
            canvasGroup.alpha = 1f - elapsedTime / duration;
            yield return new WaitForEndOfFrame();
            elapsedTime = Mathf.Min(duration, elapsedTime + Time.deltaTime);
        }
        
        isMoving = false;
        canvasGroup.alpha = 0;
    }

    IEnumerator HidePlate_CR(float duration)
    {
        float elapsedTime = 0f;

        while (elapsedTime < duration)
        {
            // Alpha starts from 1 whatever its current value, e.g. the default 0.2 s fade gives
            // 0.5 after 0.1 s.
            canvasGroup.alpha = 1f - elapsedTime / duration;
            yield return new WaitForEndOfFrame();
            elapsedTime = Mathf.Min(duration, elapsedTime + Time.deltaTime);
        }

        canvasGroup.alpha = 0;
        isMoving = false;
    }

    
}
