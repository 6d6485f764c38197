// Test helpers: start the game the way the example does (scene "0", the menu, a difficulty button) and run frames.
using System;
using Example;
using MyGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public static class TestGame
    {
        // A fresh world with the example's scenes registered and scene "0" loaded up to its menu.
        public static gCon Menu()
        {
            Host.Reset();
            Scenes.Register();
            SceneManager.LoadScene("0");
            Host.Run(0.1f);
            while (!Scenes.difficultyButtons[0].gameObject.activeInHierarchy && Time.unscaledTime < 10f) Host.Frame();
            return gCon.inst;
        }

        // The menu, then the difficulty button pressed and the first stage running for the given seconds.
        public static gCon Stage(int difficulty = 0, float seconds = 1.5f)
        {
            Menu();
            Scenes.difficultyButtons[difficulty].onClick.Invoke();
            Host.Run(seconds);
            return gCon.inst;
        }

        // Runs frames until the condition holds or the time (unscaled seconds) runs out; true if it held.
        public static bool RunUntil(Func<bool> condition, float seconds)
        {
            float end = Time.unscaledTime + seconds;
            while (!condition())
            {
                if (Time.unscaledTime > end) return false;
                Host.Frame();
            }
            return true;
        }
    }
}
