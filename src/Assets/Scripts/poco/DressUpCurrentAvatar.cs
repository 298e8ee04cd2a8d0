/*
 * Reply shape for the avatar's current look. The payload lists the bodies and dress-up pieces,
 * each with id, category id, price and a media pair of image and icon strings. Beside the lists
 * sit two floats, ratio and bottom.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.poco
{
    internal class DressUpCurrentAvatar
    {
        [Serializable]
        public class Media
        {
            public string image;
            public string icon;
        }
    
        [Serializable]
        public class Dressup
        {
            /// <summary>
            /// The underscore spelling is kept because each public field name stands for the key of
            /// the same name in the data.
            /// </summary>
            public int id;
            public int item_category_id;
            public int price;
            public DressUpCurrentAvatar.Media media;
        }
        [Serializable]
        public class Body
        {
            public int id;
            public int item_category_id;
            public int price;
            public DressUpCurrentAvatar.Media media;
        }
    
        [Serializable]
        public class Payload
        {
            public List<DressUpCurrentAvatar.Body> bodies;
            public List<DressUpCurrentAvatar.Dressup> dressup;
            /// <summary>
            /// Plain floats read as they arrive; this file fixes no unit or range for ratio or
            /// bottom.
            /// </summary>
            public float ratio;
            public float bottom;
        }
    
        [Serializable]
        public class RootObject : global::poco.BaseRootObject
        {
            public DressUpCurrentAvatar.Payload payload;
        }
    }
}
