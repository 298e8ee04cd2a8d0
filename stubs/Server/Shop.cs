// Stands in for the game's server: the bank (in-app products; no purchase can be verified here) and the dress-up shop.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        private JObject Item(int id)
        {
            return (JObject)dressup["items"].FirstOrDefault(i => Int(i["id"]) == id);
        }

        private bool IsBody(JToken item)
        {
            return dressup.SelectToken("categories.bodies").Any(cat => Int(cat["id"]) == Int(item["item_category_id"]));
        }

        private static bool Owns(User u, JToken item)
        {
            return Int(item["price"]) == 0 || u.Owned.Contains(Int(item["id"]));
        }

        private JArray Worn(User u, bool bodies)
        {
            return new JArray(u.Worn.Select(Item).Where(i => IsBody(i) == bodies));
        }

        private JObject Avatar(User u)
        {
            return new JObject { ["bodies"] = Worn(u, true), ["dressup"] = Worn(u, false), ["ratio"] = dressup["ratio"], ["bottom"] = dressup["bottom"] };
        }

        private void AddShopRoutes()
        {
            On("GET", "bank", false, c => bank);

            On("POST", "bank/purchase", true, c =>
            {
                string product = c.Str("productId");
                if (!bank["items"].Any(i => (string)i["id"] == product)) throw new Fail("Unknown product.");
                throw new Fail("The purchase could not be verified.");
            });

            On("GET", "dressup/categories", true, c => dressup["categories"]);

            On("GET", "dressup/categories/(\\d+)/items", true, c =>
            {
                int category = int.Parse(c.Args[0]);
                if (!dressup.SelectTokens("categories.*[*]").Any(cat => Int(cat["id"]) == category)) throw new Fail("Unknown category.");
                var items = new JArray();
                foreach (JToken item in dressup["items"].Where(i => Int(i["item_category_id"]) == category))
                {
                    JToken copy = item.DeepClone();
                    copy["owned"] = Owns(c.User, item);
                    items.Add(copy);
                }
                return new JObject { ["items"] = items };
            });

            On("GET", "dressup/items", true, c => new JObject
            {
                ["dressing"] = new JArray(dressup["items"].Where(i => Owns(c.User, i)))
            });

            On("POST", "dressup/items/(\\d+)", true, c =>
            {
                JObject item = Item(int.Parse(c.Args[0]));
                if (item == null) throw new Fail("Unknown item.");
                if (Owns(c.User, item)) throw new Fail("You already have this item.");
                int price = Int(item["price"]);
                if (c.User.EnergyPremium < price) throw new Fail("You do not have enough energy to buy this item.");
                c.User.EnergyPremium -= price;
                c.User.Owned.Add(Int(item["id"]));
                return new JObject { ["message"] = "Item bought." };
            });

            On("GET", "dressup/avatar", true, c => Avatar(c.User));

            On("PUT", "dressup/avatar", true, c =>
            {
                var ids = new List<int>();
                foreach (string key in new[] { "bodies", "dressup" })
                    foreach (JToken id in (JArray)c.Body?[key] ?? new JArray())
                    {
                        JObject item = Item((int)id);
                        if (item == null || IsBody(item) != (key == "bodies")) throw new Fail("Unknown item.");
                        if (!Owns(c.User, item)) throw new Fail("Buy this item first.");
                        ids.RemoveAll(x => Int(Item(x)["item_category_id"]) == Int(item["item_category_id"]));
                        ids.Add((int)id);
                    }
                c.User.Worn = ids;
                return new JObject
                {
                    ["message"] = "Your avatar is dressed.",
                    ["bodies"] = new JArray(ids.Where(x => IsBody(Item(x)))),
                    ["dressup"] = new JArray(ids.Where(x => !IsBody(Item(x))))
                };
            });
        }
    }
}
