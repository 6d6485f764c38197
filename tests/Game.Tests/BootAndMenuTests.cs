/*
 * Drives the game through the test host from boot to play, checking scene objects, UI and gCon
 * fields. Each case begins with Start or TestGame.Menu. It then advances simulated time with
 * Host.Run, Host.Frame or TestGame.RunUntil. Input is faked by holding a button or key for one
 * frame and releasing it the next, so every press uses two frames. Start and Menu rely on
 * Scenes.Register having filled Scenes.difficultyButtons. Most cases end by checking that
 * Host.errors is empty.
 */
using System.Linq;
using Example;
using MyGame;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class BootAndMenuTests
    {
        // Boots scene "0" at a quality level with a saved high-score table, up to the shown menu.
        static gCon Start(int quality = 2)
        {
            TestGame.Reset();
            QualitySettings.SetQualityLevel(quality);
            // Index 2 holds 12345, the value the pause panel later shows after the game is started
            // with difficulty button 2.
            ES3.Save("HighScore", new long[] { 1, 2, 12345, 4 });
            Scenes.Register();
            SceneManager.LoadScene("0");
            // Two 60 Hz frames let the loaded scene start, but the menu is still hidden when Start
            // returns.
            Host.Run(2 / 60f);
            return gCon.inst;
        }

        /// <summary>
        /// The menu panel is reached as the parent of the first difficulty button, not looked up by
        /// name.
        /// </summary>
        static GameObject Menu { get { return Scenes.difficultyButtons[0].transform.parent.gameObject; } }

        /// <summary>
        /// Each press sets the input for one frame and clears it for the next, so it advances game
        /// time by two frames.
        /// </summary>
        static void Press(string button) { Input.SetButton(button, true); Host.Frame(); Input.SetButton(button, false); Host.Frame(); }
        static void Press(KeyCode key) { Input.SetKey(key, true); Host.Frame(); Input.SetKey(key, false); Host.Frame(); }

        [Fact]
        public void BootWarmsUpShowsTheLoadScreenThenTheMenuWhichStartsAndQuits()
        {
            Start();
            // The menu starts hidden and may not appear before one second of game time; the check
            // fails unless it shows within three seconds.
            Assert.False(Menu.activeSelf);
            Assert.True(TestGame.RunUntil(() => Menu.activeSelf, 3f));
            Assert.True(Time.time >= 1f);
            Transform loader = Object.FindObjectOfType<Loading>().transform;
            // Loading has exactly two children, and all of them are inactive by the time the menu
            // is visible.
            Assert.Equal(2, loader.childCount);
            Assert.All(loader.Cast<Transform>(), t => Assert.False(t.gameObject.activeSelf));
            Assert.NotNull(Object.FindObjectOfType<QualitySelector>());
            Assert.NotNull(GameObject.Find("MenuBackdrop(Clone)"));
            // The load screen's rt object is still up when the menu appears and must go within two
            // more seconds, but not before two seconds of game time.
            GameObject rt = Object.FindObjectOfType<LoadScreen>().rt.gameObject;
            Assert.True(rt.activeSelf);
            Assert.True(TestGame.RunUntil(() => !rt.activeSelf, 2f));
            Assert.True(Time.time >= 2f);

            // Exit only raises Host.quit and the run goes on, so GameStart can still be called; it
            // loads scene 1 at stage 1 on the next frame.
            Menu.transform.Find("Exit").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.True(Host.quit);
            Menu.GetComponent<MainMenu>().GameStart();
            Host.Frame();
            Assert.Equal("1", Host.activeScene);
            Assert.Equal(1, gCon.inst.stage);
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void QualityLevelPicksMaterialsObjectsEffectsAndRendering()
        {
            for (int q = 0; q <= 3; q++)
            {
                // Start resets the host on each pass, so the four quality levels share no state.
                gCon g = Start(q);
                Assert.True(TestGame.RunUntil(() => Menu.activeSelf, 3f));
                Assert.Equal(q == 0, g.retro);
                Assert.Null(GameObject.Find(q == 0 ? "MenuBackdrop(Clone)" : "RetroBackdrop(Clone)"));
                Transform b = GameObject.Find(q == 0 ? "RetroBackdrop(Clone)" : "MenuBackdrop(Clone)").transform;
                // The source material by level is retro for 0, low for 1 and high for 2 and 3. The
                // planet keeps the shared Boot.runtime material with that source's shader and
                // color copied in.
                Material source = new[] { Boot.retro, Boot.low, Boot.high, Boot.high }[q];
                Material planet = b.Find("Planet").GetComponent<Renderer>().sharedMaterial;
                Assert.Same(Boot.runtime, planet);
                Assert.Same(source.shader, planet.shader);
                Assert.Equal(source.color, planet.color);
                // Only one detail object is active: Detail0 at level 0, Detail1 at 1, and Detail2
                // at both 2 and 3.
                for (int i = 0; i < 3; i++) Assert.Equal(i == System.Math.Min(q, 2), b.Find("Detail" + i).gameObject.activeSelf);
                Transform ring = b.Find("Ring");
                // The ring and its moon share one material. It is Boot.runtime at level 0,
                // ringMats[1] at level 1, and ringMats[2] at 2 and 3.
                Material ringMat = q == 0 ? Boot.runtime : Boot.ringMats[System.Math.Min(q, 2)];
                Assert.All(ring.GetComponent<Renderer>().sharedMaterials, m => Assert.Same(ringMat, m));
                Assert.Same(ringMat, ring.Find("Moon").GetComponent<Renderer>().sharedMaterial);

                Transform sparkle = b.Find("Sparkle");
                ParticleSystem ps = sparkle.GetComponent<ParticleSystem>();
                var bursts = Enumerable.Range(0, ps.emission.burstCount).Select(i => (int)ps.emission.GetBurst(i).count.constant).ToArray();
                var subs = Enumerable.Range(0, ps.subEmitters.subEmittersCount).Select(i => ps.subEmitters.GetSubEmitterSystem(i).name).ToArray();
                // Levels 0 and 1 zero the second and third bursts and use Sub1 and SimpleSub.
                // Levels 2 and 3 keep bursts of 10, 20 and 30 with Sub0 to Sub2. Only whichever of
                // Sub2 and SimpleSub is in use stays active.
                Assert.Equal(q < 2 ? new[] { 10, 0, 0 } : new[] { 10, 20, 30 }, bursts);
                Assert.Equal(q < 2 ? new[] { "Sub1", "SimpleSub" } : new[] { "Sub0", "Sub1", "Sub2" }, subs);
                Assert.Equal(q >= 2, sparkle.Find("Sub2").gameObject.activeSelf);
                Assert.Equal(q < 2, sparkle.Find("SimpleSub").gameObject.activeSelf);

                // Starting an easy game applies the level in play. Level 0 clears to a color, and
                // levels 0 and 1 use VertexLit. Post-processing is on only at level 3. Star
                // emission is (q + 1) * 5, e.g. 15 at level 2.
                Scenes.difficultyButtons[0].onClick.Invoke();
                Host.Run(0.1f);
                Camera cam = g.camGo.GetComponent<Camera>();
                Assert.Equal(q == 0 ? CameraClearFlags.Color : CameraClearFlags.Skybox, cam.clearFlags);
                Assert.Equal(q < 2, cam.renderingPath == RenderingPath.VertexLit);
                Assert.Equal(q > 2, g.processLayer.enabled && g.processVolume.enabled);
                Assert.Equal(q != 0, g.spaceObject[0].activeSelf);
                Assert.Equal((q + 1) * 5f, g.starParticleGo.GetComponent<ParticleSystem>().emission.rateOverTime.constant);
                Assert.Empty(Host.errors);
            }
        }

        [Fact]
        public void NewGameSetsUpEachDifficultyAndTheStageStartsWithTheShipFlyingIn()
        {
            // Both arrays are indexed by difficulty: the starting item count, and the rank
            // expected about ten seconds into the stage.
            uint[] items = { 1000, 800, 400, 200 };
            float[] rankAfter10s = { 1f, 1.01f, 1.02f, 1.1f };
            for (int d = 0; d < 4; d++)
            {
                gCon g = Start();
                Assert.True(TestGame.RunUntil(() => Menu.activeSelf, 3f));
                Scenes.difficultyButtons[d].onClick.Invoke();
                // Before any frame runs, the stage banner is already up with STAGE and 1 / 10; the
                // switch to scene 1 happens on the next frame.
                Assert.True(g.inGameUI[0].activeSelf && g.fadePanel.activeSelf && g.bonusUI.gameObject.activeSelf);
                Assert.False(g.highScoreTextParent.activeSelf);
                Assert.Equal("STAGE", g.bonusUI.text);
                Assert.Equal("1 / 10", g.bonusUI_scoreText.text);
                Host.Frame();
                Assert.Equal("1", Host.activeScene);
                Assert.Null(Object.FindObjectOfType<MainMenu>());
                Assert.Equal(items[d], g.item);
                EnemySpawner waves = Object.FindObjectOfType<EnemySpawner>();
                // The spawner is given no further objects and deactivated before time is advanced.
                waves.nextObject = new GameObject[0];
                waves.gameObject.SetActive(false);
                StageController sc = Object.FindObjectOfType<StageController>();
                Assert.Same(sc, g.sc);
                Assert.Equal(1, g.stage);
                // The stage controller's z limits are copied into gCon, and in the stage gravity
                // is Vector3.back.
                Assert.Equal(new[] { sc.zMax, sc.zMin }, new[] { g.zMax, g.zMin });
                Assert.Equal(Vector3.back, Physics.gravity);
                Assert.Equal(sc.bgm, g.nowBGM);
                Assert.True(g.starParticleGo.activeSelf && g.spaceObject[sc.spaceNum].activeSelf && g.weaponSelector.gameObject.activeSelf);
                Assert.False(g.playerGo.activeSelf);
                Assert.True(g.clearPlayer.gameObject.activeSelf);
                // After 1.1 s the fade panel and clearPlayer are hidden and the stage track plays.
                // The player is active at z close to -2, checked to one decimal.
                Host.Run(1.1f);
                Assert.True(g.bgm[sc.bgm].isPlaying);
                Assert.False(g.fadePanel.activeSelf || g.clearPlayer.gameObject.activeSelf);
                Assert.True(g.playerGo.activeSelf);
                Assert.Equal(-2f, g.playerTr.position.z, 1);
                // The extra 9.1 s puts the stage about ten seconds in. Rank is compared to three
                // decimals, e.g. 1.02 for difficulty 2.
                Host.Run(9.1f);
                Assert.Equal(rankAfter10s[d], g.rank, 3);
                Assert.Empty(Host.errors);
            }
        }

        [Fact]
        public void PlanetAndFortressIntrosAndAStageWithoutTheControllerGoesToTheMenu()
        {
            gCon g = TestGame.Menu();
            // Host.Scene replaces how scene 1 is built, here as stage 1 of type Planet, before the
            // easy button loads it.
            Host.Scene("1", () => Scenery.Stage(1, StageController.StageType.Planet));
            Scenes.difficultyButtons[0].onClick.Invoke();
            Host.Run(2f);
            Transform demo = g.sc.demoObject;
            Assert.True(g.playerGo.activeSelf);
            // Two seconds in, the player is active and the demo object sits between z -50 and
            // -0.5.
            Assert.InRange(demo.position.z, -50f, -0.5f);

            g = TestGame.Menu();
            Host.Scene("1", () => Scenery.Stage(1, StageController.StageType.Fortress));
            Scenes.difficultyButtons[0].onClick.Invoke();
            // Fortress timeline in game seconds from the click. At 0.5 the demo is active at z
            // 1000 with zero scale and the level hidden. By 3.5 it has scaled into 0.5 to 4.5 and
            // laser1 shots are out. By 6.1 the player is hidden. By 7.1 the demo is off, the level
            // is on and the shots are back in the pool. By 8.2 the player returns.
            Host.Run(0.5f);
            demo = g.sc.demoObject;
            Assert.True(demo.gameObject.activeSelf && g.playerGo.activeSelf);
            Assert.False(g.sc.level.activeSelf);
            Assert.Equal(Vector3.zero, demo.localScale);
            Assert.Equal(1000f, demo.position.z);
            Host.Run(3f);
            Assert.InRange(demo.localScale.x, 0.5f, 4.5f);
            Assert.NotEmpty(g.bulletPool.GetPrefabPool(g.laser1).spawned);
            Host.Run(2.6f);
            Assert.False(g.playerGo.activeSelf);
            Host.Run(1f);
            Assert.False(demo.gameObject.activeSelf);
            Assert.True(g.sc.level.activeSelf);
            Assert.Empty(g.bulletPool.GetPrefabPool(g.laser1).spawned);
            Host.Run(1.1f);
            Assert.True(g.playerGo.activeSelf);

            // Loading scene 1 straight after a reset, without booting scene 0, ends within two
            // frames in scene 0 with a gCon at stage 0.
            TestGame.Reset();
            Scenes.Register();
            SceneManager.LoadScene("1");
            Host.Run(2 / 60f);
            Assert.Equal("0", Host.activeScene);
            Assert.NotNull(gCon.inst);
            Assert.Equal(0, gCon.inst.stage);
        }

        [Fact]
        public void PauseButtonFreezesTheStageWithThePanelAndResumes()
        {
            gCon g = Start();
            Assert.True(TestGame.RunUntil(() => Menu.activeSelf, 3f));
            // Button 2 is the one the pause panel names HARD.
            Scenes.difficultyButtons[2].onClick.Invoke();
            Host.Run(1.5f);
            AudioSource bgm = g.bgm[g.nowBGM];
            Assert.True(bgm.isPlaying);
            Press("Pause");
            float t = Time.time;
            // While paused, timeScale is 0, so half a second of host time leaves Time.time
            // unchanged.
            Host.Run(0.5f);
            Assert.Equal(t, Time.time);
            Assert.Equal(0f, Time.timeScale);
            Assert.True(g.pauseUI.activeSelf && g.pauseUI.GetComponent<Animator>().GetBool("Open"));
            Assert.False(bgm.isPlaying);
            Assert.Equal("HARD", g.pauseDif.text);
            // N0 formats with the current culture's group separator, e.g. 12,345 under en-US.
            Assert.Equal(12345.ToString("N0"), g.pauseHighscoreText.text);
            // Pausing shows the cursor and enables the raycaster; resuming hides the cursor again,
            // locks it and disables the raycaster.
            Assert.True(Cursor.visible && g.graphicRaycaster.enabled);
            Press("Pause");
            Assert.Equal(1f, Time.timeScale);
            Assert.True(Time.time > t);
            Assert.False(g.pauseUI.activeSelf);
            Assert.True(bgm.isPlaying);
            Assert.False(Cursor.visible || g.graphicRaycaster.enabled);
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            // An index one past the end of bgm checks that pausing and resuming still work when
            // there is no track to stop or restart.
            g.nowBGM = g.bgm.Length; // no track
            Press("Pause");
            Assert.True(Cursor.visible && g.pauseUI.activeSelf);
            Press("Pause");
            Assert.Equal(1f, Time.timeScale);
            g.GameExit();
            Assert.True(Host.quit);
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void DebugKeysOnTheMenuAndTheButtonSelection()
        {
            gCon g = TestGame.Menu();
            // On the menu, Pause does nothing: no panel opens and time keeps its normal scale.
            Press("Pause");
            Assert.False(g.pauseUI.activeSelf);
            Assert.Equal(1f, Time.timeScale);
            // The first Alpha3 press right after reaching the menu leaves firstStage at 1. After
            // one more second the same key sets 3, and Alpha0 then sets 10.
            Press(KeyCode.Alpha3);
            Assert.Equal(1, g.firstStage);
            Host.Run(1f);
            Press(KeyCode.Alpha3);
            Assert.Equal(3, g.firstStage);
            Press(KeyCode.Alpha0);
            Assert.Equal(10, g.firstStage);
            // P toggles the post-processing layer and volume together.
            Press(KeyCode.P);
            Assert.True(g.processLayer.enabled && g.processVolume.enabled);
            Press(KeyCode.P);
            Assert.False(g.processLayer.enabled || g.processVolume.enabled);

            GameObject easy = Scenes.difficultyButtons[0].gameObject;
            // Fire2 selects the easy button. Once the selection is cleared, Escape presses bring
            // it back without quitting.
            Press("Fire2");
            Assert.Same(easy, EventSystem.current.currentSelectedGameObject);
            EventSystem.current.SetSelectedGameObject(null);
            for (int i = 0; i < 6; i++) Press(KeyCode.Escape);
            Assert.Same(easy, EventSystem.current.currentSelectedGameObject);
            // After 0.3 s, six more Escape presses leave the game running, and the seventh quits.
            Host.Run(0.3f);
            for (int i = 0; i < 6; i++) Press(KeyCode.Escape);
            Assert.False(Host.quit);
            Press(KeyCode.Escape);
            Assert.True(Host.quit);
            // The Alpha0 choice carries into play: starting easy begins at stage 10.
            Scenes.difficultyButtons[0].onClick.Invoke();
            Host.Frame();
            Assert.Equal(10, g.stage);
        }
    }
}
