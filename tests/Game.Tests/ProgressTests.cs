/*
 * Checks that run earnings and character unlocks are kept in the save. A private helper plays a
 * short run, records the run's score and honey at the revive panel, then gives the revive up. The
 * tests seed framework models before a run to reach prices and thresholds. Restart reopens the
 * same save folder, so values read after it come from what the previous session stored.
 */
using TabTale;
using Xunit;

namespace Game.Tests
{
    public class ProgressTests : MenuGameTest
    {
        /// <summary>
        /// Set by RunAndDie at the revive panel, before the revive is given up; the score is
        /// truncated to int.
        /// </summary>
        private int runScore;
        private int runHoney;

        /// <summary>A run of about a second, then death; the revive is given up.</summary>
        private void RunAndDie()
        {
            StartRun();
            game.Wait(1f);
            DieToTheRevivePanel();
            runScore = (int)GameManager.gameStats.currentScore;
            runHoney = GameManager.gameStats.currentSoftCurrencyCount;
            GiveUpTheRevive();
        }

        [Fact]
        public void RunEarningsAreKeptAndStillThereAfterARestart()
        {
            RunAndDie();
            int firstScore = runScore, firstHoney = runHoney;
            Assert.True(firstScore > 0);
            // With nothing stored before, the busted panel shows the first run's score both as the
            // run's score and as the total.
            Assert.True(WaitUntil(() => GameManager.userInterface.totalScoreBusted.text != "", 2f));
            Assert.Equal(firstScore.ToString(), GameManager.userInterface.scoreBusted.text);
            Assert.Equal(firstScore.ToString(), GameManager.userInterface.totalScoreBusted.text);

            Restart();
            // After a restart the high score shown is the first run's.
            Assert.Equal(firstScore.ToString(), GameManager.userInterface.HighScoreText.text);
            RunAndDie();
            Restart();
            ProgressStateModel progress = Model<ProgressStateModel>();
            // Top score is the larger run and TOTAL_SCORE the sum: runs of 12 and 9 give a top
            // score of 12 and a total of 21. Saved honey is likewise the sum of both runs.
            Assert.Equal(System.Math.Max(firstScore, runScore), progress.GetTopScore());
            Assert.Equal(firstScore + runScore, progress.GetProgress("TOTAL_SCORE").value);
            Assert.Equal(firstHoney + runHoney, Model<CurrencyStateModel>().GetCurrencyAmount(Currency.softCurrency));
        }

        /// <summary>
        /// A new save owns the bear it starts with; one unlocked at a death that is revived is
        /// still announced when the run ends.
        /// </summary>
        [Fact]
        public void ReachedPricesUnlockWithThePopUpFirstAndUseNowRunsWithTheCharacter()
        {
            // Seeds 300 honey, enough for Indy, so at the death the banner counts toward the next
            // price of 800: with 20 honey in the run it shows 780.
            Model<MatchStateModel>().IncreaseCurrencyEarned(Currency.softCurrency, 300);
            StartRun();
            DieToTheRevivePanel();
            int honey = GameManager.gameStats.currentSoftCurrencyCount;
            Assert.True(GameManager.userInterface.BanerToUnlock.activeInHierarchy);
            Assert.Equal("honey", GameManager.userInterface.NextCharBannerText.text);
            Assert.Equal((800 - honey).ToString(), GameManager.userInterface.NextCharBannerPointsNumber.text);
            // Revives by video, so Indy is unlocked at a death that is revived; after the next
            // death is given up, the pop-up must come before the busted panel.
            Press("video");
            DieToTheRevivePanel();
            honey = GameManager.gameStats.currentSoftCurrencyCount;
            GiveUpTheRevive();

            Assert.False(GameManager.userInterface.bustedPanel.activeSelf);
            Assert.Equal("Indy Bear", GameManager.userInterface.PopUpCharacterName.text);
            Press("usenow");
            StartRun();
            Assert.Equal("BearIndy", UnlockCharacterManager.Core.CurrentCharacter.GameID);
            Assert.Equal("BearIndyModel(Clone)", PlayerController.instance.playerMesh.name);
            Assert.NotNull(Model<InventoryStateModel>().GetItem("BearIndy"));
            // Saved honey equals only the last count read, since the seeded 300 went to Indy.
            Assert.Equal(honey, Model<CurrencyStateModel>().GetCurrencyAmount(Currency.softCurrency));
        }

        [Fact]
        public void NextCharacterBannerCountsTheStoredTotalScoreInPoints()
        {
            // With 1990 stored total score the banner counts in points: a run score of 4 shows 6,
            // so the threshold it counts toward is 2000.
            Model<MatchStateModel>().IncreaseProgress(GameProgress.TOTAL_SCORE, 1990);
            StartRun();
            DieToTheRevivePanel();
            Assert.Equal("points", GameManager.userInterface.NextCharBannerText.text);
            Assert.Equal((10 - (int)GameManager.gameStats.currentScore).ToString(), GameManager.userInterface.NextCharBannerPointsNumber.text);
        }

        /// <summary>
        /// The last death of a run (no revives left) counted the run twice: once added to the saved
        /// honey, once more as this run's.
        /// </summary>
        [Fact]
        public void HoneyUnlocksSpendFromWhatIsLeftAfterEarlierOnesAndCountTheRunOnce()
        {
            // Seeds 900 honey and 3 hard currency; the revive button, not the video, is used at
            // both deaths.
            Model<MatchStateModel>().IncreaseCurrencyEarned(Currency.softCurrency, 900);
            Model<MatchStateModel>().IncreaseCurrencyEarned(Currency.hardCurrency, 3);
            StartRun();
            DieToTheRevivePanel();
            Press("revive");
            DieToTheRevivePanel();
            Press("revive");
            // Indy spent 300; this run's honey brings the rest one short of Choco's 800.
            CurrencyStateModel currency = Model<CurrencyStateModel>();
            // 900 less Indy's 300 leaves 600 saved at this point.
            Assert.Equal(600, currency.GetCurrencyAmount(Currency.softCurrency));
            // Adds just enough for the run's honey to total 199. Counting the run once gives 600 +
            // 199 = 799, one short of 800; counting it twice would unlock Choco.
            Model<MatchStateModel>().IncreaseCurrencyEarned(Currency.softCurrency, 199 - GameManager.gameStats.currentSoftCurrencyCount);
            game.Execute("left");
            // The third death has no revive left, so the unlocked pop-up shows close, and it
            // announces Indy rather than Choco.
            Assert.True(WaitUntil(() => OnScreen("close"), 4f));
            Assert.Equal("Indy Bear", GameManager.userInterface.PopUpCharacterName.text);
            Assert.Null(Model<InventoryStateModel>().GetItem("BearChoco"));
            Assert.Equal(799, currency.GetCurrencyAmount(Currency.softCurrency));
        }
    }
}
