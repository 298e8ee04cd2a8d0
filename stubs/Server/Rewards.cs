// Stands in for the game's server: the free-energy rewards (daily calendar and random chest) and their timers.
using System;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        private readonly Random random = new Random();

        private JObject CalendarDay(JArray days, int index, bool completed)
        {
            var day = (JObject)days[index].DeepClone();
            day["completed"] = completed;
            return day;
        }

        /// <summary>While the timer runs the claimed day shows as current; after it, the next day, from day 1 again after the last.</summary>
        private JObject Calendar(User u)
        {
            var days = (JArray)calendar["days"];
            int timer = Seconds(u.CalendarAt);
            if (timer == 0 && u.CalendarClaimed == days.Count) u.CalendarClaimed = 0;
            var list = new JArray();
            for (int i = 0; i < days.Count; i++) list.Add(CalendarDay(days, i, i < u.CalendarClaimed));
            return new JObject
            {
                ["current"] = timer > 0 ? CalendarDay(days, u.CalendarClaimed - 1, true) : CalendarDay(days, u.CalendarClaimed, false),
                ["calendar"] = list,
                ["rewardVideo"] = calendar["rewardVideo"],
                ["timer"] = timer
            };
        }

        private void AddRewardRoutes()
        {
            On("GET", "rewards/calendar", true, c => Calendar(c.User));

            On("GET", "rewards/daily", true, c => new JObject { ["timer"] = Seconds(c.User.CalendarAt) });

            On("GET", "rewards/daily/(\\d+)/open", true, c =>
            {
                CheckAvatar(c);
                JObject day = (JObject)Calendar(c.User)["current"];
                if (Seconds(c.User.CalendarAt) > 0) throw new Fail("This reward is not ready yet.");
                int energy = Int(day["reward"]) + Int(day["bonus"]) + (c.Query["video"] == "1" ? Int(calendar["rewardVideo"]) : 0);
                c.User.EnergyPremium += energy;
                c.User.CalendarClaimed++;
                c.User.CalendarAt = DateTime.UtcNow.AddSeconds(Int(calendar["interval"]));
                return new JObject { ["opened"] = "true", ["energy"] = energy };
            });

            On("GET", "rewards/chest", true, c => new JObject { ["timer"] = Seconds(c.User.ChestAt) });

            On("GET", "rewards/chest/open", true, c =>
            {
                if (Seconds(c.User.ChestAt) > 0) throw new Fail("The chest is not ready yet.");
                JToken gatcha = config.SelectToken("game.ux.plugins.gatcha");
                JToken energy = gatcha.SelectToken("rewards.energy");
                int value = random.Next(Int(energy["amount"]["min"]), Int(energy["amount"]["max"]) + 1);
                c.User.EnergyPremium += value;
                c.User.ChestAt = DateTime.UtcNow.AddSeconds(Int(gatcha["time"]));
                return new JObject
                {
                    ["opened"] = "true",
                    ["energy"] = value,
                    ["items"] = new JArray(new JObject
                    {
                        ["type"] = "energy",
                        ["energyType"] = energy["type"],
                        ["value"] = value,
                        ["asset"] = gatcha.SelectToken("rewards.key.asset")
                    })
                };
            });
        }
    }
}
