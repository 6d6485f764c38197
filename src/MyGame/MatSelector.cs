/*
 * Unless gCon.inst.retro is set, Awake gives every listed renderer the material chosen by quality
 * level, clamped to the array: level 5 with three materials picks mat[2]. Renderers with several
 * slots get that material in each slot.
 */
using UnityEngine;

namespace MyGame
{
    public class MatSelector : MonoBehaviour
    {
        public Material[] mat;
        public Renderer[] rend;

        private void Awake()
        {
            if (gCon.inst.retro)
            {
                return;
            }
            gCon.inst.hogeInt = Mathf.Clamp(QualitySettings.GetQualityLevel(), 0, mat.Length - 1);


            for (int i = 0; i < rend.Length; i++)
            {
                if (rend[i].materials.Length > 1)
                {
                    gCon.inst.hogeMats = rend[i].materials;
                    for (int j = 0; j < rend[i].materials.Length; j++)
                    {
                        gCon.inst.hogeMats[j] = mat[gCon.inst.hogeInt];
                    }
                    // The materials property returns a copy, so the filled array must be assigned
                    // back.
                    rend[i].materials = gCon.inst.hogeMats;
                }
                else
                {
                    rend[i].material = mat[gCon.inst.hogeInt];
                }
            }
        }
    }
}
