/*
 * Keeps an attack window for an arm. Attack sets isAttack and a deadline f seconds ahead, and
 * Update clears isAttack every frame once the deadline has passed.
 */
using UnityEngine;

namespace MyGame
{
    public class Evolve2_Arm : MonoBehaviour
    {
        public Transform parent;
        public Transform[] cover;
        public Transform[] ring;

        public float power;

        bool isAttack;
        bool isHit;
        float time;

        public void Attack(float f)
        {
            time = Time.time + f;
            isAttack = true;
        }

        private void Update()
        {
            if(time < Time.time)
            {
                isAttack = false;
            }
        }
    }
}
