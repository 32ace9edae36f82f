/*
 * Checks hints, recorded solutions, bombs and trapdoors by playing levels through TestGame and
 * measuring the soil left. A hint restarts the level and plays the solution stored in the local
 * DB. Its drag sections wait with an arrow until the player follows them, and its playback frames
 * then move the level's objects. Recording stores a new solution instead of completing the level.
 * Bomb tests place the bomb with a body command and count explosion lines in the captured log.
 */
using System.Linq;
using DigIt;
using UnityEngine;
using Xunit;

public class SolutionTests
{
    const string Ball = "GameLevel/Balls/Ball", Door = "GameLevel/Obstacles/Trapdoor/Door";

    /// <summary>
    /// Sums the area of every Poly, so a cut shows as a drop and a restart as a return to the start
    /// value.
    /// </summary>
    static float Soil() => Object.FindObjectsOfType<Poly>().Sum(p => p.area);
    static Vector3 Pos(string path) => GameObject.Find(path).transform.position;
    static bool Shown(string path) => GameObject.Find(path) != null;
    /// <summary>
    /// Parses the solution JSON that the local DB holds for the level.
    /// </summary>
    static Solution Stored(int level) => JsonUtility.FromJson<Solution>(TestGame.DB.GetLevelSolution(level).solution);

    // level 1000's solution (shipped and as recorded below) is a drag from (12,47) to (28,12)
    static string DragAlong(string seconds) => "drag " + TestGame.Pixel(12, 47) + " " + TestGame.Pixel(28, 12) + " " + seconds;

    // the physics engine's part: level 1002's bomb arrives at its place falling at that speed
    static string BombHit(int speed) => "body GameLevel/Obstacles/Bomb 20 32 0 " + speed;
    /// <summary>
    /// Counts explosion log lines written while the commands run, the same way ShopTests.Count
    /// does.
    /// </summary>
    static int Explosions(TestGame game, params string[] lines) => TestGame.Captured(() => game.Run(lines)).Split("trigger bomb explosion").Length - 1;

    /// <summary>
    /// Unlocks the level in the local DB first, then switches the running game to it.
    /// </summary>
    static void OpenLevel(int level)
    {
        TestGame.DB.UnlockLevel(level);
        TestGame.Game.SwitchToLevel(level);
    }

    [Fact]
    public void HintRestartsTheLevelUsesOneSolutionAndPlaysTheStoredSolution()
    {
        using (TestGame game = new TestGame()) {
            game.Run("tap GameManager.PlayButtonTapped", "wait 1");
            float soil = Soil();
            // A drag from (20, 40) to (30, 40) digs away more than 50 square units.
            game.Run("drag " + TestGame.Pixel(20, 40) + " " + TestGame.Pixel(30, 40));
            Assert.True(Soil() < soil - 50f);
            // The hint restores the soil, lowers the solution count to 2, marks the solution
            // unlocked and posts a consume of -1 with the new total.
            game.Run("tap GameManager.HintButtonTapped");
            Assert.Equal(soil, Soil(), 1);
            Assert.Equal("2", TestGame.Label("SolutionButton/Solutions"));
            Assert.Equal(2, PlayerPrefs.GetInt("solutions"));
            Assert.Equal(1, TestGame.DB.GetLevelStats(1000).solution_unlocked);
            ServerRequest post = Assert.Single(game.Posts("consume_solutions"));
            Assert.Equal(("-1", "2"), (post.Fields["amount"], post.Fields["solutions"]));

            // the drag section waits with its arrow; once followed, the frames move the ball
            game.Run("wait 0.5");
            Assert.Equal(new Vector3(12f, 50f, 2f), Pos(Ball));
            Assert.Equal(new Vector3(12f, 47f, -0.7f), Pos("SolutionArrow/Start"));
            // Following the arrow over 0.2333 seconds cuts the recorded path and lets the frames
            // carry the ball to (28, 10.67).
            game.Run(DragAlong("0.2333"), "wait 0.5");
            Assert.True(Soil() < soil - 50f);
            Assert.False(Shown("SolutionArrow/Start"));
            Assert.Equal(new Vector3(28f, 10.67f, 2f), Pos(Ball));
        }
    }

