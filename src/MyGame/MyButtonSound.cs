/*
 * Plays uiSound1 from the shared sound pool at the origin whenever OnClick is invoked.
 */
using UnityEngine;
namespace MyGame
{
    public class MyButtonSound : MonoBehaviour
    {
        void OnClick()
        {
            gCon.inst.soundPool.Spawn(gCon.inst.uiSound1, Vector3.zero, Quaternion.identity);
        }
    }

}
