/*
 * Drives the running game through TestGame's command runner to check the settings view,
 * localization, level rating, the level picker, frame-rate-driven quality switching and level
 * upload. Each test builds a TestGame, often from server answers given as request name and JSON
 * pairs such as a sign-in. It then feeds the game commands like tap, wait, drag, slide, key and
 * body, and reads back labels, PlayerPrefs, the local DB and the requests posted to the server.
 * game.Start reloads the scene on the same stored data, and the tests use it to check what
 * survives a new launch.
 */
using System;
using System.IO;
using System.Linq;
using DigIt;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

public class SettingsTests
{
    // a finger put down in the game: how far the hand is from it
    static float HandOffFinger(TestGame game)
    {
        Vector3 at = new Vector3(380, 740, -Camera.main.transform.position.z);
        Input.SetTouches(new[] { new Touch { position = at, phase = TouchPhase.Began } });
        game.host.Frames(1);
        Input.SetTouches(new Touch[0]);
        return ((Vector2)Camera.main.ScreenToWorldPoint(at) - (Vector2)TestGame.Game.tutHand.transform.position).magnitude;
    }

    [Fact]
    public void SettingsTogglesAreKeptShownAndSwitchMixerAndMusic()
    {
        using (TestGame game = new TestGame(TestGame.SignIn(2))) {
            // The screen command returns a text dump of the open views and their labels as path:
            // text lines, and the assertions match on those.
            string screen = game.Run("wait 1", "tap ViewScript.SettingsButtonTapped", "screen");
            Assert.Contains("SettingsView/Container/SoundLabel: SOUND ON", screen);
            Assert.Contains("SettingsView/Container/VersionLabel: 1.0 (1)", screen);
            AudioSource music = GameObject.Find("Game Manager/Music").GetComponent<AudioSource>();

            game.Run("tap SettingsView.MusicButtonTapped");
            Assert.False(music.isPlaying);
            // With only music off the mixer is on the MusicOff snapshot. With sound off as well it
            // is AllOff, and music back on with sound still off gives SoundOff, so the snapshot
            // follows both toggles together.
            Assert.Equal("MusicOff", AudioMixerSnapshot.current.name);
            Assert.Equal("MUSIC OFF", TestGame.Label("MusicLabel"));
            game.Run("tap SettingsView.SoundButtonTapped", "tap SettingsView.VibrateButtonTapped");
            Assert.Equal("AllOff", AudioMixerSnapshot.current.name);
            Assert.Equal("VIBRATE OFF", TestGame.Label("VibrateLabel"));
            game.Run("tap SettingsView.MusicButtonTapped");
            Assert.True(music.isPlaying);
            Assert.Equal("SoundOff", AudioMixerSnapshot.current.name);
            // PlayerPrefs keeps each toggle as 0 or 1, here sound off, music on and vibrate off.
            Assert.Equal(new[] { 0, 1, 0 }, new[] { "soundOn", "musicOn", "vibrateOn" }.Select(k => PlayerPrefs.GetInt(k)));

            // After a restart the label and the vibrate icon are rebuilt from the stored
            // preferences, not from the previous scene.
            game.Start();
            game.Run("tap ViewScript.SettingsButtonTapped");
            Assert.Equal("SOUND OFF", TestGame.Label("SoundLabel"));
            Assert.Same(SettingsView.instance.vibrateOffSprite, SettingsView.instance.vibrateIcon.sprite);

            // the admin's hand follows a finger in the game
            Assert.True(SettingsView.instance.adminButton.activeSelf);
            game.Run("tap SettingsView.AdminButtonTapped", "tap ViewScript.HomeButtonTapped", "tap GameManager.PlayButtonTapped", "wait 1");
            // A distance under 0.01 world units means the hand sits on the finger.
            Assert.True(HandOffFinger(game) < 0.01f);
        }
        // With SignIn(1) in place of SignIn(2) the admin button stays hidden, and the hand then
        // ends more than one world unit away from the same touch.
        using (TestGame game = new TestGame(TestGame.SignIn(1))) {
            game.Run("wait 1", "tap ViewScript.SettingsButtonTapped");
            Assert.False(SettingsView.instance.adminButton.activeSelf);
            game.Run("tap ViewScript.HomeButtonTapped", "tap GameManager.PlayButtonTapped", "wait 1");
            Assert.True(HandOffFinger(game) > 1f);
        }
    }

