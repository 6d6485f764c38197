/*
 * Deals contact damage to the player from an arm collider. Attack opens a window of f seconds; the
 * first collision with the player inside it deals power once, closes the window and plays a hit
 * sound from the Sound pool. While contact lasts, OnCollisionStay deals power*deltaTime only once
 * per contact, e.g. 0.2 for power 10 at 0.02 s, because isHit stays set until OnCollisionExit
 * clears it.
 */
using UnityEngine;

namespace MyGame
{
    public class Evolve1_Arm : MonoBehaviour
    {
        public float power;
        public GameObject hitSound;

        bool isAttack;
        bool isHit;
        float time;

        public void Attack(float f)
        {
            time = Time.time + f;
            isAttack = true;
        }

        private void OnCollisionEnter(Collision collision)
        {
            if(isAttack && collision.gameObject == gCon.inst.playerGo)
            {
                if (time > Time.time)
                {
                    gCon.inst.playerHealth.Damage(power);
                    isAttack = false;
                    PathologicalGames.PoolManager.Pools["Sound"].Spawn(hitSound, transform.position, Quaternion.identity);
                }
            }
        }

        private void OnCollisionStay(Collision collision)
        {
            if (isHit == false && collision.gameObject == gCon.inst.playerGo)
            {
                gCon.inst.playerHealth.Damage(power * Time.deltaTime);
                isHit = true;
            }
        }

        private void OnCollisionExit(Collision collision)
        {
            if (isHit)
            {
                isHit = false;
            }
        }
    }
}
