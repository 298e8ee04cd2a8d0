/*
 * Reply shape for items already bought: the payload holds a list of entries with id, category id,
 * price and media strings.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.poco
{
    internal class DressUpItemsAlreadyBought
    {
        [Serializable]
        public class Media
        {
            public string image;
            public string icon;
        }
    
        [Serializable]
        public class Dressing
        {
            public int id;
            public int item_category_id;
            public int price;
            public DressUpItemsAlreadyBought.Media media;
        }
    
        [Serializable]
        public class Payload
        {
            /// <summary>
            /// The list key here is dressing, where DressUpCurrentAvatar uses dressup, so the two
            /// replies cannot share one payload type.
            /// </summary>
            public List<DressUpItemsAlreadyBought.Dressing> dressing;
        }

    
        [Serializable]
        public class RootObject : global::poco.BaseRootObject
        {
            public DressUpItemsAlreadyBought.Payload payload;
        }
    }
}
