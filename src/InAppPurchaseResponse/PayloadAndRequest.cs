/*
 * Data shapes for the in-app purchase exchange with the server. RootObject wraps a Payload that
 * carries a message, the updated Avatar, the recorded Purchase and a duplicate flag. The INPUT
 * region holds the request bodies sent from each store platform. Android and Apple requests share
 * the product, transaction and client-version fields through an abstract base, and each adds its
 * own store proof.
 */
using System.Xml.Serialization;
using UnityEngine;

#pragma warning disable 0109
namespace InAppPurchaseResponse
{
	/// <summary>
	/// Groups the ad settings for the game, ranking and chest features.
	/// </summary>
	[System.Serializable]
	public class Ads
	{
		public Game game;
		public Ranking ranking;
		public Chest chest;
	}

	/// <summary>
	/// Player profile returned with a purchase, including energy pools, level, counters and nested
	/// ad settings.
	/// </summary>
	[System.Serializable]
	public class Avatar
	{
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

	[System.Serializable]
	public class Purchase
	{
		public string id;
		public string name;
		public string sku;
		public string category;
		public double price;
		public string currency;
		public int reward;
		public int quantity;
	}

	[System.Serializable]
	public class Payload
	{
		public string message;
		public Avatar avatar;
		public Purchase purchase;
        public bool duplicate;
	}

	/// <summary>
	/// Declares no fields, so none of the content of the matching response object is kept.
	/// </summary>
	[System.Serializable]
	public class Token
	{
	}

	[System.Serializable]
	public class Claims
	{
	}

	[System.Serializable]
	public class Connection
	{
	}

	/// <summary>
	/// Describes one query entry: its text, bound values, timing and connection.
	/// </summary>
	[System.Serializable]
	public class Query
	{
		public string sql;
		public System.Collections.Generic.List<object> bindings;
		public double time;
		public Connection connection;
		public string connectionName;
	}

	[System.Serializable]
	public class Queries
	{
		public int counter;
		public System.Collections.Generic.List<Query> queries;
		public string time;
	}

	[System.Serializable]
	public class Timer
	{
		public string bootstrap;
		public string request;
		public string request_job;
		public string total;
	}

	[System.Serializable]
	public class Version
	{
		public string date;
		public string number;
		public string releases;
	}

	[System.Serializable]
	public class Debug
	{
		public string resource;
		public string host;
		public Token token;
		public Claims claims;
		public Queries queries;
		public Timer timer;
		public Version version;
		public string phpversion;
	}

	/// <summary>
	/// Adds the purchase payload to the members inherited from poco.BaseRootObject.
	/// </summary>
	[System.Serializable]
	public class RootObject : poco.BaseRootObject
	{
		public Payload payload;
	}
	
	
    #region INPUT
	/// <summary>
	/// Abstract, so it cannot be created directly; a request uses a platform subclass such as the
	/// two below.
	/// </summary>
	[System.Serializable]
	public abstract class IAPInputParams
	{
		public string productId;
		public string transactionId;
		public string clientVersion;
	}

	[System.Serializable]
	public class InputParamsAndroid : IAPInputParams
	{
		public string purchaseToken;
	}
	
	[System.Serializable]
	public class InputParamsApple : IAPInputParams
	{
		public string transactionReceipt;
	}
	#endregion
	
}
