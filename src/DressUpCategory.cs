using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.DressUp
{
    /// <summary>
    /// One category tab of the dress-up shop (a body or a kind of clothes). Its button calls ClickEvent.
    /// </summary>
    public class DressUpCategory : MonoBehaviour
    {
        public Image icon;
        public Text txtName;

        [HideInInspector]
        public int categoryId;

        public void Init(int categoryId, string categoryName, Sprite sprite)
        {
            this.categoryId = categoryId;
            txtName.text = categoryName;
            icon.sprite = sprite;
        }

        public void ClickEvent()
        {
            AudioManager.SharedInstance.PlayButtonClickedSound();
            DressUpScreen.instance.CategoryClickEvent(categoryId);
        }
    }
}
