using TabTale;
using Xunit;

namespace Game.Tests
{
    public class ProgressTests : MenuGameTest
    {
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
            Own("BearGummy");
            RunAndDie();
            int firstScore = runScore, firstHoney = runHoney;
            Assert.True(firstScore > 0);
            Assert.True(WaitUntil(() => GameManager.userInterface.totalScoreBusted.text != "", 2f));
            Assert.Equal(firstScore.ToString(), GameManager.userInterface.scoreBusted.text);
            Assert.Equal(firstScore.ToString(), GameManager.userInterface.totalScoreBusted.text);

            Restart();
            Assert.Equal(firstScore.ToString(), GameManager.userInterface.HighScoreText.text);
            RunAndDie();
            Restart();
            ProgressStateModel progress = Model<ProgressStateModel>();
            Assert.Equal(System.Math.Max(firstScore, runScore), progress.GetTopScore());
            Assert.Equal(firstScore + runScore, progress.GetProgress("TOTAL_SCORE").value);
            Assert.Equal(firstHoney + runHoney, Model<CurrencyStateModel>().GetCurrencyAmount(Currency.softCurrency));
        }

        [Fact]
        public void ReachedPricesUnlockWithThePopUpFirstAndUseNowRunsWithTheCharacter()
        {
            Model<MatchStateModel>().IncreaseCurrencyEarned(Currency.softCurrency, 300);
            StartRun();
            DieToTheRevivePanel();
            int honey = GameManager.gameStats.currentSoftCurrencyCount;
            Assert.True(GameManager.userInterface.BanerToUnlock.activeInHierarchy);
            Assert.Equal("honey", GameManager.userInterface.NextCharBannerText.text);
            Assert.Equal((800 - honey).ToString(), GameManager.userInterface.NextCharBannerPointsNumber.text);
            GiveUpTheRevive();

            Assert.False(GameManager.userInterface.bustedPanel.activeSelf);
            Assert.Equal("Gummy Bear", GameManager.userInterface.PopUpCharacterName.text);
            Press("next");
            Assert.Equal("Indy Bear", GameManager.userInterface.PopUpCharacterName.text);
            Press("usenow");
            StartRun();
            Assert.Equal("BearIndy", UnlockCharacterManager.Core.CurrentCharacter.GameID);
            Assert.Equal("BearIndyModel(Clone)", PlayerController.instance.playerMesh.name);
            Assert.NotNull(Model<InventoryStateModel>().GetItem("BearIndy"));
            Assert.Equal(honey, Model<CurrencyStateModel>().GetCurrencyAmount(Currency.softCurrency));
        }

        [Fact]
        public void NextCharacterBannerCountsTheStoredTotalScoreInPoints()
        {
            Own("BearGummy");
            Model<MatchStateModel>().IncreaseProgress(GameProgress.TOTAL_SCORE, 1990);
            StartRun();
            DieToTheRevivePanel();
            Assert.Equal("points", GameManager.userInterface.NextCharBannerText.text);
            Assert.Equal((10 - (int)GameManager.gameStats.currentScore).ToString(), GameManager.userInterface.NextCharBannerPointsNumber.text);
        }

        [Fact]
        public void HoneyUnlocksSpendFromWhatIsLeftAfterEarlierOnes()
        {
            Own("BearGummy");
            Model<MatchStateModel>().IncreaseCurrencyEarned(Currency.softCurrency, 900);
            StartRun();
            DieToTheRevivePanel();
            int honey = GameManager.gameStats.currentSoftCurrencyCount;
            GiveUpTheRevive();
            Assert.Equal("Indy Bear", GameManager.userInterface.PopUpCharacterName.text);
            Assert.Null(Model<InventoryStateModel>().GetItem("BearChoco"));
            Assert.Equal(600 + honey, Model<CurrencyStateModel>().GetCurrencyAmount(Currency.softCurrency));
        }
    }
}
