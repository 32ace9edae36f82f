/*
 * Drives the game through TestGame and checks what scripted input leaves behind. Each test opens a
 * TestGame in a using block and passes command strings to Run, such as tap, drag, wait, body and
 * screen. It then reads the scene, the screen dump text, LocalDB level stats, PlayerPrefs and the
 * posts sent to the server. Soil and SoilAt measure the dug ground through its Poly pieces, Rest
 * drops a ball at a basket, and Splitters counts live SplitterScript objects. Play opens level
 * 1000 unless a test enters another level first.
 */
using System;
using System.Linq;
using ClipperLib;
using UnityEngine;
using Xunit;

public class PlayTests
{
    const string Play = "tap GameManager.PlayButtonTapped";

    // the physics engine lets the first ball come to rest in the basket at (x, y)
    static string[] Rest(float x, float y, int ball = 0) => new[] { FormattableString.Invariant($"body GameLevel/Balls/Ball#{ball} {x} {y + 0.67f} 1 0"), "wait 3" };

    /// <summary>
    /// The Soil pieces that still exist; tests compare their count and summed area before and after
    /// a dig.
    /// </summary>
    static Poly[] Soil() => GameObject.Find("GameLevel/Soil").GetComponentsInChildren<Poly>();

    /// <summary>
    /// Points are scaled by 100 to match the paths' integer coordinates. PointInPolygon gives 0
    /// outside, 1 inside and -1 on an edge, so a point on an edge also counts as soil.
    /// </summary>
    static bool SoilAt(float x, float y) => Soil().Any(p => Clipper.PointInPolygon(new IntPoint(x * 100, y * 100), p.path) != 0);

    static int Splitters() => UnityEngine.Object.FindObjectsOfType<SplitterScript>().Length;

    [Fact]
    public void RandomDrawsFollowTheSeedPastWhereItsProductOutgrows32Bits()
    {
        // each draw multiplies the seed by 16807 modulo 2^31 - 1 (the boards' texture offsets); SetSeed takes the first step
        RSRandom.SetSeed(1);
        // SetSeed(1) has already taken one step, so the state starts at 16807. The next draws are
        // 282475249, then 1622650073 and then 984943658, each divided by 2^31 - 1. The second step
        // multiplies 282475249 by 16807, about 4.7e12, which is past 32 bits; this is why the
        // state is a long.
        long seed = 16807;
        for (int i = 0; i < 3; i++) {
            seed = seed * 16807 % int.MaxValue;
            Assert.Equal((float)seed / int.MaxValue, RSRandom.Value());
        }
    }

    [Fact]
    public void PlayOpensThePlayersLevelWithItsNameAndSolutions()
    {
        using (TestGame game = new TestGame()) {
            // The screen must then show level 1004 as "Level 2 - 2" and the 7 solutions as
            // "Solutions: 7".
            TestGame.Game.playerData.EnterNewLevel(1004);
            TestGame.Game.playerData.SetSolutions(7);
            string screen = game.Run(Play, "screen");
            // Carriage returns are dropped so the check holds whatever line endings the dump uses;
            // the dump's first line lists the open views.
            Assert.StartsWith("views: GameView\n", screen.Replace("\r", ""));
            Assert.Contains("GameView/Container/LevelPlate/Label: Level 2 - 2", screen);
            Assert.Contains("GameView/Container/SolutionButton/Solutions: 7", screen);
            Assert.NotNull(GameObject.Find("GameLevel/Obstacles/Box"));
            Assert.Equal(new Vector3(20f, 52f, 2f), GameObject.Find("GameLevel/Balls/Ball").transform.position);
        }
    }

