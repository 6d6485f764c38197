/*
 * Moves the player ship. Update samples the raw axes and the WeaponSelect and Slow buttons, and
 * FixedUpdate turns them into a rigidbody velocity, a roll tilt of up to 30 degrees and a clamp
 * that keeps the local position within ±6 on each axis. Other code can set otherSlow as a
 * one-frame slow request, which Update consumes.
 */
using UnityEngine;

namespace MyGame
{
  // 最大化シーン上のプレイヤー変位を処理します。
  [RequireComponent(typeof(Rigidbody))]
  public class PlayerMovement : MonoBehaviour
  {
    public Rigidbody rb;
    public float moveSpeed = 10.0f;

    private Transform tr;
    private Vector3 hogeVec;
    private float moveHorizontal, moveVertical, distance, rotX;
    private Vector3 moveVec;
    bool isWeaponSelect;
    Vector3 hogeEuler;
    float hogeFloat;
    bool isSlow;
    public bool otherSlow;
    void Awake()
    {
      gCon.inst.playerMove = this;
    }
    // 開始
    void Start()
    {
      rb = GetComponent<Rigidbody>();
      tr = transform;
    }

    void Update()
    {
      moveHorizontal = Input.GetAxisRaw("Horizontal");
      moveVertical = Input.GetAxisRaw("Vertical");
      isWeaponSelect = Input.GetButton("WeaponSelect");
      isSlow = Input.GetButton("Slow");
      if (otherSlow)
      {
        isSlow = true;
        otherSlow = false;
      }
    }
    private void FixedUpdate()
    {
      // 移動ベクトルを求める
      hogeVec.Set(moveHorizontal, 0.0f, moveVertical);
      hogeVec *= moveSpeed;
      // Roll eases toward -30 degrees times the horizontal input, so full right input tilts the
      // ship to -30.
      tr.rotation = Quaternion.Lerp(tr.rotation, Quaternion.Euler(0, 0, -moveHorizontal * 30), Time.deltaTime * 10);
      // 武器セレクト時は、移動量0に
      if (isWeaponSelect)
      {
        hogeVec = Vector3.zero;
      }
      // プレイヤーが上下左右6を超えないようにする
      moveVec = hogeVec;
      // The clamp acts on the current position before the new velocity applies, so a step past 6
      // is pulled back on the next physics step.
      hogeVec = tr.localPosition;
      hogeVec.Set(Mathf.Clamp(hogeVec.x, -6, 6), Mathf.Clamp(hogeVec.y, -6, 6), Mathf.Clamp(hogeVec.z, -6, 6));
      tr.localPosition = hogeVec;
      
      // With the main engine, input sets the velocity outright, at a third while slow. Without it,
      // velocity eases toward the input and Slow has no effect.
      if (gCon.inst.playerHealth.mainEngine) {
        rb.velocity = moveVec;
        if (isSlow){
          rb.velocity /=3;
        }
        // 動く
       } else{
          rb.velocity = Vector3.Lerp(rb.velocity,moveVec,Time.deltaTime *5);
        }
    }
    void OnDisable()
    {
      rb.velocity = Vector3.zero;
    }
  }

}
