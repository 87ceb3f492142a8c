// Stand-in for the store's REST API server (/api/v2), written from the calls of the client in
// Solrelio.API: the in-memory state the routes answer from, seeded from data/seed.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;

namespace SolrelioApiServer
{
    /// <summary>
    /// Catalog, accounts, tokens and the users' collections and subscriptions, held as JSON objects
    /// in the client's shape. Keys starting with '_' stay on the server (references by id,
    /// passwords, prices); '_modified' (Unix seconds) is kept per item for the timestamp deltas.
    /// </summary>
    internal sealed class ServerState
    {
        public const int Micro = 0, Small = 1, Medium = 2, Full = 3;
        public static readonly string[] OutputLevels = { "micro", "small", "medium", "full" };
        public static readonly string[] SubscriptionKeys = { "userSubscription", "trialUserSubscription", "sharedUserSubscription", "userWebfont" };

        /// <summary>
        /// Lowest output level that carries a key; other keys come from "small" on, and "micro"
        /// carries only <see cref="MicroKeys"/>.
        /// </summary>
        private static readonly Dictionary<string, int> KeyLevels = new Dictionary<string, int>
        {
            ["description"] = Full, ["languages"] = Full, ["tags"] = Full, ["keywords"] = Full, ["authors"] = Full,
            ["relatedFontFamilies"] = Full, ["webFonts"] = Full, ["fontStylisticSets"] = Full, ["fontTypographies"] = Full,
            ["fontFigures"] = Full, ["fontCases"] = Full, ["released"] = Full, ["copyright"] = Full, ["webfontHtmlPackage"] = Full,
            ["userCollectionItems"] = Medium, ["parentCollection"] = Medium
        };

        private static readonly HashSet<string> MicroKeys = new HashSet<string>
            { "id", "recordState", "name", "title", "type", "color", "email", "displayName", "fontFamilyID", "fontID" };

        private static readonly HashSet<string> RelativeTimeKeys = new HashSet<string> { "created", "started", "expires", "curatedPublishDate" };

        private readonly Dictionary<string, Tuple<string, long>> _accessTokens = new Dictionary<string, Tuple<string, long>>();
        private readonly Dictionary<string, string> _refreshTokens = new Dictionary<string, string>();
        private int _lastId = 100000;

        public readonly object Sync = new object();
        public readonly string Host;
        public readonly JObject Settings;
        public readonly List<JObject> AppVersions, Users, Authors, Tags, Encodings, FilterNodes, Foundries, Families, PromoBanners, Collections, UmbrellaItems, Domains;
        public bool IsAccountPaid;
        public bool EmbedFoundries = true;

        public static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        /// <summary>
        /// Links and foundry logos are absolute URLs on <paramref name="host"/>, the server's own.
        /// </summary>
        public ServerState(string host)
        {
            var seed = JObject.Parse(ReadSeed());
            Normalize(seed, Now);
            List<JObject> Load(string key) => seed[key].Cast<JObject>().ToList();
            Host = host;
            Settings = (JObject)seed["settings"];
            AppVersions = Load("appVersions");
            Users = Load("users");
            Authors = Load("authors");
            Tags = Load("tags");
            Encodings = Load("encodings");
            FilterNodes = Load("filterNodes");
            Foundries = Load("foundries");
            Families = Load("fontFamilies");
            PromoBanners = Load("promoBanners");
            Collections = Load("userCollections");
            UmbrellaItems = Load("userUmbrellaItems");
            Domains = Load("userWebfontDomains");

            foreach (var foundry in Foundries)
            {
                AddImages(foundry, $"{host}/assets/Uploads/foundries/{foundry["id"]}", "logo");
                foundry["link"] = $"{host}/foundries/{foundry["id"]}";
            }
            foreach (var family in Families)
            {
                AddImages(family, "/fontFamilies/" + family["id"], "image", "subscriptionImage");
                family["link"] = family["link"] ?? $"{host}/fontfamilies/{family["id"]}";
                foreach (var font in Fonts(family))
                {
                    AddImages(font, "/fonts/" + font["id"], "image", "subscriptionImage", "styleImage", "userWebfontImage");
                    font["fontFamiliesCount"] = 1;
                    font["customizedPreview"] = 1;
                }
            }
        }

        private static string DataFile(string name) => Path.Combine(Path.GetDirectoryName(typeof(ServerState).Assembly.Location) ?? ".", "data", name);

