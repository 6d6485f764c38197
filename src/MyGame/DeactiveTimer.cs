/*
 * Turns its GameObject off timer seconds after each enable. Disabling it earlier cancels the
 * pending call, so it cannot fire after a later activation.
 */
using UnityEngine;

namespace MyGame
{
    public class DeactiveTimer : MonoBehaviour
    {
        public float timer = 0.1f;

        private void OnEnable()
        {
            Invoke("DoDeactive", timer);
        }
        private void OnDisable()
        {
            CancelInvoke();
        }
        void DoDeactive()
        {
            gameObject.SetActive(false);
        }
    }
}
