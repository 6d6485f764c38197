/*
 * A destructible cell that registers itself with gCon.inst.honeycombs and hides on Awake, then
 * waits for DoActive to bring it back. DoActive restores full health and plays a scale-in tween.
 * Damage lowers health and briefly flashes rend2 in a health-based colour. At zero health the cell
 * releases items and dies, awarding score through MegaRate.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MyGame
{
    public class Honeycomb : MonoBehaviour,DamageMessage
    {
        public EnemyHealth_Data data;
        [HideInInspector]
        public float health;
        public Transform tr;
        public Renderer rend;
        public Renderer rend2;
        public GameObject sound;

        float hoge;
        Color32 hogeColor;

        private void Reset()
        {
            rend = GetComponent<MeshRenderer>();
            tr = transform;
        }

        private void Awake()
        {
            gCon.inst.honeycombs.Add(this);
            gameObject.SetActive(false);
        }

        public void DoActive()
        {
            // Returns early when the cell is already active, so a repeated call neither refills
            // health nor restarts the scale-in.
            if(gameObject.activeSelf)
            {
                return;
            }

            gameObject.SetActive(true);
            gCon.inst.soundPool.Spawn(sound, tr.localPosition, tr.rotation);
            health = data.healthMax;
            tr.localScale = Vector3.zero;
            tr.DOScale(Vector3.one, 0.2f);


            if (rend)
            {
                rend.enabled = true;
                rend.material.SetColor("_WColor", Color.clear);
            }
          
            rend2.gameObject.SetActive(false);
        }

        IEnumerator ChangeColor()
        {
            rend2.gameObject.SetActive(true);

            // Colour runs from red at zero health to green at full. Health 25 of 100 gives 0.25, a
            // quarter of the way from red to green.
            hoge = health / data.healthMax;
            hogeColor = Color.Lerp(Color.red, Color.green, hoge);
            
            if (rend2)
            {
                rend2.material.SetColor("_WColor", hogeColor);
            }

            yield return gCon.inst.wfs01;
            rend2.gameObject.SetActive(false);
        }

        public void Damage(float damage)
        {
            if(gameObject.activeSelf == false)
            {
                return;
            }

            health -= damage;

            if (rend2)
            {
                // Both calls use the string form because StopCoroutine by name only stops
                // coroutines started by name. Restarting the flash lets each hit show the latest
                // colour.
                StopCoroutine("ChangeColor");
                StartCoroutine("ChangeColor");
            }

            if (health <= 0)
            {
                ParticleBulletSystem.ParticleManager.manager.Emit(7,data.itemCount,tr.localPosition);
                Death();
            }
        }

        void Death()
        {
            // Deactivating first makes later Damage calls return early, so items and score are
            // given only once per activation.
            gameObject.SetActive(false);

            rend.enabled = false;
            rend2.gameObject.SetActive(false);

            ParticleBulletSystem.ParticleManager.manager.Emit(1, 1, tr.localPosition);

            if (data.explosion)
            {
                gCon.inst.effectPool.Spawn(data.explosion, tr.localPosition, tr.rotation);
            }
            else
            {
                gCon.inst.ExplosionSound(tr.localPosition);
            }

            
            gCon.inst.MegaRate(tr.localPosition, data.score, data.megaRateDistance,data.itemCount);

            StopAllCoroutines();
            DOTween.Kill(tr);
        }
    }
}
