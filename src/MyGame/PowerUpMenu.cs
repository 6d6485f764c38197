/*
 * Runs a shop panel that, each time it is enabled, deals random distinct entries of item onto the
 * buttons, then prices and labels them. Button spends currency through gCon.inst.UseItem, applies
 * the purchase and reprices that slot, and GoNextStage closes the shop. itemId maps each button to
 * its item index, buttonPrice holds each button's current price, and itemPrice holds the base
 * price per item, which some purchases raise. The id field is scratch space shared by CheckPrice,
 * TextUpdate and Button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MyGame
{
    public class PowerUpMenu : MonoBehaviour
    {
        public Button[] button;
        public Text[] buttonText;
        public Text[] itemNameText;
        public RectTransform[] uiPosition;
        public Transform[] item;
        public int[] itemId;
        public uint[] itemPrice;
        public uint[] buttonPrice;
        public Button nextStageButton;
        [HideInInspector] public List<int> itemNum;
        private int random;
        private bool active;
        private int id;
        void OnEnable()
        {
            active = true;
            // This is the pool of item indices not yet dealt. Removing each pick keeps two buttons
            // from showing the same item, so item needs at least as many entries as button.
            itemNum.Clear();
            for (int i = 0; i < item.Length; i++)
            {
                item[i].gameObject.SetActive(false);
            }
            for (int i = 0; i < item.Length; i++)
            {
                itemNum.Add(i);
            }
            for (int i = 0; i < button.Length; i++)
            {
                // Random.Range with int arguments excludes the upper bound, so any remaining index
                // can be picked.
                random = itemNum[Random.Range(0, itemNum.Count)];
                itemId[i] = random;
                item[random].localPosition = uiPosition[i].transform.localPosition;
                item[random].gameObject.SetActive(true);
                itemNum.Remove(random);
                CheckPrice(i);
                TextUpdate(i);
            }
        }

        void OnDisable()
        {
            StopAllCoroutines();
        }

        void Update()
        {
            if (active && Input.GetButtonDown("Fire2"))
            {
                nextStageButton.Select();
            }
        }

        public void Open()
        {
            gCon.inst.powerUpManager.OpenPanel(GetComponent<Animator>());
        }

        private void CheckPrice(int bNum)
        {
            id = itemId[bNum];
            if (id < gCon.inst.weapons.Length)
            {
                // Weapons not yet usable sell at half price using integer division, so a price of
                // 25 becomes 12.
                if (gCon.inst.weaponSelector.canUse[id] == false)
                {
                    buttonPrice[bNum] = itemPrice[id] / 2;
                    return;
                }
            }
            buttonPrice[bNum] = itemPrice[id];
        }

        private void TextUpdate(int bNum)
        {
            id = itemId[bNum];
            buttonText[bNum].text = "★" + buttonPrice[bNum].ToString("N0");
            if (id < gCon.inst.weapons.Length)
            {
                if (gCon.inst.weaponSelector.canUse[id])
                {
                    itemNameText[bNum].text = gCon.inst.weaponSelector.weaponName[id] + " Lv" + (gCon.inst.weaponSelector.level[id] + 1);
                }
                else
                {
                    itemNameText[bNum].text = gCon.inst.weaponSelector.weaponName[id];
                }
            }
            else
            {
                // Non-weapon ids other than 8, 9 and 10 keep whatever name text they already had.
                switch (id)
                {
                    case 8: itemNameText[bNum].text = "Recovery"; break;
                    case 9: itemNameText[bNum].text = "Gauge Capacity"; break;
                    case 10: itemNameText[bNum].text = "Defense Up"; break;
                }
                buttonPrice[bNum] = itemPrice[id];
            }
        }

        public void Button(int bNum)
        {
            if (active == false) return;

            // A false result ends the purchase with no change to price or text.
            if (gCon.inst.UseItem(buttonPrice[bNum]) == false)
            {
                return;
            }
            id = itemId[bNum];
            CheckPrice(bNum);
            TextUpdate(bNum);

            //アイテム購入処理
            if (id < gCon.inst.weapons.Length)
            {
                gCon.inst.weaponSelector.GetWeapon(id);
            }
            else
            {
                switch (id)
                {
                    case 8:
                        gCon.inst.playerHealth.Heal(30, true);
                        gCon.inst.soundPool.Spawn(gCon.inst.extendSound, Vector3.zero, Quaternion.identity);
                        // Each recovery bought adds 10 to its next price, e.g. 20, 30, 40, while
                        // gauge and defense double, e.g. 50, 100, 200.
                        itemPrice[id] += 10;
                        break;
                    case 9:
                        gCon.inst.rc.GaugeUp();
                        itemPrice[id] *= 2;
                        break;
                    case 10:
                        gCon.inst.playerHealth.defense++;
                        gCon.inst.SpawnUISound3();
                        itemPrice[id] *= 2;
                        break;
                }
                buttonPrice[bNum] = itemPrice[id];
            }
            // Repricing after the purchase makes a weapon that was just unlocked drop its half
            // price and show its level.
            CheckPrice(bNum);
            TextUpdate(bNum);

        }

        public void GoNextStage()
        {
            if (active == false) return;

            // Clearing active blocks further purchases, the Fire2 shortcut and any repeated
            // GoNextStage call.
            active = false;
            gCon.inst.SpawnUISound1();
            gCon.inst.powerUpManager.CloseCurrent();
            // The coroutine runs on gCon.inst rather than here, because OnDisable stops this
            // component's coroutines.
            gCon.inst.StartCoroutine(gCon.inst.GoNextStage(1f));
        }
    }
}
