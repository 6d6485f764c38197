/*
 * Button handlers: GameStart loads the scene named "1", and GameExit quits the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace MyGame
{
    public class MainMenu : MonoBehaviour
    {
        //ゲームスタート
        public void GameStart()
        {
            SceneManager.LoadScene("1");
        }


        public void GameExit()
        {
            Application.Quit();
        }
    }
}
