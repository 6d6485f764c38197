/*
 * Each LateUpdate copies the main camera's world rotation into this object's local rotation. If
 * the cached camera is gone or inactive, it re-finds Camera.main instead and resumes on the next
 * frame.
 */
using UnityEngine;

namespace MyGame
{
    public class MyCamera : MonoBehaviour
    {
        Transform tr;
        Transform camTr; //カメラ

        private void Start()
        {
            tr = transform;
            camTr = Camera.main.transform;
        }

        private void LateUpdate()
        {
            if(camTr && camTr.gameObject.activeSelf)
            {
                tr.localRotation = Camera.main.transform.rotation;
            }
            else
            {
                if(Camera.main)
                {
                    camTr = Camera.main.transform;
                }
            }
        }
    }
}
