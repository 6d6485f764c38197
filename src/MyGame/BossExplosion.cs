/*
 * Pooled boss wreck effect: on spawn it sinks, drifts back and tumbles for 2 seconds while
 * scattering small explosions around itself. It then ends in one large explosion with a camera
 * shake, shatters through Exploder and returns itself to effectPool. Hitting something ends the
 * sequence early through the same DoExplosion path.
 */
using System.Collections;
using DG.Tweening;
using ObjectPooling;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MyGame {
    public class BossExplosion : MonoBehaviour, SpawnMessage, DeSpawnMessage {
        Transform tr;
        public Vector3 range = Vector3.one * 2;
        Vector3 pos;
        public GameObject rend; //生成する爆発のメッシュ
        public GameObject retro; //リトロ用のパーティクル
        float finish;

        void Awake() {
            tr = transform;
            // At quality level 0 rend is pointed at the retro particles, so Movement shows those
            // in place of the mesh; otherwise the retro object stays hidden.
            if (QualitySettings.GetQualityLevel() == 0) {
                rend = retro;
            } else retro.SetActive(false);
        }

        public void OnSpawned() {
            StartCoroutine(Movement());
        }

        public void OnDespawned() {
            // Killing tweens keeps a reused instance from carrying on the old sink and tumble
            // motion.
            tr.DOKill();
        }

        public IEnumerator Movement() {
            rend.SetActive(true);
            tr.DOLocalMoveY(-5, 2).SetEase(Ease.InSine);
            tr.DOMoveZ(tr.localPosition.z - 5, 2).SetEase(Ease.InSine);
            pos = Random.onUnitSphere;
            // Adds up to 59 degrees about a random axis, in either direction, to the current
            // rotation.
            tr.DORotate(tr.rotation.eulerAngles + pos * Random.Range(-60, 60), 2);
            finish = Time.time + 2;
            while (Time.time < finish) {
                // With the default range of 2 on each axis, blasts land within a 4 by 4 by 4 box
                // centred on the wreck.
                pos.x = tr.position.x + Random.Range(-range.x, range.x);
                pos.y = tr.position.y + Random.Range(-range.y, range.y);
                pos.z = tr.position.z + Random.Range(-range.z, range.z);
                ParticleBulletSystem.ParticleManager.manager.Emit(1, 1, pos);
                gCon.inst.ExplosionSound(pos);
                yield return gCon.inst.wfs02;
            }

            DoExplosion();
        }

        void DoExplosion() {
            // Guards against a second explosion when the wreck is already inactive.
            if (!gameObject.activeSelf) return;
            ParticleBulletSystem.ParticleManager.manager.Emit(18, 1, tr.position);
            gCon.inst.ExplosionSoundBig(tr.position);
            Camera.main.DOShakeRotation(1, 0.5f, 1, 1, false);
            Exploder.Utils.ExploderSingleton.Instance.ExplodeObject(gameObject);
            gCon.inst.effectPool.Despawn(tr);
        }

        private void OnCollisionEnter(Collision collision) {
            // Stopping Movement keeps its timed loop from calling DoExplosion again after this
            // one.
            StopAllCoroutines();
            DoExplosion();
        }
    }
}
