/*
 * Checks the game's links to outside services through what the game prints and records: social
 * sign-ins and the leaderboard score, analytics events sent at the end of a run, and when the
 * pop-up, banner and interstitial ads are asked for. Each test drives the menu or a run and then
 * counts matching output lines. Several tests first take a mark at the current length of the
 * captured output, so that only lines printed after that point are counted.
 */
using System.Linq;
using GameAnalyticsSDK;
using TabTale;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ServicesTests : MenuGameTest
    {
        /// <summary>
        /// Counts lines, not occurrences. The output after character offset mark is split on
        /// newlines, and each line that holds the text counts once, so a line with the text twice
        /// still adds 1.
        /// </summary>
        private int Since(int mark, string text)
        {
            return output.ToString().Substring(mark).Split('\n').Count(line => line.Contains(text));
        }

        [Fact]
        public void SignInsSwitchTheirObjectsAndTheRunsScoreIsSubmitted()
        {
            // The game-services sign-in objects already show the logged-in state when the menu
            // opens, before any press.
            SocialServicesLogin social = GameManager.gameManager._loginSystem;
            Assert.True(social.gpLoggedIn.activeSelf);
            Assert.False(social.gpLoggedOut.activeSelf);

            game.Wait(0.6f);
            Press("settings");
            Press("facebook");
            Press("facebook");
            Assert.True(social.fbLoggedIn.activeSelf);
            Assert.False(social.fbLoggedOut.activeSelf);
            Press("leaderboard");
            Assert.Equal(1, Printed("[social] Google Play leaderboard shown"));
            Press("closesettings");

            StartRun();
            game.Wait(1f);
            DieToTheRevivePanel();
            // The score is read at the revive panel, before the revive is given up. The
            // leaderboard line must name its truncated integer, so a score of 123.8 must print
            // score 123.
            int score = (int)GameManager.gameStats.currentScore;
            GiveUpTheRevive();
            Assert.Equal(1, Printed("[social] score " + score + " set on leaderboard"));
        }

        [Fact]
        public void ARunSendsItsEventsAndTheEndedMatchReachesBothProviders()
        {
            // Events already in the list are counted so that Skip(sent) below looks only at the
            // events this run sent.
            int sent = GameAnalytics.SentEvents.Count;
            StartRun();
            game.Wait(1f);
            DieToTheRevivePanel();
            // Score, honey and the segment the run ended on are read before giving up, because the
            // completion events must carry exactly these values.
            int score = (int)GameManager.gameStats.currentScore;
            int honey = GameManager.gameStats.currentSoftCurrencyCount;
            string segment = PlayerController.currentTrackSegment.name;
            GiveUpTheRevive();

            string[] events = GameAnalytics.SentEvents.Skip(sent).ToArray();
            Assert.Contains("progression Complete Running Bear:BearGummy", events);
            Assert.Contains("progression Complete ScorePerRun " + score, events);
            Assert.Contains("progression Complete HoneyPerRun " + honey, events);
            Assert.Contains("progression Complete " + segment, events);
            Assert.Contains("progression Complete LANE_LEFT", events);
            Assert.Contains("design MagnetPickedEvent 0", events);
            Assert.Contains("progression Complete 0:1:True " + score, events);
            Assert.Equal(1, Printed("[sync] analytics report levelReport"));
            Assert.Equal(1, Printed("[sync] analytics report reviveReport"));
        }

        [Fact]
        public void SessionStartPopUpIsAskedOnceAndItsCloseBringsTheBanners()
        {
            // These counts are checked before any action: the session-start pop-up, the sound
            // pause and unpause, the banner hide and the banner show must each have been printed
            // exactly once already.
            Assert.Equal(1, Printed("[ads] pop-up AppLoaded shown"));
            Assert.Equal(1, Printed("[sound] pause all layers"));
            Assert.Equal(1, Printed("[ads] banner hidden"));
            Assert.Equal(1, Printed("[sound] unpause all layers"));
            Assert.Equal(1, Printed("[ads] banner shown at BannerAds"));

            // After this mark, a shop visit, six seconds of waiting and a new run must print no
            // ads line at all.
            int mark = output.ToString().Length;
            Press("shop");
            Press("back");
            game.Wait(6f);
            StartRun();
            Assert.Equal(0, Since(mark, "[ads]"));
        }

        [Fact]
        public void AFailedSessionStartAsksForBannersAfterTheWait()
        {
            // With no network, the restart's pop-up fails to load. That failure must skip the
            // pause and the banner hide. The banner is shown only within the next 1.5 s, so it
            // appears between 4 and 5.5 s after the restart.
            NetworkCheck.InternetAvailable = false;
            int mark = output.ToString().Length;
            Restart();
            game.Wait(4f);
            Assert.Equal(1, Since(mark, "[ads] pop-up AppLoaded failed to load"));
            Assert.Equal(0, Since(mark, "[ads] banner hidden"));
            Assert.Equal(0, Since(mark, "[sound] pause all layers"));
            Assert.Equal(0, Since(mark, "[ads] banner shown"));
            game.Wait(1.5f);
            Assert.Equal(1, Since(mark, "[ads] banner shown at BannerAds"));
        }

        [Fact]
        public void InterstitialComesBeforeTheBustedPanelOnlyAfterEnoughRunsAndTime()
        {
            StartRun();
            for (int run = 1; run <= 4; run++)
            {
                // Before run 4, the wait brings the clock up to 61 s since the game started; at
                // Time.time 20, for example, it waits 41 s.
                if (run == 4)
                {
                    game.Wait(61f - Time.time);
                }
                // Run 1 begins with StartRun, and each later run begins with the busted panel's
                // restart button.
                if (run > 1)
                {
                    Press("restart");
                }
                int mark = output.ToString().Length;
                DieToTheRevivePanel();
                GiveUpTheRevive();
                Assert.True(GameManager.userInterface.bustedPanel.activeSelf);
                // Only the fourth death shows an interstitial before the busted panel; each of the
                // first three shows none.
                Assert.Equal(run == 4 ? 1 : 0, Since(mark, "[ads] pop-up Interstitial shown"));
            }
        }
    }
}
