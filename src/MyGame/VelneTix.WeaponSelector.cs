/*
 * Keeps per-weapon state indexed by weapon number (canUse, level, icons and name canvases) and
 * runs the hold-to-open weapon wheel. Start unlocks every weapon on difficulty 0 and gives each
 * usable one level 1, an active weapon object and an entry in playerHealth.lifeItem. While
 * WeaponSelect is held, Update slows time, highlights the icon the stick points at, and assigns it
 * to slot 1 with Fire1 or slot 2 with Fire2. Releasing the button closes the wheel. GetWeapon and
 * WeaponBreak unlock, level up or lock a weapon.
 */
using UnityEngine;

namespace MyGame
{
  public class WeaponSelector : MonoBehaviour
  {
    public Transform weaponsParent;
    public string[] weaponName;
    public string[] weaponBreakText;
    public Transform[] weaponIcon;
    public Transform[] noneIcon;
    public GameObject[] weaponNameCanvas;
    public bool[] canUse;
    public Transform axisTr;
    public Transform blueSphere;
    public Transform greenSphere;
    public int[] level;
    void Start()
    {
      blueSphere.GetComponent<Renderer>().material.color = gCon.inst.blue32;
      greenSphere.GetComponent<Renderer>().material.color = gCon.inst.green32;
      blueSphere.position = weaponIcon[gCon.inst.nowFire1].position;
      greenSphere.position = weaponIcon[gCon.inst.nowFire2].position;
      // The loop runs to gCon.inst.weapons.Length and uses that index into canUse, level and
      // weaponNameCanvas, so those arrays must be at least as long.
      for (int i = 0; i < gCon.inst.weapons.Length; i++)
      {

        if (gCon.inst.difficulty == 0)
        {
          canUse[i] = true;
        }
        if (canUse[i])
        {
          gCon.inst.playerHealth.lifeItem.Add(i);
          level[i] = 1;
          gCon.inst.weapons[i].SetActive(true);
          weaponNameCanvas[i].SetActive(true);
          SetIcon(i);
        }
      }
    }
    void OnEnable()
    {
      for (int i = 0; i < weaponIcon.Length; i++)
      {
        SetIcon(i);
      }
      for (int i = 0; i < gCon.inst.weapons.Length; i++)
      {
        // Only the two slotted weapons are switched on, and only if they are usable.
        if (gCon.inst.nowFire1 == i || gCon.inst.nowFire2 == i)
        {
          gCon.inst.weapons[i].SetActive(canUse[i]);
        }
        else
          gCon.inst.weapons[i].SetActive(false);
      }
    }
    Vector3 vec = Vector3.forward;
    void Update()
    {
      // At time scale 0 the wheel is hidden and all input is ignored.
      if (Time.timeScale == 0)
      {
        weaponsParent.gameObject.SetActive(false);
        return;
      }
      if (Input.GetButtonDown("WeaponSelect") && Time.timeScale != 0f)
      {
        weaponsParent.gameObject.SetActive(true);
      }
      if (!Input.GetButton("WeaponSelect") && weaponsParent.gameObject.activeSelf)
      {
        weaponsParent.gameObject.SetActive(false);
        // Pause_Release runs as the wheel closes, unless the game is paused.
        if (!gCon.inst.isPause) gCon.inst.Pause_Release();
      }
      if (Input.GetButton("WeaponSelect") && weaponsParent.gameObject.activeSelf)
      {
        // The easing uses unscaled time so the slowdown does not slow itself. The physics step is
        // then set to follow the scaled frame time.
        Time.timeScale = Mathf.Lerp(Time.timeScale, 0.2f, Time.unscaledDeltaTime * 10);
        Time.fixedDeltaTime = Time.deltaTime;
        SizeReset();
        vec.Set(Input.GetAxisRaw("Horizontal"), 0, Input.GetAxisRaw("Vertical"));
        // This is a dead zone: with the stick near centre, SizeReset has left every icon at normal
        // size, and Fire1 and Fire2 are ignored this frame.
        if (vec.sqrMagnitude < 0.1)
        {
          return;
        }
        f = GetAngle();
        ang = 22.5f;
        // The icons map to eight 45-degree sectors starting at -22.5. Stick right gives 90, which
        // misses 22.5 and 67.5 and matches 112.5, so icon 2 is chosen. Angles above 337.5 wrap to
        // icon 0.
        for (int i = 0; i < weaponIcon.Length; i++)
        {
          if (f < ang || (i == 0 && f > 337.5f))
          {
            now = i;
            weaponIcon[i].localScale = Vector3.one * 1.4f;
            break;
          }
          ang += 45;
        }
        // now keeps the last highlighted icon, so a press picks whichever sector was matched this
        // frame.
        if (Input.GetButtonDown("Fire1"))
        {
          if (canUse[now])
          {
            blueSphere.position = weaponIcon[now].position;
            ChangeWeapon(true, now);
          }
          else
          {
            gCon.inst.soundPool.Spawn(gCon.inst.uiSound2);
          }
        }
        if (Input.GetButtonDown("Fire2"))
        {
          if (canUse[now])
          {
            greenSphere.position = weaponIcon[now].position;
            ChangeWeapon(false, now);
          }
          else
          {
            gCon.inst.soundPool.Spawn(gCon.inst.uiSound2);
          }
        }
      }
    }
    float f, ang;
    int now;

