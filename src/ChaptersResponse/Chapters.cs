/*
 * Holds serializable classes for a flat chapter list: the Payload carries a counters int and a
 * list of Items with prices, lock flags and progress booleans.
 */
using System;
using System.Collections.Generic;

namespace ChaptersResponse
{
	[Serializable]
	public class Prices
	{
		public int restart;
		public int @default;
	}

	[Serializable]
	public class Locked
	{
		public bool price;
		public bool parent;
	}

	/// <summary>
	/// Field-for-field the same as ChaptersGroupResponse.Chapter but a distinct type, so a change
	/// to one shape must be copied to the other by hand.
	/// </summary>
	[Serializable]
	public class Item
	{
		public int id;
		public int? chapter_parent_id;
		public int? chapter_group_id;
		public string title;
		public string slug;
		public string description;
		public string media;
		public object data;
		public int ordering;
		public int state;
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
	public class Payload
	{
		public int counters;
		public List<Item> items;
	}
	
	[Serializable]
	public class RootObject : poco.BaseRootObject
	{
		public Payload payload;
	}

}
