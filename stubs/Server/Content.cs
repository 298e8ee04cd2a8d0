// Stands in for the game's server: the big configuration, FAQ and support messages, promoted games, pictures and reports.
using System;
using System.Collections.Concurrent;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        private static readonly string[] IapStates = { "init", "canceled", "validation_error", "validated", "completed_error", "completed" };

        private JObject config, story, bank, dressup, calendar, faq, games, pictures;
        private JArray chapters;
        private int lastPurchaseId;

        /// <summary>A switch for tests: when set, the big configuration asks for an update to this version.</summary>
        public static string UpdateRequired;
        public static bool UpdateForce;
        /// <summary>What the game reported (purchase steps, ad shows, errors) as "address body", oldest first.</summary>
        public readonly ConcurrentQueue<string> Reports = new ConcurrentQueue<string>();

        private void LoadData()
        {
            config = Load("config.json");
            story = Load("chapters.json");
            chapters = (JArray)story["chapters"];
            bank = Load("bank.json");
            dressup = Load("dressup.json");
            calendar = Load("calendar.json");
            faq = Load("faq.json");
            games = Load("games.json");
            pictures = Load("pictures.json");
        }

        private JObject Promote()
        {
            return new JObject { ["type"] = "game", ["item"] = games["items"][0] };
        }

        private JToken Message(Call c, string what)
        {
            if (string.IsNullOrWhiteSpace(c.Str("message"))) throw new Fail("The message is empty.");
            Console.WriteLine("[server] " + what + ": " + c.Text);
            return new JObject { ["message"] = "Thank you, your message was sent." };
        }

        private void AddContentRoutes()
        {
            On("GET", "config", false, c =>
            {
                if (UpdateRequired == null) return config;
                var answer = (JObject)config.DeepClone();
                answer["game"]["updateRequired"] = UpdateRequired;
                answer["game"]["updateForce"] = UpdateForce ? "true" : "false";
                return answer;
            });

            On("GET", "support/faq", false, c => faq);
            On("POST", "support/contact", false, c => Message(c, "contact"));
            On("POST", "support/report", false, c => Message(c, "report"));

            On("GET", "games/promote", true, c => Promote());

            On("GET", "pictures", true, c => new JObject
            {
                ["items"] = new JArray(pictures["items"].Select(p => new JObject
                {
                    ["id"] = p["id"],
                    ["name"] = p["name"],
                    ["media"] = p["media"],
                    ["unlocked"] = (bool?)p["unlocked"] == true || c.User.Seen.Contains((string)p["media"])
                }))
            });

            On("POST", "reports/iap/(\\w+)", false, c =>
            {
                if (!IapStates.Contains(c.Args[0])) throw new Fail("Unknown purchase state.");
                int id = c.Args[0] == "init" ? ++lastPurchaseId : Int(c.Body?["purchase_id"]);
                Console.WriteLine("[server] purchase " + id + " " + c.Args[0] + ": " + c.Str("product_id"));
                Reports.Enqueue("reports/iap/" + c.Args[0] + " " + c.Text);
                return new JObject { ["success"] = true, ["purchase_id"] = id };
            });

            On("POST", "reports/analytics", false, c =>
            {
                Console.WriteLine("[server] ad shown: " + c.Text);
                Reports.Enqueue("reports/analytics " + c.Text);
                return new JObject { ["success"] = true };
            });

            On("POST", "reports/error", false, c =>
            {
                Console.WriteLine("[server] error report: " + c.Text);
                Reports.Enqueue("reports/error " + c.Text);
                return new JObject { ["success"] = true };
            });
        }
    }
}