    [Fact]
    public void EveryShippedLevelIsSolvedByFollowingItsHint()
    {
        // Uses the shipped data directory, so the solutions played are the ones that ship, for
        // levels 1000 through 1007.
        using (TestGame game = new TestGame(GameServer.DefaultDataDir())) {
            for (int level = 1000; level <= 1007; level++) {
                game.Run("wait 1");
                TestGame.DB.UnlockLevel(level);
                TestGame.Game.playerData.EnterNewLevel(level);
                // One solution is granted so each hint is a paid one, and playerData enters the
                // level so Play opens it.
                TestGame.Game.playerData.SetSolutions(1);
                string log = TestGame.Captured(() => {
                    game.Run("tap GameManager.PlayButtonTapped", "wait 1", "tap GameManager.HintButtonTapped");
                    foreach (SolutionSection section in Stored(level).sectionList) {
                        // Each section waits 0.02 s per playback frame plus 0.1 s, so 50 frames
                        // wait 1.1 s. Invariant formatting keeps the decimal point whatever the
                        // culture.
                        game.Run(System.FormattableString.Invariant($"wait {section.playbackFrames.Count * 0.02f + 0.1f}"));
                        if (section.dragList.Count > 0) {
                            Vector2 from = section.dragList[0].ToVector2(), to = section.dragList.Last().ToVector2();
                            // Only the first and last points of a drag list are used for the drag.
                            game.Run("drag " + TestGame.Pixel(from.x, from.y) + " " + TestGame.Pixel(to.x, to.y));
                        }
                    }
                });
                Assert.Contains("level completed", log);
                Assert.Contains("LevelCompleteView", game.Run("wait 1", "screen"));
                // The scene is reloaded before the next level.
                game.Start();
            }
        }
    }

    [Fact]
    public void EmptyHandedHintOpensTheShopAndAnUnlockedSolutionPlaysFreeOnlyWhenFollowed()
    {
        using (TestGame game = new TestGame()) {
            game.Run("tap GameManager.PlayButtonTapped", "wait 1");
            TestGame.Game.playerData.SetSolutions(0);
            // With no solutions the hint opens the shop over the game and neither starts playback
            // nor unlocks the solution.
            Assert.StartsWith("views: GameView ShopView", game.Run("tap GameManager.HintButtonTapped", "screen"));
            Assert.False(TestGame.Game.isShowingSolution);
            Assert.Equal(0, TestGame.DB.GetLevelStats(1000).solution_unlocked);

            // An unlocked solution plays without taking a solution, so the count stays 0 and
            // nothing is posted.
            TestGame.DB.UnlockSolution(1000);
            game.Run("tap ShopView.CloseButtonTapped", "tap GameManager.HintButtonTapped", "wait 0.5");
            Assert.True(TestGame.Game.isShowingSolution);
            Assert.Equal("0", TestGame.Label("SolutionButton/Solutions"));
            Assert.Empty(game.Posts("consume_solutions"));

            // a finger away from the arrow cuts nothing and the arrow stays
            float soil = Soil();
            game.Run("drag " + TestGame.Pixel(30, 40) + " " + TestGame.Pixel(35, 30), "wait 0.1");
            Assert.Equal(soil, Soil(), 1);
            Assert.True(Shown("SolutionArrow/Start"));
        }
    }

    [Fact]
    public void ARecordedSolutionIsStoredAndPlaysBackInTheNextRun()
    {
        using (TestGame game = new TestGame()) {
            // While recording, putting the ball in the basket ends the recording instead of
            // completing the level.
            string screen = game.Run("tap GameManager.PlayButtonTapped", "wait 1", "tap GameManager.BeginRecordSolution",
                DragAlong("0.3"), "body \"" + Ball + "\" 28 10.67 1 0", "wait 3", "screen");
            Assert.DoesNotContain("LevelCompleteView", screen);
            Assert.False(TestGame.Game.isRecordingSolution);
            Assert.Equal(0, TestGame.DB.GetLevelSolution(1000).uploaded);
            Solution s = Stored(1000);
            // The recording splits into two sections: the drag with 19 points, then one without
            // drags whose last frame is the ball entering the basket.
            Assert.Equal(2, s.sectionList.Count);
            Assert.Equal(19, s.sectionList[0].dragList.Count);
            Assert.Empty(s.sectionList[1].dragList);
            Assert.Equal(PlaybackAction.EnterBasket, s.sectionList[1].playbackFrames.Last().pList[0].action);

            game.Start();
            // In the next run the hint puts the ball back at its start and waits at the arrow.
            game.Run("tap GameManager.PlayButtonTapped", "wait 1", "tap GameManager.HintButtonTapped", "wait 0.5");
            Assert.Equal(new Vector3(12f, 50f, 2f), Pos(Ball));
            Assert.True(Shown("SolutionArrow/Start"));
            screen = game.Run(DragAlong("0.3"), "wait 1", "screen");
            Assert.Equal(new Vector3(28f, 10.67f, 2f), Pos(Ball));
            // Following the drag completes the level, counts it solved and ends the playback.
            Assert.Contains("LevelCompleteView", screen);
            Assert.Equal(1, TestGame.DB.GetLevelStats(1000).solved);
            Assert.False(TestGame.Game.isShowingSolution);
        }
    }

