/*
 * Request and reply shapes for adding dress-up and body items to an avatar. QueryParams sends the
 * chosen item ids. RootObject wraps a reply payload that holds a message plus the two id lists.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.poco
{
    internal class DressUpAddItemAvatar
    {
        [Serializable]
        public class Payload
        {
            public string message;
            public List<int> dressup;
            public List<int> bodies;
        }
    
        [Serializable]
        public class RootObject : global::poco.BaseRootObject
        {
            public DressUpAddItemAvatar.Payload payload;
        }
        [Serializable]
        public class QueryParams
        {
            public List<int> bodies;
            public List<int> dressup;
        }
    }
}
