/*
 * Starts a game from the menu into stage one, checks its STAGE and 1 / 10 banner, and expects held
 * fire to score within 20 seconds without logged errors.
 */
using MyGame;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GameFlowTests
    {
        [Fact]
        public void NewGameFromTheMenuLoadsStageOneAndShootingDownEnemiesScores()
        {
            gCon g = TestGame.Stage(0, 1f);
            Assert.Equal(1, g.stage);
            Assert.Equal("STAGE", g.bonusUI.text);
            Assert.Equal("1 / 10", g.bonusUI_scoreText.text);
            Input.SetButton("Fire1", true);
            Assert.True(TestGame.RunUntil(() => g.score > 0, 20f));
            Assert.Empty(Host.errors);
        }
    }
}
