/*
 * Holds serializable classes for grouped chapters: the Payload has one Chapter, a list of Items
 * groups each with its own groupId, groupName and chapter list, and a Promote block with an item's
 * links, asset and store URLs.
 */
using System;
using System.Collections.Generic;

namespace ChaptersGroupResponse
{
	[Serializable]
	public class Prices
	{
		public int restart;
		/// <summary>
		/// The @ prefix lets the keyword default serve as the field name, so the member is named
		/// default.
		/// </summary>
		public int @default;
	}

	[Serializable]
	public class Locked
	{
		public bool price;
		public bool parent;
	}

	[Serializable]
	public class Chapter
	{
		public int id;
		/// <summary>
		/// Nullable, so a chapter without a parent or group can hold null rather than 0.
		/// </summary>
		public int? chapter_parent_id;
		public int? chapter_group_id;
		public string title;
		public string slug;
		public string description;
		public string media;
		public object data;
		public int ordering;
		public int state;
		/// <summary>
		/// Typed as object, so callers must check the runtime type before using these values.
		/// </summary>
		public object free_until_at;
		public object opened_at;
		public object closed_at;
		public string created_at;
		public string updated_at;
		public Prices prices;
		public bool can_continue;
		public bool can_restart;
		public bool completed;
		public bool failed;
		public bool show_history;
		public bool show_options;
		public Locked locked;
	}
	
	[Serializable]
	public class Store
	{
		public string android;
		public string ios;
	}
	
	[Serializable]
	public class Asset
	{
		public string src;
		public string type;
	}

	[Serializable]
	public class Item
	{
		public string name;
		public string logo;
		public string button;
		public string url;
		public Asset asset;
		public Store store;
	}

	[Serializable]
	public class Promote
	{
		public string type;
		public Item item;
	}
	
	[Serializable]
	public class Items
	{
		public string groupId;
		public string groupName;
		public List<Chapter> items;
	}

	[Serializable]
	public class Payload
	{
		public Chapter chapter;
		public List<Items> items;
		public Promote promote;
	}
	
	[Serializable]
	public class RootObject : poco.BaseRootObject
	{
		public Payload payload;
	}

}
