/*
 * Copies gCon.inst.item into itemLabel in LateUpdate, rewriting the text only on frames where the
 * value differs from the last one seen.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MyGame
{
    public class ItemUI : MonoBehaviour
    {
        public Text itemLabel;
        private uint lastItem;

        // Update is called once per frame
        void LateUpdate()
        {
            if (lastItem != gCon.inst.item)
            {
                itemLabel.text = gCon.inst.item.ToString();
            }
            lastItem = gCon.inst.item;
        }
    }
}
