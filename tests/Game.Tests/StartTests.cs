using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstStartCopiesTheDatabaseBuildsTheMenuAndStoresWhatTheServerSends()
    {
        // The server answers from the default data folder rather than from JSON written by this
        // test.
        using (TestGame game = new TestGame(GameServer.DefaultDataDir())) {
            string screen = game.Run("wait 1", "screen");
            Assert.True(File.Exists(Path.Combine(game.data, "device", "LocalDB006.db")));
            Assert.StartsWith("views: MainView AlertView", screen);
            Assert.Contains("AlertView/Container/Title: Welcome back", screen);
            Assert.Equal(4, GameObject.Find("GameLevel/Obstacles").GetComponentsInChildren<HeavyButtonScript>().Length);
            Assert.True(GameObject.Find("GameLevel/Soil").transform.childCount > 100);
            // the play button and the logo pinned to their pieces of the menu level, in its stage's theme
            Assert.Equal((Vector2)Camera.main.WorldToScreenPoint(new Vector3(20f, 34f, 0f)), ((RectTransform)MainView.instance.buttons[0].transform).anchoredPosition);
            Assert.Equal((Vector2)Camera.main.WorldToScreenPoint(new Vector3(14f, 50f, 0f)), ((RectTransform)MainView.instance.logo_dig.transform).anchoredPosition);
            Assert.Equal(TestGame.Game.themePack.themeList[0].backgroundColor1, Camera.main.backgroundColor);

            // Each sync and sign-in call must have reached the server at least once during
            // startup.
            foreach (string name in new[] { "sync_app_config", "sync_stages", "sync_levels", "set_levelstats", "sync_solutions", "sync_products", "signin", "sync_localization" }) {
                Assert.NotEmpty(game.Posts(name));
            }
            LocalDB db = TestGame.DB;
            Assert.Equal(3, db.GetLevelForID(1007).stage_id);
            Assert.Equal("Fresh Tunnels", db.GetStageForID(3).title);
            Assert.Equal("https://news.example/", db.GetAppConfigString("news_url"));
            Assert.Equal(6, db.GetProduct("pack2").solutions);
            Assert.NotNull(db.GetLevelSolution(1007));
            Assert.Equal("Glückwunsch", db.GetLocalizationForKey("Congrats", "de").val);
            Assert.Equal("42", PlayerPrefs.GetString("user_id"));
            Assert.True(db.isAdmin && db.isBetaTester);
            Assert.Equal(GameGlobals.solutionsFromStart + 2, TestGame.Game.playerData.solutions);
            Assert.Equal(1, db.GetLevelStats(1001).solved);
            Assert.Equal(1, TestGame.Game.playerData.score);

            // Closing the alert opens the news URL from the app config with levels appended.
            Assert.Contains("https://news.example/levels", TestGame.Captured(() => game.Run("tap AlertView.OKButtonTapped")));
            Assert.StartsWith("views: MainView\n", game.Run("screen").Replace("\r", ""));

            // Start keeps the data folder, so the second launch finds the copied database already
            // there.
            Assert.Contains("db was found in persistentPath", TestGame.Captured(() => game.Start()));
        }
    }

    [Fact]
    public void WithoutAServerTheGameStillReachesTheMainMenu()
    {
        using (TestGame game = new TestGame()) {
            // Nothing is started on this free port, so every request the game sends fails.
            game.Start("Main", "http://127.0.0.1:" + GameServer.FreePort() + "/scripts002/");
            Assert.StartsWith("views: MainView\n", game.Run("wait 1", "screen").Replace("\r", ""));
            // No sign-in answer is ever stored, so user_id stays unset and the default "0" comes
            // back.
            Assert.Equal("0", PlayerPrefs.GetString("user_id", "0"));
        }
    }
}
