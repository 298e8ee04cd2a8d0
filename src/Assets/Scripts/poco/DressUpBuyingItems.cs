/*
 * Reply shape for buying dress-up items: RootObject adds to BaseRootObject a payload holding only
 * a text message.
 */
using System;

namespace Assets.Scripts.poco
{
    internal class DressUpBuyingItems
    {
        [Serializable]
        public class Payload
        {
            public string message;
        }

    
        [Serializable]
        public class RootObject : global::poco.BaseRootObject
        {
            public DressUpBuyingItems.Payload payload;
        }
    }
}
