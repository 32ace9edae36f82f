/*
 * Decides, each time Restart runs, whether to offer a skip button that plays a rewarded video. The
 * restart count must reach the configured restartsToSkip value, a rewarded video must be loaded,
 * and the next level in the stage must exist and be unsolved.
 */
using UnityEngine;
using UnityEngine.UI;
using DigIt;

public class GameView : ViewScript {

    public static GameView instance;
    public Button solutionButton;
    public Button restartButton;
	public SkipButton skipButton;
    public LevelPlateScript levelPlate;

    public override void Awake() {
        instance = this;
        base.Awake();
    }
    void Start () {
    }

    public override void Show() {
        base.Show();
    }

    public void Restart() {
        if(GameManager.instance.restarts >= GameManager.instance.localDB.GetAppConfigInt("restartsToSkip", 0) &&
            AdsManager.instance.rewardBasedVideoLoaded) {

            // A returned ID of 0 ends the check here, and the unsolved-level check below does the
            // same. These early returns hide the skip button, as it is offered only for an
            // unsolved next level.
            int nextLevelID = GameManager.instance.localDB.FindNextLevelIDInStage(GameManager.instance.playerData.level_id, true);
            if(nextLevelID == 0) {
                skipButton.Hide();
                return;
            }
            Debug.Log("nextlevelID:"+nextLevelID);
            var levelStats = GameManager.instance.localDB.GetLevelStats(nextLevelID);
            if(levelStats != null && levelStats.solved != 0) {
                skipButton.Hide();
                return;
            }

            skipButton.Show();
        }
        else {
			skipButton.Hide();
		}
	}
	/// <summary>
	/// Hides the button right after starting the video rather than waiting for it to finish.
	/// </summary>
	public void SkipButtonTapped() {
		AdsManager.instance.PlayRewardedVideo();
        skipButton.Hide();
    }
}
