// The host's part: the bosses other than BossC (BossA, BossB, BossD, Evolve1 with its arms, bits and explosion
// pieces), preloaded in the "Enemy" and "Effect" pools, and the step lists that the stage's sequence in the editor
// held for the bosses driven from outside (BossC's too).
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using MyGame;
using UnityEngine;
using static Example.Build;

namespace Example
{
    public class Bosses
    {
        public GameObject bossA, bossB, bossD, evolve1, core, booster, armPiece, sciPiece;
        public GameObject[] byStage; // the boss that stage n's boss spawner spawns: byStage[(n - 1) % 5]

        // Built by Prefabs after BossC and the small enemies (Evolve1's bits are the enemies' LaserBit).
        public Bosses(Prefabs p)
        {
            Sequence(p.bossC, p.bossC.GetComponent<BossC>(), new[] { "5.5" }, new[] { "Attack2", "0.5" }, 0, null);
            bossA = p.Enemy<BossA>("BossA", 3000, 50000, 50, 2f, p.bossExplosion, b => { b.gun1 = b.transform.Find("Gun"); b.guns = new[] { b.gun1 }; });
            Sequence(bossA, bossA.GetComponent<BossA>(), new[] { "LookTween_Back", "MoveTween 0 0 12 2", "2" },
                new[] { "Shot1_Red", "5", "MoveRandom 1", "Shot2_Red", "1", "Shot3_Red", "2.5", "MoveRandomX 1 10", "Shot1_Blue", "5",
                    "Shot2_Blue", "1", "Shot3_Blue", "2.5", "MoveTweenZ 8 1", "Shot1_Green", "5", "Shot2_Green", "1", "Shot3_Green", "2.5" }, 2, "TimeOut");
            bossB = p.Enemy<BossB>("BossB", 3000, 50000, 50, 2f, p.bossExplosion, b => { b.gun1 = b.transform.Find("Gun"); b.guns = Guns(b.gameObject); });
            Sequence(bossB, bossB.GetComponent<BossB>(), new[] { "Start_Blue" },
                new[] { "MoveToPlayerX 1 10", "Wait 1", "Shot1_Blue", "Wait 0.5", "Shot2_Blue", "Wait 1", "Ramming1_Blue", "MoveX 1 -4", "Shot1_Red",
                    "Wait 1", "Shot2_Red", "Wait 1", "Ramming1_Red", "LookTween_Forward", "Wait 1", "LookTween_Back", "Wait 1" }, 2, "TimeOut");
            bossD = p.Enemy<BossD>("BossD", 3000, 50000, 50, 2f, p.bossExplosion, b => { b.gun1 = Child(b.gameObject, "MineGun", Vector3.back * 3f); b.guns = new[] { b.gun1 }; });
            Sequence(bossD, bossD.GetComponent<BossD>(), new[] { "Start_Blue" },
                new[] { "Attack1_Blue", "Wait 1", "Attack2_Blue", "Attack2_Blue", "Attack2_Blue", "MoveUp", "LookTween_Back", "Wait 1", "LookTween_Forward", "Wait 1" }, 0, null);

            core = Piece("Evolve1_Core");
            booster = Piece("Evolve1_Booster");
            armPiece = Piece("Evolve1_ArmPiece");
            sciPiece = Piece("Evolve1_SciPiece");
            evolve1 = p.Enemy<Evolve1>("Evolve1", 5000, 100000, 80, 2f, p.bossExplosion, e =>
            {
                GameObject g = e.gameObject;
                e.laser = Child(g, "Laser", Vector3.forward * 10f).gameObject;
                e.laser.SetActive(false);
                e.rightTarget = e.right = Arm(g, "RightArm", new Vector3(2f, 0f, 1.5f), p);
                e.leftTarget = e.left = Arm(g, "LeftArm", new Vector3(-2f, 0f, 1.5f), p);
                e.rightGun = Child(e.rightTarget.gameObject, "RightGun", Vector3.back);
                e.leftGun = Child(e.leftTarget.gameObject, "LeftGun", Vector3.back);
                e.centerGun = Child(g, "CenterGun", Vector3.back * 2f);
                e.booster = Child(g, "Booster", Vector3.forward * 2f).gameObject;
                e.arm = new[] { e.rightTarget, e.leftTarget };
                e.sci = new[] { Child(g, "RightSci", new Vector3(1f, 0f, -2f)), Child(g, "LeftSci", new Vector3(-1f, 0f, -2f)) };
                e.bitRoot = Child(g, "BitRoot", Vector3.zero);
                e.bitPoint = new Transform[4];
                for (int i = 0; i < 4; i++)
                    e.bitPoint[i] = Child(e.bitRoot.gameObject, "BitPoint" + i, Quaternion.Euler(0f, i * 90f, 0f) * Vector3.forward * 4.5f);
                e.laseBitPrefab = p.enemies.laserBit;
                e.coreExplosion = core;
                e.boosterExploion = booster;
                e.armExplosion = armPiece;
                e.sciExplosion = sciPiece;
            });
            byStage = new[] { bossA, bossB, p.bossC, bossD, evolve1 };
            // Moved by their own tweens and steps, not pushed by shots: bodies with every axis frozen, still touched by bolts and the ship.
            foreach (GameObject go in byStage) go.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
        }

