// The host's part: the prefabs that the scenes and scripts spawn, built once per world (Host.Reset) under
// Build.Holder, with blank placeholders for art and sound.
using MyGame;
using UnityEngine;
using static Example.Build;

namespace Example
{
    public class Prefabs
    {
        static Prefabs current;
        static Transform owner;

        // The set of prefabs for this world, made on first use after Host.Reset.
        public static Prefabs Get()
        {
            if (current == null || owner == null || owner != Holder)
            {
                owner = Holder;
                current = new Prefabs();
            }
            return current;
        }

        public GameObject[] sounds = new GameObject[40];
        public GameObject explosionSound1, explosionSound2, explosionSound3, itemSound, damageSound, uiSound1, uiSound2, uiSound3;
        public GameObject[] megaSound = new GameObject[17];
        public GameObject[] scorePopup = new GameObject[17];
        public GameObject explosion, bossExplosion, playerExplosion, laser1;
        public GameObject[] zakoA = new GameObject[3];
        public GameObject bossC;
        public GameObject[] mine = new GameObject[3];
        public GameObject asteroid, smallSpawner;
        public Enemies enemies;
        public Bosses bosses;

        Prefabs()
        {
            for (int i = 0; i < sounds.Length; i++) sounds[i] = Sound("Sound" + i);
            explosionSound1 = ExplosionSound("ExplosionSound1");
            explosionSound2 = ExplosionSound("ExplosionSound2");
            explosionSound3 = ExplosionSound("ExplosionSound3");
            itemSound = Sound("ItemSound");
            damageSound = Sound("DamageSound");
            uiSound1 = Sound("UISound1");
            uiSound2 = Sound("UISound2");
            uiSound3 = Sound("UISound3");
            for (int i = 1; i < megaSound.Length; i *= 2) megaSound[i] = Sound("MegaSound" + i);
            for (int i = 0; i < scorePopup.Length; i++)
            {
                GameObject p = Prefab("ScorePopup" + i, 5);
                p.AddComponent<RectTransform>();
                p.AddComponent<TMPro.TextMeshPro>();
                p.AddComponent<ScorePopup>();
                p.AddComponent<PopupClip>();
                scorePopup[i] = p;
            }

            explosion = Prefab("Explosion");
            Add<EnemyExplosion>(explosion);
            bossExplosion = Prefab("BossExplosion");
            var be = Add<BossExplosion>(bossExplosion);
            be.range = Vector3.one * 3f;
            be.rend = Child(bossExplosion, "Mesh", Vector3.zero).gameObject;
            be.retro = Child(bossExplosion, "Retro", Vector3.zero).gameObject;
            playerExplosion = Prefab("PlayerExplosion");
            Add<EnemyExplosion>(playerExplosion);

            var colors = new[] { enemyColor.Blue, enemyColor.Red, enemyColor.Green };
            for (int i = 0; i < 3; i++) zakoA[i] = Zako<ZakoA>("ZakoA_" + colors[i], 30, 100, 3, z => { z.ec = colors[i]; z.gun = z.transform.Find("Gun"); });
            bossC = Enemy<BossC>("BossC", 3000, 50000, 50, 3f, bossExplosion, b => { b.gun1 = b.transform.Find("Gun"); b.guns = new[] { b.gun1 }; });
            enemies = new Enemies(this); // the small enemies, mines, asteroid, laser1 and smallSpawner
            bosses = new Bosses(this); // BossA, BossB, BossD, Evolve1, and the bosses' sequences
        }

        GameObject Zako<T>(string name, int health, uint score, int items, System.Action<T> setup) where T : Component
        {
            return Enemy(name, health, score, items, 0.6f, explosion, setup);
        }

        // An enemy: rigidbody and sphere collider on the Enemy layer, EnemyHealth with its data and hit-flash wire, a
        // "Gun" child and the behaviour T.
        public GameObject Enemy<T>(string name, int health, uint score, int items, float radius, GameObject explosionPrefab, System.Action<T> setup) where T : Component
        {
            GameObject g = Prefab(name, Build.Enemy);
            g.tag = "Enemy";
            Body(g, radius);
            Child(g, "Gun", Vector3.back);
            var eh = Add<EnemyHealth>(g);
            eh.data = Data(health, score, items, explosionPrefab);
            eh.tr = g.transform;
            eh.wire = Add<MeshRenderer>(Child(g, "Wire", Vector3.zero).gameObject); // the hit flash: shown, then hidden after 0.1 s
            Add<DeactiveTimer>(eh.wire.gameObject);
            eh.wire.gameObject.SetActive(false);
            T t = Add<T>(g);
            setup(t);
            return g;
        }
    }

    // The popup's animation clip (editor data): its end event calls ScorePopup.DoDespawn `length` seconds after the spawn.
    public class PopupClip : MonoBehaviour
    {
        public float length = 1f;

        void OnSpawned() { StartCoroutine(Play()); }

        System.Collections.IEnumerator Play()
        {
            yield return new WaitForSeconds(length);
            SendMessage("DoDespawn");
        }
    }
}
