/*
 * Response shape whose payload pairs a username string with a full Avatar record. These classes
 * lack the Serializable attribute used in the other response files. The Avatar here also gives
 * referral_code, referral_completed, referral_id and xp concrete types instead of object.
 */
#pragma warning disable 0109

namespace PutAvatarUsernameResponse {
	public class PA {
		public int facebook_like;
	}

	/// <summary>
	/// referral_completed is an object that holds PA, whose facebook_like counter is an int.
	/// </summary>
	public class ReferralCompleted {
		public PA PA;
	}

	public class RewardsCounters {
		public int video;
		public int woobi;
	}

	public class Notification {
		public bool game;
	}

	public class MobileData {
		public Notification notification;
	}

	public class Game {
		public bool enable;
		public int timer;
		public int step;
	}

	public class Ranking {
		public bool enable;
		public int timer;
	}

	public class Chest {
		public bool enable;
		public int timer;
	}

	public class Ads {
		public Game game;
		public Ranking ranking;
		public Chest chest;
	}

	/// <summary>
	/// Same field layout as the Avatar in the purchase and chest-open responses, but declared
	/// separately in this namespace.
	/// </summary>
	public class Avatar {
		public int id;
		public object device_id;
		public string ad_id;
		public object udid;
		public string referral_code;
		public ReferralCompleted referral_completed;
		public int referral_id;
		public int chapter_id;
		public string country;
		public int energy_daily;
		public int energy_premium;
		public int slot;
		public int rewards_points;
		public RewardsCounters rewards_counters;
		public int level;
		public int xp;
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

	public class Payload {
		public string username;
		public Avatar avatar;
	}

	public class RootObject : poco.BaseRootObject
	{
		public Payload payload;
	}
	
}
