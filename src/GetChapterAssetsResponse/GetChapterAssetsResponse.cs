/*
 * Reply shape listing a chapter's assets: the payload has npcs and places, each with an integer id
 * and a list of token and url pairs. Item and Item2 share one shape but stay separate types.
 */
using System;
using System.Collections.Generic;

namespace GetChapterAssetsResponse
{
    [Serializable]
    public class Item
    {
        public string token;
        public string url;
    }
    [Serializable]
    public class Npc
    {
        public int id;
        public List<Item> items;
    }
    [Serializable]
    public class Item2
    {
        public string token;
        public string url;
    }
    [Serializable]
    public class Place
    {
        public int id;
        public List<Item2> items;
    }
    [Serializable]
    public class Payload
    {
        public List<Npc> npcs;
        public List<Place> places;
    }
    [Serializable]
    public class RootObject:global::poco.BaseRootObject
    {
        public Payload payload;
    }
}