    [Fact]
    public void ABombCutsItsHolePushesTheBallShowsThePartyAndIsRecorded()
    {
        using (TestGame game = new TestGame()) {
            OpenLevel(1002);
            game.Run("wait 0.5", "tap GameManager.BeginRecordSolution");
            float soil = Soil();
            // A hit at speed 20 cuts a hole and sets the ball's velocity straight up to bombForce
            // / 20.
            game.Run(BombHit(-20));
            Assert.True(Soil() < soil - 50f);
            Assert.Equal(new Vector2(0f, GameGlobals.bombForce / 20f), GameObject.Find(Ball).GetComponent<Rigidbody2D>().velocity);
            Assert.True(Shown("Game Manager/UI Manager/GameView/Explosion(Clone)"));
            Assert.True(Shown("Game Manager/UI Manager/GameView/BombParty(Clone)"));

            game.Run("tap GameManager.EndRecordSolution");
            SolutionPlayback boom = Stored(1002).sectionList[0].playbackFrames.SelectMany(f => f.pList).Single(p => p.action == PlaybackAction.Explode);
            // The Explode entry names obstacle 0 at (2000, 3200), the bomb's place (20, 32) at 100
            // units per world unit.
            Assert.Equal((PlaybackItem.obstacle, 0, 2000, 3200), (boom.item, boom.i, boom.x, boom.y));

            game.Start();
            game.Run("tap GameManager.PlayButtonTapped", "wait 1");
            soil = Soil();
            game.Run("tap GameManager.HintButtonTapped", "wait 0.5");
            // The replayed explosion cuts soil again and shows the explosion effect.
            Assert.True(Soil() < soil - 50f);
            Assert.True(Shown("Game Manager/UI Manager/GameView/Explosion(Clone)"));
        }
    }

    [Fact]
    public void ABombHitBelow5IsNothingBelow15GoesOffOnceItStopsAbove15AtOnceAndOnce()
    {
        using (TestGame game = new TestGame()) {
            OpenLevel(1002);
            game.Run("wait 0.5");
            // Hits at speed 3 and at speed 10 set off nothing within three seconds.
            Assert.Equal(0, Explosions(game, BombHit(-3), "wait 3"));
            Assert.Equal(0, Explosions(game, BombHit(-10), "wait 3"));
            // A hit at rest, a one-second wait, then a hit at speed 20 give exactly one explosion.
            Assert.Equal(1, Explosions(game, BombHit(0), "wait 1", BombHit(-20)));

            game.Run("tap GameManager.RestartButtonTapped", "wait 1");
            // After a restart a single speed-20 hit goes off at once.
            Assert.Equal(1, Explosions(game, BombHit(-20)));
            // gone off, it is no longer simulated: the ball falling on it and it on the ball set nothing off
            Assert.Equal(0, Explosions(game, "body " + Ball + " 20 32 0 20", BombHit(-20), BombHit(0), "wait 1"));
        }
    }

    [Fact]
    public void ATrapdoorsTurnIsRecordedAndPlayedBack()
    {
        using (TestGame game = new TestGame()) {
            OpenLevel(1003);
            game.Run("wait 0.5", "tap GameManager.BeginRecordSolution");
            // the physics engine's part: the door swings open
            GameObject.Find(Door).transform.eulerAngles = new Vector3(0f, 0f, 30f);
            game.Run("wait 0.1", "tap GameManager.EndRecordSolution");

            game.Start();
            game.Run("tap GameManager.PlayButtonTapped", "wait 1");
            // A fresh run starts the door at 0 degrees, and the hint's playback turns it to the
            // recorded 30.
            Assert.Equal(0f, GameObject.Find(Door).transform.eulerAngles.z, 2);
            game.Run("tap GameManager.HintButtonTapped", "wait 0.5");
            Assert.Equal(30f, GameObject.Find(Door).transform.eulerAngles.z, 2);
        }
    }
}
