/*
 * A pooled pickup with a Rigidbody. Touching the player grants a reward by type and returns it to
 * gCon.inst.itemPool, other bodies only play a hit sound, and enemies it hits take 500 damage.
 * Damage taken builds up in health, and each time health drops below -healthMax the item releases
 * homing items and starts over. OnSpawned and OnDespawned clear its motion so reused instances
 * start still.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace MyGame
{
    public class ItemObject : MonoBehaviour, SpawnMessage, IEventSystemHandler, DeSpawnMessage,DamageMessage
    {
        public enum ItemType { Crescent, Health };
        public ItemType type;
        public Transform text;
        public bool rolling;
        public float healthMax = 100;
        float health;
        Rigidbody rb;

        private void Awake()
        {
            rb = GetComponent<Rigidbody>();
        }

        public void OnSpawned()
        {
            // Rolling items start spinning about the world y axis; angularVelocity is in radians
            // per second.
            if(rolling)
            {
                rb.angularVelocity = Vector3.up * 360;
            }
            else
            {
                rb.angularVelocity = Vector3.zero;
            }
            rb.velocity = Vector3.zero;
            // health counts down from zero as damage arrives; see Damage.
            health = 0;
        }

        public void OnDespawned()
        {
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
        }

        private void LateUpdate()
        {
            if(text)
            {
                text.LookAt(gCon.inst.camTr.position);
            }
        }

        void OnCollisionEnter(Collision collision)
        {
            // Contacts with colliders lacking a Rigidbody are ignored entirely.
            if(!collision.rigidbody)
            {
                return;
            }
            // The tag is read from the object owning the Rigidbody, not from the touched collider.
            if(collision.rigidbody.tag == "Enemy")
            {
                OnEnemy(collision.rigidbody.gameObject);
                return;
            }
            if (collision.gameObject != gCon.inst.playerGo)
            {
                gCon.inst.ItemHitSound(rb.position);
                return;
            }
            switch (type)
            {
                case ItemType.Crescent:
                    gCon.inst.GetItem(100, rb.position);
                    gCon.inst.soundPool.Spawn(gCon.inst.itemSound, rb.position, Quaternion.identity);
                    gCon.inst.soundPool.Spawn(gCon.inst.itemSound, rb.position, Quaternion.identity);
                    break;
                case ItemType.Health:
                    gCon.inst.playerHealth.Heal(25, true);
                    gCon.inst.soundPool.Spawn(gCon.inst.extendSound, rb.position, Quaternion.identity);
                    break;
            }
            gCon.inst.itemPool.Despawn(transform);
        }

        void OnEnemy(GameObject go)
        {
            ExecuteEvents.Execute<DamageMessage>(go, null, (recieveTarget, y) => { recieveTarget.Damage(500); });
        }

        #region DamageMessage
        public void Damage(float damage)
        {
            // Inactive items and zero or negative damage leave health unchanged.
            if (!gameObject.activeSelf || damage <= 0)
            {
                return;
            }
            health -= damage;
            // Example: healthMax 100 and health -250 give FloorToInt(-2.5) = -3, so 3 homing items
            // spawn, and any overflow is discarded by resetting to zero.
            if (health < -healthMax)
            {
                gCon.inst.SpawnItemHoming(-Mathf.FloorToInt(health / healthMax), rb.position);
                health = 0f;
            }
        }
        #endregion
    }
}
