/*
 * Central UI state machine and singleton. StateDidChange shows and hides the view singletons and
 * starts, pauses or resumes the game for each GameState, then stores the new state in a static
 * field. BackButtonTapped returns to the last main or stage state. It also handles level
 * completion, the notification prompt after all levels are solved, the solutions counter and level
 * buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour {

	public static UIManager instance;
	
	public RectTransform canvasTransform;
	public Transform rewardContainer;

	public Text levelLabel;
	public Text infoLabel;
	public Text failedLabel;
	public Text solutionsLabel;

	public GameView gameView;
	public ViewScript levelCompleteView;
	public ViewScript levelEditorView;
	public ViewScript stageView;
	public ViewScript mainMenu;
	public Button levelButton;

	public static GameState state;

	[HideInInspector]
	public static bool firstSession = true;

	private GameState backState;


	void Awake() {
		if (instance == null) {
			// Only the first instance registers itself, and backState starts at the main view.
			instance = this;
			backState = GameState.mainView;
		}
	}
	
	void Start () {
	
		// Replaces any inspector value with this object's own RectTransform, so the field is
		// reliable only after Start.
		canvasTransform = transform as RectTransform;
	}

	public static void StateDidChange(GameState newState){

		// Asking for the current state again does nothing, which also stops nested calls for the
		// same state.
		if (newState == state) return;

		switch (newState) {
		case GameState.mainView:
			
			if (state == GameState.levelCompletedView) {
				
				DigIt.GameManager.instance.LevelUp ();
				
				// Setting state before HomeButtonTapped makes any StateDidChange(mainView) reached
				// from it return at the equality check.
				state = GameState.mainView;
				MainView.instance.HomeButtonTapped();
			}
			
			MainView.instance.Show();
			DigIt.GameManager.instance.SetupMainMenu();
			
			StageView.instance.Hide();
			GameView.instance.Hide();
			ShopView.instance.Hide();
			SettingsView.instance.Hide();
			LevelCompleteView.instance.Hide();
			
			// Only the main and stage cases update backState, so Back from the shop or settings
			// returns to whichever of those two was shown last.
			instance.backState = GameState.mainView;
			break;
			
		case GameState.gameView:
			
			// Entering the game view starts the saved level and resumes physics, which the stage,
			// settings and shop states pause.
			DigIt.GameManager.instance.StartLevel(DigIt.GameManager.instance.playerData.level_id);
			DigIt.GameManager.instance.ResumePhysics();
			
			MainView.instance.Hide();
			StageView.instance.Hide();
			LevelCompleteView.instance.Hide();
			
			GameView.instance.Show();
			ShopView.instance.Hide();
			
			instance.UpdateSolutions(DigIt.GameManager.instance.playerData.solutions);
			GameView.instance.solutionButton.interactable = true;
			GameView.instance.levelPlate.Show(DigIt.GameManager.instance.localDB.GetNameOfLevel(DigIt.GameManager.instance.playerData.level_id));
			UpdateLevel();
			break;
			
			
		case GameState.stageView:
			
			DigIt.GameManager.instance.PausePhysics();
			
			StageView.instance.Show();
			MainView.instance.Show();
			GameView.instance.Hide();
			ShopView.instance.Hide();
			
			instance.backState = GameState.stageView;
			break;
			
			
		case GameState.settingsView:
			
			DigIt.GameManager.instance.PausePhysics();
			
			SettingsView.instance.Show();
			ShopView.instance.Hide();
			break;
			
		case GameState.shopView:
			
			DigIt.GameManager.instance.PausePhysics();
			
			ShopView.instance.Show();
			break;
			
			
		case GameState.levelCompletedView:
			
			GameView.instance.solutionButton.interactable = false;
			
			UpdateLevel();
			break;
			
		case GameState.nextLevel:
			
			UpdateLevel();
			break;
			
			
		default :
			break;
		}
		
		state = newState;
	}

	public void LevelCompleted(int level_id, bool firstTime) {
		
		Debug.Log ("LevelCompleted:" + level_id + " firstTime:" + firstTime);
		
		int n, m;
		n = DigIt.GameManager.instance.localDB.GetNumberOfStageLevels();
		m = DigIt.GameManager.instance.localDB.GetNumberOfSolvedLevels();
		Debug.Log ("solved " + m + " of " + n);
		
		firstSession = false;
		int newStageIndex = DigIt.GameManager.instance.localDB.NextStageWillBeUnlocked ();
		LevelCompleteView.instance.Show(DigIt.GameManager.instance.playerData.level_id, newStageIndex, m);
		
		// The prompt needs the completion that first solves every level; m equals n once all stage
		// levels are solved.
		if (firstTime && m == n) {
			instance.AllLevelsSolved();
		}
		
		UIManager.StateDidChange(GameState.levelCompletedView);
		
	}


	public void AllLevelsSolved() {
		
		// Skips the prompt once a device token is stored, and shows it at most three times,
		// counted in PlayerPrefs.
		if (PlayerPrefs.GetString("device_token_hex", string.Empty) != string.Empty) {
			return;
		}
		
		int alertCount = PlayerPrefs.GetInt("notif_request", 0);
		if (alertCount >= 3) {
			return;
		}
		alertCount++;
		PlayerPrefs.SetInt("notif_request", alertCount);
		
		string title = LocalizationManager.GetLocalizedValue("Congrats", "Congratulations");
		string message = LocalizationManager.GetLocalizedValue("AllLevelsCompleted", "You have completed all levels! Would you like to get a notification when we have added more levels?");
		string cancel = LocalizationManager.GetLocalizedValue("Cancel", "Cancel");
		string ok = LocalizationManager.GetLocalizedValue("OK", "OK");
		AlertView.instance.Setup(title, message, ok, cancel, AlertOkTapped);
	}
	
	public void AlertOkTapped() {

		RSNotificationManager.instance.RegisterForNotifications();
	}


	public static void UpdateLevel() {

	}

	public void UpdateSolutions(int solutions) {
		
		solutionsLabel.text = solutions.ToString ();
	}

	
	public void NextLevelTapped() {
		DigIt.GameManager.instance.LevelUp();
		DigIt.GameManager.instance.showInterstitialIfApplicable();

		if (gameView.skipButton.isShowing) {
			gameView.skipButton.Hide();
		}
	}

	public void LevelCellTapped(LevelCellButtonScript levelButton) {

		Debug.Log ("Level cell tapped:" + levelButton.level_id);
		DigIt.GameManager.instance.SwitchToLevel(levelButton.level_id);
		// Goes straight to the level through GameManager without StateDidChange, so state is not
		// updated here.
		StageView.instance.Hide ();
	}
	
	public void BackButtonTapped() {
		Debug.Log ("Back button tapped");
		StateDidChange(backState);
	}
}
