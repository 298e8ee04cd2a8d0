/*
 * Runs the dress-up shop panel. It slides in, loads the categories, the avatar's current outfit
 * and the bought items in three chained requests, and downloads every needed image before building
 * views. Worn state is kept locally, one item per category id, and is redrawn as layered images
 * after each change; it reaches the server only when Save sends it. Requests go through Send,
 * which runs a continuation only on a clean response, so a failed step stops the rest of its
 * chain.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.Api;
using Assets.Scripts.Helpers;
using Assets.Scripts.poco;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.DressUp
{
    /// <summary>
    /// The dress-up shop: categories (bodies and clothes), their items with price and owned state,
    /// the avatar as worn on screen. Owned items are put on or taken off, the others are bought;
    /// Save sends the worn items to the server.
    /// </summary>
    public class DressUpScreen : MonoBehaviour
    {
        public static DressUpScreen instance;

        [SerializeField] private RectTransform rectTransform;
        public CanvasGroup canvasGroup;

        [SerializeField] private DressUpCategory categoryPrefab;
        [SerializeField] private Transform categoryParent;
        [SerializeField] private DressUpItem itemPrefab;
        [SerializeField] private Transform itemParent;
        [SerializeField] private Transform avatarHolder;

        /// <summary>
        /// Off-screen offset where Awake parks the panel; opening slides it to y 0 and closing
        /// slides it back here.
        /// </summary>
        private Vector2 hiddenPosition = new Vector2(0, -400);
        /// <summary>
        /// Chooses which screen CloseClickEvent returns to: the gameplay screen or the chapter
        /// list.
        /// </summary>
        private bool fromGamePlay;

        private DressUpCategoriesAllShop.Payload categories;
        /// <summary>
        /// Ids of the categories that are bodies; SaveClickEvent uses them to split worn items into
        /// bodies and dressup.
        /// </summary>
        private HashSet<int> bodyCategories = new HashSet<int>();
        /// <summary>
        /// Ids bought in this panel or reported as bought; IsOwned also accepts an item's own owned
        /// flag.
        /// </summary>
        private HashSet<int> ownedIds = new HashSet<int>();
        // One worn item per category.
        private Dictionary<int, DressUpItemsAllShop.Item> worn = new Dictionary<int, DressUpItemsAllShop.Item>();

        private List<DressUpCategory> categoryViews = new List<DressUpCategory>();
        private List<DressUpItem> itemViews = new List<DressUpItem>();
        private List<GameObject> avatarObjects = new List<GameObject>();

        void Awake()
        {
            instance = this;
            rectTransform.anchoredPosition = hiddenPosition;
            EnableDisableObject(false);
        }

        public void EnableDisableObject(bool value)
        {
            gameObject.SetActive(value);
        }

        public void OpenDressUpScreen(bool fromGamePlay = false)
        {
            this.fromGamePlay = fromGamePlay;
            canvasGroup.alpha = 0;
            EnableDisableObject(true);
            rectTransform.DOAnchorPosY(0, 0.3f).SetEase(Ease.InQuad);
            canvasGroup.DOFade(1, 0.3f);

            // Everything is reloaded from the server on each open, so worn changes that were not
            // saved are discarded.
            LoadShop();
        }

        public void CloseClickEvent()
        {
            AudioManager.SharedInstance.PlayButtonClickedSound();

            if (fromGamePlay)
            {
                // Invoke calls the method by its name string after 0.15 s, so that string must
                // match the method's name.
                GamePlayScreen.instance.Invoke("UpdateOpenChildObject", .15f);
                GamePlayScreen.instance.LoadCurrentDressing();
            }
            else
            {
                ChapterScreen.instance.EnableDisableObject(true);
                ChapterScreen.instance.Invoke("UpdateOpenChildObject", 0.15f);
            }

            rectTransform.DOAnchorPosY(hiddenPosition.y, 0.3f).SetEase(Ease.InQuad);
            canvasGroup.DOFade(0, 0.3f);
            // 0.75 s outlasts the 0.3 s tweens, so the panel is disabled only after it has slid
            // out.
            Invoke("WaitAndDisable", 0.75f);
        }

        void WaitAndDisable()
        {
            EnableDisableObject(false);
        }

        void Update()
        {
            // Update runs only while the panel is active, so Escape closes the panel only when it
            // is open.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                CloseClickEvent();
            }
        }

        // Categories, then the avatar as worn now, then the items already bought.
        private void LoadShop()
        {
            // Each request is sent only from the previous one's success callback, so the three
            // complete in this order and the body below runs only when all three succeed.
            Send<DressUpCategoriesAllShop.RootObject>(RestApi.getAPI_DressUp_GetCategories(), "GET", null, "getAPI_DressUp_GetCategories", categoriesData =>
            Send<DressUpCurrentAvatar.RootObject>(RestApi.getAPI_DressUp_GetItemAvatar(), "GET", null, "getAPI_DressUp_GetItemAvatar", avatarData =>
            Send<DressUpItemsAlreadyBought.RootObject>(RestApi.getAPI_DressUp_GetItemsBought(), "GET", null, "getAPI_DressUp_GetItemsBought", boughtData =>
            {
                categories = categoriesData.payload;
                bodyCategories.Clear();
                foreach (DressUpCategoriesAllShop.Body body in categories.bodies) bodyCategories.Add(body.id);

                worn.Clear();
                // Bodies are recorded before dressup, so if both name the same category, the
                // dressup item wins.
                foreach (DressUpCurrentAvatar.Body body in avatarData.payload.bodies) Wear(body.id, body.item_category_id, body.price, body.media);
                foreach (DressUpCurrentAvatar.Dressup dressup in avatarData.payload.dressup) Wear(dressup.id, dressup.item_category_id, dressup.price, dressup.media);

                ownedIds.Clear();
                foreach (DressUpItemsAlreadyBought.Dressing item in boughtData.payload.dressing) ownedIds.Add(item.id);

                List<string> urls = new List<string>();
                foreach (DressUpCategoriesAllShop.Body body in categories.bodies) urls.Add(body.icon);
                foreach (DressUpCategoriesAllShop.Cloth cloth in categories.clothes) urls.Add(cloth.icon);
                // Only the worn items' full images are prefetched here; the other items' images
                // come with their category in CategoryClickEvent.
                foreach (DressUpItemsAllShop.Item item in worn.Values) urls.Add(item.media.image);
                LoadImages(urls, BuildCategories);
            })));
        }

        private void Wear(int id, int categoryId, int price, DressUpCurrentAvatar.Media media)
        {
            // Recast as a shop item with owned set, so IsOwned and IsWorn treat the avatar's
            // outfit the same way as items clicked in the shop.
            worn[categoryId] = new DressUpItemsAllShop.Item
            {
                id = id, item_category_id = categoryId, price = price, owned = true,
                media = new DressUpItemsAllShop.Media { icon = media.icon, image = media.image }
            };
        }

        private void BuildCategories()
        {
            foreach (DressUpCategory view in categoryViews) Destroy(view.gameObject);
            categoryViews.Clear();

            foreach (DressUpCategoriesAllShop.Body body in categories.bodies) AddCategory(body.id, body.name, body.icon);
            foreach (DressUpCategoriesAllShop.Cloth cloth in categories.clothes) AddCategory(cloth.id, cloth.name, cloth.icon);

            BuildAvatar();
            // Selecting the first tab sends its items request, so opening the shop loads one item
            // list.
            if (categoryViews.Count > 0) CategoryClickEvent(categoryViews[0].categoryId);
        }

        private void AddCategory(int id, string categoryName, string icon)
        {
            DressUpCategory view = Instantiate(categoryPrefab, categoryParent);
            // LoadSprite finds the file by URL only because LoadImages registered that URL's local
            // name in AssetCache first; an icon that is not cached gives null.
            view.Init(id, categoryName, AssetCache.instance.LoadSprite(icon));
            categoryViews.Add(view);
        }

        public void CategoryClickEvent(int categoryId)
        {
            // Each click requests the category's items again and downloads both the icon and the
            // full image of every item, so wearing one later can draw its layer without another
            // download.
            Send<DressUpItemsAllShop.RootObject>(RestApi.getAPI_DressUp_GetItems(categoryId), "GET", null, "getAPI_DressUp_GetItems", itemsData =>
            {
                List<string> urls = new List<string>();
                foreach (DressUpItemsAllShop.Item item in itemsData.payload.items)
                {
                    urls.Add(item.media.icon);
                    urls.Add(item.media.image);
                }
                LoadImages(urls, () => BuildItems(itemsData.payload.items));
            });
        }

        private void BuildItems(List<DressUpItemsAllShop.Item> items)
        {
            foreach (DressUpItem view in itemViews) Destroy(view.gameObject);
            itemViews.Clear();

            foreach (DressUpItemsAllShop.Item item in items)
            {
                DressUpItem view = Instantiate(itemPrefab, itemParent);
                view.Init(item, AssetCache.instance.LoadSprite(item.media.icon));
                itemViews.Add(view);
            }
            RefreshItems();
        }

        private void RefreshItems()
        {
            // Marks come from local state, so they show changes made since opening, whether saved
            // or not.
            foreach (DressUpItem view in itemViews) view.Refresh(IsOwned(view.item), IsWorn(view.item));
        }

        private bool IsWorn(DressUpItemsAllShop.Item item)
        {
            DressUpItemsAllShop.Item current;
            // Worn means this exact item is the one held for its category; another item of the
            // same category does not count.
            return worn.TryGetValue(item.item_category_id, out current) && current.id == item.id;
        }

        private bool IsOwned(DressUpItemsAllShop.Item item)
        {
            return item.owned || ownedIds.Contains(item.id);
        }

        public void ItemClickEvent(DressUpItemsAllShop.Item item)
        {
            AudioManager.SharedInstance.PlayButtonClickedSound();

            // An item that is not owned is bought but not put on; a click after the purchase wears
            // it.
            if (!IsOwned(item))
            {
                BuyItem(item);
                return;
            }

            // Clicking the worn item leaves its category empty, and clicking another owned item
            // replaces it. Example: with item 12 worn in category 3, clicking item 15 of category
            // 3 makes worn[3] item 15.
            if (IsWorn(item))
                worn.Remove(item.item_category_id);
            else
                worn[item.item_category_id] = item;

            BuildAvatar();
            RefreshItems();
        }

        private void BuyItem(DressUpItemsAllShop.Item item)
        {
            Send<DressUpBuyingItems.RootObject>(RestApi.postAPI_DressUp_BuyItem(item.id), "POST", null, "postAPI_DressUp_BuyItem", bought =>
            {
                // The purchase response carries the avatar's new daily and premium energy, which
                // is stored before the item is marked owned.
                GameManager.instance.getGameData().UpdateEnergyInfo(bought.session.avatar.energy_daily, bought.session.avatar.energy_premium);
                ownedIds.Add(item.id);
                item.owned = true;
                RefreshItems();
            });
        }

        public void SaveClickEvent()
        {
            AudioManager.SharedInstance.PlayButtonClickedSound();

            DressUpAddItemAvatar.QueryParams body = new DressUpAddItemAvatar.QueryParams { bodies = new List<int>(), dressup = new List<int>() };
            foreach (DressUpItemsAllShop.Item item in worn.Values)
            {
                (bodyCategories.Contains(item.item_category_id) ? body.bodies : body.dressup).Add(item.id);
            }

            Send<DressUpAddItemAvatar.RootObject>(RestApi.postAPI_DressUp_AddItemAvatar(), "PUT", body, "postAPI_DressUp_AddItemAvatar", saved =>
            {
                PopupScreen.instance.DisplayPopupClickEvent(string.Empty, saved.payload.message, (MonoBehaviour)null, true);
            });
        }

        // The worn layers on screen, bodies first, in category order.
        private void BuildAvatar()
        {
            foreach (GameObject go in avatarObjects) Spawner.Destroy(go);
            avatarObjects.Clear();

            List<int> order = new List<int>();
            // Layers are drawn bodies first and then clothes, each in the order the categories
            // response gave, so clothes sit above bodies.
            foreach (DressUpCategoriesAllShop.Body body in categories.bodies) order.Add(body.id);
            foreach (DressUpCategoriesAllShop.Cloth cloth in categories.clothes) order.Add(cloth.id);

            foreach (int categoryId in order)
            {
                DressUpItemsAllShop.Item item;
                // Categories with nothing worn are skipped, and a worn item whose category is not
                // in the response is never drawn.
                if (!worn.TryGetValue(categoryId, out item)) continue;

                GameObject go = Spawner.Spawn("InGameAvatarElement");
                go.transform.SetParent(avatarHolder);
                go.transform.localScale = new Vector2(1, 1);
                go.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                // Each layer is placed after the ones already drawn, so later layers render over
                // earlier ones in the UI.
                go.transform.SetSiblingIndex(avatarObjects.Count);
                go.GetComponent<UnityEngine.UI.Image>().sprite = AssetCache.instance.LoadSprite(item.media.image);
                avatarObjects.Add(go);
            }
        }

        private void LoadImages(List<string> urls, Action done)
        {
            Dictionary<string, Asset> assets = new Dictionary<string, Asset>();
            foreach (string url in urls)
            {
                // Empty and repeated URLs are skipped; each URL is its own key and is stored as
                // "image_" plus its file name.
                if (string.IsNullOrEmpty(url) || assets.ContainsKey(url)) continue;
                assets.Add(url, new Asset { srcUrl = url, isExpirable = false, forceLocalFileName = "image_" + Path.GetFileName(url) });
            }

            // With nothing to fetch, AssetCache reports success at once. On failure, the error
            // retry runs LoadImages again with the same list, and files already cached are not
            // fetched again because none are expirable.
            AssetCache.instance.EnqueueResAndWait(assets, success =>
            {
                if (success) done();
                else GameManager.instance.Response_ErrorRetry(1, () => LoadImages(urls, done));
            });
        }

        private void Send<T>(string uri, string method, object body, string apiName, UnityAction<T> done) where T : global::poco.BaseRootObject
        {
            CSRequestHelper request = new CSRequestHelper
            {
                Uri = uri,
                Method = method,
                Headers = GameManager.instance.getGameData().buildAuthDict(),
                Body = body
            };

            ClientServerManager.SendServerCall<string>(request, response =>
            {
                T data = JsonUtility.FromJson<T>(response);

                // done is not called when Response_IsLoggedOut is true, nor when
                // Response_HasErrors is true; in the second case the errors are shown first.
                if (GameManager.instance.Response_IsLoggedOut(data)) return;
                if (GameManager.instance.Response_HasErrors(data))
                {
                    GameManager.instance.Response_ShowErrors(apiName, data, true);
                    return;
                }

                done(data);
            });
        }
    }
}
