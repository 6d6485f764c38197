// Test helpers: start the game the way the example does (scene "0", the menu, a difficulty button) and run frames.
using System;
using System.IO;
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
        static readonly string save = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

        // A fresh world whose save folder is the tests' own, emptied: never the user's.
        public static void Reset()
        {
            Host.Reset();
            if (Directory.Exists(save)) Directory.Delete(save, true);
            Application.persistentDataPath = save;
        }

        // A fresh world with the example's scenes registered and scene "0" loaded up to its menu; `keepSave` keeps
        // the save folder as the last world left it, as a restart of the game does.
        public static gCon Menu(bool keepSave = false)
        {
            if (keepSave) Host.Reset(); else Reset();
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

        // Stage `stage` on `difficulty` with its waves switched off before they start, so that the boss spawner they
        // hand on to stays off too (`waves` may change the spawner first); the ship is out 1.5 s in.
        public static gCon Quiet(int difficulty = 0, int stage = 1, Action<EnemySpawner> waves = null)
        {
            Menu().firstStage = stage;
            Host.Scene(stage.ToString(), () =>
            {
                Scenes.StageScene(stage);
                var w = GameObject.Find("Waves").GetComponent<EnemySpawner>();
                if (waves != null) waves(w);
                w.nextObject = new GameObject[0];
                w.gameObject.SetActive(false);
            });
            Scenes.difficultyButtons[difficulty].onClick.Invoke();
            Host.Run(1.5f);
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
