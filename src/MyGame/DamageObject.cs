/*
 * Sends enterDamage through DamageMessage to objects it collides with or that leave its trigger.
 * Collisions and trigger exits share one cooldown of wait seconds, and when warp is on a trigger
 * exit also emits particles.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using ParticleBulletSystem;


namespace MyGame
{
    public class DamageObject : MonoBehaviour
    {
        public float enterDamage = 10;
        public float stayDamage = 1;
        public float wait;
        public bool warp = true;

        float f;
        Transform tr;

        private void OnEnable()
        {
            // Starting f at -wait makes f + wait zero, and Time.time is never below zero, so the
            // first hit after enabling always lands.
            f = -wait;
            tr = transform;
        }
        private void OnDisable()
        {
            tr = null;
        }

        private void OnCollisionEnter(Collision collision)
        {
            if (enterDamage <= 0) return;
            if (Time.time < f + wait) return;
            ExecuteEvents.Execute<DamageMessage>(collision.gameObject, null, (recieveTarget, y) => recieveTarget.Damage(enterDamage));
            // Stamping the time here makes the next hit wait at least wait seconds.
            f = Time.time;
        }

        private void OnTriggerExit(Collider other)
        {
            if (enterDamage <= 0) return;
            if (Time.time < f + wait) return;
            ExecuteEvents.Execute<DamageMessage>(other.gameObject,null, (recieveTarget, y) => recieveTarget.Damage(enterDamage));
            f = Time.time;
            if (warp)
            {
                ParticleManager.manager.Emit(30, 1);
            }
        }
    }

}