    [Fact]
    public void DigCutsAChannelAlongTheFingerWithFragmentsOnlyOnAHighEndDevice()
    {
        using (TestGame game = new TestGame()) {
            game.Run(Play, "wait 1");
            int pieces = Soil().Length;
            float area = Soil().Sum(p => p.area);
            Assert.True(SoilAt(20f, 30f) && SoilAt(5f, 30f));

            // The drag runs from (12, 47) to (28, 13), whose midpoint is (20, 30). That point
            // loses its soil, while (5, 30), away from the line, keeps it.
            game.Run("drag " + TestGame.Pixel(12f, 47f) + " " + TestGame.Pixel(28f, 13f));
            Assert.False(SoilAt(20f, 30f));
            Assert.True(SoilAt(5f, 30f));
            Assert.True(area - Soil().Sum(p => p.area) > 200f);
            Assert.True(Soil().Length < pieces);
            // Soil ends up with more children than it had Poly pieces, though fewer Polys remain,
            // and live splitters show fragments on the default device.
            Assert.True(GameObject.Find("GameLevel/Soil").transform.childCount > pieces);
            Assert.True(Splitters() > 0);
            // The one second of play from wait 1 is recorded for level 1000.
            Assert.Equal(1, TestGame.DB.GetLevelStats(1000).time_spent);

            game.Run("wait 4");
            Assert.Equal(0, Splitters());
            // Lowering fps to 10 makes the device count as low-end, as the test's name has it, so
            // the second dig produces no splitter.
            OptimizeFPS.instance.fps = 10f;
            game.Run("wait 0.1", "drag " + TestGame.Pixel(4f, 40f) + " " + TestGame.Pixel(4f, 20f));
            Assert.False(SoilAt(4f, 30f));
            Assert.Equal(0, Splitters());
            // The waits so far add up to 5.1 seconds, and the stat reads 5.
            Assert.Equal(5, TestGame.DB.GetLevelStats(1000).time_spent);
        }
    }

    [Fact]
    public void FinishingSolvesTheLevelAndUnlocksTheNextButABallOfAnotherColourDoesNotCount()
    {
        using (TestGame game = new TestGame()) {
            game.Run(Play, "wait 1");
            // Resting the ball at (28, 10) finishes level 1000.
            game.Run(Rest(28f, 10f));
            string screen = game.Run("wait 1", "screen");
            Assert.StartsWith("views: GameView LevelCompleteView\n", screen.Replace("\r", ""));
            Assert.Contains("LevelCompleteView/Container/ContinueButton/Text: Continue", screen);
            Assert.Equal(1, TestGame.DB.GetLevelStats(1000).solved);
            Assert.Equal(1, TestGame.DB.GetLevelStats(1001).unlocked);
            Assert.Equal(1, PlayerPrefs.GetInt("score"));
            Assert.Contains(game.Posts("set_levelstats"), r => r.Fields["level_id"] == "1000" && r.Fields["solved"] == "1");
            // Level 1003 still has no stats, because finishing level 1000 unlocks only 1001 here.
            Assert.Null(TestGame.DB.GetLevelStats(1003));

            // level 1001: the green ball in the yellow basket, then the yellow ball too
            game.Run("tap UIManager.NextLevelTapped", "wait 1");
            game.Run(Rest(30f, 12f));
            game.Run(Rest(30f, 12f, 1));
            // Both balls lie in a basket, yet the level stays unsolved and no LevelCompleteView
            // opens.
            Assert.All(UnityEngine.Object.FindObjectsOfType<BallScript>(), ball => Assert.True(ball.inBasket));
            Assert.StartsWith("views: GameView\n", game.Run("wait 1", "screen").Replace("\r", ""));
            Assert.Equal(0, TestGame.DB.GetLevelStats(1001).solved);
        }
    }

    [Fact]
    public void RestartSetsTheLevelUpAgainAndCountsIt()
    {
        using (TestGame game = new TestGame()) {
            game.Run(Play, "wait 1", "drag " + TestGame.Pixel(12f, 47f) + " " + TestGame.Pixel(28f, 13f));
            Assert.False(SoilAt(20f, 30f));
            game.Run("tap GameManager.RestartButtonTapped", "wait 1");
            Assert.True(SoilAt(20f, 30f));
            // The ball is back at its starting place on level 1000.
            Assert.Equal(new Vector3(12f, 50f, 2f), GameObject.Find("GameLevel/Balls/Ball").transform.position);
            Assert.Equal(1, TestGame.DB.GetLevelStats(1000).restarts);
        }
    }

