// The host's part: the clear screen (ClearScene: backgrounds, title, score texts), built as Unity's editor data
// would have held it. No scene name of the game loads it; the builder is registered where it is wanted.
using MyGame;
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    public static class StageFlow
    {
        // Build it inside a scene load (Host.Scene), so that ClearScene wakes with its fields set.
        public static void ClearScreen()
        {
            GameObject canvas = Go("ClearCanvas", null, 5);
            Add<Canvas>(canvas);
            var c = Add<ClearScene>(Go("ClearScene"));
            c.backGround = new GameObject[3];
            for (int i = 0; i < c.backGround.Length; i++)
            {
                c.backGround[i] = Go("BackGround" + i, canvas.transform, 5);
                c.backGround[i].SetActive(false);
            }
            c.screen = Go("Screen", canvas.transform, 5).AddComponent<RectTransform>();
            c.Title = Go("Title", c.screen, 5).AddComponent<RectTransform>();
            c.Score = Go("Score", c.screen, 5).AddComponent<RectTransform>();
            c.Score2 = Go("Score2", c.screen, 5).AddComponent<RectTransform>();
            c.ScoreText = Text("ScoreText", c.Score);
            c.hightScore = Go("HighScore", c.screen, 5);
        }
    }
}