    float GetAngle()
    {
      // ベクトルがゼロならforward
      if (vec == -Vector3.zero) vec = Vector3.forward;

      axisTr.localRotation = Quaternion.LookRotation(vec);
      // Returns the yaw of the stick direction, measured clockwise from forward in the range 0 to
      // 360. axisTr is turned to point the same way.
      return Quaternion.LookRotation(vec).eulerAngles.y;
    }

    void SizeReset()
    {
      for (int i = 0; i < weaponIcon.Length; i++)
      {
        if (weaponIcon[i].localScale != Vector3.one) weaponIcon[i].localScale = Vector3.one;
      }
    }
    void ChangeWeapon(bool fire1, int weaponNumber)
    {
      if (fire1) gCon.inst.nowFire1 = weaponNumber;
      else gCon.inst.nowFire2 = weaponNumber;
      // All weapons are switched off, then both slots are switched on, so a weapon placed in both
      // slots stays active.
      for (int i = 0; i < gCon.inst.weapons.Length; i++)
      {
        gCon.inst.weapons[i].SetActive(false);
      }

      gCon.inst.weapons[gCon.inst.nowFire1].SetActive(true);
      gCon.inst.weapons[gCon.inst.nowFire2].SetActive(true);
    }
    public void GetWeapon(int num)
    {
      if (canUse[num])
      {
        level[num] += 1;
        // Each level-up doubles that weapon's price, for example from 100 to 200.
        gCon.inst.powerupMenu.itemPrice[num] *= 2;
        gCon.inst.CautionText(weaponName[num] + " PowerUp!!", gCon.inst.cyan32);
      }
      else
      {
        canUse[num] = true;
        // A weapon first got here starts at level 1, as the weapons owned at the start do.
        if (level[num] < 1) level[num] = 1;
        gCon.inst.weapons[num].SetActive(true);
        weaponNameCanvas[num].SetActive(true);
        SetIcon(num);
        gCon.inst.playerHealth.lifeItem.Add(num);
        gCon.inst.CautionText("Got " + weaponName[num] + "!!", gCon.inst.cyan32);
      }
      gCon.inst.SpawnUISound3();
    }
    public void WeaponBreak(int num)
    {
      // level is left as it is, so a weapon that is got again after breaking keeps its old level.
      canUse[num] = false;
      gCon.inst.weapons[num].SetActive(false);
      weaponNameCanvas[num].SetActive(false);
      SetIcon(num);
      gCon.inst.CautionText(weaponBreakText[num], gCon.inst.red32);
    }

    void SetIcon(int num)
    {
      // The icon and its none counterpart always show opposite states.
      weaponIcon[num].gameObject.SetActive(canUse[num]);
      noneIcon[num].gameObject.SetActive(!canUse[num]);
      weaponNameCanvas[num].gameObject.SetActive(canUse[num]);
    }
  }
}
