// Stands in for the game's server: users, session tokens, avatars and their energy.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        private static readonly TimeSpan TokenLifetime = TimeSpan.FromDays(30);

        private class User
        {
            public int Id;
            public int AvatarId;
            public bool Guest = true;
            public string Email;
            public string Password;
            public string Name = "";
            public string FacebookId;
            public string AdId;
            public int EnergyDaily;
            public int EnergyPremium;
            public DateTime RefillDay;
            public int ChapterId;
            public Dictionary<int, int> Places = new Dictionary<int, int>();
            public HashSet<int> Completed = new HashSet<int>();
            public List<JObject> Sms = new List<JObject>();
            public HashSet<string> Seen = new HashSet<string>();
            public DateTime ChestAt;
            public DateTime CalendarAt;
            public int CalendarClaimed;
            public HashSet<int> Owned = new HashSet<int>();
            public List<int> Worn = new List<int>();
        }

        /// <summary>What the server keeps between starts: users, session tokens (user id, expiry) and the last user id.</summary>
        private class State
        {
            public List<User> Users = new List<User>();
            public Dictionary<string, Tuple<int, DateTime>> Tokens = new Dictionary<string, Tuple<int, DateTime>>();
            public int LastUserId;
        }

        private State state = new State();

        private User FindUser(string token)
        {
            Tuple<int, DateTime> t;
            if (token == null || !state.Tokens.TryGetValue(token, out t)) return null;
            User u = state.Users.FirstOrDefault(x => x.Id == t.Item1);
            if (t.Item2 < DateTime.UtcNow || u == null)
            {
                state.Tokens.Remove(token);
                return null;
            }
            return u;
        }

        private User NewUser(string adId)
        {
            state.LastUserId++;
            var u = new User
            {
                Id = state.LastUserId,
                AvatarId = 1000 + state.LastUserId,
                AdId = adId,
                EnergyDaily = Int(config.SelectToken("game.ux.player.energy.daily")),
                EnergyPremium = Int(config.SelectToken("game.ux.player.energy.start")),
                RefillDay = DateTime.UtcNow.Date,
                ChapterId = Int(chapters[0]["id"]),
            };
            foreach (JToken item in dressup["avatar"]) u.Worn.Add((int)item);
            state.Users.Add(u);
            return u;
        }

        /// <summary>Daily energy is filled up again on the first call of each day.</summary>
        private void Refill(User u)
        {
            if (u.RefillDay == DateTime.UtcNow.Date) return;
            u.RefillDay = DateTime.UtcNow.Date;
            u.EnergyDaily = Math.Max(u.EnergyDaily, Int(config.SelectToken("game.ux.player.energy.daily")));
        }

        private void Spend(User u, int amount)
        {
            int fromDaily = Math.Min(amount, u.EnergyDaily);
            u.EnergyDaily -= fromDaily;
            u.EnergyPremium -= amount - fromDaily;
        }

        private JObject Session(User u)
        {
            return new JObject
            {
                ["promote"] = true,
                ["dailyRewards"] = Seconds(u.CalendarAt) == 0,
                ["expired"] = false,
                ["avatar"] = new JObject
                {
                    ["id"] = u.AvatarId,
                    ["energy_daily"] = u.EnergyDaily,
                    ["energy_premium"] = u.EnergyPremium,
                    ["chapter_id"] = u.ChapterId
                },
                ["ads"] = new JObject { ["intertistial"] = true, ["banner"] = true, ["native"] = true }
            };
        }

        /// <summary>Signs the call in as u: a new token, and the answer's session is u's.</summary>
        private JToken SignIn(Call c, User u, string message)
        {
            string token = Guid.NewGuid().ToString("N");
            state.Tokens[token] = Tuple.Create(u.Id, DateTime.UtcNow + TokenLifetime);
            c.User = u;
            return new JObject
            {
                ["message"] = message,
                ["token"] = token,
                ["user"] = new JObject
                {
                    ["id"] = u.Guest ? 0 : u.Id,
                    ["guest"] = u.Guest,
                    ["email"] = u.Email,
                    ["username"] = u.Name,
                    ["ad_id"] = u.AdId,
                    ["facebook_id"] = u.FacebookId,
                    ["created_at"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss")
                }
            };
        }

        private User ByEmail(string email)
        {
            return state.Users.FirstOrDefault(u => u.Email != null && string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>A guest signing up keeps the guest's avatar and progress.</summary>
        private User GuestOrNew(Call c)
        {
            return c.User != null && c.User.Guest ? c.User : NewUser(c.Str("adId"));
        }

        private void CheckAvatar(Call c)
        {
            if (c.Args[0] != c.User.AvatarId.ToString()) throw new Fail("Unknown avatar.");
        }

        private int NamePrice(User u)
        {
            return u.Name.Length == 0 ? 0 : Int(config.SelectToken("game.ux.plugins.replay.username.price"));
        }

        private void AddAccountRoutes()
        {
            On("POST", "users", false, c =>
            {
                string email = c.Str("email"), password = c.Str("password");
                if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
                    throw new Fail("E-mail and password are needed.");
                if (ByEmail(email) != null) throw new Fail("This e-mail is already used by another account.");
                User u = GuestOrNew(c);
                u.Guest = false;
                u.Email = email;
                u.Password = password;
                if (!string.IsNullOrEmpty(c.Str("username"))) u.Name = c.Str("username");
                return SignIn(c, u, "Your account is created.");
            });

            On("PUT", "users", false, c =>
            {
                if (string.IsNullOrEmpty(c.Str("email")) && string.IsNullOrEmpty(c.Str("password")))
                    return SignIn(c, NewUser(c.Str("adId")), "Welcome!");
                User u = ByEmail(c.Str("email") ?? "");
                if (u == null) throw new Fail("No account uses this e-mail.");
                if (u.Password != c.Str("password")) throw new Fail("Wrong password.");
                return SignIn(c, u, "Signed in.");
            });

            On(null, "users/facebook(/register)?", false, c =>
            {
                string fbId = c.Str("facebook_id"), email = c.Str("email");
                if (string.IsNullOrEmpty(fbId)) throw new Fail("Facebook sign-in failed.");
                User u = state.Users.FirstOrDefault(x => x.FacebookId == fbId);
                if (u == null && !string.IsNullOrEmpty(email)) u = ByEmail(email);
                if (u == null)
                {
                    u = GuestOrNew(c);
                    u.Email = email;
                    u.Name = c.Str("username") ?? "";
                }
                u.Guest = false;
                u.FacebookId = fbId;
                return SignIn(c, u, "Signed in with Facebook.");
            });

            On("POST", "users/password", false, c =>
            {
                string email = c.Str("email") ?? "";
                if (ByEmail(email) == null) throw new Fail("No account uses this e-mail.");
                return new JObject { ["message"] = "A link to choose a new password was sent to " + email + "." };
            });

            On("DELETE", "(users|avatars)/me", true, c =>
            {
                state.Users.Remove(c.User);
                c.User = null;
                return new JObject { ["message"] = "Your account is deleted." };
            });

            On("DELETE", "avatars/me/cache", true, c => new JObject { ["message"] = "Cache cleared." });

            On("GET", "avatars/(\\d+)/username", true, c =>
            {
                CheckAvatar(c);
                return new JObject { ["username"] = c.User.Name, ["price"] = NamePrice(c.User) };
            });

            On("PUT", "avatars/(\\d+)/username", true, c =>
            {
                CheckAvatar(c);
                string name = (c.Str("username") ?? "").Trim();
                if (name.Length == 0) throw new Fail("The name is empty.");
                int price = NamePrice(c.User);
                if (c.User.EnergyPremium < price) throw new Fail("You do not have enough energy to change your name.");
                c.User.EnergyPremium -= price;
                c.User.Name = name;
                return new JObject { ["username"] = name, ["price"] = NamePrice(c.User) };
            });
        }
    }
}
