/*
 * Deactivates every object in the disable array each time this component becomes enabled.
 */
using UnityEngine;

namespace MyGame
{
    public class DisableObjects : MonoBehaviour
    {
        public GameObject[] disable;
        void OnEnable()
        {
            for(var z = 0; z < disable.Length; z++)
            {
                disable[z].SetActive(false);
            }
        }
    }
}