    [Fact]
    public void LanguageComesFromTheSystemAndTextsFromTheServer()
    {
        // The game takes its language from LANG, so the old value is saved here and restored in
        // finally, and other tests in the process keep their own language.
        string lang = Environment.GetEnvironmentVariable("LANG");
        Environment.SetEnvironmentVariable("LANG", "de_DE.UTF-8");
        try {
            // The sync answer holds one English and one German entry. Its last_sync value is later
            // expected as the stored localization version.
            using (TestGame game = new TestGame(("sync_localization", "{\"error\":0,\"status\":1,\"last_sync\":\"2026-12-01 10:00:00\",\"items\":["
                + "{\"key\":\"VIBRATE ON\",\"language\":\"en\",\"val\":\"Vibration on\"},{\"key\":\"SOUND ON\",\"language\":\"de\",\"val\":\"Ton an\"}]}"))) {
                // Each toggle is tapped twice, so sound and vibrate end on again and their labels
                // are written after the sync has run.
                game.Run("wait 1", "tap ViewScript.SettingsButtonTapped", "tap SettingsView.SoundButtonTapped", "tap SettingsView.SoundButtonTapped",
                    "tap SettingsView.VibrateButtonTapped", "tap SettingsView.VibrateButtonTapped");
                Assert.Equal("de", game.Posts("sync_localization")[0].Fields["language"]);
                Assert.Equal("2026-12-01 10:00:00", TestGame.DB.GetVersion("localization"));
                // The German labels that no server entry covers, such as the play button and music
                // label, still come out in German. Sound uses the server's German text, and
                // vibrate uses the server's English text because no German one was sent.
                Assert.Equal("Spielen", TestGame.Label("PlayButton/Label"));
                Assert.Equal("Ton an", TestGame.Label("SoundLabel"));
                Assert.Equal("Vibration on", TestGame.Label("VibrateLabel"));
                Assert.Equal("MUSIK AN", TestGame.Label("MusicLabel"));
                // A key with no text comes back wrapped in exclamation marks, while an empty key
                // gives an empty string.
                Assert.Equal("!Restore!", LocalizationManager.GetLocalizedValue("Restore"));
                Assert.Equal("", LocalizationManager.GetLocalizedValue(""));
            }
        } finally {
            Environment.SetEnvironmentVariable("LANG", lang);
        }
    }

    // plays level 1000 to its end: the ball comes to rest in its basket
    static TestGame SolveFirstLevel(params (string, string)[] answers)
    {
        TestGame game = new TestGame(answers);
        // The body command puts the ball at (28, 10.67), which the basket check accepts, and the
        // three-second wait lets the level-complete flow run.
        game.Run("wait 1", "tap GameManager.PlayButtonTapped", "wait 1", "body \"GameLevel/Balls/Ball\" 28 10.67 1 0", "wait 3");
        return game;
    }

    [Fact]
    public void BetaTestersRateLevelsOnceFiveAreSolved()
    {
        // Four other solved levels make level 1000 the fifth, so the rating request opens. The
        // server's stored rating of 4 fills the first four stars.
        using (TestGame game = SolveFirstLevel(TestGame.SignIn(1, (1001, 1, 1), (1002, 1, 1), (1003, 1, 1), (1004, 1, 1)), ("get_level_rating", "{\"error\":0,\"rating\":4}"))) {
            LevelRatingRequest rating = LevelCompleteView.instance.levelRatingRequest;
            Assert.True(rating.gameObject.activeInHierarchy);
            Assert.Equal("1000", game.Posts("get_level_rating").Single().Fields["level_id"]);
            Button[] stars = { rating.star1, rating.star2, rating.star3, rating.star4, rating.star5 };
            Assert.Equal(new[] { true, true, true, true, false }, stars.Select(s => s.image.sprite == rating.image1));

            // Captured returns the log written while the commands run, which is where OpenURL
            // calls appear.
            string log = TestGame.Captured(() => game.Run("tap LevelRatingRequest.DidTapStarButton 2", "wait 1", "tap LevelRatingRequest.DidTapFeedbackButton"));
            Assert.Equal(new[] { true, true, false, false, false }, stars.Select(s => s.image.sprite == rating.image1));
            var post = game.Posts("set_level_rating").Single().Fields;
            // The user id 42 comes from the sign-in answer, and the rating is the tapped star
            // number 2.
            Assert.Equal(("42", "1000", "2"), (post["user_id"], post["level_id"], post["rating"]));
            Assert.Contains("OpenURL: http://feedback.example/admin/feedback/?user_id=42&level_id=1000", log);
        }
        // With only three other solved levels the request stays hidden and no rating is fetched.
        using (TestGame game = SolveFirstLevel(TestGame.SignIn(1, (1001, 1, 1), (1002, 1, 1), (1003, 1, 1)))) {
            Assert.False(LevelCompleteView.instance.levelRatingRequest.gameObject.activeSelf);
            Assert.Empty(game.Posts("get_level_rating"));
        }
    }

