/*
 * Drives a pooled homing missile. OnSpawned picks a target from gCon.inst.enemies, launches the
 * missile at speed 20 and schedules DoDespawn after 5 seconds. FixedUpdate then turns the velocity
 * toward a predicted intercept point and keeps accelerating along the facing. A collision, or
 * health dropping to zero, ends the flight through DoDespawn, which every exit path shares. Update
 * shows the engine object and emits its trail particles.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using ParticleBulletSystem;

namespace MyGame
{
  public class PlayerMissile : MonoBehaviour, DamageMessage, SpawnMessage, DeSpawnMessage
  {
    public void DoDespawn()
    {
      // Both the 5-second Invoke and a hit can call this, and the active check makes the second
      // call do nothing. Setting health to 0 also makes OnParticleCollision ignore any later hits.
      if (!gameObject.activeSelf) return;

      health = 0;
      gCon.inst.bulletPool.Despawn(tr);
      collisionEvents = null;
      rb.velocity = Vector3.zero;
    }
    [HideInInspector] public float health;
    private void Reset()
    {
      tr = transform;
      rb = GetComponent<Rigidbody>();
    }
    public Rigidbody rb;
    public Transform tr;
    public Transform engineTr;
    private List<ParticleCollisionEvent> collisionEvents;
    private float startTime;
    Vector3 vp;
    private Rigidbody targetRb;
    private Vector3 targetPos;
    private float requireTime;

    void FixedUpdate()
    {
      if (targetRb)
      {

        if (targetRb.gameObject.activeSelf)
        {
          // The prediction uses the missile's current speed, so a faster missile aims with less
          // lead.
          targetPos = GetMovementPrediction(targetRb.position, targetRb.velocity, rb.velocity.magnitude);
          tr.LookAt(targetPos);
          // A maxMagnitudeDelta of 0 leaves the speed unchanged and only turns the velocity, by at
          // most 10 radians per second of step time.
          rb.velocity = Vector3.RotateTowards(rb.velocity, targetPos - rb.position, Time.deltaTime * 10, 0f);

        }
        else
        {
          // A deactivated target is dropped for good, and the missile then flies straight on its
          // own thrust.
          targetRb = null;
        }

      }
      rb.AddForce(tr.forward * 100, ForceMode.Acceleration);
    }

    void Update()
    {
      // On low quality levels OnSpawned hides the engine. It comes back 0.1 s after launch, and
      // trail emission is skipped on that one frame.
      if (!engineTr.gameObject.activeSelf && startTime + 0.1f < Time.time)
      {
        engineTr.gameObject.SetActive(true);

        return;
      }
      if (gCon.inst.retro==false)
        ParticleManager.manager.Emit(9, 2, engineTr.position, Quaternion.identity);
    }
    Rigidbody r;
    private Vector3 GetMovementPrediction(// このメソッドは、ターゲットの位置を返します。
      Vector3 enemyPos,// 敵の位置を受け取ります。
      Vector3 enemyVec,// 敵の移動速度を受け取ります。
      float speed// 現在の処理・実行速度を受け取ります。
    )
    {
      // Example: a target 30 units away at speed 20 gives 1.5 s.
      requireTime = Vector3.Distance(enemyPos, tr.localPosition) / speed;// 敵までの距離を速度で割ると、どれくらいの時間で到着出来るかが理解できます。
      // The lead factor ramps from 0 to 1 over the first second of flight. At 0.5 s the aim point
      // is the target position plus its velocity times 0.75.
      gCon.inst.hogeFloat = Mathf.Clamp01(Time.time - startTime);
      return enemyPos + enemyVec * (requireTime * gCon.inst.hogeFloat);// ターゲットの位置は、敵の位置と移動速度をその時間で掛け合わせたもの足します。
    }

    int num;
    public void OnSpawned()
    {
      num = gCon.inst.bulletPool.GetPrefabPool(gCon.inst.homingMissile.prefab).spawned.Count - 1;
      SelectTarget();
      rb.velocity = tr.forward * 20;
      Invoke("DoDespawn", 5);

      collisionEvents = gCon.inst.defaultCollisionEvents;

      health = 100;
      startTime = Time.time;
      if (QualitySettings.GetQualityLevel() < 2)
      {
        engineTr.gameObject.SetActive(false);
      }
    }
    void SelectTarget()
    {
      if (gCon.inst.enemies.Count > 0)
      {
        // The live-missile count minus one picks the enemy index, so successive launches spread
        // over the list. With 3 missiles out and 5 enemies it targets enemies[2]; with more
        // missiles than enemies it picks one at random.
        num = gCon.inst.bulletPool.GetPrefabPool(gCon.inst.homingMissile.prefab).spawned.Count - 1;
        if (gCon.inst.enemies.Count > num)
          targetRb = gCon.inst.enemies[num].GetComponent<Rigidbody>();
        else
        {
          targetRb = gCon.inst.enemies[Random.Range(0, gCon.inst.enemies.Count)].GetComponent<Rigidbody>();
        }
      }
      else
      {

        targetRb = null;
      }
    }
    public void OnDespawned()
    {
      CancelInvoke();
      rb.velocity = Vector3.zero;
      rb.angularVelocity = Vector3.zero;
    }

    void OnCollisionEnter(Collision collision)
    {
      gCon.inst.soundPool.Spawn(gCon.inst.explosionSound1, tr.localPosition, Quaternion.identity);
      DoDespawn();
      r = collision.rigidbody;
      if (r)
      {
        // Damage scales with the level of weapon 3. DoDespawn has already run, so the hit ends the
        // missile whatever happens to the target.
        gCon.inst.SendDamage(r.gameObject, 100 * gCon.inst.weaponSelector.level[3]);
        // The second explosion plays only if the struck object is still active after taking the
        // damage.
        if (r.gameObject.activeSelf)
        {
          ParticleManager.manager.Emit(1, 1, collision.GetContact(0).point);
          gCon.inst.soundPool.Spawn(gCon.inst.explosionSound2, rb.position, Quaternion.identity);
        }
      }
    }
    public void Damage(float damage)
    {
      // Health starts at 100 on each spawn.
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
    }
  }
}
