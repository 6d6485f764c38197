using UnityEngine;

namespace MyGame
{
    /// <summary>
    /// Component with empty lifecycle methods.
    /// </summary>
    public class MyFragment : MonoBehaviour
    {
        private void Awake()
        {

        }

        void Start()
        {
            
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