    [Fact]
    public void LevelPickerKeepsTheLevelAndStartsTheGame()
    {
        // A null answer list and the scene name start the LevelPicker scene with no server
        // answers.
        using (TestGame game = new TestGame(null, "LevelPicker")) {
            PlayerPrefs.SetInt("stageIndex", 2);
            game.Run("slide Canvas/LevelPicker/Slider 7", "tap LevelPicker.SetLevel");
            Assert.Equal("level 7", TestGame.Label("LevelPicker/Label"));
            Assert.Equal(7, PlayerPrefs.GetInt("level"));
            // Setting the level leaves the stored stageIndex of 2 untouched.
            Assert.Equal(2, PlayerPrefs.GetInt("stageIndex"));

            game.Start("LevelPicker");
            // After a reload the label reads "Level 7", capitalised, while the slide handler wrote
            // "level 7".
            Assert.Equal("Level 7", TestGame.Label("LevelPicker/Label"));
            game.Run("tap LevelPicker.SetLevel");
            Assert.Equal(7, PlayerPrefs.GetInt("level"));
            Assert.StartsWith("views: MainView", game.Run("tap LevelPicker.PlayButtonTapped", "wait 1", "screen"));
            Assert.Equal(0, PlayerPrefs.GetInt("videoRecording"));

            game.Start("LevelPicker");
            string screen = game.Run("slide Canvas/LevelPicker/Slider 1", "tap LevelPicker.SetLevel", "tap LevelPicker.VideoButtonTapped", "wait 1", "screen");
            Assert.StartsWith("views: MainView", screen);
            // The default of -1 tells a stored 0 apart from a missing key. Here the video button
            // with level 1 has reset stageIndex to 0 and set videoRecording to 1.
            Assert.Equal(0, PlayerPrefs.GetInt("stageIndex", -1));
            Assert.Equal(1, PlayerPrefs.GetInt("videoRecording"));
        }
    }

    [Fact]
    public void QualityDropsBelow40FpsAndComesBackAbove56Once()
    {
        using (TestGame game = new TestGame()) {
            // The DebugFPS label exists only when ShowFPS is set before the scene starts, which is
            // why game.Start follows the preference.
            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<Text>(), t => t.name == "DebugFPS");
            PlayerPrefs.SetInt("ShowFPS", 1);
            game.Start();
            // HostCommands(30) runs frames at a rate that keeps the measured FPS under 40, which
            // drops the quality level to 1.
            HostCommands slow = new HostCommands(30);
            slow.Run("wait 3");
            Assert.Equal(1, QualitySettings.GetQualityLevel());
            Assert.True(float.Parse(TestGame.Label("UI Manager/DebugFPS")) < 40f);
            game.Run("wait 3");
            // Three seconds at normal speed bring quality back to 0. A second slow then fast round
            // leaves it at 1, so the way back up happens only once.
            Assert.Equal(0, QualitySettings.GetQualityLevel());
            slow.Run("wait 3");
            game.Run("wait 3");
            Assert.Equal(1, QualitySettings.GetQualityLevel());
        }
    }

    [Fact]
    public void UploadLevelPostsShotLevelAndSolutionWithoutChecksum()
    {
        // The upload answer returns level_id 2001, which the game stores as the level's new id.
        using (TestGame game = new TestGame(TestGame.SignIn(2), ("upload_level", "{\"error\":0,\"level_id\":2001}"))) {
            game.Run("wait 1", "tap GameManager.PlayButtonTapped", "wait 1");
            GameManager gm = TestGame.Game;
            // The solution is serialized before the upload, because the leveldata sent is expected
            // to carry an empty sectionList with the solution posted in its own field.
            string solution = JsonUtility.ToJson(gm.levelData.solution);
            game.Run("tap GameManager.UploadLevel levelData", "wait 1");
            var post = game.Posts("upload_level").Single().Fields;
            Assert.Equal("level.jpg", post["screenshot"]);
            Assert.Equal("1000", post["level_id"]);
            Assert.Equal(solution, post["solution"]);
            LevelData sent = JsonUtility.FromJson<LevelData>(post["leveldata"]);
            Assert.Equal(new Vector2(12, 50), sent.ballItems[0].startPos);
            Assert.Empty(sent.solution.sectionList);
            Assert.False(post.ContainsKey("checksum"));
            Assert.Equal(2001, gm.levelData.level_id);
            Assert.False(gm.isUploading);

            // a refused upload keeps the level's id
            File.WriteAllText(Path.Combine(game.data, "server", "upload_level.json"), "{\"error\":1,\"level_id\":0}");
            game.Run("tap GameManager.UploadLevel levelData", "wait 1");
            Assert.Equal(2001, gm.levelData.level_id);
            Assert.False(gm.isUploading);
        }
    }
}
