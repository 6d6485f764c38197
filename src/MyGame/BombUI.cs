/*
 * Unity component holding a bomb text label and a cached count.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MyGame
{
    public class BombUI : MonoBehaviour
    {
        public Text bombLabel;
        int lastLeft;
    }
}
