/*
 * Reply shape for the shop's category lists. The payload holds one list of body categories and one
 * of cloth categories, and each entry has an integer id plus name, icon and key strings.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.poco
{
    internal class DressUpCategoriesAllShop
    {
        /// <summary>
        /// Body and Cloth have the same four fields but stay separate types, so changing one shape
        /// leaves the other as it is.
        /// </summary>
        [Serializable]
        public class Body
        {
            public int id;
            public string name;
            public string icon;
            public string key;
        }

        [Serializable]
        public class Cloth
        {
            public int id;
            public string name;
            public string icon;
            public string key;
        }

        [Serializable]
        public class Payload
        {
            public List<DressUpCategoriesAllShop.Body> bodies;
            public List<DressUpCategoriesAllShop.Cloth> clothes;
        }
        [Serializable]
        public class Session
        {
            public bool promote;
            public bool dailyRewards;
        }

        [Serializable]
        public class RootObject : global::poco.BaseRootObject
        {
            public DressUpCategoriesAllShop.Payload payload;
        }
    }
}
