/*
 * Loads the planet stage through the menu and checks where its scenery is placed and how it moves.
 * It then round-trips assets through the EasySave2 writer and reader. PlanetStage sets a quality
 * level, registers scene "1" to be built by Scenery.Stage, presses the first difficulty button and
 * runs one frame. It returns the level root, which the placement and motion checks search by child
 * name. The rock checks expect the individual rock renderers switched off and the merged meshes,
 * one per material, added as extra children.
 */
using System.IO;
using System.Linq;
using Example;
using MyGame;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SceneryTests
    {
        static Transform PlanetStage(int quality = 2)
        {
            // Starts from the menu so the stage loads the way a player reaches it.
            gCon g = TestGame.Menu();
            QualitySettings.SetQualityLevel(quality);
            Host.Scene("1", () => Scenery.Stage(1, StageController.StageType.Planet));
            Scenes.difficultyButtons[0].onClick.Invoke();
            Host.Frame();
            return g.sc.level.transform;
        }

        /// <summary>
        /// Fails when the vectors differ by 0.05 or more, putting both vectors in the message.
        /// </summary>
        static void Near(Vector3 a, Vector3 b) { Assert.True((a - b).magnitude < 0.05f, a + " != " + b); }

        [Fact]
        public void StageSceneryIsPlacedMovesAndTurns()
        {
            Transform level = PlanetStage();
            float t0 = Time.time;
            Host.Run(0.5f);
            Assert.False(level.Find("Wreck").gameObject.activeSelf);
            Transform forest = level.Find("Forest");
            Assert.Equal(6, forest.childCount);
            // Each tree stands at y −5.5 with a scale on x between 1 and 2.
            Assert.All(forest.Cast<Transform>(), t => { Assert.Equal("Tree(Clone)", t.name); Assert.Equal(-5.5f, t.position.y, 3); Assert.InRange(t.localScale.x, 1f, 2f); });
            Assert.Equal(8, level.Find("Honeycomb").childCount);
            // Child 4 sits one row offset from the grid origin (−6, 0, −6): √3/2 ≈ 0.866 on x and
            // 1.5 on z.
            Near(new Vector3(-6f + 0.866f, 0f, -6f + 1.5f), level.Find("Honeycomb").GetChild(4).position);
            Transform points = level.Find("PropPoints");
            for (int i = 0; i < 3; i++)
            {
                // Children 3 to 5 are copies of children 0 to 2, each moved at most 1 on x and z
                // at the same height.
                Vector3 d = points.GetChild(3 + i).position - points.GetChild(i).position;
                Assert.True(Mathf.Abs(d.x) <= 1f && d.y == 0f && Mathf.Abs(d.z) <= 1f);
            }
            Transform rocks = level.Find("Rocks");
            // The first three rocks keep their objects but stop rendering; the two children after
            // them carry the merged meshes.
            Assert.All(rocks.Cast<Transform>().Take(3), r => Assert.False(r.GetComponent<Renderer>().enabled));
            var combined = rocks.Cast<Transform>().Skip(3).ToArray();
            Assert.Equal(2, combined.Length);
            foreach (Transform c in combined)
            {
                Mesh m = c.GetComponent<MeshFilter>().sharedMesh;
                bool a = c.GetComponent<Renderer>().sharedMaterial == Scenery.rockA;
                Assert.Equal(a ? 8 : 4, m.vertexCount);
                // The last vertex of each merged mesh lands at a fixed point, so the vertex order
                // follows the order of the rocks.
                Near(a ? new Vector3(3f, 0f, 1f) : new Vector3(5f, 0f, 1f), m.vertices[m.vertexCount - 1]);
            }
            Assert.NotEqual(combined[0].GetComponent<Renderer>().sharedMaterial, combined[1].GetComponent<Renderer>().sharedMaterial);

            Host.Run(1f);
            float t = Time.time - t0;
            Transform door = level.Find("Gate").Find("Door");
            // Ground tiles scroll back 3 units a second, wrapped into [0, 30) by Mathf.Repeat.
            Near(new Vector3(0f, 0f, Mathf.Repeat(-3f * t, 30f)), level.Find("GroundTiles").position);
            // The rotation checks compare elapsed time with a rate in degrees per second: 20 for
            // the demo object and 90 for the radar.
            Near(new Vector3(0f, 20f * t, 0f), gCon.inst.sc.demoObject.eulerAngles);
            Near(new Vector3(0f, 90f * t, 0f), level.Find("Radar").eulerAngles);
            // The beacon circles (0, 0, 40) with radius 2 at 2 radians per second of game time.
            Near(new Vector3(Mathf.Sin(Time.time * 2f) * 2f, 0f, 40f + Mathf.Cos(Time.time * 2f) * 2f), level.Find("Beacon").position);
            // The sign copies the camera's rotation.
            Assert.Equal(Camera.main.transform.rotation, level.Find("Sign").localRotation);
            Assert.Equal(new Vector3(0f, 0f, 30f), level.Find("Fragment").position);
            Transform patrol = level.Find("Patrol");
            Host.Run(0.5f);
            // At 2 s the patrol is at x 5; at 3 s it has reached x 0 and faces about 270 degrees.
            Near(new Vector3(5f, 2f, 25f), patrol.position);
            Assert.Equal(new Vector3(0f, 3f, 0f), door.localPosition);
            Host.Run(1f);
            Near(new Vector3(0f, 2f, 25f), patrol.position);
            Assert.InRange(patrol.eulerAngles.y, 268f, 272f);
            // Forward input for 1 s brings the door from its height of 3 back to zero.
            Input.SetAxis("Vertical", 1f);
            Host.Run(1f);
            Assert.Equal(Vector3.zero, door.localPosition);
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void TreesFollowTheQualityLevelAndOneMaterialCombinesOntoTheParent()
        {
            // Quality 0 places no trees, and quality 1 uses the low tree variant.
            Assert.Equal(0, PlanetStage(0).Find("Forest").childCount);
            Transform forest = PlanetStage(1).Find("Forest");
            Host.Run(0.5f);
            Assert.Equal(6, forest.Cast<Transform>().Count(t => t.name == "TreeLow(Clone)"));

            TestGame.Reset();
            // A scene of rocks alone with one material merges all three onto the parent: 12
            // vertices, rockA and an enabled renderer.
            Host.Scene("Rocks", () => Scenery.Rocks(null, false));
            UnityEngine.SceneManagement.SceneManager.LoadScene("Rocks");
            Host.Run(2 / 60f);
            GameObject rocks = GameObject.Find("Rocks");
            Assert.Equal(3, rocks.transform.childCount);
            Assert.Equal(12, rocks.GetComponent<MeshFilter>().sharedMesh.vertexCount);
            Assert.Same(Scenery.rockA, rocks.GetComponent<Renderer>().sharedMaterial);
            Assert.True(rocks.GetComponent<Renderer>().enabled);
        }

        /// <summary>
        /// A converter for AudioSource that stores only the volume as one float. The one-argument
        /// Read returns null, so it can only fill in an existing component.
        /// </summary>
        public sealed class ES2_AudioSource : ES2Type
        {
            public ES2_AudioSource() : base(typeof(AudioSource)) { }
            public override void Write(object data, ES2Writer writer) { writer.writer.Write(((AudioSource)data).volume); }
            public override object Read(ES2Reader reader) { return null; }
            public override void Read(ES2Reader reader, object obj) { ((AudioSource)obj).volume = reader.reader.ReadSingle(); }
        }

        [Fact]
        public void EasySave2ConvertersWriteAndReadBack()
        {
            TestGame.Reset();
            // 3 samples per channel on 2 channels, so SetData takes the 6 floats below.
            AudioClip clip = AudioClip.Create("Shot", 3, 2, 22050, false);
            clip.SetData(new[] { 0.1f, 0.2f, 0.3f, 0.4f, 0.5f, 0.6f }, 0);
            var tex = new Texture2D(2, 2) { filterMode = FilterMode.Point, anisoLevel = 3, wrapMode = TextureWrapMode.Clamp, mipMapBias = 0.5f };
            // 16 raw bytes for a 2×2 texture is 4 bytes per pixel; they are compared byte for byte
            // after reading.
            tex.LoadRawTextureData(Enumerable.Range(0, 16).Select(i => (byte)i).ToArray());
            var go = new GameObject("Saved");
            go.AddComponent<AudioSource>().volume = 0.3f;
            go.AddComponent<BoxCollider>();
            var stream = new MemoryStream();
            // Written in the order clip, texture, object, and read back in the same order.
            using (var w = new ES2Writer(stream)) { w.Write(clip); w.Write(tex); w.Write(go); }
            stream.Position = 0;
            var r = new ES2Reader(stream);

            AudioClip c = r.Read<AudioClip>();
            Assert.Equal(("Shot", 3, 2, 22050), (c.name, c.samples, c.channels, c.frequency));
            float[] data = new float[6];
            c.GetData(data, 0);
            Assert.Equal(new[] { 0.1f, 0.2f, 0.3f, 0.4f, 0.5f, 0.6f }, data);
            Texture2D t = r.Read<Texture2D>();
            Assert.Equal(tex.GetRawTextureData(), t.GetRawTextureData());
            Assert.Equal((2, 2, tex.format, tex.mipmapCount), (t.width, t.height, t.format, t.mipmapCount));
            Assert.Equal((FilterMode.Point, 3, TextureWrapMode.Clamp, 0.5f), (t.filterMode, t.anisoLevel, t.wrapMode, t.mipMapBias));
            GameObject g = r.Read<GameObject>();
            Assert.Equal(0.3f, g.GetComponent<AudioSource>().volume);
            // The object comes back with its AudioSource volume but without the BoxCollider.
            Assert.Null(g.GetComponent<BoxCollider>());
            // The reader must stop exactly at the end of the stream, with nothing left over.
            Assert.Equal(stream.Length, stream.Position);
        }
    }
}
