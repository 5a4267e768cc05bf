/*
 * Drives a seeded run through the test harness (game.Execute, game.Press, game.Wait, game.Show),
 * crashes the bear into a barrel and checks the revive and busted panels, heart costs and the
 * analytics and billing lines written to output. Each test starts with StartRun or DieAtTheBarrel
 * and then polls with WaitUntil under a timeout in seconds. What the player sees is checked as
 * text from game.Show and game.VisibleButtons.
 */
using System.Linq;
using TabTale;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Deaths on the seeded track: swiping left at the start runs into the barrel (z 4) while the
    /// chasers still chase, and they catch the bear; after a revive the next barrel in that lane
    /// (z 8.5) does the same.
    /// </summary>
    public class DeathTests : GameTest
    {
        private static UserInterface Ui
        {
            get { return GameManager.userInterface; }
        }

        /// <summary>
        /// Fails the test if the revive panel has not opened within 4 seconds of the swipe, so
        /// later steps can assume the run has just died.
        /// </summary>
        private void DieAtTheBarrel()
        {
            StartRun();
            game.Execute("left");
            Assert.True(WaitUntil(() => Ui.isInRevive, 4f));
        }

        [Fact]
        public void DeathOpensTheRevivePanelWhoseBarRunsDownToTheBustedPanel()
        {
            DieAtTheBarrel();
            // Kept so that the busted panel of the second run can be checked to show the higher of
            // the two scores as top score.
            int firstScore = (int)GameManager.gameStats.currentScore;
            Image bar = Ui.ReviveFillBarImage;
            Assert.Contains("RevivePanel", game.Show());
            game.Wait(1f);
            // Precision 1 compares after rounding to one decimal place, so a fill of 0.76 or 0.84
            // both pass as 0.8.
            Assert.Equal(0.8f, bar.fillAmount, 1);
            game.Execute("press speedup");
            Assert.Equal(0.5f, bar.fillAmount, 1);
            // Pressing is retried until it succeeds, so this passes once the home button can be
            // pressed, at most 3 seconds later.
            Assert.True(WaitUntil(() => game.Press("home"), 3f));
            // The report tells that the hearts did not pay for a revive.
            Assert.Contains("[analytics] reviveReport {\"level\":\"0\",\"videoAvailable\":true,\"lifeAvailable\":false,", output.ToString());

            DieAtTheBarrel();
            // No revive is chosen this time, so the countdown runs out and the busted panel must
            // appear within 6 seconds.
            Assert.True(WaitUntil(() => Ui.bustedPanel.activeSelf, 6f));
            int score = (int)GameManager.gameStats.currentScore;
            // The busted score text is polled because it may not match the current score at once.
            Assert.True(WaitUntil(() => Ui.scoreBusted.text == score.ToString(), 2f));
            string screen = game.Show();
            Assert.Contains("BustedPanel", screen);
            Assert.DoesNotContain("RevivePanel", screen);
            Assert.Contains("runScore \"" + score + "\"", screen);
            Assert.Contains("topScore \"" + System.Math.Max(score, firstScore) + "\"", screen);
        }

        [Fact]
        public void RevivesWithAVideoOnceAndWithHeartsThatCostMoreEachTime()
        {
            StartRun();
            // Places hard currency in the left lane, so the swipe picks up the 2 hearts the revive
            // panel shows after the second death.
            Track.Currency(CurrencyType.CURRENCY_HARD, TrackLane.LANE_LEFT, 1.5f, 2, 1.5f);
            game.Execute("left");
            Assert.True(WaitUntil(() => Ui.isInRevive, 4f));
            Assert.Contains("video", game.VisibleButtons());
            Assert.Contains("heartsNeeded \"1\"", game.Show());
            Assert.True(game.Press("video"));
            Assert.NotEqual(0, PlayerController.state & PlayerStates.RUN);
            // The heart price doubles with each revive here: 1 before the video, 2 after it, and 4
            // after paying with hearts.
            Assert.Equal(2, GameManager.gameStats.hardCurrencyRequirement);

            // The run flag clearing marks the second death, at the next barrel in the lane.
            Assert.True(WaitUntil(() => (PlayerController.state & PlayerStates.RUN) == 0, 5f));
            float died = Track.Z;
            int score = (int)GameManager.gameStats.currentScore;
            Assert.True(WaitUntil(() => Ui.isInRevive, 2f));
            Assert.DoesNotContain("video", game.VisibleButtons());
            string screen = game.Show();
            Assert.Contains("hearts \"2\"", screen);
            Assert.Contains("heartsNeeded \"2\"", screen);

            Assert.True(game.Press("revive"));
            Assert.Contains("hearts 0,", game.Show());
            Assert.Equal(4, GameManager.gameStats.hardCurrencyRequirement);
            // A revive puts the bear back at most 3 units behind the point where it died, never
            // ahead of it.
            Assert.InRange(Track.Z, died - 3f, died);
            game.Wait(2f);
            Assert.True(Track.Z > died);
            Assert.True(GameManager.gameStats.currentScore > score);
        }

        /// <summary>
        /// Closing the alert ends the run on the busted panel, which showed the last run's score
        /// because the match was not ended.
        /// </summary>
        [Fact]
        public void BuyingHeartsWhenShortAsksTheStoreOnlyOnlineAndAddsNoneUnpaid()
        {
            DieAtTheBarrel();
            // Each speedup press runs the revive bar down further, so four presses end the first
            // run without a revive.
            for (int i = 0; i < 4; i++)
            {
                game.Execute("press speedup");
            }
            Assert.True(WaitUntil(() => game.Press("home"), 3f));

            DieAtTheBarrel();
            Assert.True(game.Press("revive"));
            // The hearts pack is offered through the store but is not paid, so the revive panel
            // stays open with 0 hearts.
            Assert.Contains("[billing] purchase bearrun.pack_of_hearts $0.99: not paid", output.ToString());
            Assert.True(Ui.isInRevive);
            Assert.True(GameManager.deathManager.shouldCooldown);
            Assert.Contains("revive", game.VisibleButtons());
            Assert.Contains("hearts \"0\"", game.Show());

            NetworkCheck.InternetAvailable = false;
            Assert.True(game.Press("revive"));
            Assert.Contains("alertTitle \"No Internet Connecton\"", game.Show());
            // Exactly one purchase line means the offline press asked the store nothing and only
            // showed the alert.
            Assert.Single(output.ToString().Split('\n'), l => l.StartsWith("[billing] purchase"));

            Assert.True(game.Press("ok"));
            int score = (int)GameManager.gameStats.currentScore;
            Assert.True(WaitUntil(() => Ui.scoreBusted.text == score.ToString(), 2f));
            Assert.True(Ui.bustedPanel.activeSelf);
        }

        /// <summary>The death manager started a second revive effect that nothing freed.</summary>
        [Fact]
        public void ReviveEffectIsGoneOnTheNextRun()
        {
            DieAtTheBarrel();
            Assert.True(game.Press("video"));
            // The effect list is read from the track, so the check after restart sees whether any
            // revive effect was left behind.
            Assert.Contains("Revive", Track.Effects());

            Assert.True(game.Press("pause"));
            Assert.True(game.Press("restart"));
            Assert.DoesNotContain("Revive", Track.Effects());
        }
    }
}
