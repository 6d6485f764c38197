/*
 * Holds references to two rock objects and two level objects, and declares no behaviour.
 */
using UnityEngine;

namespace MyGame
{
    public class Evolve2_Stage : MonoBehaviour
    {
        public GameObject bigRock;
        public GameObject bigRock2;
        public GameObject level1;
        public GameObject level2;

        Vector3 hogeVec;
    }
}
