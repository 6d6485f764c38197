/*
 * Holds inspector references and state for a boss with two arms, two side lasers, finger sets and
 * lower parts, plus cached player, stage and health references. The class declares only fields and
 * no methods, so nothing in it reads or writes them.
 */
using UnityEngine;
using DG.Tweening;
using PathologicalGames;

namespace MyGame
{
    public class Evolve2 : MonoBehaviour
    {
        public int enemyNum;

        public GameObject laser;
        public Transform right;
        public Transform left;
        public Transform rightGun;
        public Transform leftGun;
        public Transform rightTarget;
        public Transform leftTarget;
        public Evolve2_Arm rightArm;
        public Evolve2_Arm leftArm;
        public GameObject booster;
        public Transform lowerRight;
        public Transform lowerLeft;
        public GameObject partsPrefab;
        public GameObject[] fingerR;
        public GameObject[] fingerL;
        public GameObject rightLaser;
        public GameObject leftLaser;
        public Transform centerGun;

        public EnemyHealth_Data data;
        Transform tr;
        Evolve2_Stage stage;
        Vector3 hogeVec;
        float f;
        Rigidbody playerRb;

        PlayerHealth ph;
        Vector3 rDef;
        Vector3 lDef;
        int hogeInt;
        Vector3 vv;
        float iDamage;

        EnemyHealth eh;
    }
}