        private static string ReadSeed()
        {
            var file = DataFile("seed.json");
            if (File.Exists(file)) return File.ReadAllText(file);
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("SolrelioApiServer.seed.json"))
            using (var reader = new StreamReader(stream ?? throw new FileNotFoundException("seed.json is neither beside the assembly nor embedded.")))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Gives every seeded object with an id a record state and a change time an hour before
        /// the start (so a first delta is empty), and turns the seed's relative times into Unix
        /// seconds.
        /// </summary>
        private static void Normalize(JToken token, long now)
        {
            if (token is JObject o && o["id"] != null)
            {
                o["recordState"] = o["recordState"] ?? 0;
                o["_modified"] = now - 3600;
            }
            foreach (var child in token.Children().ToList())
            {
                if (child is JProperty p && RelativeTimeKeys.Contains(p.Name) && p.Value.Type == JTokenType.Integer) p.Value = (long)p.Value + now;
                else Normalize(child, now);
            }
        }

        private static void AddImages(JObject o, string path, params string[] keys)
        {
            foreach (var key in keys)
            {
                o[key] = o[key] ?? $"{path}-{key}.png";
                o[key + "2x"] = o[key + "2x"] ?? $"{path}-{key}@2x.png";
            }
        }

        public static IEnumerable<JObject> Fonts(JObject family) => family["fonts"].Cast<JObject>();

        public static IEnumerable<JObject> Items(JObject collection) => collection["_items"].Cast<JObject>();

        public static IEnumerable<string> Ids(JToken list) => (list ?? new JArray()).Select(t => (string)t);

        public IEnumerable<JObject> Languages => Encodings.SelectMany(e => e["languages"].Cast<JObject>());

        public static JObject ById(IEnumerable<JObject> items, string id) => items.FirstOrDefault(o => (string)o["id"] == id);

        /// <summary>
        /// The item with the id, else the server's "entity does not exist" error.
        /// </summary>
        public static JObject Get(IEnumerable<JObject> items, string id) =>
            ById(items, id) ?? throw new ApiError(404, 1005, "Not found", $"Nothing with id '{id}' exists.");

        public JObject Font(string fontId, out JObject family)
        {
            family = Families.FirstOrDefault(f => ById(Fonts(f), fontId) != null);
            return family == null ? throw new ApiError(404, 1005, "Not found", $"No font with id '{fontId}' exists.") : ById(Fonts(family), fontId);
        }

        public string NewId() => (++_lastId).ToString();

        public static void Touch(JObject o) => o["_modified"] = Now;

        /// <summary>
        /// Last change of an item; a subscription that ran out counts as a change at its expiry.
        /// </summary>
        public static long Modified(JObject o) =>
            Subscriptions(o).Select(s => (long)s["expires"]).Where(e => e <= Now).Concat(new[] { (long)o["_modified"] }).Max();

        /// <summary>
        /// With a timestamp, every item changed since then whatever its record state (so a client
        /// learns of deletions); without one, the items in the asked record state (null: all).
        /// </summary>
        public static IEnumerable<JObject> Since(IEnumerable<JObject> items, long? timestamp, long? recordState) =>
            timestamp != null ? items.Where(o => Modified(o) >= timestamp)
            : recordState != null ? items.Where(o => (int)o["recordState"] == recordState) : items;

        public JObject IssueToken(JObject user)
        {
            var access = Guid.NewGuid().ToString("N");
            var refresh = Guid.NewGuid().ToString("N");
            var expires = Now + (long)Settings["accessTokenSeconds"];
            _accessTokens[access] = Tuple.Create((string)user["id"], expires);
            _refreshTokens[refresh] = (string)user["id"];
            return new JObject
            {
                ["user"] = Project(user, Small), ["scope"] = "user", ["tokenType"] = "X-Token",
                ["expires"] = expires, ["refreshToken"] = refresh, ["accessToken"] = access
            };
        }

        /// <summary>
        /// A refresh token is good for one refresh: the next token pair replaces it.
        /// </summary>
        public JObject RedeemRefreshToken(string refreshToken)
        {
            if (!_refreshTokens.TryGetValue(refreshToken, out var userId)) return null;
            _refreshTokens.Remove(refreshToken);
            return ById(Users, userId);
        }

        public JObject Authenticate(string accessToken)
        {
            if (!_accessTokens.TryGetValue(accessToken, out var entry)) throw new ApiError(401, 1204, "Not signed in", "The access token is not valid.");
            if (entry.Item2 <= Now) throw new ApiError(401, 1205, "Session expired", "The access token has expired.");
            return ById(Users, entry.Item1);
        }

        public static IEnumerable<JObject> Subscriptions(JObject item, bool withWebfont = true) =>
            SubscriptionKeys.Take(withWebfont ? 4 : 3).Select(k => item[k] as JObject).Where(s => s != null);

        /// <summary>
        /// Active: not deleted, and paid in full (4) or active/pending (0, 5) and not yet expired.
        /// </summary>
        public static bool IsActive(JObject subscription)
        {
            var state = (int)subscription["state"];
            return (int)subscription["recordState"] == 0 &&
                   (state == 4 || ((state == 0 || state == 5) && (long)subscription["expires"] > Now));
        }

