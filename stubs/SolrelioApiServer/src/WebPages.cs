// Stand-in for the store's REST API server (/api/v2), written from the calls of the client in
// Solrelio.API: the web pages the client opens on the API host, and the update feed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace SolrelioApiServer
{
    public sealed partial class ApiServer
    {
        /// <summary>
        /// The pages of 005's SolrelioUrlBuilder but help/{section}, which <see cref="PageTitle"/>
        /// finds with the entities' links.
        /// </summary>
        private static readonly Dictionary<string, string> PageTitles = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["account"] = "Your account", ["account/reports"] = "Reports", ["account/redeem"] = "Redeem a code", ["account/payment"] = "Payment method",
            ["lostpassword"] = "Lost password", ["registration"] = "Registration",
            ["discover/foundrybanner"] = "Foundry banners", ["discover/fontsinuse"] = "Fonts in use", ["help"] = "Help"
        };

        private static IEnumerable<JObject> Live(IEnumerable<JObject> items) => items.Where(o => (int)o["recordState"] == 0);

        /// <summary>
        /// A plain HTML page: its title, the signed-in user's name for a valid X-Token (the web view
        /// sends it) and, on the discover, help and entity pages, a solrelio: link in the form the
        /// app parses to every live family, foundry, curated collection and public user collection.
        /// </summary>
        private Reply Page(string path, string token)
        {
            var parts = path.Trim('/').Split('/');
            var isListed = PageTitles.TryGetValue(path.Trim('/'), out var title);
            title = title ?? PageTitle(parts);
            if (title == null) return Html(404, "Not found", "");

            JObject user = null;
            try
            {
                user = string.IsNullOrEmpty(token) ? null : _state.Authenticate(token);
            }
            catch (ApiError)
            {
                // An unknown or expired token shows the page signed out.
            }
            var body = user == null ? "" : $"<p>Signed in as {WebUtility.HtmlEncode((string)user["displayName"])}</p>\n";
            if (!isListed || parts[0] == "discover" || parts[0] == "help")
            {
                var links = Live(_state.Families).Select(f => Tuple.Create("fontfamilies/" + f["id"], f["name"]))
                    .Concat(Live(_state.Foundries).Select(f => Tuple.Create("foundries/" + f["id"], f["name"])))
                    .Concat(Live(Curated).Select(x => Tuple.Create("curatedcollections/" + x["id"], x["title"])))
                    .Concat(Live(_state.Collections).Where(x => (int)x["type"] == 0 && (int?)x["private"] != 1)
                        .Select(x => Tuple.Create($"usercollections/{x["id"]}/{x["_hash"]}", x["title"])));
                body += "<ul>\n" + string.Concat(links.Select(l => $"<li><a href=\"solrelio://{l.Item1}\">{WebUtility.HtmlEncode((string)l.Item2)}</a></li>\n")) + "</ul>\n";
            }
            return Html(200, title, body);
        }

        /// <summary>
        /// The title of help/{section} or of a live entity's page at its link; null for none.
        /// </summary>
        private string PageTitle(string[] parts)
        {
            var id = parts.Length > 1 ? parts[1] : null;
            switch (parts[0].ToLowerInvariant())
            {
                case "help":
                    return parts.Length == 2 ? "Help: " + id : null;
                case "fontfamilies":
                    return (string)ServerState.ById(Live(_state.Families), id)?["name"];
                case "foundries":
                    return (string)ServerState.ById(Live(_state.Foundries), id)?["name"];
                case "curatedcollections":
                    return (string)ServerState.ById(Live(Curated), id)?["title"];
                case "usercollections":
                    var collection = ServerState.ById(Live(_state.Collections).Where(x => (int)x["type"] != 2), id);
                    return parts.Length == 3 && (string)collection?["_hash"] == parts[2] ? (string)collection["title"] : null;
                default:
                    return null;
            }
        }

        private static Reply Html(int status, string title, string body) => new Reply
        {
            Status = status, ContentType = "text/html; charset=utf-8",
            Bytes = Encoding.UTF8.GetBytes($"<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>{WebUtility.HtmlEncode(title)}</title></head>\n" +
                                          $"<body>\n<h1>{WebUtility.HtmlEncode(title)}</h1>\n{body}</body></html>\n")
        };

        /// <summary>
        /// The NetSparkle appcast that 004's NetSparkleUpdateService asks for (with the build's
        /// revision and OS): an RSS item per seeded version, its enclosure carrying the version and
        /// the installer's URL.
        /// </summary>
        private Reply Appcast(Call c)
        {
            XNamespace sparkle = "http://www.andymatuschak.org/xml-namespaces/sparkle";
            var feed = new XElement("rss", new XAttribute("version", "2.0"), new XAttribute(XNamespace.Xmlns + "sparkle", sparkle.NamespaceName),
                new XElement("channel", new XElement("title", "Solrelio"), _state.AppVersions.Select(v => new XElement("item",
                    new XElement("title", "Solrelio " + v["version"]),
                    new XElement("pubDate", DateTimeOffset.FromUnixTimeSeconds((long)v["created"]).ToString("r")),
                    new XElement("enclosure", new XAttribute("url", $"{HostUrl}/downloads/{v["file"]}"), new XAttribute(sparkle + "version", (string)v["version"]),
                        new XAttribute("type", "application/octet-stream"))))));
            return new Reply { Bytes = Encoding.UTF8.GetBytes(feed.ToString()), ContentType = "application/rss+xml; charset=utf-8" };
        }
    }
}
