/*
 * Drives a pooled enemy with tweens through phases that run one after another. It first slides to
 * a random x with a spinning roll. Then it loops between a colour attack, of which only Blue
 * fires, and a slide to the other side. Each phase is its own coroutine awaited with yield return
 * StartCoroutine. OnDespawned stops the coroutines and kills the transform's tweens.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace MyGame
{
    public class ZakoD : MonoBehaviour, SpawnMessage, DeSpawnMessage
    {
        public enemyColor ec;
        public Transform[] gun;

        Vector3 pos;
        float time;

        public void OnSpawned()
        {
            StartCoroutine(MyCoroutine());
        }
        public void OnDespawned()
        {
            StopAllCoroutines();
            transform.DOKill();
        }
        IEnumerator MyCoroutine()
        {
            // Waits until StartMovement has ended before the attack loop begins.
            yield return StartCoroutine(StartMovement());
            while (true)
            {
                switch (ec)
                {
                    case enemyColor.Blue:
                        // Other colours fall through to Movement, so they only move.
                        yield return StartCoroutine(BlueShot());
                        break;
                    case enemyColor.Red:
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

                yield return StartCoroutine(Movement());
            }
        }

        IEnumerator StartMovement()
        {
            // Integer overload: x is -4..3.
            pos.x = Random.Range(-4, 4);
            transform.DOMoveX(pos.x, 2f).SetEase(Ease.OutSine);
            // The roll direction depends on which side the enemy starts on, before the tween moves
            // it.
            if (transform.localPosition.x > 0f)
            {
                transform.DOPunchRotation(new Vector3(0f, 0f, -720f), 2f, 10, 1f).SetEase(Ease.Linear);
            }
            else
            {
                transform.DOPunchRotation(new Vector3(0f, 0f, 720f), 2f, 10, 1f).SetEase(Ease.Linear);
            }
            yield return gCon.inst.wfs2;
        }

        IEnumerator Movement()
        {
            // Kills unfinished tweens so new slides and rolls do not stack on old ones.
            transform.DOKill();
            // Aims for the other side: x above 0 picks -5..-1, otherwise 0..4.
            if (transform.localPosition.x > 0f)
            {
                pos.x = Random.Range(-5, 0);
            }
            else
            {
                pos.x = Random.Range(0, 5);
            }
            transform.DOMoveX(pos.x, 1f).SetEase(Ease.OutSine);

            if (transform.localPosition.x > 0f)
            {
                transform.DOPunchRotation(new Vector3(0f, 0f, -720f), 2f, 10, 1f).SetEase(Ease.Linear);
            }
            else
            {
                transform.DOPunchRotation(new Vector3(0f, 0f, 720f), 2f, 10, 1f).SetEase(Ease.Linear);
            }
            yield return gCon.inst.wfs1;
        }

        IEnumerator BlueShot()
        {
            // Fires for four seconds of game time, while the gun's sweep below lasts two.
            time = Time.time + 4f;
            // Resets the gun so each punch sweep starts from the same facing.
            gun[0].rotation = Quaternion.identity;
            if (gun[0].position.x > 0f)
            {
                gun[0].DOPunchRotation(new Vector3(0, 360, 0), 2f, 10, 1).SetEase(Ease.Linear);
            }
            else
            {
                gun[0].DOPunchRotation(new Vector3(0, -360, 0), 2f, 10, 1).SetEase(Ease.Linear);
            }
            while (time > Time.time)
            {
                // One cycle shot and sound per wfs003 wait until the time runs out.
                ParticleBulletSystem.ParticleManager.manager.Emit_CycleShot(2, gun[0], 20f, 0, 0.8f, 0, 3f, 2, 1);
                gCon.inst.LaserShotSound1(gun[0].position);
                yield return gCon.inst.wfs003;
            }
        }
    }
}
