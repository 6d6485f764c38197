/*
 * Moves the object around a circle of radius Mult in the XZ plane, centred on its starting
 * position, turning TimeMult radians per second.
 */
using UnityEngine;
namespace AlteDex
{
    public class OBRELINTrailExample : MonoBehaviour
    {
        public float Mult;
        public float TimeMult;
        Vector3 defaultPos;

        void Start()
        {
            defaultPos = transform.position;
        }
        void Update()
        {
            transform.position = defaultPos + new Vector3(Mathf.Sin(Time.time * TimeMult) * Mult, 0f, Mathf.Cos(Time.time * TimeMult) * Mult);
        }
    }
}
