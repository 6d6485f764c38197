/*
 * Fires the plasma gun. Each frame it first hides last frame's muzzle flash. It then fires when
 * CheckFire passes and 0.05 s have passed, unless the game is over or paused, WeaponSelect is
 * held, or too many bolts are live (20 with double fire, 10 otherwise). A shot moves the gun to
 * the player and spawns one pooled bolt from each twin-gun muzzle.
 */
using UnityEngine;
using ParticleBulletSystem;

namespace MyGame
{
  public class PlayerPlasmaGun : MonoBehaviour
  {
    public int weaponNumber;
    public GameObject prefab;

    private float wait = 0.05f;
    public GameObject fireSound;
    public GameObject chargeShotSound;
    public int damage;
    public int health;
    public Transform[] twinGuns;
    private Transform spawned;
    private float nextFireTime;
    public GameObject chargeCompleteSound;
    private float itemTimer;
    public LayerMask explosionLayer;
    [HideInInspector] public float nowRayDamage;
    void Awake()
    {
      tr = transform;
      // The inspector damage is kept so OnEnable can rescale it without compounding: a base of 5
      // at level 3 gives 15 on every enable.
      defaultDamage = damage;
    }
    void OnEnable()
    {
      damage = defaultDamage * gCon.inst.weaponSelector.level[weaponNumber];
    }
    private Vector3 hogeVec;
    private Transform tr;
    private float lastFireTime;
    void Update()
    {
      // This runs before the early returns, so a flash shown last frame is hidden even when no
      // shot follows.
      CheckFlash();
      if (!gCon.inst || gCon.inst.gameover) return;
      if (gCon.inst.isDoubleFire())
      {
        if (gCon.inst.bulletPool.GetPrefabPool(prefab).spawned.Count > 20) return;
      }
      else if (gCon.inst.bulletPool.GetPrefabPool(prefab).spawned.Count > 10) return;

      if (Input.GetButton("WeaponSelect")) return;
      // 死亡時判定
      if (Time.timeScale == 0f || gCon.inst.gameover) return;

      if (gCon.inst.CheckFire(weaponNumber) && nextFireTime < Time.time)
      {
        // A selected but unusable weapon only plays a UI sound, and no cooldown is set.
        if (!gCon.inst.weaponSelector.canUse[weaponNumber])
        {
          gCon.inst.soundPool.Spawn(gCon.inst.uiSound2, Vector3.zero, Quaternion.identity);
          return;
        }

        PositionUpdate();
        TwinShot();

        lastFireTime = Time.time;
        flashActive = true;
        gCon.inst.soundPool.Spawn(fireSound, gCon.inst.playerTr.localPosition, Quaternion.identity);
        nextFireTime = Time.time + wait;
      }
    }

    void PositionUpdate()
    {
      tr.position = gCon.inst.playerTr.localPosition;
    }
    void TwinShot()
    {
      for (int i = 0; i < twinGuns.Length; i++)
      {
        twinGuns[i].gameObject.SetActive(true);
        // Random.Range with ints gives -90 to 89 degrees about the muzzle's own z axis. This
        // changes the bolt's roll but not its forward direction, so the spawn point 1.5 ahead
        // stays fixed.
        twinGuns[i].Rotate(0, 0, Random.Range(-90, 90), Space.Self);

        spawned = gCon.inst.bulletPool.Spawn(prefab, twinGuns[i].position + twinGuns[i].forward * 1.5f, twinGuns[i].rotation);
      }

    }

    private bool flashActive;
    // フラッシュを元に戻す
    void CheckFlash()
    {
      if (flashActive)
      {
        for (int i = 0; i < twinGuns.Length; i++)
        {
          twinGuns[i].gameObject.SetActive(false);
        }
        flashActive = false;
      }
    }
    private int defaultDamage;
  }
}
