// The start: plays the game headless the way a player would, from the menu through the stages.
using System;
using System.Linq;
using MyGame;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int difficulty = 0;
            float seconds = 120f;
            // Each flag must be followed by its value, so a flag given as the last argument is
            // ignored. For example, "--seconds 60" sets a 60-second run, and the invariant culture
            // makes "1.5" parse the same under any system locale.
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--difficulty") difficulty = int.Parse(args[i + 1]);
                if (args[i] == "--seconds") seconds = float.Parse(args[i + 1], System.Globalization.CultureInfo.InvariantCulture);
            }
            Host.Reset();
            Scenes.Register();
            UnityEngine.SceneManagement.SceneManager.LoadScene("0");
            Host.Run(0.1f);
            while (Time.unscaledTime < 30f && !Scenes.difficultyButtons[0].gameObject.activeInHierarchy) Host.Frame();
            Console.WriteLine("menu shown at " + Time.unscaledTime.ToString("0.00") + " s; difficulty " + difficulty
                + "; high scores " + string.Join(" | ", gCon.inst.highScoreText.Select(t => t.text)));
            // The difficulty indexes the four menu buttons directly, so it must be 0 to 3.
            // Clicking runs the same listeners as a player's click would.
            Scenes.difficultyButtons[difficulty].onClick.Invoke();
            Input.SetButton("Fire1", true);
            float next = 1f, start = Time.unscaledTime;
            // The controller is held here so that its replacement can be detected and the finished
            // game's values still read afterwards.
            gCon g = gCon.inst;
            string end = "time up";
            while (Time.unscaledTime - start < seconds)
            {
                // Steers left and right along a sine wave between -1 and 1, taking about 9 seconds
                // per full sweep (2π / 0.7).
                Input.SetAxis("Horizontal", Mathf.Sin((Time.unscaledTime - start) * 0.7f));
                Host.Frame();
                if (Host.quit) { end = "quit"; break; }
                // Game over and game clear both end with the controller destroyed and the menu's new one loaded.
                if (gCon.inst != g) { end = g.gameover ? "game over" : "game clear"; break; }
                // Prints at most one status line per frame, at each whole second of play: next
                // moves 1, 2, 3 and so on.
                if (Time.unscaledTime - start >= next)
                {
                    next += 1f;
                    Console.WriteLine(Line(g));
                }
            }
            Input.SetButton("Fire1", false);
            // Line is given the held controller, so after a game over or game clear it reports the
            // finished game rather than the menu's new one.
            Console.WriteLine(end + ": " + Line(g));
            return 0;
        }

        static string Line(gCon g)
        {
            // A destroyed or absent player health reads as false through Unity's object bool
            // conversion, so the health shows as 0 instead of throwing.
            return string.Format("t={0,5:0} stage={1} score={2} rank={3:0.00} health={4:0} items={5} enemies={6}",
                Time.unscaledTime, g.stage, g.score, g.rank, g.playerHealth ? g.playerHealth.health : 0f, g.item, g.enemies.Count);
        }
    }
}
