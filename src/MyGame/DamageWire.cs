/*
 * Shows one of several wire objects and keeps this pooled effect on a target's pose. SetWire picks
 * the wire from a 0-1 value and keeps the effect alive for 0.1 seconds. LateUpdate swaps the
 * visible wire, follows the target and returns the effect to effectPool once the timer runs out.
 */
using UnityEngine;
using UnityEngine.EventSystems;


namespace MyGame
{
    public class DamageWire : MonoBehaviour, WireMessage
    {
        public GameObject[] wire;

        Transform tr;
        Transform target;
        float timer;
        int lastNum;
        int newNum;
        
        void Awake()
        {
            tr = transform;
            for (int i = 0; i < wire.Length; i++)
            {
                // hogeRend and hogeMats are shared scratch fields on gCon.inst, reused for each
                // wire.
                gCon.inst.hogeRend = wire[i].GetComponent<Renderer>();
                if (gCon.inst.hogeRend.materials.Length > 1)
                {
                    // The materials array is filled with the index colour, then assigned back so
                    // the renderer takes the change.
                    gCon.inst.hogeMats = gCon.inst.hogeRend.materials;
                    for (int j = 0; j < gCon.inst.hogeRend.materials.Length; j++)
                    {
                        gCon.inst.hogeMats[j] = gCon.inst.damageWireMat[gCon.inst.GetWireColorNum(i, wire.Length)];
                    }
                    gCon.inst.hogeRend.materials = gCon.inst.hogeMats;
                }else{
                    gCon.inst.hogeRend.material = gCon.inst.damageWireMat[gCon.inst.GetWireColorNum(i, wire.Length)];
                }
            }
        }

        public void SetWire(Transform value, float f)
        {
            // Calls for the same target while its timer runs are ignored, so the index changes at
            // most every 0.1 seconds per target.
            if (target == value && timer > Time.time) return;
            // With 5 wires, f = 0.6 gives floor(2.4) = 2, and only f = 1 reaches the last wire.
            // The clamp keeps values outside 0-1 in range.
            newNum = Mathf.FloorToInt(f * (wire.Length - 1));
            newNum = Mathf.Clamp(newNum, 0, wire.Length - 1);
            timer = Time.time + 0.1f;
            target = value;
        }

        void ColorSelect(){
            //新しい色どりのみ表示
            for (int i = 0; i < wire.Length; i++)
            {
                if (wire[i].activeSelf && newNum != i)
                {
                    wire[i].SetActive(false);
                }
            }

            if (!wire[newNum].activeSelf)
            {
                wire[newNum].SetActive(true);
            }
            lastNum = newNum;
        }

        private void LateUpdate()
        {
            if (lastNum != newNum) {
                ColorSelect();
            }
            if (target && timer > Time.time)
            {
                tr.localPosition = target.position;
                tr.localRotation = target.rotation;
            }
            else
            {
                // When the target is gone or has not been renewed in 0.1 seconds, the effect goes
                // back to the pool.
                gCon.inst.effectPool.Despawn(tr);
            }
        }
    }
}
