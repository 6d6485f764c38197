/*
 * Draws the player's health as a fill bar whose colour runs from color2 when empty to color1 when
 * full. A second blue bar shows health above the maximum, and a number flashes red on a loss or
 * blue otherwise before fading back toward white. LateUpdate redraws only when health differs from
 * lastHealth, which UI_Health_Update records at its end. Heal_Time raises health frame by frame
 * through the same method.
 */
using UnityEngine;
using UnityEngine.UI;
namespace MyGame
{
    public class HealthUI : MonoBehaviour
    {
        public Text text;
        public Image m_FillImage;
        public Image m_FillImageBlue;
        private float lastHealth;
        public Color color1 = Color.green;
        public Color color2 = Color.red;
        public Color32 blue = Color.blue;
        private float hoge;
        private PlayerHealth ph;
        private float finish;


        void Start()
        {

            ph = gCon.inst.playerHealth;

            UI_Health_Update();
        }

        void LateUpdate()
        {

            if (lastHealth != ph.health)
            {
                UI_Health_Update();
            }
            if (text.color != Color.white)
            {
                text.color = Color32.Lerp(text.color, gCon.inst.white32, Time.deltaTime * 5.0f);
            }
        }

        //HPUIの更新
        public void UI_Health_Update()
        {

            if (ph.health <= ph.healthMax)
            {
                // For example, health 50 of 100 gives 0.5: a half-filled bar coloured halfway
                // between color2 and color1.
                hoge = ph.health / ph.healthMax;
                hoge = Mathf.Clamp01(hoge);
                m_FillImage.fillAmount = hoge;
                m_FillImage.color = Color.Lerp(color2, color1, hoge);

                if (gCon.inst.gameover)
                {
                    m_FillImage.fillAmount = 0f;
                }
                m_FillImageBlue.fillAmount = 0;
            }
            else
            {
                m_FillImage.fillAmount = 1f;
                m_FillImage.color = color1;
                // In the overheal case, health 150 of 100 gives a blue fill of 0.5, and 200 or
                // more fills the blue bar completely.
                hoge = (ph.health - ph.healthMax) / ph.healthMax;
                hoge = Mathf.Clamp01(hoge);
                m_FillImageBlue.fillAmount = hoge;
            }

            //色決める
            if (lastHealth > gCon.inst.playerHealth.health)
            {
                text.color = gCon.inst.red32;
            }
            else
            {
                text.color = gCon.inst.blue32;
            }

            // N0 shows no decimals, so a health of 12.6 displays as 13.
            text.text = Mathf.Clamp(gCon.inst.playerHealth.health, 0, 200).ToString("N0");
            lastHealth = ph.health;
        }

        public System.Collections.IEnumerator Heal_Time(float heal, float time)
        {
            // finish is a field, so a later Heal_Time call also moves the end time of any call
            // still running. Each frame adds heal*deltaTime/2, so heal 20 over 3 seconds adds
            // about 30.
            finish = Time.time + time;
            while (Time.time <= finish)
            {
                if (ph.health > ph.healthMax)
                {
                    ph.health = ph.healthMax;
                    UI_Health_Update();
                    break;
                }
                ph.health += (heal * Time.deltaTime) / 2;
                UI_Health_Update();
                yield return null;
            }
            yield break;
        }

    }
}