        /// <summary>
        /// The desktop subscriptions of a user's items that cover the font (an item for the whole
        /// family or for that font); with no font, those for the whole family.
        /// </summary>
        public IEnumerable<JObject> ActiveSubscriptions(string userId, string familyId, string fontId) =>
            UmbrellaItems.Where(u => (string)u["_user"] == userId && (string)u["fontFamilyID"] == familyId &&
                                     ((string)u["fontID"] == null || (string)u["fontID"] == fontId))
                         .SelectMany(u => Subscriptions(u, false)).Where(IsActive);

        /// <summary>
        /// The user's item for the family and font (null: the whole family), made when missing.
        /// </summary>
        public JObject Umbrella(string userId, string familyId, string fontId)
        {
            var item = UmbrellaItems.FirstOrDefault(u => (string)u["_user"] == userId && (string)u["fontFamilyID"] == familyId && (string)u["fontID"] == fontId);
            if (item == null) UmbrellaItems.Add(item = new JObject { ["id"] = NewId(), ["fontFamilyID"] = familyId, ["fontID"] = fontId, ["_user"] = userId });
            item["recordState"] = 0;
            Touch(item);
            return item;
        }

        public JObject NewSubscription(string title, int trial, long seconds) => new JObject
        {
            ["id"] = NewId(), ["recordState"] = 0, ["title"] = title, ["state"] = 0, ["trial"] = trial, ["paidInFull"] = 0,
            ["trialCanceled"] = 0, ["created"] = Now, ["started"] = Now, ["expires"] = Now + seconds, ["pageViews"] = 0,
            ["maxPageViews"] = 0, ["autoRenew"] = 0, ["autoUpgrade"] = 0, ["sharingEmails"] = new JArray(), ["sharings"] = new JArray()
        };

        /// <summary>
        /// One entry per font a user's desktop subscriptions cover, whether still available or
        /// not, so the agent can install and remove fonts.
        /// </summary>
        public IEnumerable<JObject> SynchronizationItems(string userId)
        {
            var mine = UmbrellaItems.Where(u => (string)u["_user"] == userId).ToList();
            foreach (var family in Families)
            {
                foreach (var font in Fonts(family))
                {
                    var covering = mine.Where(u => (string)u["fontFamilyID"] == (string)family["id"] &&
                                                   ((string)u["fontID"] == null || (string)u["fontID"] == (string)font["id"])).ToList();
                    var subscriptions = covering.SelectMany(u => Subscriptions(u, false)).ToList();
                    if (subscriptions.Count == 0) continue;
                    var active = subscriptions.Where(IsActive).OrderBy(s => (int)s["trial"]).ToList();
                    var best = active.FirstOrDefault() ?? subscriptions.OrderByDescending(s => (long)s["expires"]).First();
                    yield return new JObject
                    {
                        ["fontID"] = font["id"], ["recordState"] = 0, ["trial"] = best["trial"], ["fontName"] = font["name"],
                        ["fontExtension"] = font["extension"], ["fontInstallName"] = font["fontInstallName"], ["checksum"] = Checksum,
                        ["available"] = active.Count > 0 ? 1 : 0, ["autoRenew"] = best["autoRenew"], ["expires"] = best["expires"],
                        ["count"] = active.Count, ["_modified"] = covering.Max(Modified)
                    };
                }
            }
        }

        /// <summary>
        /// The file every font is sent as, under the font's install name: DejaVu Sans, a freely
        /// licensed font (data/DejaVuSans.ttf, its licence beside it), read and hashed once.
        /// </summary>
        private static readonly Lazy<byte[]> FontFile = new Lazy<byte[]>(() => File.ReadAllBytes(DataFile("DejaVuSans.ttf")));

        public static byte[] FontBytes => FontFile.Value;

