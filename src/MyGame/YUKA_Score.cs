/*
 * Loads high scores saved under the HighScore key, falling back to the inspector array, and shows
 * each score in the text at the same index.
 */
using UnityEngine;
using TMPro;

namespace MyGame
{
    public class YUKA_Score : MonoBehaviour
    {
        public TextMeshPro[] highScoreText;
        public long[] hogeLong;
        void Start()
        {
            hogeLong = ES3.Load<long[]>("HighScore", hogeLong);
            for (int i = 0; i < highScoreText.Length; i++)
            {
                highScoreText[i].text = hogeLong[i].ToString("N0");
            }
        }
    }
}
