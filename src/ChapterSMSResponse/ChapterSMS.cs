/*
 * Holds serializable classes for a list of message items; unlike ChapterDataResponse, each Item
 * keeps its texts as a List of Text entries rather than fixed named slots, alongside media, name,
 * type, gender and npc_id.
 */
using System;
using System.Collections.Generic;

namespace ChapterSMSResponse
{
	[Serializable]
	public class Text
	{
		public string text;
	}

	[Serializable]
	public class Media
	{
		public string image;
		public string token;
		public string thumb;
	}

	[Serializable]
	public class Item
	{
		public string name;
		public List<Text> texts;
		public Media media;
		public string thumb;
		public string type;
		public int npc_id;
		public string gender;
	}

	[Serializable]
	public class Payload
	{	
		public List<Item> items;
	}
	
	[Serializable]
	public class RootObject : poco.BaseRootObject
	{
		public Payload payload;
	}
}
