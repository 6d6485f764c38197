/*
 * Fires phaser volleys from the player's position while Shot is held. Each volley spawns pooled
 * bullets from prefab in a fan or a full ring, then waits wait seconds: 1, or 0.5 with rapidShot.
 * OnEnable reads data, so changes to it take effect on the next enable.
 */
using UnityEngine;
using PathologicalGames;
using ParticleBulletSystem;

namespace MyGame
{
  [System.Serializable]
  public class PhaserSaveData
  {
    public bool rapidShot;
    public bool allRange;
  }
  public class PlayerPhaser : MonoBehaviour
  {
    public PhaserSaveData data;
    public Transform player;
    public int weaponNumber = 2;
    public float power = 10;
    public GameObject prefab;
    public GameObject fireSound;
    private Transform tr;
    public bool canUse;

    float time = 0;
    private float wait = 1;
    private float figureSize;

    void Start()
    {
      tr = transform;
    }
    void OnEnable()
    {
      figureSize = 30;
      if (data.rapidShot)
      {
        wait = 0.5f;
      }
      else
      {
        wait = 1f;
      }
      if (data.allRange)
      {
        figureSize = 355;
        rows = 50;
        // Fifty directions around the circle with index 0 skipped gives 49 bullets.
        noShot = 0;
      }
      else
      {
        figureSize = 31;
        rows = 9;
        // Nine rows with noShot at 4 leave the centre lane empty, which gives eight bullets per
        // volley.
        noShot = rows / 2;
      }

    }
    float angle, startAngle;
    int rows;
    Vector3 pos;
    int noShot;
    void Update()
    {
      // 死亡時判定
      if (Time.timeScale == 0) return;

      if (time < Time.time && Input.GetButton("Shot"))
      {
        tr.localPosition = player.localPosition;
        if (data.allRange)
        {
          // 全方位
          for (int times = 0; times < rows; times++)
          {
            angle = times * 2 * Mathf.PI / rows;
            pos = transform.TransformDirection(new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle)));
            pos = Quaternion.AngleAxis(-90, Vector3.up) * pos;
            if (times != noShot) gCon.inst.bulletPool.Spawn(prefab, tr.position, Quaternion.LookRotation(pos));
          }
        }
        else
        {
          // Example: 90 - 15.5 = 74.5 and the step is 31/8 = 3.875, so the angles run from 74.5 to
          // 105.5. An angle of 90 turns -tr.right onto tr.forward, which centres the fan ahead.
          startAngle = 90 - (figureSize / 2);
          for (int times = 0; times < rows; times++)
          {
            angle = startAngle+times*(figureSize/(rows-1));
            pos = Quaternion.AngleAxis(angle, tr.up) * -tr.right;
            if (times != noShot) gCon.inst.bulletPool.Spawn(prefab, tr.position, Quaternion.LookRotation(pos));
          }
        }
        // time holds the time of the next allowed shot. The timeScale check above stops firing
        // while paused.
        time = Time.time+wait;
        gCon.inst.soundPool.Spawn(fireSound, tr.localPosition, Quaternion.identity);
      }
    }
  }
}
