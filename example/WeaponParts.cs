// The host's part: parts of the player's weapon prefabs as the editor held them: the beams (laser, charge ray,
// lightning bolt) with their line material, the bolt's strike collider, and the shells that ColorChanger recolours.
using AlteDex;
using MyGame;
using UnityEngine;
using static Example.Build;

namespace Example
{
    public static class WeaponParts
    {
        public static T Beam<T>(string name) where T : Component
        {
            GameObject b = Prefab(name, Bullet);
            Add<LineRenderer>(b).sharedMaterial = new Material(Shader.Find("Beam"));
            return Add<T>(b);
        }

        // Spawned 20 units before its enemy: a jagged line drawn along its ray, and the strike (power damage to
        // what it touches) where the line ends; the ray despawns it after its duration.
        public static GameObject LightningBolt(float power)
        {
            var ray = Beam<ChargeShotRay>("LightningBolt");
            ray.layerMask = 1 << Enemy;
            ray.BeamFrames = new Texture[0];
            ray.MaxBeamLength = 30f;
            ray.Oscillate = true;
            ray.Points = 4;
            ray.Amplitude = 0.5f;
            ray.OscillateTime = 0.05f;
            var strike = Add<SphereCollider>(ray.gameObject);
            strike.center = new Vector3(0f, 0f, 20f);
            strike.radius = 1.5f;
            var d = Add<DamageObject>(ray.gameObject);
            d.enterDamage = power;
            d.warp = false;
            return ray.gameObject;
        }

        // The visible mesh of a projectile, for its ColorChanger.
        public static Renderer[] Shell(GameObject g)
        {
            var r = Add<MeshRenderer>(Child(g, "Shell", Vector3.zero).gameObject);
            r.sharedMaterial = new Material(Shader.Find("Wire"));
            return new Renderer[] { r };
        }
    }
}
