/*
 * Declares fields for an enemy with a gun, animator, health and colour changer, but no methods.
 */
using UnityEngine;

namespace MyGame
{
    public class FalseStrawberry : MonoBehaviour
    {
        Transform tr;
        public Transform gun;
        public Animator anim;

        Rigidbody other;
        Vector3 pos;
        EnemyHealth eh;
        public ColorChanger cc;
        bool death;

    }
}
