/*
 * Tracks an evade amount shown as a UI fill: Graze adds to it up to 100 times the rate, UseGauge
 * and UseGaugeNoSound spend it, and GaugeUp doubles the rate and so the cap. Update redraws the
 * fill when evade changes, and each frame both images fade back from their flash colors.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MyGame
{
    public class EvadeGauge : MonoBehaviour
    {
        public Image gaugeImage;
        public Image gaugeImage2;
        public Text rateText;
        public int rate = 1;
        public float evade;
        /// <summary>
        /// Value from the last frame, so Update recomputes the fill only when evade changes,
        /// including direct writes to the public field.
        /// </summary>
        private float lastEvade;
        private float evadeMax;
        private Color32 defaultColor;
        private float f;

        void Awake()
        {
            gCon.inst.rc = this;
            defaultColor = gaugeImage.color;
        }

        void Start()
        {
            // Set here rather than in Awake, so a Graze before Start caps evade at 0.
            evadeMax = 100.0f;
            gaugeImage.fillAmount = 0;
            rateText.text = rate.ToString() + "x";
        }

        void Update()
        {
            if (evade != lastEvade)
            {
                // For example, evade 50 at rate 2 gives 50 / 200 = 0.25.
                f = evade / (evadeMax * rate);
                gaugeImage.fillAmount = f;
            }
            lastEvade = evade;

            ColorUpdate();
        }

        public void Graze(float value)
        {
            evade = evade + value;
            if (evade > evadeMax * rate)
            {
                evade = evadeMax * rate;
            }
            f = evade / (evadeMax * rate);
            gaugeImage.fillAmount = f;
            gaugeImage.color = gCon.inst.green32;
        }

        void ColorUpdate()
        {
            if (gaugeImage.color != (Color)defaultColor)
            {
                // Moves deltaTime*5 of the remaining gap each frame, so the fade eases out.
                gaugeImage.color = Color32.Lerp(gaugeImage.color, defaultColor, Time.deltaTime * 5.0f);
            }
            if (gaugeImage2.color != (Color)gCon.inst.white32)
            {
                gaugeImage2.color = Color32.Lerp(gaugeImage2.color, gCon.inst.white32, Time.deltaTime * 5.0f);
            }
        }

        public bool UseGauge(float use)
        {
            // When too little is stored, evade is left unchanged and the second image flashes red
            // instead.
            if (use <= evade)
            {
                evade = evade - use;
                gaugeImage.color = gCon.inst.red32;
                return true;
            }
            else
            {
                gCon.inst.soundPool.Spawn(gCon.inst.uiSound2, Vector3.zero, Quaternion.identity);
                gaugeImage2.color = gCon.inst.red32;
                return false;
            }
        }

        public bool UseGaugeNoSound(float use)
        {
            if (use <= evade)
            {
                evade = evade - use;
                gaugeImage.color = gCon.inst.red32;
                return true;
            }
            else
            {
                gaugeImage2.color = gCon.inst.red32;
                return false;
            }
        }

        public void GaugeUp()
        {
            // Evade is kept, so the fill shrinks: 80 fills 0.8 at rate 1 and 0.4 at rate 2. The
            // fill is set here because Update redraws only when evade changes.
            rate *= 2;
            rateText.text = rate.ToString() + "x";
            f = evade / (evadeMax * rate);
            gaugeImage.fillAmount = f;
            gCon.inst.SpawnUISound3();
        }
    }
}
