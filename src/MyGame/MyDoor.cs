/*
 * Any collider entering this trigger slides door linearly to openPos over time seconds. Any
 * collider leaving slides it back to the local position recorded in Start, but only when canClose
 * is set. Each move plays sound at this object if one is assigned.
 */
using UnityEngine;
using DG.Tweening;

namespace MyGame
{
    public class MyDoor : MonoBehaviour
    {
        public GameObject door;
        public Vector3 openPos;
        Vector3 startPos;
        public float time = 1;
        public bool canClose;
        public GameObject sound;

        private void Start()
        {
            startPos = door.transform.localPosition;
        }

        private void OnTriggerEnter(Collider other)
        {
            Open();
        }
        private void OnTriggerExit(Collider other)
        {
            Close();
        }

        public void Open()
        {
            door.transform.DOLocalMove(openPos, time).SetEase(Ease.Linear);
            if(sound)
            {
                gCon.inst.soundPool.Spawn(sound, transform.position, Quaternion.identity);
            }
        }
        public void Close()
        {
            // Without canClose the door stays open and no sound plays on exit.
            if(!canClose)
            {
                return;
            }
            door.transform.DOLocalMove(startPos, time).SetEase(Ease.Linear);
            if (sound)
            {
                gCon.inst.soundPool.Spawn(sound, transform.position, Quaternion.identity);
            }
        }
    }
}
