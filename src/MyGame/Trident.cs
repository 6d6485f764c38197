/*
 * Holds a public speed value and private fields but defines no behaviour.
 */
using UnityEngine;

namespace MyGame
{
    public class Trident : MonoBehaviour
    {
        Vector3 hoge;
        Transform tr;
        public float speed;
        float f;

    }
}