        private static readonly Lazy<string> FontChecksum = new Lazy<string>(() =>
        {
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(FontBytes).Select(b => b.ToString("x2")));
            }
        });

        public static string Checksum => FontChecksum.Value;

        /// <summary>
        /// A copy for the wire at an output level: server keys left out, nested ones too.
        /// </summary>
        public JObject Project(JObject source, int level)
        {
            var result = new JObject();
            source.Properties().Where(p => Allows(p.Name, level)).ToList().ForEach(p => result[p.Name] = Strip(p.Value));
            return result;
        }

        public static JToken Strip(JToken token) =>
            token is JObject o ? new JObject(o.Properties().Where(p => !p.Name.StartsWith("_")).Select(p => new JProperty(p.Name, Strip(p.Value))))
            : token is JArray a ? new JArray(a.Select(Strip))
            : token.DeepClone();

        private static bool Allows(string key, int level) =>
            !key.StartsWith("_") && (level == Micro ? MicroKeys.Contains(key) : (KeyLevels.TryGetValue(key, out var min) ? min : Small) <= level);

        private static void Put(JObject o, int level, string key, Func<JToken> value)
        {
            if (Allows(key, level)) o[key] = value();
        }

        private JArray Refs(List<JObject> items, JToken ids, int level) =>
            new JArray(Ids(ids).Select(id => ById(items, id)).Where(o => o != null).Select(o => Project(o, level)));

        public JObject FamilyOut(JObject family, int level)
        {
            var o = Project(family, level);
            Put(o, level, "styleCount", () => Fonts(family).Count());
            Put(o, level, "weightCount", () => Fonts(family).Count());
            if (EmbedFoundries) Put(o, level, "foundry", () => FoundryOut(ById(Foundries, (string)family["_foundry"]), Micro));
            Put(o, level, "authors", () => Refs(Authors, family["_authors"], Small));
            Put(o, level, "tags", () => Refs(Tags, family["_tags"], Small));
            Put(o, level, "languages", () => new JArray(Languages.Where(l => Ids(family["_languages"]).Contains((string)l["id"])).Select(Strip)));
            Put(o, level, "relatedFontFamilies", () => new JArray(Families
                .Where(f => f != family && (int)f["recordState"] == 0 && (string)f["_foundry"] == (string)family["_foundry"])
                .Select(f => FamilyOut(f, Micro))));
            return o;
        }

        public JObject FoundryOut(JObject foundry, int level)
        {
            var o = Project(foundry, level);
            var families = Families.Where(f => (int)f["recordState"] == 0 && (string)f["_foundry"] == (string)foundry["id"]).ToList();
            Put(o, level, "fontFamiliesCount", () => families.Count);
            Put(o, level, "fontsCount", () => families.Sum(f => Fonts(f).Count()));
            Put(o, level, "authors", () => Refs(Authors, foundry["_authors"], Small));
            return o;
        }

        public JObject CollectionOut(JObject collection, int level)
        {
            var o = Project(collection, level);
            var families = Items(collection).Select(i => ById(Families, (string)i["fontFamilyID"])).ToList();
            Put(o, level, "userCollectionItemsCount", () => families.Count);
            Put(o, level, "followCount", () => collection["_followers"].Count());
            Put(o, level, "coverFontImages", () => new JArray(families.Take(4).Select(f => f["image"])));
            Put(o, level, "coverFontImages2x", () => new JArray(families.Take(4).Select(f => f["image2x"])));
            Put(o, level, "link", () => (int)collection["type"] == 2 ? $"{Host}/curatedcollections/{collection["id"]}" : $"{Host}/usercollections/{collection["id"]}/{collection["_hash"]}");
            Put(o, level, "user", () => Project(ById(Users, (string)collection["_owner"]), Micro));
            Put(o, level, "favouriteByUser", () => collection["_favourite"] == null ? null : new JObject { ["id"] = collection["_owner"] });
            Put(o, level, "userCollectionItems", () => new JArray(Items(collection).Select(i => ItemOut(i, Small))));
            Put(o, level, "parentCollection", () => collection["_parent"] == null ? null : CollectionOut(ById(Collections, (string)collection["_parent"]), Small));
            return o;
        }

        public JObject ItemOut(JObject item, int familyLevel) => new JObject
        {
            ["id"] = item["id"], ["recordState"] = item["recordState"], ["sortOrder"] = item["sortOrder"],
            ["fontFamily"] = FamilyOut(ById(Families, (string)item["fontFamilyID"]), familyLevel)
        };

        /// <summary>
        /// An umbrella item with its family (small, which has the web-font flag, style counts and
        /// images), font and owner; subscription states show expiry (1) once the end has passed.
        /// </summary>
        public JObject UmbrellaOut(JObject item)
        {
            var o = Project(item, Full);
            foreach (var key in SubscriptionKeys.Where(k => item[k] is JObject))
            {
                var s = (JObject)item[key];
                var state = (int)s["state"];
                o[key]["state"] = (state == 0 || state == 5) && (long)s["expires"] <= Now ? 1 : state;
            }
            o["fontFamily"] = FamilyOut(ById(Families, (string)item["fontFamilyID"]), Small);
            o["font"] = (string)item["fontID"] == null ? null : Project(Font((string)item["fontID"], out _), Small);
            o["user"] = Project(ById(Users, (string)item["_user"]), Micro);
            if (item["userSubscription"] is JObject rental) o["userSubscriptionCounter"] = new JObject { ["count"] = 1 + rental["sharingEmails"].Count(), ["maxCount"] = 1 + (int)Settings["maxSharings"] };
            return o;
        }
    }
}
