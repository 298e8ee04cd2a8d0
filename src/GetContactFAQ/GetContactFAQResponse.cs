/*
 * Shapes for the contact FAQ call: InputParams sends a token, and the reply holds a list of items
 * with id, name, description and a show_button flag.
 */
using System;
using System.Collections.Generic;

namespace GetContactFAQ
{
    [Serializable]
    public class Item
    {
        public int id;
        public string name;
        public string description;
        public bool show_button;
    }
    [Serializable]
    public class Payload
    {
        public List<Item> items;
    }
    [Serializable]
    public class RootObject:global::poco.BaseRootObject
    {
        public Payload payload;
    }
    [Serializable]
    public class InputParams
    {
        public string token;
    }
}
