/*
 * Shows the level-complete screen in two stages. Show decides which controls appear and then
 * starts a coroutine. After 0.8 s the coroutine reveals the view and fires confetti at the
 * continue button. About 0.2 s later it plays the win sound and stops the music, depending on the
 * settings. Hide stops that coroutine by name, so a pending reveal does not run after the screen
 * is dismissed.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DigIt;

public class LevelCompleteView : ViewScript {

    public static LevelCompleteView instance;
    public Button continueButton;
    public GameObject stageObject;
    public Text stageTitle;
    public Text stageText;
    public Image stageImage;
    public Image topImage;
    public ParticleSystem levelParty;
    public LevelRatingRequest levelRatingRequest;
    public AudioSource audioSource;
    public AudioSource musicSource;
    public AudioSource confettiSource;

    public override void Awake() {
        instance = this;
        base.Awake();
    }

	/// <summary>
	/// A positive nextStageIndex hides the continue button and unlocks that stage. Otherwise the
	/// stage panel is hidden, and continue appears only if a next level ID above 0 is found.
	/// </summary>
	public void Show (int level_id, int nextStageIndex, int solvedLevels) {
        if(nextStageIndex > 0) {
            continueButton.gameObject.SetActive(false);
            StageView.instance.Unlock(nextStageIndex);
        }
        else {
            stageObject.SetActive(false);
            var nextLevelID = DigIt.GameManager.instance.localDB.FindNextLevelIDInStage(level_id,true);
            continueButton.gameObject.SetActive(nextLevelID > 0);
        }
        // Both conditions are needed; for example, 4 solved levels keeps the rating prompt hidden
        // even for a beta tester.
        if(solvedLevels >= 5 && DigIt.GameManager.instance.localDB.isBetaTester) {
            levelRatingRequest.gameObject.SetActive(true);
            levelRatingRequest.Setup(level_id);
        }
        else {
            levelRatingRequest.gameObject.SetActive(false);
        }
        // Started by its string name because StopCoroutine with a string only stops coroutines
        // started the same way.
        StartCoroutine("DelayedShow");
	}
#region CELEBRATE LEVEL COMPLETION
	IEnumerator DelayedShow() {

        yield return new WaitForSeconds(.8f);

        base.Show();

        // Offsets the burst 20 units along world z from the continue button, so it shares the
        // button's x and y but sits at a different depth.
        levelParty.transform.position = continueButton.transform.position + Vector3.forward * 20;
        levelParty.Play();

        confettiSource.Play();

        yield return new WaitForSeconds(.2f);
        if(SettingsView.instance.soundOn) {
            audioSource.Play();
        }
        if(SettingsView.instance.musicOn) {
            musicSource.Stop();
        }

        // Enabled only about 1 s after Show, and only if Hide has not stopped the coroutine first.
        continueButton.interactable = true;
    }

    public override void Hide() {
        StopCoroutine("DelayedShow");
        base.Hide();
    }
#endregion
}
