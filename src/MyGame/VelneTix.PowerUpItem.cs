/*
 * Handles a pooled power-up item. It spins on spawn and despawns once it is more than 100 units
 * from the player. It damages any enemy it hits for 500 and plays a sound on other rigidbodies. On
 * touching the player, it calls normalShot.PowerUp and returns to the item pool.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace MyGame
{
  public class PowerUpItem : MonoBehaviour, SpawnMessage, DeSpawnMessage
  {
    private Rigidbody rb;
    void Awake()
    {
      rb = GetComponent<Rigidbody>();
    }
    public void OnSpawned()
    {
      // The spin is 360 about the up axis plus a random component of up to 360 on each axis.
      rb.angularVelocity = Vector3.up * 360 + Random.insideUnitSphere * 360;
      rb.velocity = Vector3.zero;
      despawned = false;
    }

    void Update()
    {
      // 10000 is 100 squared. The despawned flag stops repeat despawns while the check keeps
      // passing.
      if (Vector3.SqrMagnitude(gCon.inst.playerTr.localPosition - rb.position) > 10000) DoDespawn();

    }

    public void OnDespawned()
    {
      rb.velocity = Vector3.zero;
      rb.angularVelocity = Vector3.zero;
    }
    void OnCollisionEnter(Collision collision)
    {
      // Collisions with objects that have no rigidbody are ignored.
      if (!collision.rigidbody) return;
      if (collision.rigidbody.tag == "Enemy")
      {
        OnEnemy(collision.rigidbody.gameObject);
      }
      else if (collision.gameObject != gCon.inst.playerGo)
      {
        gCon.inst.ItemHitSound(rb.position);

      }
      else
      {
        gCon.inst.normalShot.PowerUp();
        gCon.inst.itemPool.Despawn(transform);
      }
    }
    private bool despawned;
    void DoDespawn()
    {
      if (despawned) return;

      gCon.inst.itemPool.Despawn(transform);
      despawned = true;
    }

    void OnEnemy(GameObject go)
    {
      ExecuteEvents.Execute<DamageMessage>(go, null, (recieveTarget, y) =>
      {
        recieveTarget.Damage(500);
      });
    }

  }
}
