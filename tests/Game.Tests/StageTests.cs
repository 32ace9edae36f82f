/*
 * Checks the stage browser: its pages of level cells, scrolling by buttons and drags, taps on
 * locked and unlocked cells, lock toggling with LeftAlt, the back and home buttons, and the move
 * to the next stage when a stage is finished. Tests sign in with a set of level stats, browse, tap
 * cells by path, and then read the picker's index, cell scale and colours, the local DB and posted
 * requests.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StageTests
{
    const string P = "Game Manager/UI Manager/StageView/Container/Scroll/StagePicker";
    const string Browse = "tap ViewScript.StageButtonTapped";

    /// <summary>
    /// Looks the picker up again on each use, so it always reads the one in the current scene.
    /// </summary>
    static StagePicker2 Picker => GameObject.Find(P).GetComponent<StagePicker2>();
    static StageScript Stage(int index) => Picker.stageSections[index];
    /// <summary>
    /// A stage counts as shown when its first cell is at full scale.
    /// </summary>
    static bool Shown(int index) => Stage(index).cells[0].transform.localScale.x == 1f;
    /// <summary>
    /// Three levels per stage, so (level - 1000) / 3 picks the stage: 1002 is in stage0 and 1003 in
    /// stage1.
    /// </summary>
    static string Tap(int level) => $"tap \"{P}/stage{(level - 1000) / 3}/LevelGrid/level {level}\" LevelCellScript.LevelCellButtonTapped";

    [Fact]
    public void BrowseShowsEachStageWithItsCellsAndMovesBetweenThem()
    {
        using (TestGame game = new TestGame(TestGame.SignIn(1)))
        {
            string screen = game.Run("wait 1", Browse, "wait 1", "screen");
            Assert.StartsWith("views: MainView StageView", screen);
            Assert.Contains(P + "/stage0/Title: 1. First Steps", screen);
            // Only unlocked cells get a label, so level 1000 has one and 1001 does not.
            Assert.Contains(P + "/stage0/LevelGrid/level 1000/Label: 1.", screen);
            Assert.DoesNotContain("level 1001/Label", screen);
            Assert.Contains(P + "/stage2/Body: Here are some new levels we want you to test", screen);
            Assert.Equal(3, Picker.stageSections.Count);
            Assert.True(Stage(1).lockImage.gameObject.activeSelf && !Stage(0).lockImage.gameObject.activeSelf);
            Assert.True(Shown(0) && !Shown(1) && !Shown(2));
            Assert.False(Picker.leftButton.gameObject.activeSelf);

            game.Run("tap StagePicker2.RightButtonTapped", "wait 1");
            Assert.Equal(1, Picker.index);
            Assert.True(!Shown(0) && Shown(1) && Picker.leftButton.gameObject.activeSelf);
            // A centred stage sits at x = -450.
            Assert.Equal(-450f, Stage(1).transform.position.x, 1);

            // A drag from right to left moves to the next stage, and on the last one the right
            // button hides.
            game.Run("drag 900 960 200 960", "wait 1");
            Assert.True(Picker.index == 2 && Shown(2) && !Shown(1));
            Assert.False(Picker.rightButton.gameObject.activeSelf);
            Assert.Equal(-450f, Stage(2).transform.position.x, 1);
            // A drag back plus a left tap returns the picker to stage 0.
            game.Run("drag 100 960 900 960", "wait 1", "tap StagePicker2.LeftButtonTapped", "wait 1");
            Assert.True(Picker.index == 0 && Shown(0) && !Shown(1));
        }
    }

    [Fact]
    public void TappingAnUnlockedCellPlaysItsLevelALockedOneDoesNot()
    {
        using (TestGame game = new TestGame(TestGame.SignIn(0, (1000, 1, 1))))
        {
            // Tapping locked 1002 leaves the browser open and keeps level 1000 current.
            string screen = game.Run("wait 1", Browse, Tap(1002), "screen");
            Assert.DoesNotContain("/stage2/", screen);
            Assert.StartsWith("views: MainView StageView", screen);
            Assert.Equal(1000, TestGame.Game.playerData.level_id);

            Assert.StartsWith("views: GameView", game.Run(Tap(1001), "wait 1", "screen"));
            Assert.Equal(1001, TestGame.Game.playerData.level_id);
            // The plate shows the stage number, then the level's place in it, so 1001 is "1 - 2".
            Assert.Equal("Level 1 - 2", TestGame.Label("GameView/Container/LevelPlate/Label"));
        }
    }

    [Fact]
    public void WithLeftAltATapTogglesTheLevelsLock()
    {
        using (TestGame game = new TestGame(TestGame.SignIn(0, (1000, 1, 1), (1003, 1, 1))))
        {
            // With LeftAlt held, a tap on unlocked 1003 locks it, clearing its label and posting
            // unlocked and solved as 0.
            string screen = game.Run("wait 1", Browse, "key LeftAlt down", Tap(1003), "screen");
            Assert.DoesNotContain("level 1003/Label", screen);
            Assert.Equal(0, TestGame.DB.GetLevelStats(1003).unlocked);
            Assert.False(Stage(1).cells[0].unlocked);
            ServerRequest locked = game.Posts("set_levelstats").Last(r => r.Fields["level_id"] == "1003");
            Assert.Equal(("0", "0"), (locked.Fields["unlocked"], locked.Fields["solved"]));

            // A second tap with LeftAlt held unlocks it again and posts unlocked as 1.
            Assert.Contains(P + "/stage1/LevelGrid/level 1003/Label: 1.", game.Run(Tap(1003), "key LeftAlt up", "screen"));
            Assert.Equal(1, TestGame.DB.GetLevelStats(1003).unlocked);
            Assert.True(Stage(1).cells[0].unlocked);
            Assert.Equal("1", game.Posts("set_levelstats").Last(r => r.Fields["level_id"] == "1003").Fields["unlocked"]);
        }
    }

    [Fact]
    public void BackReturnsToTheStageOfThePlayersLevelAndHomeToTheMenu()
    {
        using (TestGame game = new TestGame())
        {
            // The LeftAlt tap unlocks 1003, and the plain tap then plays it as stage 2, level 1.
            game.Run("wait 1", Browse, "key LeftAlt down", Tap(1003), "key LeftAlt up", Tap(1003), "wait 1");
            Assert.Equal("Level 2 - 1", TestGame.Label("GameView/Container/LevelPlate/Label"));

            Assert.StartsWith("views: MainView StageView", game.Run("tap \"Game Manager/UI Manager/GameView\" ViewScript.BackButtonTapped", "wait 1", "screen"));
            // Back opens the stage of the current level and marks its cell as current.
            Assert.True(Picker.index == 1 && Shown(1) && !Shown(0));
            LevelCellScript cell = Stage(1).cells[0];
            Assert.True(cell.currentImage.gameObject.activeSelf);
            Assert.Equal(cell.currentColor, cell.buttonImage.color);

            Assert.StartsWith("views: MainView\n", game.Run("tap \"Game Manager/UI Manager/StageView\" ViewScript.HomeButtonTapped", "screen").Replace("\r", ""));
        }
    }

    [Fact]
    public void FinishingAStagesLastLevelScrollsToTheNextStageAndUnlocksIt()
    {
        using (TestGame game = new TestGame(TestGame.SignIn(0, (1000, 1, 1), (1001, 1, 1), (1002, 1, 0))))
        {
            // The ball is placed in 1002's basket, and 1002 is the last level of stage0. The loop
            // waits for the stage view in steps of 0.05 s, up to 100 steps or 5 s.
            game.Run("wait 1", Browse, Tap(1002), "wait 1", "body \"GameLevel/Balls/Ball\" 20 12.67 1 0");
            for (int i = 0; i < 100 && !GameObject.Find("Game Manager/UI Manager/StageView").GetComponent<StageView>().container.activeSelf; i++)
            {
                game.Run("wait 0.05");
            }
            // The stage view opens on the finished stage, then after two seconds scrolls to stage
            // 1 and unlocks it with a party and a next-level button.
            Assert.Equal(-450f, Stage(0).transform.position.x, 1);

            game.Run("wait 2");
            Assert.Equal(-450f, Stage(1).transform.position.x, 1);
            Assert.False(Stage(1).lockImage.gameObject.activeSelf);
            Assert.True(Stage(1).party.transform.childCount > 0);
            Assert.True(Stage(1).nextLevelButton.activeSelf);
            Assert.Equal(1, TestGame.DB.GetLevelStats(1003).unlocked);
            string screen = game.Run("screen");
            Assert.StartsWith("views: StageView GameView LevelCompleteView\n", screen.Replace("\r", ""));
            Assert.DoesNotContain("ContinueButton", screen);
            Assert.Contains("stage1/LevelGrid/level 1003/Label: 1.", screen);

            // Next level plays 1003, the first level of stage 2, which has a trapdoor.
            screen = game.Run("tap UIManager.NextLevelTapped", "wait 1", "screen");
            Assert.StartsWith("views: GameView\n", screen.Replace("\r", ""));
            Assert.Contains("LevelPlate/Label: Level 2 - 1", screen);
            Assert.Equal(1003, PlayerPrefs.GetInt("level_id"));
            Assert.NotNull(GameObject.Find("GameLevel/Obstacles/Trapdoor"));
        }
    }

    [Fact]
    public void AStagesFirstLevelOpensAtItsScoreAndALevelAfterASolvedOne()
    {
        using (TestGame game = new TestGame(TestGame.SignIn(0, (1000, 1, 1), (1001, 1, 1))))
        {
            game.Run("wait 1", Browse);
            // Before anything unlocks it, 1003 has no stats at all.
            Assert.Null(TestGame.DB.GetLevelStats(1003));
            Assert.False(Stage(1).cells[0].unlocked);
            LevelCellScript cell = Stage(0).cells[2];
            Assert.True(cell.unlocked && !cell.solved && TestGame.DB.GetLevelStats(1002).unlocked == 1);
            // Level 1002, unlocked but unsolved, shows skippedColor, while solved 1000 and locked
            // 1003 show their own colours.
            Assert.Equal(cell.skippedColor, cell.buttonImage.color);
            Assert.Equal(cell.solvedColor, Stage(0).cells[0].buttonImage.color);
            Assert.Equal(cell.lockedColor, Stage(1).cells[0].buttonImage.color);

            // Rewriting the sign-in answer with 1002 solved unlocks 1003 on the next launch but
            // leaves 1004 locked.
            File.WriteAllText(Path.Combine(game.data, "server", "signin.json"), TestGame.SignIn(0, (1002, 1, 1)).Item2);
            game.Start();
            game.Run("wait 1", Browse);
            Assert.True(Stage(1).cells[0].unlocked && !Stage(1).lockImage.gameObject.activeSelf);
            Assert.Equal(1, TestGame.DB.GetLevelStats(1003).unlocked);
            Assert.False(Stage(1).cells[1].unlocked);
        }
    }
}
