/*
 * Reply shape for the full shop item list: each Item carries an id, a category id, a price, icon
 * and image strings, and an owned flag.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.poco
{
    /// <summary>
    /// Unlike the other DressUp holders, which are internal, this class is public, so code outside
    /// its assembly can use it.
    /// </summary>
    public class DressUpItemsAllShop
    {
        [Serializable]
        public class Media
        {
            public string icon;
            public string image;
        }

        [Serializable]
        public class Item
        {
            public int id;
            public int item_category_id;
            public int price;
            public DressUpItemsAllShop.Media media;
            public bool owned;
        }

        [Serializable]
        public class Payload
        {
            public List<DressUpItemsAllShop.Item> items;
        }

        [Serializable]
        public class RootObject : global::poco.BaseRootObject
        {
            public DressUpItemsAllShop.Payload payload;
        }
    }
}
