// The host's part: small builders for the objects that Unity's editor data would have held.
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class Build
    {
        /// <summary>
        /// Layer numbers used across the build: Bullet is 13, so the weapon masks below come out as
        /// 1 &lt;&lt; 9 = 512 for Enemy and 1 &lt;&lt; 8 = 256 for Player.
        /// </summary>
        public const int Player = 8, Enemy = 9, EnemyShield = 10, Graze = 11, Item = 12, Bullet = 13, Ground = 14;

        // Prefabs live under an inactive holder kept across scenes, as assets do: they never wake, and clones
        // of them (activeSelf true) do.
        static Transform holder;
        public static Transform Holder
        {
            get
            {
                // Unity's overloaded == also treats a destroyed holder as null, so after a scene
                // change that destroys it, the next read builds a fresh one; Pickups.Get compares
                // against Holder to notice this.
                if (holder == null)
                {
                    var g = new GameObject("Prefabs");
                    g.SetActive(false);
                    Object.DontDestroyOnLoad(g);
                    holder = g.transform;
                }
                return holder;
            }
        }

        public static GameObject Go(string name, Transform parent = null, int layer = 0)
        {
            var g = new GameObject(name) { layer = layer };
            // Passing false keeps the fresh object's identity local transform relative to the
            // parent, so callers set localPosition afterwards rather than a world position.
            if (parent != null) g.transform.SetParent(parent, false);
            return g;
        }

        /// <summary>
        /// Being parented under the inactive holder, a prefab's components do not get Awake or
        /// OnEnable; only spawned clones do.
        /// </summary>
        public static GameObject Prefab(string name, int layer = 0) { return Go(name, Holder, layer); }

        public static T Add<T>(GameObject g) where T : Component { return g.AddComponent<T>(); }

        public static Transform Child(GameObject parent, string name, Vector3 localPosition)
        {
            // The child takes the parent's layer. A gun or collider on a Bullet or Player object
            // is on that layer too, unless the caller changes it afterwards, as Player.Build does
            // for its graze and item triggers.
            Transform t = Go(name, parent.transform, parent.layer).transform;
            t.localPosition = localPosition;
            return t;
        }

        public static Rigidbody Body(GameObject g, float radius, bool trigger = false)
        {
            // An existing Rigidbody is reused, but each call adds another SphereCollider.
            var rb = g.GetComponent<Rigidbody>() ?? g.AddComponent<Rigidbody>();
            // Gravity starts off; pickups turn it back on after this call.
            rb.useGravity = false;
            var c = g.AddComponent<SphereCollider>();
            c.radius = radius;
            c.isTrigger = trigger;
            return rb;
        }

        public static Text Text(string name, Transform parent, bool active = true)
        {
            // Layer 5 is Unity's built-in UI layer.
            GameObject g = Go(name, parent, 5);
            g.AddComponent<RectTransform>();
            g.SetActive(active);
            return g.AddComponent<Text>();
        }

        public static Image Image(string name, Transform parent)
        {
            GameObject g = Go(name, parent, 5);
            g.AddComponent<RectTransform>();
            return g.AddComponent<Image>();
        }

        public static AudioClip Clip(string name, float seconds)
        {
            // One mono channel at 44100 samples a second, so 0.5 s gives 22050 samples and 1 s
            // gives 44100.
            return AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);
        }

        // A pooled one-shot sound: AudioSource first, so the despawner's Reset() finds it.
        public static GameObject Sound(string name, float seconds = 0.5f)
        {
            GameObject g = Prefab(name);
            g.AddComponent<AudioSource>().clip = Clip(name, seconds);
            g.AddComponent<MyGame.SoundDespawner>();
            return g;
        }

        public static GameObject ExplosionSound(string name)
        {
            GameObject g = Prefab(name);
            g.AddComponent<AudioSource>().clip = Clip(name, 1f);
            var s = g.AddComponent<MyGame.ExplosionSound>();
            s.min = 0.8f;
            s.max = 1.2f;
            return g;
        }

        public static void Preload(SpawnPool pool, GameObject prefab, int amount = 2)
        {
            // This does nothing for a null prefab or one that already has a pool. A repeated call
            // keeps the first preloadAmount.
            if (prefab != null && pool.GetPrefabPool(prefab) == null)
                pool.CreatePrefabPool(new PrefabPool(prefab.transform) { preloadAmount = amount });
        }

        public static EnemyHealth_Data Data(int health, uint score, int items, GameObject explosion = null, float distance = 0f)
        {
            // The data asset is created in memory at run time; explosionNumber is fixed at 1 for
            // every enemy built here.
            var d = ScriptableObject.CreateInstance<EnemyHealth_Data>();
            d.healthMax = health;
            d.score = score;
            d.itemCount = items;
            d.explosion = explosion;
            d.explosionNumber = 1;
            d.megaRateDistance = distance;
            return d;
        }
    }
}
