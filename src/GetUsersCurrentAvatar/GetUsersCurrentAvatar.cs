/*
 * Reply shape for the user's current avatar. The avatar fields sit directly in Payload, not under
 * a nested avatar as in DailyRewardResponse. Ad timers, reward counters and notification flags are
 * nested types. None of these classes carries the [Serializable] attribute that the same shapes
 * carry in DailyRewardResponse.
 */
using System.Collections.Generic;

namespace GetUsersCurrentAvatar
{
    public class RewardsCounters
    {
        public int video;
        public int woobi;
    }

    public class Notification
    {
        public bool game;
    }

    public class MobileData
    {
        public Notification notification;
    }

    public class Game
    {
        public bool enable;
        public int timer;
        public int step;
    }

    public class Ranking
    {
        public bool enable;
        public int timer;
    }

    public class Chest
    {
        public bool enable;
        public int timer;
    }

    public class Ads
    {
        public Game game;
        public Ranking ranking;
        public Chest chest;
    }

    public class Payload
    {
        public int id;
        public string device_id;
        public string ad_id;
        public string udid;
        /// <summary>
        /// The referral fields, xp, rewarded_daily_at, rated_at and the purchases entries are typed
        /// object, so their content is not fixed here.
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
        /// created_at and updated_at stay strings.
        /// </summary>
        public string created_at;
        public string updated_at;
        public string name;
        public List<object> purchases;
        public Ads ads;
        public int counterVideoReward;
    }

    public class RootObject:global::poco.BaseRootObject
    {
        public Payload payload;
    }
}
