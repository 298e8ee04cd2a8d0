/*
 * Shapes for reading a username with its integer price, plus an input params type that carries a
 * username string.
 */
using System;

namespace GetUserName
{
    [Serializable]
    public class Payload
    {
        public string username;
        public int price;
    }

    [Serializable]
    public class RootObject:global::poco.BaseRootObject
    {
        public Payload payload;
    }
    [Serializable]
    public class WelsanoChangeUserNameInputParams
    {
        public string username;
    }
}
