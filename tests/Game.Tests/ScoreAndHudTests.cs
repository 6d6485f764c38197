// Score and combo, rank, high scores, HUD and music, sounds.
using System;
using System.Collections;
using System.Linq;
using Chronos;
using Example;
using MyGame;
using ParticleBulletSystem;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ScoreAndHudTests
    {
        /// <summary>
        /// Live particle count of one system; these tests use 7 for loose items and 26 for homing
        /// ones.
        /// </summary>
        static int Count(int system) { return ParticleManager.manager.particle[system].particleCount; }

        /// <summary>
        /// Text of the most recently spawned score popup for one multiplier.
        /// </summary>
        static string Popup(gCon g, int rate)
        {
            return g.uiPool.GetPrefabPool(g.scorePopup[rate].gameObject).spawned.Last().GetComponent<TextMeshPro>().text;
        }

        /// <summary>
        /// Number of live pooled sounds for a prefab, or 0 when that sound has never been pooled.
        /// </summary>
        static int Spawned(gCon g, GameObject prefab)
        {
            var pool = g.soundPool.GetPrefabPool(prefab);
            return pool == null ? 0 : pool.spawned.Count;
        }

        // Enemies shot down far and then close, one right after the other.
        [Fact]
        public void KillsScoreByBestTierWithPopupSoundAndItems()
        {
            gCon g = TestGame.Stage(0, 0.5f);
            Vector3 player = g.playerTr.localPosition;
            Transform far = g.enemyPool.Spawn(Prefabs.Get().zakoA[0], player + new Vector3(0f, 0f, 20f), Quaternion.identity);
            Transform near = g.enemyPool.Spawn(Prefabs.Get().zakoA[0], player + new Vector3(2f, 0f, 0f), Quaternion.identity);
            int loose = Count(7), homing = Count(26);
            long score = g.score;
            // The enemy 20 ahead scores its 100 at multiplier 1, plays the matching sound and
            // drops 3 loose items.
            g.SendDamage(far.gameObject, 1000f);
            Assert.Equal(score + 100, g.score);
            Assert.Equal("100", Popup(g, 1));
            Assert.Equal(1, Spawned(g, g.megaSound[1]));
            Assert.Equal(loose + 3, Count(7));
            // The enemy 2 to the side is in the closest tier, 16: 100 × 16 = 1600, shown with a
            // thousands separator. Its 3 items drop as homing ones.
            g.SendDamage(near.gameObject, 1000f);
            Assert.Equal(score + 100 + 1600, g.score);
            Assert.Equal("1,600", Popup(g, 16));
            Assert.Equal(1, Spawned(g, g.megaSound[16]));
            Assert.Equal(homing + 3, Count(26));
            Host.Frame();
            // The score label updates on the next frame, grouped with "#,0".
            Assert.Equal((score + 1700).ToString("#,0"), g.scoreUI.text);
            // The popups leave their pool after about a second.
            Host.Run(1.1f);
            Assert.Empty(g.uiPool.GetPrefabPool(g.scorePopup[1].gameObject).spawned);
            Assert.Empty(g.uiPool.GetPrefabPool(g.scorePopup[16].gameObject).spawned);
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void ComboDoublesWithinAWindowThatShrinksWithRank()
        {
            gCon g = TestGame.Stage(0, 0.5f);
            Vector3 far = g.playerTr.localPosition + new Vector3(0f, 0f, 30f);
            // Each call kills at 30 ahead, the lowest distance tier, so the score gain divided by
            // 10 is the combo multiplier.
            long Kill() { long s = g.score; g.MegaRate(far, 10, 0f, 0); return (g.score - s) / 10; }
            // The multiplier is the largest power of two not above the kill count, capped at 16.
            // Kills 1, 2–3, 4–7, 8–15 and 16 onward give 1, 2, 4, 8 and 16.
            Assert.Equal(new long[] { 1, 2, 2, 4, 4, 4, 4, 8, 8, 8, 8, 8, 8, 8, 8, 16, 16 }, Enumerable.Range(0, 17).Select(i => Kill()));
            // A 0.4 s gap keeps the combo, a 0.6 s gap resets it to 1, and a 0.3 s gap keeps it
            // again at the second kill.
            Host.Run(0.4f);
            Assert.Equal(16, Kill());
            Host.Run(0.6f);
            Assert.Equal(1, Kill());
            Host.Run(0.3f);
            Assert.Equal(2, Kill());
            // At rank 2 the same 0.3 s gap breaks the chain, so the window shortens as rank rises.
            g.rank = 2f;
            Host.Run(0.3f);
            Assert.Equal(1, Kill());
        }

        [Fact]
        public void DistanceTiersAndTheBetterOfTierAndCombo()
        {
            gCon g = TestGame.Stage(0, 0.5f);
            Vector3 p = g.playerTr.localPosition;
            g.rank = 100f; // a window shorter than a frame: no combo
            // Each case is (distance to the side, third MegaRate argument, expected multiplier).
            // Distances of 2, 5, 8, 11 and 13 give 16, 8, 4, 2 and 1, and a third argument of 20
            // gives 16 even at 5 units.
            foreach (var (d, dis, rate) in new[] { (2f, 0f, 16), (5f, 0f, 8), (8f, 0f, 4), (11f, 0f, 2), (13f, 0f, 1), (5f, 20f, 16) })
            {
                Host.Frame();
                long s = g.score;
                // Counts are read before each kill, so each case checks only its own additions.
                int loose = Count(7), homing = Count(26), sounds = Spawned(g, g.megaSound[rate]);
                g.MegaRate(p + new Vector3(d, 0f, 0f), 10, dis, 2);
                Assert.Equal(10 * rate, g.score - s);
                Assert.Equal((10 * rate).ToString(), Popup(g, rate));
                Assert.Equal(sounds + 1, Spawned(g, g.megaSound[rate]));
                // The last argument, 2, is the item count: homing at multiplier 16, loose
                // otherwise.
                Assert.Equal(rate == 16 ? (loose, homing + 2) : (loose + 2, homing), (Count(7), Count(26)));
            }
            g.rank = 1f;
            Host.Frame();
            // Four quick kills at the farthest tier build the chain to a combo of 4 for the next
            // two kills.
            for (int i = 0; i < 4; i++) g.MegaRate(p + new Vector3(13f, 0f, 0f), 10, 0f, 0);
            long before = g.score;
            g.MegaRate(p + new Vector3(5f, 0f, 0f), 10, 0f, 0); // combo 4, distance 8
            g.MegaRate(p + new Vector3(13f, 0f, 0f), 10, 0f, 0); // combo 4, distance 1
            // Each kill takes the larger of tier and combo: max(8, 4) × 10 + max(1, 4) × 10 = 120.
            Assert.Equal(80 + 40, g.score - before);
        }

        // The plain scores, bonuses and item drops; the bonus and caution texts go away.
        [Fact]
        public void PlainScoresBonusesItemDropsAndExpiringTexts()
        {
            gCon g = TestGame.Stage(0, 0.5f);
            Vector3 p = g.playerTr.localPosition;
            long s = g.score;
            int loose = Count(7), homing = Count(26);
            // EnemyDestroyed pays the plain 300 with no multiplier. The kill 1 unit away drops its
            // 2 items as homing ones, and the kill 20 ahead drops its 4 as loose ones.
            g.EnemyDestroyed(p + Vector3.right, 300, 0f, 2);
            g.EnemyDestroyed(p + Vector3.forward * 20f, 300, 0f, 4);
            Assert.Equal((loose + 4, homing + 2), (Count(7), Count(26)));
            Assert.Equal(s + 600, g.score);
            Assert.Equal("300", Popup(g, 2));
            int bonusSounds = Spawned(g, g.bonusSound);
            // The bonus adds its 5000 to the score and plays one bonus sound.
            g.GetBonus("No Miss", 5000);
            g.CautionText("Caution", g.red32);
            Assert.Equal(s + 5600, g.score);
            Assert.Equal(("No Miss", "5,000"), (g.bonusUI.text, g.bonusUI_scoreText.text));
            Assert.Equal(bonusSounds + 1, Spawned(g, g.bonusSound));
            // The bonus and caution texts stay up just under 2 s and are gone by 2.1 s.
            Host.Run(1.9f);
            Assert.True(g.bonusUI.gameObject.activeSelf && g.cautionUI.gameObject.activeSelf);
            Host.Run(0.2f);
            Assert.False(g.bonusUI.gameObject.activeSelf || g.cautionUI.gameObject.activeSelf);

            ParticleSystem items = ParticleManager.manager.particle[7];
            var ps = new ParticleSystem.Particle[8];
            // Cleared so that the two new items are particles 0 and 1.
            items.Clear();
            g.SpawnItem(1, new Vector3(3f, 0f, 50f));
            g.SpawnItem(1, new Vector3(3f, 10f, 0f));
            items.GetParticles(ps);
            // An item spawned 50 ahead is pulled back to z 36.
            Assert.Equal(new Vector3(3f, 0f, 36f), ps[0].position);
            // An item in the air moves along the ray from the camera to the ground plane. Scaling
            // by cam.y / (cam.y − 10) makes the y term cam.y + (10 − cam.y) · cam.y / (cam.y − 10)
            // = 0.
            Vector3 cam = g.camTr.position, ground = cam + (new Vector3(3f, 10f, 0f) - cam) * (cam.y / (cam.y - 10f));
            Assert.True((ps[1].position - ground).magnitude < 1e-3f);
            Assert.Empty(Host.errors);
        }

        // Rank rises with time and score, never below minRank, and drives the Root clock and the text.
        [Fact]
        public void RankRisesWithTimeAndScoreAndDrivesClockAndText()
        {
            gCon g = TestGame.Stage(3, 0.1f); // lunatic: +0.01 per second and per 10,000 points
            Assert.Equal(1f, g.rank);
            // Two seconds add 0.02, and a bonus just over 10,000 adds another 0.01 on the next
            // frame.
            Host.Run(2f);
            Assert.Equal(1.02f, g.rank, 3);
            g.GetBonus("Bonus", 10001);
            Host.Frame();
            Assert.Equal(1.03f, g.rank, 3);
            Assert.Equal("1.03", g.rankText.text);
            // The Chronos Root clock runs at the rank.
            Assert.Equal(g.rank, Timekeeper.instance.Clock("Root").localTimeScale);

            // 1.995 + 0.01 crosses 2 upward, which turns the text blue; dropping to 1.5 crosses
            // down and turns it red.
            g.rank = 1.995f;
            g.GetBonus("Bonus", 10001);
            Host.Frame();
            Color c = g.rankText.color;
            Assert.True(c.b > 0.9f && c.r < 0.2f, "blue when crossing up: " + c);
            g.rank = 1.5f;
            Host.Frame();
            c = g.rankText.color;
            Assert.True(c.r > 0.9f && c.b < 0.2f, "red when crossing down: " + c);
            // minRank lifts the rank, its text and the clock together on the next frame.
            g.minRank = 3f;
            Host.Frame();
            Assert.Equal((3f, "3.00", 3f), (g.rank, g.rankText.text, Timekeeper.instance.Clock("Root").localTimeScale));

            var anim = Build.Add<Animator>(Build.Go("Animated"));
            // AnimRankSpeed copies the rank into its Animator's speed.
            Build.Add<AnimRankSpeed>(anim.gameObject).anim = anim;
            Host.Frame();
            Assert.Equal(3f, anim.speed);
            Assert.Empty(Host.errors);
        }

        // gCon's cached waits, plain and rank-scaled.
        [Fact]
        public void CachedWaitsRoundToHundredthsAndShortenWithRank()
        {
            gCon g = TestGame.Stage(0, 0.2f);
            // wfs is indexed in hundredths of a second: 0.505 s maps to entry 50, and 12 s is
            // clamped to the last entry, 999.
            Assert.Same(g.wfs[50], g.WaitSeond(0.505f));
            Assert.Same(g.wfs[999], g.WaitSeond(12f));
            g.rank = 2f;
            // The rank versions divide by the rank first. At rank 2, 1 s becomes 0.5 (entry 50),
            // 30 s becomes 15 (clamped to 999), and a random wait from 3 to 3 becomes 1.5 (entry
            // 150).
            Assert.Same(g.wfs[50], g.WaitSeondRank(1f));
            Assert.Same(g.wfs[999], g.WaitSeondRank(30f));
            Assert.Same(g.wfs[150], g.RandomWaitCoroutineRank(3f, 3f));
            bool done = false;
            // A coroutine on the 1 s rank wait at rank 2 finishes between 0.45 and 0.55 s.
            IEnumerator Wait() { yield return g.WaitSeondRank(1f); done = true; }
            g.StartCoroutine(Wait());
            Host.Run(0.45f);
            Assert.False(done);
            Host.Run(0.1f);
            Assert.True(done);
        }

        // A record is saved, read back on the next start and shown by the board; a lower score is not saved.
        [Fact]
        public void HigherScoreIsSavedAndShownOnTheNextMenuLowerIsNot()
        {
            gCon g = TestGame.Stage(1, 0.2f);
            g.GetBonus("Bonus", 5000);
            // 5000 beats the stored 0, so DoSave stores it for difficulty 1 and sets high.
            g.DoSave();
            Assert.True(g.high);
            g.GoMainMenu();
            // Waits until the menu scene has its own new gCon.
            Assert.True(TestGame.RunUntil(() => gCon.inst != g && gCon.inst != null && Host.activeScene == "0", 5f));
            gCon m = gCon.inst;
            // Only the difficulty-1 slot shows the record.
            Assert.Equal(new[] { "0", "5,000", "0", "0" }, m.highScoreText.Select(t => t.text));

            Scenes.difficultyButtons[1].onClick.Invoke();
            Host.Run(0.5f);
            m.GetBonus("Bonus", 3000);
            // 3000 does not beat 5000, so high stays false and the saved table keeps 5000.
            m.DoSave();
            Assert.False(m.high);
            Assert.Equal(5000, ES3.Load<long[]>("HighScore", null)[1]);
            m = TestGame.Menu(true); // the game started again: a new world on the same save folder
            Assert.Equal(new[] { "0", "5,000", "0", "0" }, m.highScoreText.Select(t => t.text));

            // A standalone YUKA_Score, given four text fields and a hogeLong array of four, fills
            // them from the save on its first frame.
            var board = Build.Add<YUKA_Score>(Build.Go("Board"));
            board.highScoreText = Enumerable.Range(0, 4).Select(i => Build.Add<TextMeshPro>(Build.Go("Score" + i, board.transform))).ToArray();
            board.hogeLong = new long[4];
            Host.Frame();
            Assert.Equal(new[] { "0", "5,000", "0", "0" }, board.highScoreText.Select(t => t.text));
            Assert.Empty(Host.errors);
        }

        // A hundred presses of Delete on the load screen reset the table.
        [Fact]
        public void HundredDeletePressesResetTheHighScores()
        {
            gCon g = TestGame.Menu();
            ES3.Save("HighScore", new long[] { 10, 20, 30, 40 });
            g.LoadSave();
            // A press is one frame with the key down and one with it up, so each press counts
            // once.
            void Press() { Input.SetKey(KeyCode.Delete, true); Host.Frame(); Input.SetKey(KeyCode.Delete, false); Host.Frame(); }
            // 99 presses leave the table alone. The 100th resets all four entries to 0, refreshes
            // the text and plays explosionSound3 once.
            for (int i = 0; i < 99; i++) Press();
            Assert.Equal("20", g.highScoreText[1].text);
            Press();
            Assert.Equal(new long[4], ES3.Load<long[]>("HighScore", null));
            Assert.Equal("0", g.highScoreText[1].text);
            Assert.Equal(1, Spawned(g, g.explosionSound3));
            Assert.Empty(Host.errors);
        }

        // The HUD follows health, items, the gauge, the frame rate and the clock.
        [Fact]
        public void HudFollowsHealthItemsGaugeFrameRateAndClock()
        {
            gCon g = TestGame.Stage(0, 1f);
            HealthUI hud = UnityEngine.Object.FindObjectOfType<HealthUI>();
            PlayerHealth ph = g.playerHealth;
            // At half health the fill is 0.5 with no blue overload fill, and the text turns red
            // because health dropped.
            ph.health = ph.healthMax / 2f;
            Host.Frame();
            Assert.Equal((ph.health.ToString("N0"), 0.5f, 0f), (hud.text.text, hud.m_FillImage.fillAmount, hud.m_FillImageBlue.fillAmount));
            Assert.True(hud.text.color.r > 0.9f && hud.text.color.b < 0.2f, "red on loss");
            // At 1.5 times the maximum, the main fill is full and the blue fill shows the excess:
            // 1.5 − 1 = 0.5.
            ph.health = ph.healthMax * 1.5f;
            Host.Frame();
            Assert.Equal((ph.health.ToString("N0"), 1f, 0.5f), (hud.text.text, hud.m_FillImage.fillAmount, hud.m_FillImageBlue.fillAmount));
            Assert.True(hud.text.color.b > 0.9f && hud.text.color.r < 0.2f, "blue on gain");

            g.item += 1234;
            // A gauge of 25 out of 100 fills a quarter of the image.
            g.rc.evade = 25f;
            Host.Frame();
            Assert.Equal(g.item.ToString(), UnityEngine.Object.FindObjectOfType<ItemUI>().itemLabel.text);
            Assert.Equal(g.item.ToString("N0"), g.itemText.text);
            Assert.Equal(0.25f, g.rc.gaugeImage.fillAmount);
            Assert.Equal((60, "60"), (g.fps, UnityEngine.Object.FindObjectOfType<FPS_UI>().label.text));
            // Either the current minute or the one before is accepted, in case the minute turns
            // during the frame.
            Assert.Contains(UnityEngine.Object.FindObjectOfType<Jikoku>().text.text, new[] { DateTime.Now, DateTime.Now.AddMinutes(-1) }.Select(t => t.ToString("HH : mm")));
            Assert.Empty(Host.errors);
        }

        // The stage's music plays and cross-fades; the backdrop switches.
        [Fact]
        public void MusicCrossFadesAndBackdropSwitches()
        {
            gCon g = TestGame.Stage(0, 1f); // the menu's track has faded out by now
            int first = g.sc.bgm;
            // Only the stage's own track is playing.
            Assert.Equal(new[] { first }, Enumerable.Range(0, g.bgm.Length).Where(i => g.bgm[i].isPlaying));
            // Switching to track 3 starts it at 0.7 while the old track fades to 0.2 after 0.5 s;
            // after 0.8 s its object is switched off.
            g.nowBGM = 3;
            Host.Run(0.5f);
            Assert.True(g.bgm[3].isPlaying && g.bgm[first].isPlaying);
            Assert.Equal(0.7f, g.bgm[3].volume);
            Assert.Equal(0.2f, g.bgm[first].volume, 2);
            Host.Run(0.3f);
            Assert.False(g.bgm[first].gameObject.activeSelf);

            Assert.True(g.starParticleGo.activeSelf);
            // The star emission rate is (quality level + 1) × starRate.
            Assert.Equal((QualitySettings.GetQualityLevel() + 1) * g.sc.starRate, g.starParticleGo.GetComponent<ParticleSystem>().emission.rateOverTime.constant);
            g.SetStar(0);
            Assert.False(g.starParticleGo.activeSelf);
            Assert.True(g.spaceObject[g.sc.spaceNum].activeSelf);
            // SelectSpaceObject leaves only the chosen backdrop active; in retro mode it changes
            // nothing.
            g.SelectSpaceObject(2);
            Assert.Equal(new[] { false, false, true }, g.spaceObject.Select(o => o.activeSelf));
            g.retro = true;
            g.SelectSpaceObject(1);
            Assert.Equal(new[] { false, false, true }, g.spaceObject.Select(o => o.activeSelf));
            Assert.Empty(Host.errors);
        }

        // Pooled sounds go back to the pool after their clip; throttled sounds play once a frame.
        [Fact]
        public void SoundsReturnToThePoolAndThrottleOncePerFrame()
        {
            gCon g = TestGame.Stage(0, 0.2f);
            var pool = g.soundPool.GetPrefabPool(g.explosionSound1);
            int n = pool.spawned.Count;
            // Two explosion sounds in one frame spawn only one source, and the next frame allows
            // another.
            g.ExplosionSound(Vector3.zero);
            g.ExplosionSound(Vector3.zero);
            Assert.Equal(n + 1, pool.spawned.Count);
            Transform s = pool.spawned.Last();
            float pitch = s.GetComponent<AudioSource>().pitch;
            // Each explosion gets a random pitch between 0.8 and 1.2.
            Assert.InRange(pitch, 0.8f, 1.2f);
            Host.Frame();
            g.ExplosionSound(Vector3.zero);
            Assert.Equal(n + 2, pool.spawned.Count);
            Host.Run(0.75f); // the 1 s clip at a pitch of 0.8 to 1.2
            Assert.True(s.gameObject.activeSelf);
            // At pitch 1.2 the clip ends near 0.83 s, and at 0.8 near 1.25 s. After 1.35 s in all,
            // the source is inactive and back in the pool.
            Host.Run(0.6f);
            Assert.False(s.gameObject.activeSelf || g.soundPool.IsSpawned(s));

            // A sound returned early is reused and lives its whole clip again.
            g.SpawnUISound1();
            Transform u = g.soundPool.GetPrefabPool(g.uiSound1).spawned.Last();
            Host.Run(0.3f);
            // Despawned by hand after 0.3 s and spawned again, the same transform comes back.
            g.soundPool.Despawn(u);
            g.SpawnUISound1();
            Assert.Same(u, g.soundPool.GetPrefabPool(g.uiSound1).spawned.Last());
            // It is still active 0.4 s after the respawn and gone by 0.55 s, so its lifetime
            // restarted with the reuse rather than ending on the first play's schedule.
            Host.Run(0.4f);
            Assert.True(u.gameObject.activeSelf);
            Host.Run(0.15f);
            Assert.False(u.gameObject.activeSelf);
            Assert.Empty(Host.errors);
        }

        // The menu's buttons play the UI sound.
        [Fact]
        public void MenuButtonPlaysTheUiSound()
        {
            gCon g = TestGame.Menu();
            int n = Spawned(g, g.uiSound1);
            // Clicking the third difficulty button spawns one UI sound.
            Scenes.difficultyButtons[2].onClick.Invoke();
            Assert.Equal(n + 1, Spawned(g, g.uiSound1));
            Assert.Empty(Host.errors);
        }
    }
}
