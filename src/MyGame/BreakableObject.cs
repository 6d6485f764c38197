/*
 * Tracks health for a breakable object. Damage arrives through DamageMessage or from collision
 * impulses. A hit that takes health to zero or below awards score, explodes the object and plays a
 * break or explosion sound, and smaller hits play the damage sound.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace MyGame
{
    public class BreakableObject : MonoBehaviour, DamageMessage
    {
        public float health = 100;
        public uint score = 1000;
        public GameObject breakSound;

        Transform tr;
        // Start is called before the first frame update
        void Start()
        {
            tr = transform;
        }

        public void Damage(float damage)
        {
            if (!gameObject.activeSelf) return;
            // After health reaches zero, further damage is ignored, so Death runs only once.
            if (health <= 0) return;
            if (damage <= 0) return;
            health -= damage;
            if (health <= 0)
            {
                Death();
            }
            else
            {
                gCon.inst.soundPool.Spawn(gCon.inst.enemyDamageSound, tr.position, Quaternion.identity);
            }
        }
        void Death()
        {
            gCon.inst.GetScore(tr.position, score, 0);
            Exploder.Utils.ExploderSingleton.Instance.ExplodeObject(gameObject);
            if (breakSound)
            {
                gCon.inst.soundPool.Spawn(breakSound, tr.position, Quaternion.identity);
            }else
            {
                gCon.inst.ExplosionSound(tr.position);
            }
        }

        private void OnCollisionEnter(Collision collision)
        {
            if (health <= 0) return;
            // Impulse magnitude is used directly as damage: with health 100, an impulse of 40
            // leaves 60.
            float force = collision.impulse.magnitude;
            Damage(force);
        }

        /// <summary>
        /// Stay applies damage again on every physics step that the contact lasts and has a nonzero
        /// impulse.
        /// </summary>
        private void OnCollisionStay(Collision collision)
        {
            if (health <= 0) return;
            float force = collision.impulse.magnitude;
            Damage(force);
        }
    }
}
