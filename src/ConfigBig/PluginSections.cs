/*
 * Declares field-only serializable classes for a nested feature configuration: bank and rewards
 * settings, ads switches split into web and mobile branches, game menu and display options, a
 * gatcha reward box, referral rewards and chapter settings. Most leaf classes hold just an enable
 * flag, with amounts, limits and URLs where a section needs them. Each nesting point has its own
 * type, so shapes repeated at different positions get numeric suffixes such as Block2 or Share3.
 */
using System;
using System.Collections.Generic;

namespace ConfigBig
{
	[Serializable]
	public class VideoReward
	{
		public bool enable;
		public int max;
		public int amount;
	}

	[Serializable]
	public class Default
	{
		public string name;
		public string code;
		public int language_id;
	}

	[Serializable]
	public class Item
	{
		public string name;
		public string code;
	}

	[Serializable]
	public class Bank
	{
		public bool enable;
		public VideoReward videoReward;
		/// <summary>
		/// The @ prefix lets the keyword default serve as the field name; Default holds a name,
		/// code and language_id.
		/// </summary>
		public Default @default;
	}

	[Serializable]
	public class Requirement
	{
		public int views;
	}

	[Serializable]
	public class Lottery
	{
		public bool enable;
		public int amount;
		public Requirement requirement;
	}

	[Serializable]
	public class Video
	{
		public int maxPerDay;
		public int amount;
		public bool enable;
	}

	[Serializable]
	public class Urls
	{
		public string web;
		public string mobile;
	}

	/// <summary>
	/// Ios and Android each hold a fixed set of int fields, five and three respectively, read by
	/// name like any other field.
	/// </summary>
	[Serializable]
	public class Ios
	{
		public int __invalid_name__9;
		public int __invalid_name__8;
		public int __invalid_name__7;
		public int __invalid_name__6;
		public int __invalid_name__5;
	}

	[Serializable]
	public class Android
	{
		public int __invalid_name__5;
		public int __invalid_name__4;
		public int __invalid_name__3;
	}

	[Serializable]
	public class Platform
	{
		public Ios ios;
		public Android android;
	}

	/// <summary>
	/// Ios2 is a separate type from Ios; Woobi holds both, one through platform and one directly as
	/// ios with iPhone and iPad ints.
	/// </summary>
	[Serializable]
	public class Ios2
	{
		public int iPhone;
		public int iPad;
	}

	[Serializable]
	public class Woobi
	{
		public int id;
		public bool enable;
		public string url;
		public Urls urls;
		public Platform platform;
		public Ios2 ios;
	}

	[Serializable]
	public class Game2
	{
		public bool enable;
	}

	[Serializable]
	public class Rewards
	{
		public bool enable;
		public int max;
		public int amount;
		public Video video;
		public Game2 game;
	}

	[Serializable]
	public class Collect
	{
		public bool enable;
	}

	[Serializable]
	public class Ranking
	{
		public bool enable;
	}

	[Serializable]
	public class Profil
	{
		public bool enable;
	}

	[Serializable]
	public class Notification
	{
		public bool enable;
	}

	[Serializable]
	public class Share
	{
		public bool enable;
	}

	[Serializable]
	public class Dollars
	{
		public bool enable;
	}

	[Serializable]
	public class Header
	{
		public bool enable;
	}

	[Serializable]
	public class Block
	{
		public bool enable;
	}

	[Serializable]
	public class Chapter
	{
		public Header header;
		public Block block;
	}

	/// <summary>
	/// Block2, Block3 and Block4 each match Block's single enable flag; the suffixes keep class
	/// names unique in this namespace so each nesting point gets its own type.
	/// </summary>
	[Serializable]
	public class Block2
	{
		public bool enable;
	}

	[Serializable]
	public class Share2
	{
		public Block2 block;
	}

	[Serializable]
	public class Web
	{
		public Chapter chapter;
		public Share2 share;
	}

	[Serializable]
	public class Block3
	{
		public bool enable;
	}

	[Serializable]
	public class Chapter2
	{
		public Block3 block;
	}

	[Serializable]
	public class Block4
	{
		public bool enable;
	}

	[Serializable]
	public class Share3
	{
		public Block4 block;
	}

	[Serializable]
	public class Interstitial
	{
		public bool enable;
	}

	[Serializable]
	public class Game3
	{
		public Interstitial interstitial;
	}

	[Serializable]
	public class Footer
	{
		public bool enable;
	}

	[Serializable]
	public class Header2
	{
		public bool enable;
	}

