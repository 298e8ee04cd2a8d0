/*
 * Nested parts of an avatar record kept in their own namespace: reward counters, notification
 * flags and per-feature ad settings. Each is [Serializable], like its copy in DailyRewardResponse.
 */
using System;

namespace InAppPurchaseResponse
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
    /// <summary>
    /// Game has a step beside enable and timer; Ranking and Chest carry only enable and timer.
    /// </summary>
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
}
