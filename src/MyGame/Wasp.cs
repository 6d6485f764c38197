/*
 * Moves a pooled enemy in short hops and fires at the player by colour. After spawning it tweens
 * to local y 0 if needed. Then, on each wfs03 wait, it aims at the player, shoots and tweens to a
 * nearby jittered point kept within x -6..6 and z -6..50. OnDespawned stops the loop and kills its
 * tweens so nothing keeps driving the pooled object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;

namespace MyGame
{

    public class Wasp : MonoBehaviour, SpawnMessage, DeSpawnMessage
    {
        public enemyColor ec;
        Vector3 v;
        public Transform tr;

        public void OnSpawned()
        {
            StartCoroutine(MyCoroutine());
        }
        public void OnDespawned()
        {
            StopAllCoroutines();
            tr.DOKill();
        }

        IEnumerator MyCoroutine()
        {
            // The drop to y 0 runs only when needed, and the loop waits on wfs1 before starting
            // its hops.
            if (tr.localPosition.y != 0f)
            {
                tr.DOLocalMoveY(0f, 1f).SetEase(Ease.InOutSine);
                yield return gCon.inst.wfs1;
            }

            while (true)
            {
                Attack1();
                v = tr.localPosition;
                // Integer Random.Range excludes the upper bound, so each jitter is -2, -1, 0 or 1,
                // and the tr.forward step below is along the facing just aimed at the player.
                v.x += Random.Range(-2, 2);
                v.z += Random.Range(-2, 2);
                v += tr.forward;
                v.x = Mathf.Clamp(v.x, -6f, 6f);
                v.z = Mathf.Clamp(v.z, -6f, 50f);
                tr.DOMove(v, 0.3f).SetEase(Ease.InOutSine);
                yield return gCon.inst.wfs03;
            }
        }
        void Attack1()
        {
            tr.LookAt(gCon.inst.playerTr);

            // Only Blue and Red shoot; the other colours still hop.
            switch (ec)
            {
                case enemyColor.Blue:
                    ShotBlue();
                    break;
                case enemyColor.Red:
                    ShotRed();
                    break;
                case enemyColor.Green:
                    break;
                case enemyColor.Purple:
                    break;
                case enemyColor.Teal:
                    break;
                default:
                    break;
            }
        }
        void ShotRed()
        {
            ParticleBulletSystem.ParticleManager.manager.Emit_MultiWay(5, tr, 50f, 0f, 0.3f, 0f, 5f, 5f, 3, 1);
            gCon.inst.VulcanSound1(tr.position);
        }
        void ShotBlue()
        {
            ParticleBulletSystem.ParticleManager.manager.Emit_OneShot(2, tr, 20f, 1f);
            gCon.inst.LaserShotSound1(tr.position);
        }


    }
}
