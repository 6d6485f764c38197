/*
 * Handles a float message by giving each listed renderer the damage wire material that gCon picks
 * for the value, and activates any hidden renderer objects so the colour shows.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace MyGame
{
    public class ColorChanger : MonoBehaviour, FloatMessage
    {
        public Renderer[] rend;
        
        public void ChangeColor(float value)
        {
            if (rend.Length > 0)
            {
                for (int i = 0; i < rend.Length; i++)
                {
                    rend[i].material = gCon.inst.damageWireMat[gCon.inst.GetWireColorNum(value)];
                    // An inactive object would keep the new material but show nothing.
                    if (!rend[i].gameObject.activeSelf)
                    {
                        rend[i].gameObject.SetActive(true);
                    }
                }

            }
        }

        public void ReceiveFloat(float value)
        {
            ChangeColor(value);
        }
    }
}
