// Stand-in for the store's REST API server (/api/v2), written from the calls of the client in
// Solrelio.API: the catalog routes (ICommonService, IFontService).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SolrelioApiServer
{
    public sealed partial class ApiServer
    {
        private static IEnumerable<JObject> Since(IEnumerable<JObject> items, Call c) =>
            ServerState.Since(items, c.Number("timestamp"), c.Number("recordState"));

        private Reply Encodings(Call c) => Reply.List("encodings", Since(_state.Encodings, c), c, e => _state.Project(e, c.Level));

        private Reply FilterNodes(Call c) => Reply.List("filterNodes", Since(_state.FilterNodes, c), c, n => (JObject)ServerState.Strip(n));

        private Reply PromoBanners(Call c) =>
            Reply.List("promoBanners", _state.PromoBanners.Where(b => (int)b["recordState"] == 0).OrderBy(b => (int)b["sortOrder"]), c, b => _state.Project(b, c.Level));

        private Reply Suggestions(Call c)
        {
            var suggestions = new JObject
            {
                ["fontFamilies"] = new JArray(Since(_state.Families, c).Select(f => _state.FamilyOut(f, c.Level))),
                ["authors"] = new JArray(Since(_state.Authors, c).Select(a => _state.Project(a, c.Level))),
                ["tags"] = new JArray(Since(_state.Tags, c).Select(t => _state.Project(t, c.Level)))
            };
            if (_state.EmbedFoundries) suggestions["foundries"] = new JArray(Since(_state.Foundries, c).Select(f => _state.FoundryOut(f, c.Level)));
            return Reply.Of("suggestions", suggestions);
        }

        private Reply Foundries(Call c)
        {
            var items = Since(_state.Foundries, c);
            var families = FilterFamilies(_state.Families, c.Text("filter"), null).ToList();
            if (c.Text("filter") != null) items = items.Where(fd => families.Any(f => (string)f["_foundry"] == (string)fd["id"]));
            return Reply.List("foundries", Sort(items, c.Text("sorting"), "name"), c, fd => _state.FoundryOut(fd, c.Level));
        }

        private Reply Foundry(Call c) => Reply.Of("foundry", _state.FoundryOut(ServerState.Get(_state.Foundries, c.Id), c.Level));

        private Reply FontFamilies(Call c)
        {
            var items = FilterFamilies(Since(_state.Families, c), c.Text("filter"), c.Text("search"));
            var foundryId = c.Text("foundryID");
            if (foundryId != null) items = items.Where(f => (string)f["_foundry"] == foundryId);
            return Reply.List("fontFamilies", Sort(items, c.Text("sorting"), "name"), c, f => _state.FamilyOut(f, c.Level));
        }

        private Reply FontFamily(Call c) => Reply.Of("fontFamily", _state.FamilyOut(ServerState.Get(_state.Families, c.Id), c.Level));

        /// <summary>
        /// filter is the JSON the client's FilterStringBuilder makes, {slug:[apiID,...]}: a family
        /// must carry one apiID of every slug. search is 003's SearchInfo request: "tagID:<id>"
        /// matches the family's tags, "<field>:<text>" that field, and bare text every field.
        /// </summary>
        private IEnumerable<JObject> FilterFamilies(IEnumerable<JObject> families, string filter, string search)
        {
            if (filter != null)
            {
                Dictionary<string, List<string>> groups;
                try
                {
                    groups = JsonConvert.DeserializeObject<Dictionary<string, List<string>>>(filter);
                }
                catch (JsonException)
                {
                    throw new ApiError(400, 400, "Bad request", "filter must be a JSON object of apiID lists.");
                }
                families = families.Where(f => groups.Values.All(ids => ids == null || ids.Count == 0 || ids.Intersect(ServerState.Ids(f["_filters"])).Any()));
            }
            if (search != null)
            {
                var field = Regex.Match(search, "^(tagID|font-family|type-foundry|author|tag):").Groups[1].Value;
                var text = field.Length == 0 ? search : search.Substring(field.Length + 1);
                families = families.Where(f => field == "tagID" ? ServerState.Ids(f["_tags"]).Contains(text)
                    : SearchedTexts(f, field).Any(s => s?.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0));
            }
            return families;
        }

        /// <summary>
        /// The texts of a family that a search in the field (a suggestion type, "" for all) looks at.
        /// </summary>
        private IEnumerable<string> SearchedTexts(JObject family, string field)
        {
            if (field == "" || field == "font-family") yield return (string)family["name"];
            if (field == "") yield return (string)family["keywords"];
            if (field == "" || field == "type-foundry") yield return (string)ServerState.ById(_state.Foundries, (string)family["_foundry"])?["name"];
            if (field == "" || field == "tag") foreach (var id in ServerState.Ids(family["_tags"])) yield return (string)ServerState.ById(_state.Tags, id)?["title"];
            if (field == "" || field == "author") foreach (var id in ServerState.Ids(family["_authors"])) yield return (string)ServerState.ById(_state.Authors, id)?["name"];
        }

        /// <summary>
        /// The sorting keys of 005's SortingTypes; none keeps the store's own order.
        /// </summary>
        private static IEnumerable<JObject> Sort(IEnumerable<JObject> items, string sorting, string nameKey, Random random = null)
        {
            long Date(JObject o) => o["curatedPublishDate"] != null ? (long)o["curatedPublishDate"]
                : o["publishDate"] != null ? ((DateTime)o["publishDate"]).Ticks : (long)o["_modified"];
            switch (sorting)
            {
                case null:
                case "sort-order":
                    return items.OrderBy(o => (int?)o["sortOrder"] ?? (int?)o["_sortOrder"] ?? 0);
                case "az":
                    return items.OrderBy(o => (string)o[nameKey], StringComparer.OrdinalIgnoreCase);
                case "random":
                    random = random ?? new Random();
                    return items.Select(o => new { o, key = random.Next() }).ToList().OrderBy(x => x.key).Select(x => x.o);
                case "newest":
                case "release-date":
                case "publish-date":
                    return items.OrderByDescending(Date);
                case "oldest":
                    return items.OrderBy(Date);
                default:
                    throw new ApiError(400, 400, "Bad request", $"Unknown sorting '{sorting}'.");
            }
        }

        /// <summary>
        /// One answer per asked intent (005's MetaInfoIntent: 1x rental, 2x trial, 3x web font),
        /// worked out from the caller's subscriptions; an unknown intent offers no action. A rental
        /// paid in full offers "Download" at the overview, the title 003's SubscriptionViewModel reads.
        /// </summary>
        private Reply MetaInfo(Call c)
        {
            var items = c.Body?["items"] as JArray ?? throw new ApiError(400, 1010, "Missing body parameter", "The body must hold 'items'.");
            return Reply.List("metaInfo", items.Cast<JObject>().Select(r => MetaInfoItem(c, r)).ToList(), c, m => m);
        }

        private JObject MetaInfoItem(Call c, JObject request)
        {
            var intent = (int?)request["intent"] ?? 0;
            var family = ServerState.Get(_state.Families, (string)request["fontFamilyID"]);
            var fontId = (string)request["fontID"];
            var font = fontId == null ? null : _state.Font(fontId, out _);
            var active = c.User == null ? new List<JObject>() : _state.ActiveSubscriptions(c.UserId, (string)family["id"], fontId).ToList();
            var rental = active.FirstOrDefault(s => (int)s["trial"] == 0);
            var trialUsed = c.User != null && fontId != null && _state.UmbrellaItems.Any(u => (string)u["_user"] == c.UserId && (string)u["fontID"] == fontId && u["trialUserSubscription"] is JObject);
            var webFont = c.User == null || fontId == null ? null : _state.UmbrellaItems
                .Where(u => (string)u["_user"] == c.UserId && (string)u["fontID"] == fontId)
                .Select(u => u["userWebfont"] as JObject).FirstOrDefault(w => w != null && ServerState.IsActive(w));
            var price = ((decimal)family["_price"] * (font == null ? ServerState.Fonts(family).Count() : 1)).ToString("0.00", CultureInfo.InvariantCulture);
            string Until(JObject s) => DateTimeOffset.FromUnixTimeSeconds((long)s["expires"]).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

            var webFontAvailable = (int)family["userWebfontsAvailable"] == 1 && font != null;
            var autoUpgrade = (int?)webFont?["autoUpgrade"] == 1;
            var (enabled, title, subtitle) =
                intent == 10 && (int?)rental?["paidInFull"] == 1 ? (true, "Download", "Paid in full")
                : intent == 10 || intent == 11 ? (rental == null, rental == null ? "Rent" : "Rented",
                    rental == null ? $"{price} EUR for {_state.Settings["rentalDays"]} days" : "Rented until " + Until(rental))
                : intent == 12 || intent == 13 ? (rental != null, intent == 12 ? "Remove sharing" : "Share", $"Share with up to {_state.Settings["maxSharings"]} people")
                : intent == 20 || intent == 21 ? (font != null && rental == null && !trialUsed, "Try for free",
                    font == null ? "Trials are for single styles" : trialUsed ? "Trial already used" : $"{_state.Settings["trialDays"]} days free")
                : intent >= 30 && intent <= 34 ? (webFontAvailable && (intent <= 31 ? webFont == null : webFont != null && (intent == 32 || (intent == 33) != autoUpgrade)),
                    new[] { "Buy web font", "Buy web font", "Upgrade page views", "Start auto-upgrade", "Stop auto-upgrade" }[intent - 30],
                    !webFontAvailable ? "No web font for this style" : webFont == null ? $"{_state.Settings["webfontPageViews"]} page views for a year" : $"{webFont["pageViews"]} of {webFont["maxPageViews"]} page views")
                : (false, (string)null, (string)null);

            var notes = new JArray();
            if ((intent == 10 || intent == 11) && rental == null && c.User != null && !_state.IsAccountPaid) notes.Add("Add a payment method to your account before renting.");
            return new JObject
            {
                ["intent"] = intent, ["fontFamilyID"] = family["id"], ["fontID"] = fontId, ["intentEmails"] = request["intentEmails"],
                ["actionEnabled"] = enabled ? 1 : 0, ["actionTitle"] = title, ["actionSubtitle"] = subtitle,
                ["subtitle"] = (font ?? family)["name"], ["modalContentText"] = title == null ? null : $"{title}: {(font ?? family)["name"]}", ["notes"] = notes
            };
        }

        private Reply FontPreviews(Call c)
        {
            var family = ServerState.Get(_state.Families, c.Id);
            var ids = c.Text("fontIDs")?.Split(',') ?? ServerState.Fonts(family).Select(f => (string)f["id"]).ToArray();
            var query = string.Join("&", new[] { "text", "bgColor", "fontCase", "fontFigure", "fontStylisticSets", "fontTypographies" }
                .Where(k => c.Text(k) != null).Select(k => k + "=" + Uri.EscapeDataString(c.Text(k))));
            var previews = ids.Select(id => ServerState.Get(ServerState.Fonts(family), id)).Select(f => new JObject
            {
                ["fontID"] = f["id"], ["image"] = $"{HostUrl}/assets/Uploads/previews/{f["id"]}.png" + (query.Length > 0 ? "?" + query : "")
            });
            return Reply.List("fontPreviews", previews, c, p => p);
        }

        /// <summary>
        /// A font is downloadable while a rental or share covers it; trial=1 lets a trial count.
        /// </summary>
        private List<JObject> Downloadable(Call c, JObject family, IEnumerable<JObject> fonts)
        {
            var withTrials = c.Number("trial") == 1;
            var allowed = fonts.Where(f => _state.ActiveSubscriptions(c.UserId, (string)family["id"], (string)f["id"]).Any(s => withTrials || (int)s["trial"] == 0)).ToList();
            return allowed.Count > 0 ? allowed : throw new ApiError(403, 1018, "Download not allowed", "No active rental covers this download.");
        }

        private Reply DownloadFont(Call c)
        {
            var font = _state.Font(c.Id, out var family);
            Downloadable(c, family, new[] { font });
            if (c.Text("zip") == "1") return Zip((string)font["fontInstallName"], new[] { font });
            return new Reply { Bytes = ServerState.FontBytes, ContentType = "application/octet-stream", FileName = $"{font["fontInstallName"]}.{font["extension"]}" };
        }

        private Reply DownloadFontFamily(Call c)
        {
            var family = ServerState.Get(_state.Families, c.Id);
            return Zip((string)family["name"], Downloadable(c, family, ServerState.Fonts(family)));
        }

        private static Reply Zip(string name, IEnumerable<JObject> fonts)
        {
            using (var stream = new MemoryStream())
            {
                using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                {
                    foreach (var font in fonts)
                    {
                        var bytes = ServerState.FontBytes;
                        using (var entry = zip.CreateEntry($"{font["fontInstallName"]}.{font["extension"]}").Open())
                        {
                            entry.Write(bytes, 0, bytes.Length);
                        }
                    }
                }
                return new Reply { Bytes = stream.ToArray(), ContentType = "application/zip", FileName = name + ".zip" };
            }
        }
    }
}
