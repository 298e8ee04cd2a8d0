/*
 * A shop item cell that shows an item's icon and price and marks whether it is owned and worn.
 * Clicks go to DressUpScreen, which decides whether to buy, wear or take off the item.
 */
using Assets.Scripts.poco;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.DressUp
{
    /// <summary>
    /// One item of the dress-up shop: icon, price, owned and worn marks. Its button calls ClickEvent.
    /// </summary>
    public class DressUpItem : MonoBehaviour
    {
        public Image icon;
        public Text txtPrice;
        public GameObject ownedMark;
        public GameObject wornMark;

        [HideInInspector]
        public DressUpItemsAllShop.Item item;

        public void Init(DressUpItemsAllShop.Item item, Sprite sprite)
        {
            this.item = item;
            icon.sprite = sprite;
            txtPrice.text = "" + item.price;
        }

        public void Refresh(bool owned, bool worn)
        {
            // An owned item hides its price and shows the owned mark instead.
            txtPrice.gameObject.SetActive(!owned);
            ownedMark.SetActive(owned);
            wornMark.SetActive(worn);
        }

        public void ClickEvent()
        {
            // The click sound is played by ItemClickEvent, not here.
            DressUpScreen.instance.ItemClickEvent(item);
        }
    }
}
