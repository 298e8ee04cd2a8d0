/*
 * Response shapes for three chest requests, each in its own namespace with its own Payload, Avatar
 * and RootObject. Timer returns a timer value, a reduced Avatar and a list of Collectables. Open
 * returns the opened string, an energy amount, the full Avatar and the reward Items. WatchVideo
 * returns a message and the reduced Avatar. Because each namespace declares its own Avatar, the
 * name resolves to a different shape depending on which namespace is in scope.
 */
using System;
using System.Collections.Generic;

#pragma warning disable 0109
namespace RandomChestResponse.Timer {

	[Serializable]
	public class Collectable {
		public int id;
		public string path;
	}

	/// <summary>
	/// timer is a plain int, and collectables is a list of id/path pairs.
	/// </summary>
	[Serializable]
	public class Payload {
		public int timer;
		public Avatar avatar;
		public List<Collectable> collectables;
	}

	[Serializable]
	public class Avatar {
		public int id;
		public int energy_premium;
		public int energy_daily;
		public int chapter_id;
	}

	[Serializable]
	public class RootObject : poco.BaseRootObject
	{
		public Payload payload;
	}
}

namespace RandomChestResponse.Open {

	[Serializable]
	public class RewardsCounters {
		public int video;
		public int woobi;
	}

	[Serializable]
	public class Notification {
		public bool game;
	}

	[Serializable]
	public class MobileData {
		public Notification notification;
	}

	[Serializable]
	public class Game {
		public bool enable;
		public int timer;
		public int step;
	}

	[Serializable]
	public class Ranking {
		public bool enable;
		public int timer;
	}

	[Serializable]
	public class Chest {
		public bool enable;
		public int timer;
	}

	[Serializable]
	public class Ads {
		public Game game;
		public Ranking ranking;
		public Chest chest;
	}

	[Serializable]
	public class Avatar {
		public int id;
		public string device_id;
		public string ad_id;
		public string udid;
		public object referral_code;
		public object referral_completed;
		public object referral_id;
		public int chapter_id;
		public string country;
		public int energy_daily;
		public int energy_premium;
		public int slot;
		public int rewards_points;
		public RewardsCounters rewards_counters;
		public int level;
		public object xp;
		public int notifications_unread;
		public MobileData mobile_data;
		public object rewarded_daily_at;
		public object rated_at;
		public string created_at;
		public string updated_at;
		public string name;
		public System.Collections.Generic.List<object> purchases;
		public Ads ads;
		public int counterVideoReward;
	}

	/// <summary>
	/// One reward from an opened chest: type and energyType strings, an int value and an asset
	/// string.
	/// </summary>
	[Serializable]
	public class Item {
		public string type;
		public string energyType;
		public int value;
		public string asset;
	}

	/// <summary>
	/// opened is a string here, not a bool, and energy is an int kept apart from the avatar's
	/// energy pools.
	/// </summary>
	[Serializable]
	public class Payload {
		public string opened;
		public int energy;
		public Avatar avatar;
		public System.Collections.Generic.List<Item> items;
	}

	[Serializable]
	public class RootObject : poco.BaseRootObject
	{
		public Payload payload;
	}

}

namespace RandomChestResponse.WatchVideo {

	[Serializable]
	public class Payload {
		public string message;
		public Avatar avatar;
	}

	/// <summary>
	/// Holds only the id, both energy counters and the chapter, the same reduced shape as the Timer
	/// avatar.
	/// </summary>
	[Serializable]
	public class Avatar {
		public int id;
		public int energy_premium;
		public int energy_daily;
		public int chapter_id;
	}

	[Serializable]
	public class RootObject : poco.BaseRootObject
	{
		public Payload payload;
	}
}
