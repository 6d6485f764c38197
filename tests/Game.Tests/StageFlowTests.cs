/*
 * Drives a started game through its stage flow and checks each step with assertions. Each test
 * gets a game from TestGame (Quiet, with the stage's own waves switched off, or Stage, with them
 * left on). It then adds spawners, triggers, hits or clears, advances simulated time with
 * Host.Run, Host.Frame or TestGame.RunUntil, and reads gCon's state, the active scene, the save
 * and Host.errors. Inactive and Spawner build components on a switched-off object, so every field
 * is set before the component is enabled. The tests share one world that each TestGame call
 * resets, so they depend on running one at a time.
 */
using System.Linq;
using Example;
using MyGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static MyGame.EnemySpawner;

namespace Game.Tests
{
    // Waves and boss, stage clear to the next stage, and game over.
    public class StageFlowTests
    {
        // The menu, then a new game on the example's stage scene with its waves taken out, running 1.5 s.
        static gCon Quiet(int dif = 0, int stage = 1) { return TestGame.Quiet(dif, stage); }

        /// <summary>
        /// Unity does not run Awake or OnEnable on a component added to an inactive object, so
        /// callers can fill its fields and then activate it.
        /// </summary>
        static T Inactive<T>() where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            return go.AddComponent<T>();
        }

        static EnemySpawner Spawner(GameObject prefab, SpawnerType type, float startWait, GameObject next, int bgm, PathType path = PathType.None)
        {
            var s = Inactive<EnemySpawner>();
            // One wave of three enemies placed between the two corner points, so each enemy gets
            // its own x. With count 2, a Count spawner makes 2 × 3 = 6 enemies, which the rank
            // test asserts.
            s.wave = new[] { new Wave { prefab = prefab, count = 3, spawnPos1 = new Vector3(-6f, 0f, 25f), spawnPos2 = new Vector3(6f, 0f, 35f), wait = 0f, pathType = path, pathCount = 2, nextWaveWait = 1f } };
            s.spawnerType = type;
            s.count = 2;
            s.startWait = startWait;
            s.nextObject = new[] { next };
            s.changeBGM = true;
            s.bgm = bgm;
            // Activation comes last, so the spawner starts with the wave, wait, next object and
            // BGM already set.
            s.gameObject.SetActive(true);
            return s;
        }

        // Fatal hits: one at zero health every 2.1 s (past the invincibility) until the game is over.
        static void HitUntilGameOver(gCon g)
        {
            // The loop stops after 40 tries, which is at most about 84 s of simulated time, so a
            // game that never ends fails the assert instead of hanging.
            for (int i = 0; i < 40 && !g.gameover; i++)
            {
                // 1000 is far above the full health of 100 that the weapon tests assert.
                g.playerHealth.Damage(1000f);
                // There is no wait after the fatal hit, so callers see the state at the moment the
                // game ends.
                if (!g.gameover) Host.Run(2.1f);
            }
            Assert.True(g.gameover);
        }

