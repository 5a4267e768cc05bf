using System;
using System.IO;
using Example;
using TabTale;
using Unibill;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Each test plays a fresh game through the example's host, saving under a folder of its own;
    /// what the game prints is kept in output.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly StringWriter output = new StringWriter();
        protected readonly string saveFolder = Path.Combine(Path.GetTempPath(), "bear-runner-tests", Guid.NewGuid().ToString("N"));
        protected GameSession game;

        protected GameTest()
        {
            Restart();
        }

        /// <summary>Starts the program again on the same save folder.</summary>
        protected void Restart()
        {
            game = new GameSession(output, saveFolder);
            game.Start();
        }

        /// <summary>Taps to start once taps are let through and waits until the bear runs.</summary>
        protected void StartRun()
        {
            game.Wait(0.6f);
            game.Tap();
            Assert.True(WaitUntil(() => (PlayerController.state & PlayerStates.RUN) != 0, 3f));
        }

        /// <summary>Runs frames until the condition holds or the time is up.</summary>
        protected bool WaitUntil(Func<bool> condition, float seconds)
        {
            for (float waited = 0f; waited < seconds; waited += EngineHost.FrameStep)
            {
                if (condition())
                {
                    return true;
                }
                EngineHost.Frame();
            }
            return condition();
        }

        public void Dispose()
        {
            NetworkCheck.InternetAvailable = true;
            Unibiller.PayPurchasesForTestsOnly = false;
            if (Directory.Exists(saveFolder))
            {
                Directory.Delete(saveFolder, true);
            }
        }
    }
}
