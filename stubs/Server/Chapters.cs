// Stands in for the game's server: the chapter list, chapter play (steps, answers, energy), assets and SMS history.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        private static readonly string[] PlanLists = { "modes", "elements", "filters", "events", "functions" };

        private JObject Chapter(int id)
        {
            return (JObject)chapters.FirstOrDefault(ch => Int(ch["id"]) == id);
        }

        private static JArray Steps(JObject chapter)
        {
            return (JArray)chapter["steps"];
        }

        private int Place(User u, int chapterId)
        {
            int pos;
            return u.Places.TryGetValue(chapterId, out pos) ? pos : 0;
        }

        private bool Finished(User u, JObject chapter)
        {
            return Place(u, Int(chapter["id"])) >= Steps(chapter).Count;
        }

        private bool Locked(User u, JObject chapter)
        {
            int parent = Int(chapter["parent"]);
            return parent != 0 && !u.Completed.Contains(parent);
        }

        private JObject ChapterInfo(User u, JObject chapter, int groupId)
        {
            int id = Int(chapter["id"]);
            bool completed = Finished(u, chapter);
            return new JObject
            {
                ["id"] = id,
                ["chapter_parent_id"] = chapter["parent"],
                ["chapter_group_id"] = groupId,
                ["title"] = chapter["title"],
                ["slug"] = chapter["slug"],
                ["description"] = chapter["description"],
                ["media"] = chapter["media"],
                ["ordering"] = id,
                ["state"] = 1,
                ["prices"] = new JObject { ["restart"] = 0, ["default"] = 0 },
                ["can_continue"] = Place(u, id) > 0 && !completed,
                ["can_restart"] = completed,
                ["completed"] = completed,
                ["locked"] = new JObject { ["price"] = false, ["parent"] = Locked(u, chapter) }
            };
        }

        private int GroupOf(int chapterId)
        {
            JToken g = story["groups"].FirstOrDefault(x => x["chapters"].Any(id => (int)id == chapterId));
            return g == null ? 0 : Int(g["id"]);
        }

        /// <summary>The step at pos with every list the client walks present, and the place last set at or before it.</summary>
        private JObject StepPayload(User u, JObject chapter, int pos, bool animated)
        {
            JArray steps = Steps(chapter);
            JObject plan = (JObject)steps[pos]["plan"].DeepClone();
            foreach (string key in PlanLists)
                if (plan[key] == null) plan[key] = new JArray();
            foreach (JObject el in plan["elements"])
            {
                if (el["texts"] == null) el["texts"] = new JObject();
                for (int i = 0; i <= 10; i++)
                    if (el["texts"]["a" + i] == null) el["texts"]["a" + i] = new JObject { ["text"] = null };
                if (!animated) el.Remove("animation");
            }
            foreach (JToken ev in plan["events"])
                if ((string)ev["name"] == "image") u.Seen.Add((string)ev["file"]);
            JToken place = null;
            for (int i = pos; i >= 0 && place == null; i--) place = steps[i]["place"];
            return new JObject { ["plan"] = plan, ["place"] = place == null ? null : place.DeepClone() };
        }

        private static JObject Speaker(JToken plan)
        {
            return (JObject)(plan["elements"] ?? new JArray()).FirstOrDefault(e => (bool?)e["speaker"] == true);
        }

        /// <summary>The texts of an element in slot order a0..a10, empty slots left out.</summary>
        private static List<string> Texts(JObject el)
        {
            var list = new List<string>();
            for (int i = 0; i <= 10; i++)
            {
                JToken t = el == null ? null : el.SelectToken("texts.a" + i + ".text");
                if (t != null && t.Type == JTokenType.String) list.Add((string)t);
            }
            return list;
        }

        private static int Choices(JToken plan)
        {
            JObject me = Speaker(plan);
            int n = Texts(me).Count;
            return me != null && (string)me["type"] == "me" && me["inputs"] == null && n > 1 ? n : 1;
        }

        /// <summary>Keeps what was said on a step in SMS mode, for the phone's history.</summary>
        private static void LogSms(User u, JToken plan, int answer)
        {
            JObject el = Speaker(plan);
            if (el == null || !(plan["modes"] ?? new JArray()).Any(m => (string)m == "sms")) return;
            List<string> texts = Texts(el);
            string text = Choices(plan) > 1 ? texts[answer - 1] : string.Join("", texts);
            u.Sms.Add(new JObject
            {
                ["name"] = el["name_alias"] ?? el["name"],
                ["texts"] = new JArray(new JObject { ["text"] = text }),
                ["media"] = el["media"],
                ["type"] = el["type"],
                ["npc_id"] = plan["npc_id"],
                ["gender"] = el["gender"]
            });
        }

        private JToken Answer(Call c, int answer)
        {
            User u = c.User;
            JObject chapter = Chapter(u.ChapterId);
            JArray steps = Steps(chapter);
            int pos = Place(u, u.ChapterId);
            bool animated = c.Query["animated"] == "1";
            if (Finished(u, chapter)) throw new Fail("This chapter is completed.");
            JToken plan = steps[pos]["plan"];
            if (answer < 1 || answer > Choices(plan)) throw new Fail("Unknown answer.");
            JObject me = Speaker(plan);
            if (me != null && me["inputs"] != null && string.IsNullOrWhiteSpace((string)c.Body?.SelectToken("inputs.1")))
                throw new Fail("Please type your answer.");

            int cost = Int(config.SelectToken("game.ux.chapter.price.answer"));
            if (u.EnergyDaily + u.EnergyPremium < cost)
            {
                JObject payload = StepPayload(u, chapter, pos, animated);
                payload["events"] = new JObject { ["bank"] = "consumable" };
                return payload;
            }
            Spend(u, cost);
            LogSms(u, plan, answer);
            u.Places[u.ChapterId] = ++pos;
            if (pos < steps.Count) return StepPayload(u, chapter, pos, animated);

            u.Completed.Add(u.ChapterId);
            JToken next = chapter["next"];
            if (Int(next) != 0) u.ChapterId = Int(next);
            var end = new JObject();
            foreach (string key in PlanLists) end[key] = new JArray();
            return new JObject
            {
                ["plan"] = end,
                ["events"] = new JObject { ["chapter"] = new JObject { ["state"] = "completed", ["next"] = next } }
            };
        }

        private void AddChapterRoutes()
        {
            On("GET", "chapters/groups", true, c => new JObject
            {
                ["chapter"] = ChapterInfo(c.User, Chapter(c.User.ChapterId), GroupOf(c.User.ChapterId)),
                ["items"] = new JArray(story["groups"].Select(g => new JObject
                {
                    ["groupId"] = ((int)g["id"]).ToString(),
                    ["groupName"] = g["name"],
                    ["items"] = new JArray(g["chapters"].Select(id => ChapterInfo(c.User, Chapter((int)id), (int)g["id"])))
                })),
                ["promote"] = Promote()
            });

            On("PUT", "chapters/(\\d+)/start", true, c =>
            {
                JObject chapter = Chapter(int.Parse(c.Args[0]));
                if (chapter == null) throw new Fail("Unknown chapter.");
                if (Locked(c.User, chapter)) throw new Fail("This chapter is locked: finish the one before it first.");
                int id = Int(chapter["id"]);
                if (Finished(c.User, chapter)) throw new Fail("This chapter is completed: restart it to play it again.");
                c.User.ChapterId = id;
                return StepPayload(c.User, chapter, Place(c.User, id), false);
            });

            On("PUT", "chapters/(\\d+)/restart", true, c =>
            {
                JObject chapter = Chapter(int.Parse(c.Args[0]));
                int id = Int(chapter?["id"]);
                if (chapter == null || !Finished(c.User, chapter)) throw new Fail("Only a completed chapter can be restarted.");
                c.User.Places[id] = 0;
                c.User.ChapterId = id;
                return StepPayload(c.User, chapter, 0, false);
            });

            On("PUT", "chapters/answer/(\\d+)", true, c => Answer(c, int.Parse(c.Args[0])));

            On("GET", "chapters/assets", true, c =>
            {
                var npcs = new Dictionary<int, Dictionary<string, string>>();
                var places = new Dictionary<int, Dictionary<string, string>>();
                foreach (JToken step in Steps(Chapter(c.User.ChapterId)))
                {
                    JToken place = step["place"];
                    if (place != null) Asset(places, Int(place["id"]), place["token"], place["image"]);
                    foreach (JToken el in step.SelectToken("plan.elements") ?? new JArray())
                        if (el["media"] != null) Asset(npcs, Int(el["npc_id"]), el["media"]["token"], el["media"]["image"]);
                }
                return new JObject { ["npcs"] = AssetList(npcs), ["places"] = AssetList(places) };
            });

            On("GET", "chapters/sms/(\\d+)", true, c =>
            {
                if (!chapters.Any(ch => Steps((JObject)ch).Any(s => (string)s.SelectToken("plan.npc_id") == c.Args[0])))
                    throw new Fail("Unknown character.");
                return new JObject { ["items"] = new JArray(c.User.Sms.Where(s => (string)s["npc_id"] == c.Args[0])) };
            });
        }

        private static void Asset(Dictionary<int, Dictionary<string, string>> into, int id, JToken token, JToken url)
        {
            if (token == null || url == null) return;
            if (!into.ContainsKey(id)) into[id] = new Dictionary<string, string>();
            into[id][(string)token] = (string)url;
        }

        private static JArray AssetList(Dictionary<int, Dictionary<string, string>> assets)
        {
            return new JArray(assets.Select(a => new JObject
            {
                ["id"] = a.Key,
                ["items"] = new JArray(a.Value.Select(i => new JObject { ["token"] = i.Key, ["url"] = i.Value }))
            }));
        }
    }
}