        [Fact]
        public void StageWavesLeadToTheBossWhoseDefeatClearsTheStage()
        {
            // Difficulty 0 with the stage's own waves left on and running 1 s.
            gCon g = TestGame.Stage(0, 1f);
            GameObject waves = GameObject.Find("Waves");
            Assert.NotEmpty(g.enemies);
            // The waves must hand on to the boss within 30 s of simulated time, and the Waves
            // object must be off by then.
            Assert.True(TestGame.RunUntil(() => g.sc.bossSpawned.Count > 0, 30f));
            Assert.False(waves.activeSelf);
            // Only the first five characters are compared, so any suffix on the instance name is
            // ignored.
            Assert.Equal("BossA", g.sc.bossSpawned[0].name.Substring(0, 5));
            // One more frame is needed before the boss's BGM index 3 shows in nowBGM.
            Host.Frame();
            Assert.Equal(3, g.nowBGM);
            Assert.True(g.bgm[3].gameObject.activeSelf);
            // Three seconds into the boss fight, the power-up menu must still be shut.
            Host.Run(3f);
            Assert.False(g.powerupMenu.gameObject.activeSelf);
            // 1e9 damage kills the boss whatever its health.
            g.sc.bossSpawned[0].GetComponent<EnemyHealth>().Damage(1e9f);
            Assert.True(TestGame.RunUntil(() => g.clearPlayer.gameObject.activeSelf, 20f));
            Assert.False(g.playerGo.activeSelf);
            Assert.Empty(g.sc.bossSpawned);
            // The menu follows the clear ship within 2 s.
            Assert.True(TestGame.RunUntil(() => g.powerupMenu.gameObject.activeSelf, 2f));
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void SpawnerStartWaitScalesWithRankAndEndsByCountOrDurationHandingOn()
        {
            gCon g = Quiet();
            Prefabs p = Prefabs.Get();
            GameObject next = new GameObject("Next"), next2 = new GameObject("Next2");
            next.SetActive(false);
            next2.SetActive(false);
            // 100000 health keeps every enemy alive, so g.enemies counts each spawn.
            GameObject zako = p.Enemy<ZakoA>("Tough", 100000, 10, 0, 0.6f, p.explosion, z => z.gun = z.transform.Find("Gun"));
            // Fewer enemies alive than floor(rank): the 1.1 s start wait runs eleven times faster.
            EnemySpawner s = Spawner(zako, SpawnerType.Count, 1.1f, next, 4);
            // The start wait is 1.1 s / 11 = 0.1 s. No enemy exists at 0.05 s, and enemies exist
            // by 0.15 s.
            Host.Run(0.05f);
            Assert.Empty(g.enemies);
            Host.Run(0.1f);
            Assert.NotEmpty(g.enemies);
            Assert.Equal(4, g.nowBGM);
            // Count: two waves of three, each enemy at its own point, then off and the next object on.
            Assert.True(TestGame.RunUntil(() => !s.gameObject.activeSelf, 8f));
            Assert.Equal(6, g.enemies.Count);
            Assert.Equal(6, g.enemies.Select(e => e.position.x).Distinct().Count());
            Assert.True(next.activeSelf);

            // Rank 2 with enough enemies alive: a 1 s start wait takes 0.5 s. A path wave hands every enemy
            // its path; Duration ends after its time though waves remain; bgm -1 is the stage's own.
            g.rank = 2f;
            // Health 10; the Teal colour is passed through the prefab factory.
            GameObject ngf = p.Enemy<NGF>("NGF", 10, 10, 0, 0.5f, p.explosion, n => n.ec = enemyColor.Teal);
            EnemySpawner d = Spawner(ngf, SpawnerType.Duration, 1f, next2, -1, PathType.Path_ForwardToBack);
            d.duration = 1f;
            // A 1 s wait at rank 2 takes 0.5 s, so at 0.45 s only the six earlier enemies exist.
            Host.Run(0.45f);
            Assert.Equal(6, g.enemies.Count);
            Host.Run(0.15f);
            NGF[] paths = Object.FindObjectsOfType<NGF>().Where(n => n.gameObject.activeInHierarchy).ToArray();
            Assert.Equal(3, paths.Length);
            // Speed below −10 on z means each enemy is moving back toward the ship, as the
            // forward-to-back path requires.
            Assert.All(paths, n => Assert.True(n.GetComponent<Rigidbody>().velocity.z < -10f));
            Assert.Equal(g.sc.bgm, g.nowBGM);
            // Duration starts when the start wait ends (0.5 s) and lasts 1 s. At 0.6 + 0.8 = 1.4 s
            // the spawner is still on, and by 1.6 s it is off.
            Host.Run(0.8f);
            Assert.True(d.gameObject.activeSelf);
            Host.Run(0.2f);
            Assert.False(d.gameObject.activeSelf);
            Assert.True(next2.activeSelf);
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void BossBattleWaitsForTheSpawnerAndEveryBoss()
        {
            gCon g = Quiet();
            // A Duration spawner with no start wait, a fresh next object and BGM 3.
            EnemySpawner s = Spawner(Prefabs.Get().zakoA[1], SpawnerType.Duration, 0f, new GameObject("N"), 3);
            s.boss = true;
            s.duration = 2f;
            // The 5 s gap between waves is longer than the 2 s duration, so only one wave of three
            // appears.
            s.wave[0].nextWaveWait = 5f;
            // An ordinary enemy is spawned first, and the count of 3 shows that it is not listed
            // among the bosses.
            g.enemyPool.Spawn(Prefabs.Get().zakoA[0], new Vector3(0f, 0f, 30f), Quaternion.identity);
            // Switching off and on again restarts the spawner, so it reads boss and duration,
            // which were set after Spawner had enabled it.
            s.gameObject.SetActive(false);
            s.gameObject.SetActive(true);
            Host.Run(0.5f);
            Assert.Equal(3, g.sc.bossSpawned.Count);
            // The bosses are despawned out of order (index 1, then 0), and exactly one must remain
            // listed.
            g.sc.bossSpawned[1].GetComponent<EnemyHealth>().DoDespawn();
            g.sc.bossSpawned[0].GetComponent<EnemyHealth>().DoDespawn();
            Host.Run(0.2f);
            Assert.Single(g.sc.bossSpawned);
            g.sc.bossSpawned[0].GetComponent<EnemyHealth>().DoDespawn();
            // At 1.7 s every boss is gone, but the spawner stays on until its 2 s are up. The
            // clear ship appears only after both conditions hold.
            Host.Run(1f);
            Assert.Empty(g.sc.bossSpawned);
            Assert.True(s.gameObject.activeSelf);
            Host.Run(1f);
            Assert.False(s.gameObject.activeSelf);
            Assert.False(g.clearPlayer.gameObject.activeSelf);
            Assert.True(TestGame.RunUntil(() => g.clearPlayer.gameObject.activeSelf, 1f));
        }

        [Fact]
        public void TriggersTimersAndWaitsSwitchTheirObjects()
        {
            gCon g = Quiet();
            // Rank 1.5 scales both the WaitObject's wait and the trigger's enemy count.
            g.rank = 1.5f;
            GameObject a = new GameObject("A"), b = new GameObject("B"), c = new GameObject("C");
            b.SetActive(false);
            c.SetActive(false);
            // WaitObject hides at once and shows after its rank-scaled wait; finishNoEnemy shows at once with no enemies.
            var w = Inactive<WaitObject>();
            w.rank = true;
            w.disableObject = new[] { a };
            w.nextObject = new[] { b };
            w.gameObject.SetActive(true);
            // The disable list is hidden in the same call that enables the WaitObject.
            Assert.False(a.activeSelf);
            // At rank 1.5 the wait ends between 0.6 s and 0.75 s.
            Host.Run(0.6f);
            Assert.False(b.activeSelf);
            Host.Run(0.15f);
            Assert.True(b.activeSelf);
            var w2 = Inactive<WaitObject>();
            w2.finishNoEnemy = true;
            w2.disableObject = new GameObject[0];
            w2.nextObject = new[] { c };
            w2.gameObject.SetActive(true);
            Host.Run(0.1f);
            Assert.True(c.activeSelf);

            // SpawnerTrigger: the ship entering spawns count x rank enemies once, then it turns off.
            var st = Inactive<SpawnerTrigger>();
            // A trigger collider placed on the ship's position, so the ship is inside it as soon
            // as it is enabled.
            st.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            st.transform.position = g.playerTr.position;
            st.prefab = Prefabs.Get().zakoA[0];
            st.count = 2;
            st.wait = 0f;
            st.point1 = new GameObject("P1").transform;
            st.point2 = new GameObject("P2").transform;
            st.point1.position = new Vector3(-5f, 0f, 30f);
            st.point2.position = new Vector3(5f, 0f, 30f);
            // SetActiveTrigger sets its targets and turns off; DisableObjects hides its list when enabled.
            var sa = st.gameObject.AddComponent<SetActiveTrigger>();
            sa.target = new[] { c };
            sa.value = true;
            var dis = st.gameObject.AddComponent<DisableObjects>();
            dis.disable = new[] { b };
            // Enabling runs all three components on the object. DisableObjects hides b at once.
            st.gameObject.SetActive(true);
            Assert.False(b.activeSelf);
            Host.Run(0.2f);
            // The spawn count is 2 × rank 1.5 = 3 enemies.
            Assert.Equal(3, g.enemies.Count);
            Assert.True(c.activeSelf);
            Assert.False(st.gameObject.activeSelf);
            // Enabling the trigger again while the ship is still inside spawns nothing more, so
            // the count stays 3.
            st.gameObject.SetActive(true);
            Host.Run(0.2f);
            Assert.Equal(3, g.enemies.Count);

            // DeactiveTimer: off after its time; enabling again starts over.
            var t = Inactive<DeactiveTimer>();
            t.timer = 0.5f;
            t.gameObject.SetActive(true);
            Host.Run(0.3f);
            // Off at 0.3 s and then on again. If the timer had not restarted, 0.3 + 0.35 = 0.65 s
            // would be past 0.5 s, yet the object is still on. It goes off by 0.85 s.
            t.gameObject.SetActive(false);
            t.gameObject.SetActive(true);
            Host.Run(0.35f);
            Assert.True(t.gameObject.activeSelf);
            Host.Run(0.2f);
            Assert.False(t.gameObject.activeSelf);
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void StageClearHealsThenThePowerUpMenuBuysAndGoesToTheNextStage()
        {
            // Difficulty 2. An enemy on the field and damage taken before the clear show that the
            // clear despawns enemies and heals.
            gCon g = Quiet(2);
            Transform e = g.enemyPool.Spawn(Prefabs.Get().zakoA[0], new Vector3(0f, 0f, 30f), Quaternion.identity);
            g.playerHealth.Damage(120f);
            float h = g.playerHealth.health;
            // StageClear is given 0.5 s. After 0.6 s the enemy has been despawned and the clear
            // ship replaces the player.
            g.sc.StageClear(0.5f);
            Host.Run(0.6f);
            Assert.False(e.gameObject.activeSelf);
            Assert.Empty(g.enemies);
            Assert.True(g.clearPlayer.gameObject.activeSelf);
            Assert.False(g.playerGo.activeSelf);
            Assert.True(TestGame.RunUntil(() => g.powerupMenu.gameObject.activeSelf, 2f));
            // The heal adds 30 and is capped at the full 100.
            Assert.Equal(Mathf.Min(h + 30f, 100f), g.playerHealth.health, 3);
            Assert.False(g.clearPlayer.gameObject.activeSelf);
            // Fire2 in the menu moves the selection to the next-stage button.
            Input.SetButton("Fire2", true);
            Host.Frame();
            Input.SetButton("Fire2", false);
            Assert.Same(g.powerupMenu.nextStageButton.gameObject, UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject);
            uint items = g.item, price = g.powerupMenu.buttonPrice[0];
            // Each price label is a star followed by the price with digit grouping, for example
            // ★1,000.
            Assert.Equal("★" + price.ToString("N0"), g.powerupMenu.buttonText[0].text);
            g.powerupMenu.button[0].onClick.Invoke();
            Assert.Equal(items - price, g.item);
            g.powerupMenu.nextStageButton.onClick.Invoke();
            Assert.False(g.powerupMenu.gameObject.activeSelf);
            // Next stage loads scene "2", and 1.5 s later the ship is out. The bonus label shows
            // stage over ten stages.
            Assert.True(TestGame.RunUntil(() => Host.activeScene == "2", 3f));
            Host.Run(1.5f);
            Assert.Equal(2, g.stage);
            Assert.Equal("2 / 10", g.bonusUI_scoreText.text);
            Assert.True(g.playerGo.activeSelf);
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void LunaticClearWaitsForItemsHealsNothingAndPricesFollowTheWeapons()
        {
            gCon g = Quiet(3);
            g.playerHealth.Damage(50f);
            float h = g.playerHealth.health;
            Transform e = g.enemyPool.Spawn(Prefabs.Get().zakoA[0], new Vector3(0f, 0f, 30f), Quaternion.identity);
            // An item is left on the field, and the Lunatic clear waits for it, up to 15 s.
            g.SpawnItem(5, new Vector3(0f, 0f, 20f));
            g.sc.StageClear(0f);
            Host.Run(0.5f);
            // Unlike the difficulty-2 clear, the enemy is still active 0.5 s after StageClear.
            Assert.True(e.gameObject.activeSelf);
            Assert.True(TestGame.RunUntil(() => g.powerupMenu.gameObject.activeSelf, 15f));
            Assert.Equal(h, g.playerHealth.health);
            PowerUpMenu m = g.powerupMenu;
            for (int i = 0; i < 3; i++)
            {
                int id = m.itemId[i];
                // The expected price is 50 for a weapon id below 8 that is not yet usable, and 100
                // for everything else.
                uint price = id < 8 && !g.weaponSelector.canUse[id] ? 50u : 100u;
                Assert.Equal("★" + price.ToString("N0"), m.buttonText[i].text);
            }
            // Ten items are below either price, so the purchase is refused and the count is
            // unchanged.
            g.item = 10;
            m.button[0].onClick.Invoke();
            Assert.Equal(10u, g.item);
            g.item = 1000;
            // After GoNextStage, buttons buy nothing even with 1000 items.
            m.GoNextStage();
            m.button[0].onClick.Invoke();
            Assert.Equal(1000u, g.item);
            Assert.True(TestGame.RunUntil(() => Host.activeScene == "2", 3f));
        }

        [Fact]
        public void FinalStageClearSavesShowsGameClearAndReturnsToTheMenu()
        {
            // Stage 10 on difficulty 0 is marked as the final stage.
            gCon g = Quiet(0, 10);
            Assert.True(g.sc.finalStage);
            g.score = 12345;
            g.sc.StageClear(0f);
            Host.Run(0.2f);
            Assert.Equal("Game Clear", g.bonusUI.text);
            Assert.Equal("High Score!!", g.bonusUI_scoreText.text);
            Assert.Equal(5, g.nowBGM);
            // The score is saved into the difficulty-0 entry of the "HighScore" array right away.
            Assert.Equal(12345L, ES3.Load<long[]>("HighScore", null)[0]);
            // Twelve seconds later the game is still in scene "10" with no power-up menu. The menu
            // scene then brings a new gCon instance that shows the saved score.
            Host.Run(12f);
            Assert.Equal("10", Host.activeScene);
            Assert.False(g.powerupMenu.gameObject.activeSelf);
            Assert.True(TestGame.RunUntil(() => gCon.inst != g && Host.activeScene == "0", 3f));
            Assert.Equal("12,345", gCon.inst.highScoreText[0].text);
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void ClearScreenShowsTheScoreAndReturnsToTheMenuAfter15SecondsOrOnPause()
        {
            gCon g = Quiet();
            g.score = 1234567;
            // A "Clear" scene is registered with the clear-screen builder, and the score set on g
            // above is what it must show.
            Host.Scene("Clear", StageFlow.ClearScreen);
            SceneManager.LoadScene("Clear");
            Host.Frame();
            var c = Object.FindObjectOfType<ClearScene>();
            Assert.Equal("1,234,567", c.ScoreText.text);
            Assert.Single(c.backGround, b => b.activeSelf);
            // Still on the clear screen at 15 s, and back in scene "0" by 15.3 s.
            Host.Run(15f);
            Assert.Equal("Clear", Host.activeScene);
            Host.Run(0.3f);
            Assert.Equal("0", Host.activeScene);
            SceneManager.LoadScene("Clear");
            Host.Run(1f);
            // Pause during the clear screen returns to the menu well before the 15 s.
            Input.SetButton("Pause", true);
            Host.Run(0.1f);
            Assert.Equal("0", Host.activeScene);
        }

        [Fact]
        public void FatalHitSavesTheRecordAndPauseGoesBackToTheMenu()
        {
            gCon g = Quiet(1);
            g.score = 5000;
            HitUntilGameOver(g);
            // An enemy spawned after the game is over must be gone once the menu has loaded.
            g.enemyPool.Spawn(Prefabs.Get().zakoA[0], new Vector3(0f, 0f, 30f), Quaternion.identity);
            Assert.False(g.playerGo.activeSelf);
            // The fatal hit slows time to 0.3. At 1.5 s the game-over UI is still hidden, and by
            // 1.8 s time is back to normal speed with the new-record text shown.
            Assert.Equal(0.3f, Time.timeScale);
            Host.Run(1.5f);
            Assert.False(g.gameoverUI.activeSelf);
            Host.Run(0.3f);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(g.newRecordText.activeSelf);
            Assert.False(g.gameoverText.activeSelf);
            Input.SetButton("Pause", true);
            Assert.True(TestGame.RunUntil(() => Host.activeScene == "0", 0.2f));
            // Unity's bool conversion is false for a destroyed object, so the old gCon has been
            // destroyed by the menu load.
            Assert.False(g);
            Assert.Empty(g.enemies);
            Input.SetButton("Pause", false);
            Host.Run(0.5f);
            // The record was saved under difficulty 1 and appears in the new menu's second
            // high-score text.
            Assert.Equal("5,000", gCon.inst.highScoreText[1].text);
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void GameOverWithoutRecordWaitsNineSecondsAndStopsTheStageClear()
        {
            gCon g = Quiet(1);
            // A stored best of 100 for difficulty 1 means this game over sets no record.
            g.highScore[1] = 100;
            HitUntilGameOver(g);
            // StageClear called after game over has no effect: the clear ship never appears.
            g.sc.StageClear(0f);
            Host.Run(2f);
            Assert.True(g.gameoverText.activeSelf);
            Assert.False(g.newRecordText.activeSelf);
            Assert.False(g.clearPlayer.gameObject.activeSelf);
            // At 10 s the game is still in stage scene "1", and by 11 s it is back in "0". Nothing
            // is saved.
            Host.Run(8f);
            Assert.Equal("1", Host.activeScene);
            Host.Run(1f);
            Assert.Equal("0", Host.activeScene);
            Assert.Null(ES3.Load<long[]>("HighScore", null));
        }
    }
}
