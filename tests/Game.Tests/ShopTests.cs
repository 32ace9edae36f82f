/*
 * Checks the shop and the ads built around it: pack labels, declined and paid purchases, the
 * rewarded pack, the skip button, interstitial timing and the consent view. Tests drive TestGame
 * with commands and then read PlayerPrefs, labels, captured log text and posted requests. The
 * static UnityPurchasing.paid flag decides whether a purchase succeeds, so one test sets it and
 * resets it in finally. LANG picks whether the consent view appears, and the last test restores it
 * afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using DigIt;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class ShopTests
{
    /// <summary>
    /// Splitting on the part gives one more piece than there are matches, so the count is pieces
    /// minus one. For example "a x b x" split on "x" gives three pieces and a count of 2, and text
    /// without the part gives 0.
    /// </summary>
    static int Count(string text, string part) => text.Split(part).Length - 1;

    [Fact]
    public void UnpaidPurchaseStopsTheSpinnerGrantsNothingAndRestoreIsNotSupported()
    {
        using (TestGame game = new TestGame()) {
            string screen = game.Run("wait 1", "tap MainView.ShopButtonTapped", "screen");
            Assert.Contains("ShopView/Container/Pack1/Amount: 1 Solution\n", screen);
            Assert.Contains("ShopView/Container/Pack3/Amount: 12 Solutions", screen);
            Assert.Contains("ShopView/Container/NoAds/Amount: Remove Ads", screen);

            // With paid left false the purchase is declined, and restore logs that the platform
            // has no support for it.
            string log = TestGame.Captured(() => game.Run("tap Pack3 IAPButton.IAPButtonTapped", "tap ShopView.RestoreButtonTapped"));
            Assert.Contains("Purchase failed:PaymentDeclined", log);
            Assert.Contains("Not supported on this platform", log);
            IAPButton pack3 = ShopView.instance.iapButton3;
            Assert.False(pack3.spinner.activeSelf);
            // After a failed purchase the button goes back to showing its price and accepting
            // taps.
            Assert.True(pack3.pricelabel.gameObject.activeSelf && pack3.GetComponent<Button>().interactable);
            // The read uses solutionsFromStart as its default, so the check holds whether the key
            // is missing or unchanged.
            Assert.Equal(GameGlobals.solutionsFromStart, PlayerPrefs.GetInt("solutions", GameGlobals.solutionsFromStart));
            Assert.Empty(game.Posts("purchase_product"));

            Assert.StartsWith("views: MainView\n", game.Run("tap ShopView.CloseButtonTapped", "screen"));
        }
    }

    [Fact]
    public void PaidPurchasesAddSolutionsRemoveAdsAndArePosted()
    {
        using (TestGame game = new TestGame()) {
            try {
                // The flag is static, so it is reset in finally, and a failing run leaves no
                // purchases succeeding for later tests.
                UnityPurchasing.paid = true;
                game.Run("wait 1", "tap GameManager.PlayButtonTapped", "wait 1", "tap GameView.ShopButtonTapped",
                    "tap Pack3 IAPButton.IAPButtonTapped", "tap NoAds IAPButton.IAPButtonTapped");
            } finally {
                UnityPurchasing.paid = false;
            }
            Assert.Equal(GameGlobals.solutionsFromStart + 12, PlayerPrefs.GetInt("solutions"));
            Assert.Equal((GameGlobals.solutionsFromStart + 12).ToString(), TestGame.Label("SolutionButton/Solutions"));
            Assert.Equal(1, PlayerPrefs.GetInt("no_ads"));
            Assert.Equal("Ads have been removed.", TestGame.Label("NoAds/Amount"));
            Assert.False(ShopView.instance.iapButton3.spinner.activeSelf);
            // Each successful purchase posts one purchase_product request, with pack3 sending 12
            // solutions and no_ads sending 0.
            Assert.Equal(new[] { "pack3:12", "no_ads:0" },
                game.Posts("purchase_product").Select(p => p.Fields["pack_name"] + ":" + p.Fields["solutions"]));

            // Closing the shop returns to GameView, the view it was opened from.
            Assert.StartsWith("views: GameView\n", game.Run("tap ShopView.CloseButtonTapped", "screen"));
            // no_ads is kept in PlayerPrefs (PlayerData), so the next start shows it again
            game.Start();
            game.Run("wait 1", "tap MainView.ShopButtonTapped");
            Assert.Equal("Ads have been removed.", TestGame.Label("NoAds/Amount"));
        }
    }

    [Fact]
    public void TheShopsRewardedVideoPackAddsItsSolutions()
    {
        using (TestGame game = new TestGame()) {
            // Pack1 is granted without the paid flag and is posted as a purchase, not as a level
            // skip.
            game.Run("wait 1", "tap MainView.ShopButtonTapped", "tap Pack1 IAPButton.IAPButtonTapped");
            Assert.Equal(GameGlobals.solutionsFromStart + 1, PlayerPrefs.GetInt("solutions"));
            Assert.Equal("pack1", game.Posts("purchase_product").Single().Fields["pack_name"]);
            Assert.Empty(game.Posts("level_skipped"));
        }
    }

    [Fact]
    public void TheSkipButtonAfterEnoughRestartsPlaysTheVideoThatSkipsTheLevel()
    {
        using (TestGame game = new TestGame()) {
            SkipButton skip = GameView.instance.skipButton;
            // One restart is not enough to show the skip button, and the second restart shows it.
            game.Run("wait 1", "tap GameManager.PlayButtonTapped", "wait 1", "tap GameManager.RestartButtonTapped", "wait 1");
            Assert.False(skip.isShowing);
            game.Run("tap GameManager.RestartButtonTapped", "wait 1");
            Assert.True(skip.isShowing);

            game.Run("tap GameView.SkipButtonTapped", "wait 1");
            Assert.False(skip.isShowing);
            Assert.Equal("1000", game.Posts("level_skipped").Single().Fields["level_id"]);
            // Skipping unlocks level 1001 in the local DB and makes it the current level.
            Assert.Equal(1, TestGame.DB.GetLevelStats(1001).unlocked);
            Assert.Equal(1001, PlayerPrefs.GetInt("level_id"));

            // left while it slides in, it still slides out at the next touch
            game.Run("tap GameManager.RestartButtonTapped", "tap GameManager.RestartButtonTapped", "tap GameView.HomeButtonTapped",
                "wait 1", "tap GameManager.PlayButtonTapped", "wait 1", "drag 324 1490 756 572", "wait 1");
            Assert.False(skip.isShowing);
            // Seventy is the anchored y the button rests at once it has slid out.
            Assert.Equal(70f, skip.trn.anchoredPosition.y);
        }
    }

    [Fact]
    public void NoSkipButtonWhenTheNextLevelIsSolved()
    {
        // The sign-in marks 1001 solved, so two restarts on 1000 bring no skip button.
        using (TestGame game = new TestGame(TestGame.SignIn(0, (1001, 1, 1)))) {
            game.Run("wait 1", "tap GameManager.PlayButtonTapped", "wait 1");
            game.Run("tap GameManager.RestartButtonTapped", "tap GameManager.RestartButtonTapped", "wait 1");
            Assert.False(GameView.instance.skipButton.isShowing);
        }
    }

    [Fact]
    public void InterstitialsWaitForTheAdsFreeTimeAndStopOnceAdsAreRemoved()
    {
        using (TestGame game = new TestGame()) {
            const string shown = "AdsManager: show interstitial";
            game.Run("wait 1", "tap GameManager.PlayButtonTapped", "wait 1");
            // A restart right after the game starts shows no interstitial. After a 30-second wait
            // a restart shows one, and moving to the next level right after shows another.
            Assert.Equal(0, Count(TestGame.Captured(() => game.Run("tap GameManager.RestartButtonTapped")), shown));
            game.Run("wait 30");
            Assert.Equal(1, Count(TestGame.Captured(() => game.Run("tap GameManager.RestartButtonTapped")), shown));
            Assert.Equal(1, Count(TestGame.Captured(() => game.Run("tap UIManager.NextLevelTapped")), shown));

            // Once no-ads is bought, neither restarts nor next-level taps show interstitials.
            TestGame.Game.playerData.DidPurchaseNoAds();
            Assert.Equal(0, Count(TestGame.Captured(() => game.Run("tap GameManager.RestartButtonTapped", "tap UIManager.NextLevelTapped")), shown));
        }
    }

    [Fact]
    public void ConsentShowsOnceInTheEUAndDeclineAsksForNonPersonalisedAds()
    {
        string lang = Environment.GetEnvironmentVariable("LANG");
        try {
            Environment.SetEnvironmentVariable("LANG", "de_DE.UTF-8");
            using (TestGame game = new TestGame()) {
                // The first line of the screen dump lists the open views, and the German LANG
                // brings up the consent view on the first launch.
                Assert.Contains(" GDPRView", game.Run("wait 1", "screen").Split('\n')[0]);
                Assert.False(GDPRView.instance.declineButton.activeSelf);
                game.Run("tap GDPRView.OKButtonTapped");
                // OK stores consent as 1 and sets no npa key.
                Assert.Equal(1, PlayerPrefs.GetInt("GDPR"));
                Assert.False(PlayerPrefs.HasKey("npa"));
                game.Start();
                Assert.DoesNotContain("GDPRView", game.Run("wait 1", "screen").Split('\n')[0]);

                // Resetting GDPR to 0 brings the view back on the next start, now with the decline
                // button shown.
                PlayerPrefs.SetInt("GDPR", 0);
                game.Start();
                string log = TestGame.Captured(() => game.Run("wait 1", "tap GDPRView.TOSButtonTapped"));
                // The terms link carries the language taken from LANG.
                Assert.Contains("OpenURL: https://terms.example/tos?language=de", log);
                Assert.True(GDPRView.instance.declineButton.activeSelf);
                game.Run("tap GDPRView.DeclineButtonTapped");
                Assert.DoesNotContain("GDPRView", game.Run("screen").Split('\n')[0]);
                game.Start();
                // The interstitial is a private field, read by reflection, to check that after
                // declining its ad request asks for non-personalised ads with npa set to 1.
                FieldInfo ad = typeof(AdsManager).GetField("interstitial", BindingFlags.NonPublic | BindingFlags.Instance);
                Assert.Equal("1", ((InterstitialAd)ad.GetValue(AdsManager.instance)).request.extras["npa"]);

                // With an English LANG the view stays away even though GDPR is 0.
                Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
                PlayerPrefs.SetInt("GDPR", 0);
                game.Start();
                Assert.DoesNotContain("GDPRView", game.Run("wait 1", "screen").Split('\n')[0]);
            }
        } finally {
            Environment.SetEnvironmentVariable("LANG", lang);
        }
    }
}