    [Fact]
    public void SolvingTheLastLevelAsksAtMostThreeTimesToNotifyAndOkKeepsAndSendsTheDeviceToken()
    {
        using (TestGame game = new TestGame()) {
            // Levels 1000 to 1004 are marked solved, which leaves 1005 as the last level still
            // open.
            foreach (int id in new[] { 1000, 1001, 1002, 1003, 1004 }) {
                TestGame.DB.DidSolveLevel(id);
            }
            TestGame.Game.playerData.EnterNewLevel(1005);
            game.Run(Play, "wait 1");
            game.Run(Rest(12f, 14f));
            Assert.Contains("AlertView/Container/Title: Congratulations", game.Run("screen"));
            game.Run("tap AlertView.OKButtonTapped");
            string token = PlayerPrefs.GetString("device_token_hex");
            // The stub's 32 random bytes appear as 64 lowercase hex digits, and exactly one
            // set_device_token post carries them.
            Assert.Matches("^[0-9a-f]{64}$", token);
            Assert.Equal(token, Assert.Single(game.Posts("set_device_token")).Fields["device_token"]);

            game.Run("tap UIManager.AllLevelsSolved");
            Assert.Equal(1, PlayerPrefs.GetInt("notif_request"));
            // With the kept token emptied, three rounds of ask and cancel leave notif_request at
            // 3, and a fourth tap opens no AlertView.
            PlayerPrefs.SetString("device_token_hex", "");
            for (int i = 0; i < 3; i++) {
                game.Run("tap UIManager.AllLevelsSolved", "tap AlertView.CancelButtonTapped");
            }
            Assert.Equal(3, PlayerPrefs.GetInt("notif_request"));
            Assert.DoesNotContain("AlertView", game.Run("tap UIManager.AllLevelsSolved", "screen"));
        }
    }

    [Fact]
    public void NextLevelAndNextStageFollowTheStagesAndTheirStates()
    {
        using (TestGame game = new TestGame()) {
            LocalDB db = TestGame.DB;
            // From 1002 the stage has no next level (0) unless the flag is set, which gives 1003.
            // From 1005 there is none either way.
            Assert.Equal(1001, db.FindNextLevelIDInStage(1000, false));
            Assert.Equal(0, db.FindNextLevelIDInStage(1002, false));
            Assert.Equal(1003, db.FindNextLevelIDInStage(1002, true));
            Assert.Equal(0, db.FindNextLevelIDInStage(1005, true));

            // NextStageWillBeUnlocked takes no level, so the helper enters the level first and the
            // call works on that level.
            int NextStage(int level_id) { TestGame.Game.playerData.EnterNewLevel(level_id); return db.NextStageWillBeUnlocked(); }
            Assert.Equal(0, NextStage(1001));
            Assert.Equal(2, NextStage(1002));
            Assert.Equal(0, NextStage(1005));
            // As a beta tester, level 1005 reports stage 3. Solving 1003 then changes the answer
            // for 1002 from 2 to 0.
            db.isBetaTester = true;
            Assert.Equal(3, NextStage(1005));
            db.DidSolveLevel(1003);
            Assert.Equal(0, NextStage(1002));
        }
    }

    [Fact]
    public void FinishingALevelOpensTheReleasedStagesWhoseScoreIsReached()
    {
        using (TestGame game = new TestGame()) {
            // With a score of 2 set first, finishing level 1000 unlocks 1003, which
            // FindNextLevelIDInStage reaches from 1002 only with the flag set. Level 1006 stays
            // without stats.
            TestGame.Game.playerData.SetScore(2);
            game.Run(Play, "wait 1");
            game.Run(Rest(28f, 10f));
            Assert.Equal(1, TestGame.DB.GetLevelStats(1003).unlocked);
            Assert.Null(TestGame.DB.GetLevelStats(1006));
        }
    }
}
