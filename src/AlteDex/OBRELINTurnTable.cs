/*
 * Spins the object about its local Y axis at speed degrees per second, scaled by frame time so the
 * rate is frame-rate independent.
 */
using UnityEngine;
namespace AlteDex
{
    public class OBRELINTurnTable : MonoBehaviour
    {
        public float speed;

        void Start()
        {

        }
        void Update()
        {
            transform.rotation = transform.rotation * Quaternion.Euler(0f, speed * Time.deltaTime, 0f);
        }
    }
}
