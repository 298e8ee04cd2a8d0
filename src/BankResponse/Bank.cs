/*
 * Holds field-only serializable classes for a bank response: RootObject adds a Payload to the
 * shared base fields, and that Payload carries a list of Item offers plus a bestProductIndex int.
 */
using System;
using System.Collections.Generic;

namespace BankResponse
{
    [Serializable]
    public class Item
    {
        public string id;
        public string title;
        public string image;
        public string description;
        public int bonus;
        public double price;
        public string type;
        public int reward_default;
        public int reward;
        public int displayOrder;
    }

    [Serializable]
    public class Payload
    {
        public List<Item> items;
        public int bestProductIndex;
    }

	
    [Serializable]
    public class RootObject : poco.BaseRootObject
    {
		public Payload payload;
    }

}
