using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class RunTests : GameTest
    {
        [Fact]
        public void TapStartsTheRunAfterTheIntro()
        {
            game.Tap();
            game.Wait(1f);
            Assert.Equal(0, PlayerController.state & PlayerStates.RUN);

            StartRun();
            float z = PlayerController.instance.transform.position.z;
            game.Wait(1f);
            Assert.True(PlayerController.instance.transform.position.z > z + 1f);
            Assert.Equal(ChaserState.CHASE, GameManager.npcBase.chaser.currentState);
        }
    }
}