        static Transform[] Guns(GameObject g)
        {
            return new[] { Child(g, "GunL", new Vector3(-1.5f, 0f, -1f)), Child(g, "GunR", new Vector3(1.5f, 0f, -1f)) };
        }

        // An arm's fist: the target the boss swings, with a solid collider that hurts the ship.
        static Transform Arm(GameObject boss, string name, Vector3 at, Prefabs p)
        {
            Transform t = Child(boss, name, at);
            t.gameObject.AddComponent<SphereCollider>().radius = 0.8f;
            var a = Add<Evolve1_Arm>(t.gameObject);
            a.power = 20f;
            a.hitSound = p.sounds[13];
            return t;
        }

        // A flying piece of the wreck (Evolve1_Explosion): a body with gravity and its mesh.
        static GameObject Piece(string name)
        {
            GameObject g = Prefab(name);
            g.AddComponent<Rigidbody>();
            Add<Evolve1_Explosion>(g).rend = Child(g, "Mesh", Vector3.zero).gameObject;
            return g;
        }

        static void Sequence(GameObject prefab, MonoBehaviour boss, string[] intro, string[] loop, int loops, string timeOut)
        {
            var s = Add<BossSequence>(prefab);
            s.boss = boss;
            s.intro = intro;
            s.loop = loop;
            s.loops = loops;
            s.timeOut = timeOut;
        }

        public static void Preload(gCon g, Prefabs p)
        {
            Bosses b = p.bosses;
            foreach (GameObject go in new[] { b.bossA, b.bossB, b.bossD, b.evolve1 }) Build.Preload(g.enemyPool, go, 1);
            Physics.IgnoreLayerCollision(Enemy, Enemy); // the project's collision matrix: enemies pass through each other
            foreach (GameObject go in new[] { b.core, b.booster, b.armPiece, b.sciPiece }) Build.Preload(g.effectPool, go);
        }
    }

    // The stage sequence's track for one boss, played from its spawn: each step calls the boss's public method of
    // that name with the numbers after it (three for a Vector3) and waits for it when it is an IEnumerator; a bare
    // number waits that many seconds. The loop runs `loops` times (0: for ever), then the time-out step.
    public class BossSequence : MonoBehaviour
    {
        public MonoBehaviour boss;
        public string[] intro, loop;
        public int loops;
        public string timeOut;

        void OnSpawned() { StartCoroutine(Play()); }

        IEnumerator Play()
        {
            foreach (string s in intro) { object w = Step(s); if (w != null) yield return w; }
            for (int n = 0; loops <= 0 || n < loops; n++)
                foreach (string s in loop) { object w = Step(s); if (w != null) yield return w; }
            if (!string.IsNullOrEmpty(timeOut)) yield return Step(timeOut);
        }

        object Step(string step)
        {
            string[] w = step.Split(' ');
            if (char.IsDigit(w[0][0])) return new WaitForSeconds(F(w[0]));
            MethodInfo m = boss.GetType().GetMethod(w[0]);
            ParameterInfo[] ps = m.GetParameters();
            var args = new object[ps.Length];
            for (int i = 0, k = 1; i < ps.Length; i++)
            {
                if (ps[i].ParameterType == typeof(Vector3)) { args[i] = new Vector3(F(w[k]), F(w[k + 1]), F(w[k + 2])); k += 3; }
                else args[i] = Convert.ChangeType(F(w[k++]), ps[i].ParameterType);
            }
            return m.Invoke(boss, args) is IEnumerator e ? boss.StartCoroutine(e) : null;
        }

        static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
    }
}
