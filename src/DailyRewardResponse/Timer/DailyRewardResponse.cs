/*
 * Reply shapes for the daily reward flow, split over three namespaces so each can reuse the names
 * Payload, Avatar and RootObject. Timer and Open each wrap a payload with a full avatar record:
 * Timer adds an integer timer, Open adds a date string. WatchVideo returns a message and a slim
 * avatar with id, both energy counts and chapter id. The Timer and Open avatar types are
 * field-for-field copies kept apart by namespace, so editing one leaves the other unchanged.
 */
using System;
using System.Collections.Generic;

namespace DailyRewardResponse.Timer
{
    [Serializable]
    public class RewardsCounters
    {
        public int video;
        public int woobi;
    }
    [Serializable]
    public class Notification
    {
        public bool game;
    }
    [Serializable]
    public class MobileData
    {
        public Notification notification;
    }
    [Serializable]
    public class Game
    {
        public bool enable;
        public int timer;
        public int step;
    }
    [Serializable]
    public class Ranking
    {
        public bool enable;
        public int timer;
    }
    [Serializable]
    public class Chest
    {
        public bool enable;
        public int timer;
    }
    [Serializable]
    public class Ads
    {
        public Game game;
        public Ranking ranking;
        public Chest chest;
    }
    [Serializable]
    public class Avatar
    {
        public int id;
        public string device_id;
        public string ad_id;
        public string udid;
        /// <summary>
        /// The referral fields, xp, rewarded_daily_at and rated_at are typed object, as are the
        /// purchases entries, so no concrete type is fixed for them here.
        /// </summary>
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
        /// <summary>
        /// Timestamps stay as strings; nothing in this file parses them.
        /// </summary>
        public string created_at;
        public string updated_at;
        public string name;
        public List<object> purchases;
        public Ads ads;
        /// <summary>
        /// counterVideoReward is camelCase among snake_case fields, so it binds only to a key with
        /// that exact spelling.
        /// </summary>
        public int counterVideoReward;
    }
    
    [Serializable]
    public class Payload
    {
        /// <summary>
        /// Integer timer; this file fixes no unit for it.
        /// </summary>
        public int timer;
        public Avatar avatar;
    }

    [Serializable]
    public class RootObject:global::poco.BaseRootObject
    {
        public Payload payload;
    }
}
namespace DailyRewardResponse.Open
{
    [Serializable]
    public class RewardsCounters
    {
        public int video;
        public int woobi;
    }
    [Serializable]
    public class Notification
    {
        public bool game;
    }
    [Serializable]
    public class MobileData
    {
        public Notification notification;
    }
    [Serializable]
    public class Game
    {
        public bool enable;
        public int timer;
        public int step;
    }
    [Serializable]
    public class Ranking
    {
        public bool enable;
        public int timer;
    }
    [Serializable]
    public class Chest
    {
        public bool enable;
        public int timer;
    }
    [Serializable]
    public class Ads
    {
        public Game game;
        public Ranking ranking;
        public Chest chest;
    }
    [Serializable]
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
        public List<object> purchases;
        public Ads ads;
        public int counterVideoReward;
    }
    [Serializable]
    public class Payload
    {
        /// <summary>
        /// Where Timer's payload has an int timer, Open's carries the date as a string.
        /// </summary>
        public string date;
        public Avatar avatar;
    }

    [Serializable]
    public class RootObject:global::poco.BaseRootObject
    {
        public Payload payload;
    }
}

namespace DailyRewardResponse.WatchVideo
{
    [Serializable]
    public class Payload
    {
        public string message;
        public Avatar avatar;
    }
    /// <summary>
    /// Holds only id, both energy counts and the chapter id, unlike the full Avatar records in
    /// Timer and Open.
    /// </summary>
    [Serializable]
    public class Avatar
    {
        public int id;
        public int energy_premium;
        public int energy_daily;
        public int chapter_id;
    }

    [Serializable]
    public class RootObject:global::poco.BaseRootObject
    {
        public Payload payload;
    }
}
