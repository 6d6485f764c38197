// The host's part for the boot screen of scene "0": LoadScreen with its quality selector (the shared runtime
// material and its retro, low and high sources) and the menu backdrop prefabs it instantiates, whose parts pick
// their object, materials and particle effect by quality level.
using MyGame;
using UnityEngine;
using static Example.Build;

namespace Example
{
    public static class Boot
    {
        public static Material runtime, retro, low, high;
        public static Material[] ringMats;

        public static void LoadScreen(gCon g)
        {
            retro = new Material(Shader.Find("Retro")) { name = "Retro" };
            low = new Material(Shader.Find("Low")) { name = "Low" };
            high = new Material(Shader.Find("High")) { name = "High" };
            retro.color = Color.green; low.color = Color.gray; high.color = Color.white;
            runtime = new Material(high) { name = "Runtime" };
            ringMats = new[] { new Material(retro), new Material(low), new Material(high) };

            GameObject selector = Prefab("QualitySelector");
            Add<QualitySelector>(selector).mats.Add(new QualitySelector.MaterialData { name = "Planet", runtime = runtime, retro = retro, low = low, high = high });

            var ls = Add<LoadScreen>(Go("LoadScreen"));
            ls.qualitySelectorPrefab = selector;
            ls.prefab = Backdrop("MenuBackdrop");
            ls.retroPrefab = Backdrop("RetroBackdrop");
            ls.rt = (RectTransform)Image("LoadingImage", g.canvas).transform;
            ls.highScoreReset = new long[4];
        }

        // A planet in the runtime material, one detail object per quality level, a ring and a moon whose materials
        // MatSelector picks, and a sparkle effect trimmed by ParticleQuality.
        static GameObject Backdrop(string name)
        {
            GameObject b = Prefab(name);
            Add<MeshRenderer>(Go("Planet", b.transform)).sharedMaterial = runtime;
            var q = Add<QualityObject>(b);
            q.go = new[] { Go("Detail0", b.transform), Go("Detail1", b.transform), Go("Detail2", b.transform) };
            GameObject ring = Go("Ring", b.transform);
            Add<MeshRenderer>(ring).sharedMaterials = new[] { runtime, runtime };
            Add<MeshRenderer>(Go("Moon", ring.transform)).sharedMaterial = runtime;
            var ms = Add<MatSelector>(ring);
            ms.mat = ringMats;
            ms.rend = ring.GetComponentsInChildren<Renderer>(true);

            GameObject sparkle = Go("Sparkle", b.transform);
            ParticleSystem ps = Add<ParticleSystem>(sparkle);
            ParticleSystem.EmissionModule em = ps.emission;
            em.SetBursts(new[] { new ParticleSystem.Burst(0f, 10), new ParticleSystem.Burst(0.5f, 20), new ParticleSystem.Burst(1f, 30) });
            ParticleSystem.SubEmittersModule sub = ps.subEmitters;
            for (int i = 0; i < 3; i++) sub.AddSubEmitter(Add<ParticleSystem>(Go("Sub" + i, sparkle.transform)), ParticleSystemSubEmitterType.Death, ParticleSystemSubEmitterProperties.InheritNothing);
            GameObject simple = Go("SimpleSub", sparkle.transform);
            simple.SetActive(false);
            var pq = Add<ParticleQuality>(sparkle);
            pq.particle = ps;
            pq.burstOnce = true;
            pq.deactiveSubEmitter = new[] { 0, 1 };
            pq.addSubEmitter = Add<ParticleSystem>(simple);
            return b;
        }
    }
}
