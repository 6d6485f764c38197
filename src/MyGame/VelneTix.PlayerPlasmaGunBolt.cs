/*
 * Drives a pooled plasma bolt. It launches at speed 100 with a 5-second despawn timer, and
 * despawns after its first second once it passes gCon.inst.zMax. Particle bullets wear down its
 * health through OnParticleCollision. A collision despawns it and sends the plasma gun's damage to
 * the struck rigidbody.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using ParticleBulletSystem;

namespace MyGame
{
  public class PlayerPlasmaGunBolt : MonoBehaviour, DamageMessage, SpawnMessage, DeSpawnMessage
  {
    public void DoDespawn()
    {
      if (!gameObject.activeSelf) return;

      health = 0;
      gCon.inst.bulletPool.Despawn(tr);
      collisionEvents = null;
    }
    [HideInInspector] public float health;
    private void Reset()
    {
      tr = transform;
      rb = GetComponent<Rigidbody>();
    }
    public Rigidbody rb;
    public Transform tr;
    private List<ParticleCollisionEvent> collisionEvents;
    private float startTime;

    public GameObject projectile;
    public GameObject retro;
    void Awake()
    {
      // Awake runs once per instance, so a quality or retro change made after a bolt is created
      // does not reach that bolt.
      SetQualityObject();
    }
    void SetQualityObject()
    {
      if (QualitySettings.GetQualityLevel() == 0)
      {
        projectile.SetActive(false);
      }
      if (gCon.inst.retro)
        retro.SetActive(true);
    }
    void LateUpdate()
    {
      if (!Camera.main) return;

      if ((Time.time > startTime + 1 && rb.position.z > gCon.inst.zMax))
      {
        DoDespawn();
      }
    }
    public void OnSpawned()
    {
      rb.velocity = tr.forward * 100;
      Invoke("DoDespawn", 5);

      collisionEvents = gCon.inst.defaultCollisionEvents;

      // Health scales with weapon 0's level: at level 2 it is 6, so two hits of 3 destroy the
      // bolt.
      health = 3 * gCon.inst.weaponSelector.level[0];
      startTime = Time.time;
    }

    public void OnDespawned()
    {
      CancelInvoke();
      rb.velocity = Vector3.zero;
      rb.angularVelocity = Vector3.zero;
    }

    private Rigidbody r;
    void OnCollisionEnter(Collision collision)
    {
      ParticleManager.manager.Emit(0, 1, tr.localPosition);
      DoDespawn();
      r = collision.rigidbody;
      if (r)
      {
        // Damage is read from the gun at impact, so it follows the value set by the gun's latest
        // OnEnable.
        gCon.inst.SendDamage(r.gameObject, gCon.inst.plasmaGun.damage);
      }
    }
    public void Damage(float damage)
    {
      // Zero or negative damage is ignored, and so are hits on an inactive bolt.
      if (!gameObject.activeSelf || damage <= 0) return;

      health -= damage;
      if (health <= 0 && gameObject.activeSelf)
      {
        ParticleManager.manager.Emit(0, 1, tr.localPosition);
        DoDespawn();
      }
    }
    void OnParticleCollision(GameObject other)
    { // プレイヤーへの弾丸を処理します。
      if (health <= 0 || gameObject.activeSelf == false)
      {
        return;
      }
      Damage(gCon.inst.ReceiveParticleDamage(gameObject, other, collisionEvents));
      // The enemy damage sound plays on every particle hit that gets past the guard above, even
      // one that deals no damage.
      gCon.inst.DamageSound_Enemy(tr.localPosition);
    }
  }
}