	[Serializable]
	public class Mobile
	{
		public Chapter2 chapter;
		public Share3 share;
		public Game3 game;
		public Footer footer;
		public Header2 header;
	}

	/// <summary>
	/// Web holds chapter header and block flags plus a share block, while Mobile adds game
	/// interstitial, footer and header flags.
	/// </summary>
	[Serializable]
	public class Ads
	{
		public Web web;
		public Mobile mobile;
	}

	[Serializable]
	public class Report
	{
		public bool enable;
	}

	[Serializable]
	public class History
	{
		public bool enable;
	}

	[Serializable]
	public class Options
	{
		public bool enable;
		public Report report;
		public History history;
	}

	[Serializable]
	public class Title
	{
		public bool enable;
	}

	[Serializable]
	public class Menu
	{
		public Options options;
		public Title title;
	}
	
	[Serializable]
	public class Energy
	{
		public bool enable;
	}

	[Serializable]
	public class Narrative
	{
		public string @default;
	}

	[Serializable]
	public class Keys
	{
		public string waiting;
	}

	[Serializable]
	public class Npc
	{
		public Keys keys;
	}
	
	[Serializable]
	public class Display
	{
		public Narrative narrative;
		public Npc npc;
	}

	/// <summary>
	/// Groups the in-game menu options, the energy switch and display settings for the narrative
	/// default and the npc waiting key.
	/// </summary>
	[Serializable]
	public class Game4
	{
		public Menu menu;
		public Energy energy;
		public Display display;
	}

	[Serializable]
	public class Npc2
	{
		public bool enable;
	}

	[Serializable]
	public class Guest
	{
		public bool enable;
		public bool popup;
	}
	
	[Serializable]
	public class Images
	{
		public string open;
		public string close;
	}

	[Serializable]
	public class Box
	{
		public Images images;
	}

	[Serializable]
	public class Key
	{
		public bool enable;
		public int step;
		public string asset;
		public string rand;
	}

	/// <summary>
	/// Plain max, min and round ints; nothing in this class checks that min is at most max.
	/// </summary>
	[Serializable]
	public class Amount
	{
		public int max;
		public int min;
		public int round;
	}

	[Serializable]
	public class Energy2
	{
		public bool enable;
		public string type;
		public Amount amount;
	}

	[Serializable]
	public class Rewards2
	{
		public Box box;
		public Key key;
		public Energy2 energy;
	}

	[Serializable]
	public class Gatcha
	{
		public bool enable;
		public int time;
		public Rewards2 rewards;
	}

	/// <summary>
	/// __invalid_type__0 and __invalid_type__1 share the same number and amount fields but are
	/// separate types, each used once by Invitation.
	/// </summary>
	[Serializable]
	public class __invalid_type__0
	{
		public int number;
		public int amount;
	}

	[Serializable]
	public class __invalid_type__1
	{
		public int number;
		public int amount;
	}

	[Serializable]
	public class Invitation
	{
		public bool enable;
		public __invalid_type__0 __invalid_name__0;
		public __invalid_type__1 __invalid_name__1;
	}

	[Serializable]
	public class Share4
	{
		public int amount;
	}

	[Serializable]
	public class Like
	{
		public int amount;
	}

	[Serializable]
	public class Facebook
	{
		public Share4 share;
		public Like like;
	}

	[Serializable]
	public class Share5
	{
		public int amount;
	}

	[Serializable]
	public class Twitter
	{
		public Share5 share;
	}

	/// <summary>
	/// Collects the invitation tiers and the per-network share and like amounts under one enable
	/// flag.
	/// </summary>
	[Serializable]
	public class Referral
	{
		public bool enable;
		public Invitation invitation;
		public Facebook facebook;
		public Twitter twitter;
	}
	
	[Serializable]
	public class Likes
	{
		public bool enable;
	}

	/// <summary>
	/// A non-generic class named List does not clash with the imported generic List&lt;T&gt;, since
	/// C# tells types apart by type-parameter count.
	/// </summary>
	[Serializable]
	public class List
	{
		public string type;
	}

	[Serializable]
	public class History2
	{
		public string show;
	}

	/// <summary>
	/// Gathers chapter settings: a likes flag, a list type string and a history show string.
	/// </summary>
	[Serializable]
	public class Chapter3
	{
		public Likes likes;
		public List list;
		public History2 history;
	}

	[Serializable]
	public class Play
	{
		public bool enable;
	}
	
	[Serializable]
	public class Completed
	{
		public bool enable;
	}
}
