/*
 * Spawns enemies from a pool in waves while this object is enabled. After a start wait it keeps
 * picking a random wave and spawns that wave's enemies one by one. Each enemy gets the path built
 * for the wave through the PathMessage event. Every wait counts down faster as gCon.inst.rank
 * grows, and faster again while fewer enemies are alive than the floored rank. A Duration spawner
 * turns itself off after duration seconds, a Count spawner after count waves, and turning off
 * activates each assigned nextObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MyGame
{
    public class EnemySpawner : MonoBehaviour
    {
        public Wave[] wave;
        public float startWait;
        public float duration = 60f;
        public int count = 3;
        public int bgm = -1;
        public SpawnerType spawnerType;
        public bool boss;
        public GameObject[] nextObject;
        public bool changeBGM;

        /// <summary>
        /// Reused for every wave and cleared in SetPath, so every enemy of one wave follows the
        /// same waypoints.
        /// </summary>
        List<Vector3> path = new List<Vector3>();
        Transform spawned;
        int nowWaveNum;
        Wave nowWave;
        Vector3 spawnPosition;
        Vector3 hogeVec;
        float time;

        void OnEnable()
        {
            // Each enable starts the whole sequence again from the start wait.
            StartCoroutine(MyCoroutine());
        }
        void OnDisable()
        {
            // Cancels a pending DoDeactive so an old timer cannot switch off a later enablement.
            CancelInvoke();
            StopAllCoroutines();

            // Runs however the object was disabled, including by DoDeactive, so the spawners or
            // objects listed here follow this one.
            for (int i = 0; i < nextObject.Length; i++)
            {
                if (nextObject[i])
                {
                    nextObject[i].SetActive(true);
                }
            }
        }

        void DoDeactive()
        {
            this.gameObject.SetActive(false);
        }

        int nowCount;
        float sWait;

        IEnumerator MyCoroutine()
        {
            sWait = startWait;
            // Example: rank 2 with one enemy alive gives 1 < 2, so sWait drops by deltaTime*22 a
            // frame; with two alive it drops by deltaTime*2. A startWait of 0 still waits one
            // frame, because the loop runs while sWait is 0 or more.
            while (sWait >= 0)
            {
                if (gCon.inst.enemies.Count < Mathf.FloorToInt(gCon.inst.rank))
                {
                    sWait -= Time.deltaTime * gCon.inst.rank * 10f;
                }
                sWait -= Time.deltaTime * gCon.inst.rank;
                yield return null;
            }
            if (boss)
            {
                gCon.inst.sc.StartCoroutine(gCon.inst.sc.BossBattle(this.gameObject, 1f));
            }
            if (spawnerType == SpawnerType.Duration)
            {
                // The duration timer starts only after the start wait has run out.
                Invoke("DoDeactive", duration);
            }

            if (changeBGM)
            {
                // A negative bgm means the music comes from gCon.inst.sc.bgm.
                if (bgm >= 0)
                {
                    gCon.inst.nowBGM = bgm;
                }
                else
                {
                    gCon.inst.nowBGM = gCon.inst.sc.bgm;
                }
            }

            nowCount = 0;
            do
            {
                // The integer overload excludes its upper bound, so the index runs from 0 to
                // wave.Length-1 and waves may repeat; an empty wave array makes the next line
                // throw.
                nowWaveNum = Random.Range(0, wave.Length);
                nowWave = wave[nowWaveNum];

                // The path and first position are set once per wave; waves with PathType.None get
                // a new random position for each enemy below.
                SetPath();
                SetSpawnPosition();
                for (int i = 0; i < nowWave.count; i++)
                {
                    if (nowWave.pathType == PathType.None)
                    {
                        SetSpawnPosition();
                    }

                    spawned = gCon.inst.enemyPool.Spawn(nowWave.prefab, spawnPosition, Quaternion.LookRotation(nowWave.lookDirection));
                    if (boss)
                    {
                        gCon.inst.sc.bossSpawned.Add(spawned.gameObject);
                    }
                    if (nowWave.warp)
                    {
                        ParticleBulletSystem.ParticleManager.manager.Emit(29, 1, spawned.localPosition);
                        gCon.inst.soundPool.Spawn(gCon.inst.warpSound, spawned.localPosition, Quaternion.identity);
                    }

                    // Must follow Spawn, because SendPath targets the object just stored in
                    // spawned.
                    SendPath();
                    time = nowWave.wait;
                    // Also exits if gCon.inst has been destroyed, since the Unity object test is
                    // then false.
                    while (gCon.inst)
                    {
                        if (time < 0f)
                        {
                            break;
                        }
                        if (gCon.inst.enemies.Count < Mathf.FloorToInt(gCon.inst.rank))
                        {
                            time -= Time.deltaTime * gCon.inst.rank * 10f;
                        }
                        time -= Time.deltaTime * gCon.inst.rank;
                        yield return null;
                    }
                }
                // The gap before the next wave starts after the wave's last enemy has been
                // spawned.
                time = nowWave.nextWaveWait;
                while (gCon.inst)
                {
                    if (time < 0f)
                    {
                        break;
                    }
                    if (gCon.inst.enemies.Count < Mathf.FloorToInt(gCon.inst.rank))
                    {
                        time -= Time.deltaTime * gCon.inst.rank * 10f;
                    }
                    time -= Time.deltaTime * gCon.inst.rank;
                    yield return null;
                }
                nowCount++;
            } while (spawnerType != SpawnerType.Count || nowCount < count);

            // Reached only by Count spawners, and it triggers OnDisable and the nextObject chain.
            DoDeactive();
        }

        void SetSpawnPosition()
        {
            spawnPosition = gCon.inst.RandomVector2D(nowWave.spawnPos1, nowWave.spawnPos2);

        }

        void SetPath()
        {
            if (nowWave.pathType == PathType.None)
            {
                return;
            }
            path.Clear();

            for (int i = 0; i < nowWave.pathCount; i++)
            {
                // pathCount random waypoints with x in -6..6 and z in -5..20, all at y 0.
                hogeVec.Set(Random.Range(-6f, 6f), 0, Random.Range(-5f, 20f));
                path.Add(hogeVec);
            }
            // The final waypoint always lies at z -20, so every path ends there at a random x.
            hogeVec.Set(Random.Range(-6f, 6f), 0f, -20f);
            path.Add(hogeVec);
        }
        void SendPath()
        {
            switch (nowWave.pathType)
            {
                // Only this path type sends a path, and ToArray gives the receiver an array of its
                // own, so later path.Clear calls do not change it.
                case PathType.Path_ForwardToBack:
                    // Calls SetPath on every component of the spawned object that implements
                    // PathMessage; with none, nothing happens.
                    ExecuteEvents.Execute<PathMessage>(spawned.gameObject, null,
                        (recieveTarget, y) => recieveTarget.SetPath(path.ToArray()));
                    break;
            };
        }
        [System.Serializable]
        public class Wave
        {
            public GameObject prefab;
            public int count;
            public Vector3 spawnPos1;
            public Vector3 spawnPos2;
            public float wait = 0.1f;
            public PathType pathType;
            public int pathCount;
            public Vector3 lookDirection = Vector3.back;
            public SpawnType spawnType = SpawnType.RandomTwoPoint;
            public bool warp;
            public float nextWaveWait;
        }

        public enum SpawnType
        {
            Transform,
            RandomTwoPoint
        };

        public enum PathType
        {
            None,
            Path_ForwardToBack
        };

        public enum SpawnerType
        {
            Duration,
            Count
        };
    }
}
