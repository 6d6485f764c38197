// The host's part for stages of each intro type (Space, Planet, Fortress) dressed with scenery under their level:
// a forest on the ground, a honeycomb grid, props at spawn points, a scrolling ground, turning and moving parts, a
// gate that opens for the ship, a sign facing the camera, a fragment flying home, a wreck that explodes and rocks
// combined into one mesh per material. Register it for a stage with Host.Scene where it is wanted.
using MyGame;
using UnityEngine;
using static Example.Build;

namespace Example
{
    public static class Scenery
    {
        public static Material rockA, rockB;

        public static StageController Stage(int stage, StageController.StageType type)
        {
            Scenes.StageScene(stage);
            // Picks up the StageController that StageScene has just created, then overrides its
            // type and demo-object visibility.
            var sc = Object.FindObjectOfType<StageController>();
            sc.stageType = type;
            // Only Planet stages show the demo object, which StageScene leaves inactive.
            sc.demoObject.gameObject.SetActive(type == StageController.StageType.Planet);
            Add<MC_AutoRotate>(sc.demoObject.gameObject).rotation = new Vector3(0f, 20f, 0f);
            Transform level = sc.level.transform;

            GameObject ground = Go("Ground", level, Ground);
            // The ground sits 6 units down, with a flat 60 by 80 box collider on the Ground layer.
            ground.transform.position = new Vector3(0f, -6f, 15f);
            Add<BoxCollider>(ground).size = new Vector3(60f, 1f, 80f);
            var scroll = Add<Done_BGScroller>(Go("GroundTiles", level));
            scroll.scrollSpeed = -3f;
            scroll.tileSizeZ = 30f;

            var forest = Add<TreeSpawner>(Go("Forest", level));
            forest.transform.position = new Vector3(0f, 0f, 20f);
            forest.prefab = Prefab("Tree");
            forest.prefabLow = Prefab("TreeLow");
            forest.count = 6;
            forest.useRaycast = true;
            // The mask holds just the Ground layer bit, which is the layer the ground object above
            // was made on.
            forest.layer = 1 << Ground;
            forest.maxDistance = 20f;

            var grid = Add<GridSpawner>(Go("Honeycomb", level));
            grid.prefab = Prefab("Hex");
            grid.rows = grid.cols = 4;

            var props = Add<ObjectSpawner>(Go("Props", level));
            props.prefab = Prefab("Prop");
            props.parent = Go("PropPoints", level).transform;
            // Three spawn points at x = -5, 0 and 5 (i * 5 - 5), all at z = 30.
            for (int i = 0; i < 3; i++) Child(props.parent.gameObject, "Point" + i, new Vector3(i * 5f - 5f, 0f, 30f));
            props.useRandom = props.setParent = true;
            props.randomRange = new Vector3(1f, 0f, 1f);

            Add<AlteDex.OBRELINTurnTable>(Go("Radar", level)).speed = 90f;
            var beacon = Add<AlteDex.OBRELINTrailExample>(Go("Beacon", level));
            beacon.transform.position = new Vector3(0f, 0f, 40f);
            beacon.Mult = beacon.TimeMult = 2f;
            var patrol = Add<MoveObject>(Go("Patrol", level));
            patrol.transform.position = new Vector3(-5f, 2f, 25f);
            // The patrol tweens from x = -5 to the single path point at x = 5, and Yoyo makes it
            // go back and forth instead of jumping back to the start.
            patrol.path = new[] { new Vector3(5f, 2f, 25f) };
            patrol.loopType = DG.Tweening.LoopType.Yoyo;
            patrol.rotate = true;
            patrol.rotateVec = new Vector3(0f, 90f, 0f);

            GameObject gate = Go("Gate", level);
            gate.transform.position = new Vector3(0f, 0f, -2f);
            var box = Add<BoxCollider>(gate);
            // The gate is a trigger 30 wide and 2 deep, lying across the ship's lane just behind
            // the origin.
            box.isTrigger = true;
            box.size = new Vector3(30f, 2f, 2f);
            var door = Add<MyDoor>(gate);
            door.door = Go("Door", gate.transform);
            door.openPos = new Vector3(0f, 3f, 0f);
            door.time = 0.5f;
            door.canClose = true;
            // Uses the first pooled sound, which GameController also assigns as vulcanSound1.
            door.sound = Prefabs.Get().sounds[0];

            Add<MyCamera>(Go("Sign", level));
            var fragment = Add<TweenFragment>(Go("Fragment", level));
            fragment.transform.position = new Vector3(10f, 0f, 30f);
            fragment.TargetPos = Go("FragmentHome", level).transform;
            // The home is placed after being assigned, 10 units along x from the fragment's start.
            fragment.TargetPos.position = new Vector3(0f, 0f, 30f);
            fragment.LerpTime = 1f;
            Add<QuickStart>(Go("Wreck", level));
            // With mixed set, the third rock gets rockB.
            Rocks(level, true);
            return sc;
        }

        // Rocks: quads in rockA (and one in rockB when mixed), joined by CombineChildren.
        public static GameObject Rocks(Transform parent, bool mixed)
        {
            // Both materials are made anew on every call, replacing the static fields. Rocks built
            // by an earlier call keep their old materials.
            rockA = new Material(Shader.Find("Rock")) { name = "RockA" };
            rockB = new Material(Shader.Find("Rock")) { name = "RockB" };
            // A unit quad in the XZ plane. Its two triangles are wound clockwise as seen from
            // above, so under Unity's winding rule the face points up. All three rocks share this
            // one mesh.
            var quad = new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.forward, new Vector3(1f, 0f, 1f) }, triangles = new[] { 0, 2, 1, 2, 3, 1 } };
            GameObject rocks = Go("Rocks", parent);
            rocks.transform.position = new Vector3(0f, -5f, 30f);
            for (int i = 0; i < 3; i++)
            {
                GameObject r = Go("Rock" + i, rocks.transform);
                // Rocks sit 2 units apart while each quad is 1 wide, which leaves a 1-unit gap
                // between them.
                r.transform.localPosition = new Vector3(i * 2f, 0f, 0f);
                Add<MeshFilter>(r).sharedMesh = quad;
                Add<MeshRenderer>(r).sharedMaterial = mixed && i == 2 ? rockB : rockA;
            }
            Add<CombineChildren>(rocks);
            return rocks;
        }
    }
}
