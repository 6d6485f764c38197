/*
 * Moves a pooled phaser bullet at speed 20 and deals continuous damage. On every physics step that
 * it overlaps a non-trigger collider with a rigidbody, it sends the phaser power as a
 * DamageMessage. It despawns after 5 seconds, or once it leaves the main camera's view after its
 * first second. The active flag keeps these two paths from despawning it twice.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using PathologicalGames;
using ParticleBulletSystem;

namespace MyGame
{
  public class PlayerPhaserBullet : MonoBehaviour, SpawnMessage, DeSpawnMessage
  {
    public Rigidbody rb;
    public Transform tr;

    private float f;

    private bool active;

    public GameObject hitSound;
    private int lastHit;
    private float startTime;
    void Reset()
    {
      tr = GetComponent<Transform>();
      rb = GetComponent<Rigidbody>();
    }
    bool inView;
    Vector3 vp;
    void LateUpdate()
    {
      f += Time.deltaTime;
      // The particles and the view check run every 0.05 s rather than every frame.
      if (f > 0.05f)
      {
        f = 0;
        ParticleManager.manager.Emit(22, 5, tr.localPosition + tr.forward);
        vp = Camera.main.WorldToViewportPoint(tr.localPosition);
        inView = vp.x < 1 && vp.x > 0 && vp.y < 1 && vp.y > 0;
        if (inView == false && Time.time > startTime + 1)
        {
          DoDespawn();
        }
      }
    }
    public void OnSpawned()
    {
      active = true;
      rb.velocity = tr.forward * 20;
      Invoke("DoDespawn", 5);
      startTime = Time.time;
    }

    public void OnDespawned()
    {
      CancelInvoke();
    }
    public void DoDespawn()
    {
      if (!active) return;

      active = false;
      PoolManager.Pools["Bullet"].Despawn(tr);
    }
    void OnTriggerEnter(Collider other)
    {
      if (other.isTrigger) return;

      if (!other.attachedRigidbody) return;
      // The hit sound plays at most once per 6 frames, and only for Enemy-tagged bodies. After a
      // hit on frame 100, the next sound can play on frame 106.
      if (lastHit + 5 < Time.frameCount)
      {
        lastHit = Time.frameCount;
        if (other.attachedRigidbody.tag == "Enemy")
        {
          gCon.inst.soundPool.Spawn(hitSound, tr.localPosition, Quaternion.identity);
        }
      }
    }
    void OnTriggerStay(Collider other)
    {
      if (other.isTrigger) return;
      if (!other.attachedRigidbody) return;

      // This has no rate limit: damage lands on each stay callback, so a longer overlap means more
      // damage.
      ExecuteEvents.Execute<DamageMessage>(other.attachedRigidbody.gameObject, null, (recieveTarget, y) =>
      {
        recieveTarget.Damage(gCon.inst.phaser.power);
      });
    }
  }
}
