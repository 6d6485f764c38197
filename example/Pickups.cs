// The host's part: the pickups a stage drops into the "Item" pool (Stage1's healthItem, crescentItem, powerUpItem
// and weaponItem[8]): bodies tagged "Item" that the stage's gravity (-z) brings down to the ship.
using MyGame;
using UnityEngine;
using static Example.Build;

namespace Example
{
    public class Pickups
    {
        static Pickups current;
        static Transform owner;

        public GameObject crescent, health, powerUp;
        public GameObject[] weapon = new GameObject[8];

        // The set for this world, made on first use after Host.Reset.
        public static Pickups Get()
        {
            if (current == null || owner == null || owner != Holder)
            {
                owner = Holder;
                current = new Pickups();
            }
            return current;
        }

        // Preloads them in the game controller's "Item" pool, where the stage spawns them.
        public static void Preload(gCon g)
        {
            Pickups p = Get();
            foreach (GameObject go in new[] { p.crescent, p.health, p.powerUp }) Build.Preload(g.itemPool, go, 1);
            foreach (GameObject go in p.weapon) Build.Preload(g.itemPool, go, 1);
        }

        Pickups()
        {
            crescent = Item("CrescentItem", ItemObject.ItemType.Crescent);
            health = Item("HealthItem", ItemObject.ItemType.Health);
            powerUp = Body("PowerUpItem", false);
            Add<PowerUpItem>(powerUp);
            for (int i = 0; i < weapon.Length; i++)
            {
                weapon[i] = Body("WeaponItem" + i, true);
                Add<WeaponItem>(weapon[i]).weaponNumber = i;
            }
        }

        static GameObject Item(string name, ItemObject.ItemType type)
        {
            GameObject g = Body(name, false);
            var io = Add<ItemObject>(g);
            io.type = type;
            io.rolling = type == ItemObject.ItemType.Crescent;
            io.text = Child(g, "Label", Vector3.up);
            Add<TextMesh>(io.text.gameObject).text = type == ItemObject.ItemType.Crescent ? "+100" : "+25";
            return g;
        }

        // A falling body on the Item layer; a weapon pickup's collider is a trigger (WeaponItem.OnTriggerEnter).
        static GameObject Body(string name, bool trigger)
        {
            GameObject g = Prefab(name, Build.Item);
            g.tag = "Item";
            Rigidbody rb = Build.Body(g, 0.6f, trigger);
            rb.useGravity = true;
            rb.drag = 0.2f;
            return g;
        }
    }
}
