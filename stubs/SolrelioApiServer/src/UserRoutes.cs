// Stand-in for the store's REST API server (/api/v2), written from the calls of the client in
// Solrelio.API: sign-in and the signed-in user's routes (IAuthService, IUserService).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace SolrelioApiServer
{
    public sealed partial class ApiServer
    {
        /// <summary>
        /// The body of 010's TokenRequest: grantType "password" with email and password, or
        /// "refreshToken" with refreshToken.
        /// </summary>
        private Reply Token(Call c)
        {
            var body = c.Body ?? throw new ApiError(400, 1011, "Empty body", "The token request has no body.");
            JObject user;
            switch ((string)body["grantType"])
            {
                case "password":
                    var email = (string)body["email"];
                    if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty((string)body["password"])) throw new ApiError(400, 1011, "Sign-in failed", "Email and password are required.");
                    user = _state.Users.FirstOrDefault(u => string.Equals((string)u["email"], email, StringComparison.OrdinalIgnoreCase))
                           ?? throw new ApiError(401, 1002, "Sign-in failed", "No account uses this email address.");
                    if ((string)user["_password"] != (string)body["password"]) throw new ApiError(401, 1003, "Sign-in failed", "The password is not correct.");
                    break;
                case "refreshToken":
                    var refreshToken = (string)body["refreshToken"];
                    if (string.IsNullOrEmpty(refreshToken)) throw new ApiError(400, 1207, "Sign-in failed", "The refresh token is missing.");
                    user = _state.RedeemRefreshToken(refreshToken) ?? throw new ApiError(401, 1206, "Session ended", "The refresh token is not valid.");
                    break;
                default:
                    throw new ApiError(400, 1202, "Sign-in failed", $"Grant type '{body["grantType"]}' is not known.");
            }
            return Reply.Of("oAuthToken", _state.IssueToken(user));
        }

        private void RequirePayment()
        {
            if (!_state.IsAccountPaid)
            {
                throw new ApiError(402, 1100, "Payment method missing", "Add a payment method to your account before renting.", "Add payment method", HostUrl + "/account/payment");
            }
        }

        private static IEnumerable<JObject> Mine(IEnumerable<JObject> items, Call c) => items.Where(o => (string)(o["_user"] ?? o["_owner"]) == c.UserId);

        private static JObject MineById(IEnumerable<JObject> items, Call c) => ServerState.Get(Mine(items, c), c.Id);

        private Reply UmbrellaReply(JObject item) => Reply.Of("userUmbrellaItem", _state.UmbrellaOut(item));

        private Reply SynchronizationItems(Call c) =>
            Reply.List("synchronizationItems", ServerState.Since(_state.SynchronizationItems(c.UserId), c.Number("timestamp"), null), c, s => (JObject)ServerState.Strip(s));

        private Reply UmbrellaItems(Call c) =>
            Reply.List("userUmbrellaItems", ServerState.Since(Mine(_state.UmbrellaItems, c), c.Number("timestamp"), 0), c, _state.UmbrellaOut);

        private Reply PerformSubscription(Call c)
        {
            var request = c.Part("userUmbrellaItem");
            var family = ServerState.Get(_state.Families, (string)request["fontFamilyID"]);
            var fontId = (string)request["fontID"];
            if (fontId != null) ServerState.Get(ServerState.Fonts(family), fontId);
            var item = StartSubscription(c, family, fontId, request["userSubscription"] as JObject ?? throw ApiError.Missing("userSubscription"));
            return new Reply { Json = new JObject { ["userUmbrellaItems"] = new JArray(_state.UmbrellaOut(item)) }, TotalCount = 1 };
        }

        /// <summary>
        /// {"trial":1} starts a free trial of one style (once per style, a few a day); anything
        /// else rents the style or family, which needs a payment method on the account.
        /// </summary>
        private JObject StartSubscription(Call c, JObject family, string fontId, JObject request)
        {
            var familyId = (string)family["id"];
            var rented = _state.ActiveSubscriptions(c.UserId, familyId, fontId).Any(s => (int)s["trial"] == 0);
            JObject item;
            if ((int?)request["trial"] == 1)
            {
                var trials = Mine(_state.UmbrellaItems, c).Where(u => u["trialUserSubscription"] is JObject).ToList();
                if (fontId == null) throw new ApiError(400, 1016, "Trial not possible", "A free trial is for one style: name the font.");
                if (trials.Any(u => (string)u["fontID"] == fontId)) throw new ApiError(400, 1091, "Trial already used", "This style has had its free trial.");
                if (rented) throw new ApiError(400, 1094, "Trial not possible", "This style is already rented.");
                if (trials.Count(u => (long)u["trialUserSubscription"]["created"] > ServerState.Now - 86400) >= (int)_state.Settings["maxTrialsPerDay"])
                {
                    throw new ApiError(400, 1093, "Trial limit", "No more free trials today.");
                }
                item = _state.Umbrella(c.UserId, familyId, fontId);
                item["trialUserSubscription"] = _state.NewSubscription("Free trial", 1, (long)_state.Settings["trialDays"] * 86400);
                return item;
            }

            RequirePayment();
            if (rented) throw new ApiError(400, 1021, "Already rented", "You already rent this.");
            var rental = _state.NewSubscription("Monthly rental", 0, (long)_state.Settings["rentalDays"] * 86400);
            rental["autoRenew"] = (int?)request["autoRenew"] ?? 1;
            SetSharings(rental, request["sharingEmails"]);
            item = _state.Umbrella(c.UserId, familyId, fontId);
            item["userSubscription"] = rental;
            return item;
        }

        private void SetSharings(JObject rental, JToken emails)
        {
            if (emails == null || emails.Type == JTokenType.Null) return;
            var list = ServerState.Ids(emails).ToList();
            if (list.Any(e => e == null || !Regex.IsMatch(e, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))) throw new ApiError(400, 1001, "Invalid email", "A sharing address is not a valid email address.");
            if (list.Count > (int)_state.Settings["maxSharings"]) throw new ApiError(400, 1016, "Too many sharings", $"A rental is shared with {_state.Settings["maxSharings"]} people at most.");
            rental["sharingEmails"] = new JArray(list);
            // Both spellings of the times: 005's UserSubscriptionSharingDataObject maps neither.
            rental["sharings"] = new JArray(list.Select(e => new JObject
            {
                ["id"] = _state.NewId(), ["recordState"] = 0, ["user"] = new JObject { ["email"] = e }, ["state"] = 0,
                ["started"] = ServerState.Now, ["expires"] = rental["expires"], ["startedTimestamp"] = ServerState.Now, ["expiresTimestamp"] = rental["expires"]
            }));
        }

        /// <summary>
        /// Changes auto-renew or sharing of a running rental; with none running (or a trial
        /// asked for) it starts one on this item.
        /// </summary>
        private Reply UpdateSubscription(Call c)
        {
            var item = MineById(_state.UmbrellaItems, c);
            var request = c.Part("userUmbrellaItem")["userSubscription"] as JObject ?? throw ApiError.Missing("userSubscription");
            var rental = item["userSubscription"] as JObject;
            if ((int?)request["trial"] == 1 || rental == null || !ServerState.IsActive(rental))
            {
                StartSubscription(c, ServerState.Get(_state.Families, (string)item["fontFamilyID"]), (string)item["fontID"], request);
                return UmbrellaReply(item);
            }
            if (request["autoRenew"] != null) rental["autoRenew"] = (int)request["autoRenew"];
            SetSharings(rental, request["sharingEmails"]);
            ServerState.Touch(item);
            return UmbrellaReply(item);
        }

        /// <summary>
        /// Cancels the trial (trialUserSubscription.recordState 3).
        /// </summary>
        private Reply UpdateTrialSubscription(Call c)
        {
            var item = MineById(_state.UmbrellaItems, c);
            var trial = item["trialUserSubscription"] as JObject;
            if (trial == null || (int)trial["recordState"] != 0) throw new ApiError(404, 1209, "No trial", "This item holds no running trial.");
            if ((int?)c.Part("userUmbrellaItem")["trialUserSubscription"]?["recordState"] != 3) throw new ApiError(400, 1016, "Bad request", "Only cancelling a trial (recordState 3) is served.");
            trial["recordState"] = 1;
            trial["trialCanceled"] = 1;
            trial["state"] = 1;
            trial["expires"] = ServerState.Now;
            return EndItemIfEmpty(item);
        }

        /// <summary>
        /// An item left with no live subscription is deleted.
        /// </summary>
        private Reply EndItemIfEmpty(JObject item)
        {
            if (!ServerState.Subscriptions(item).Any(s => (int)s["recordState"] == 0)) item["recordState"] = 1;
            ServerState.Touch(item);
            return UmbrellaReply(item);
        }

        private Reply CreateWebFont(Call c)
        {
            var request = c.Part("userUmbrellaItem");
            var font = _state.Font((string)request["fontID"], out var family);
            if ((int)family["userWebfontsAvailable"] != 1) throw new ApiError(400, 1052, "No web font", "This style has no web font.");
            RequirePayment();
            if (Mine(_state.UmbrellaItems, c).Any(u => (string)u["fontID"] == (string)font["id"] && u["userWebfont"] is JObject w && (int)w["recordState"] == 0))
            {
                throw new ApiError(400, 1043, "Web font exists", "You already have this web font.");
            }
            var webFont = _state.NewSubscription("Web font", 0, 365L * 86400);
            webFont["maxPageViews"] = _state.Settings["webfontPageViews"];
            webFont["autoRenew"] = 1;
            webFont["autoUpgrade"] = (int?)request["userWebfont"]?["autoUpgrade"] ?? 0;
            var item = _state.Umbrella(c.UserId, (string)family["id"], (string)font["id"]);
            item["userWebfont"] = webFont;
            return UmbrellaReply(item);
        }

        /// <summary>
        /// autoUpgrade switches auto-upgrade, recordState 1 removes the web font; the upgrade
        /// route adds a block of page views (paid).
        /// </summary>
        private Reply UpdateWebFont(Call c, bool upgrade)
        {
            var item = MineById(_state.UmbrellaItems, c);
            var webFont = item["userWebfont"] as JObject;
            if (webFont == null || (int)webFont["recordState"] != 0) throw new ApiError(404, 1041, "No web font", "This item holds no web font.");
            var request = c.Part("userUmbrellaItem")["userWebfont"] as JObject ?? throw ApiError.Missing("userWebfont");
            if (upgrade)
            {
                RequirePayment();
                webFont["maxPageViews"] = (int)webFont["maxPageViews"] + (int)_state.Settings["webfontPageViews"];
            }
            if (request["autoUpgrade"] != null) webFont["autoUpgrade"] = (int)request["autoUpgrade"];
            if ((int?)request["recordState"] == 1) webFont["recordState"] = webFont["state"] = 1;
            return EndItemIfEmpty(item);
        }

        private Reply CssCodes(Call c)
        {
            var ids = (c.Text("fontIDs") ?? throw new ApiError(400, 1012, "Bad request", "fontIDs is required.")).Split(',');
            var fonts = ids.Select(id => _state.Font(id, out _)).ToList();
            if (ids.Any(id => !Mine(_state.UmbrellaItems, c).Any(u => (string)u["fontID"] == id && u["userWebfont"] is JObject w && ServerState.IsActive(w))))
            {
                throw new ApiError(403, 1044, "No web font", "A font asked for has no active web font subscription.");
            }
            return Reply.Of("csscode", new JObject
            {
                ["recordState"] = 0, ["cssLink"] = $"{HostUrl}/webfonts/{c.UserId}.css?fonts={string.Join(",", ids)}",
                ["cssDefinition"] = string.Join("\n", fonts.Select(f => $"@font-face {{ font-family: \"{f["name"]}\"; src: url(\"{HostUrl}/webfonts/{c.UserId}/{f["id"]}.woff2\") format(\"woff2\"); }}"))
            });
        }

        private Reply UserCollections(Call c)
        {
            var types = (c.Text("type") ?? "0,1,2").Split(',').Select(t => int.TryParse(t, out var n) ? n : throw new ApiError(400, 1019, "Bad type", "type is a comma list of 0, 1, 2.")).ToList();
            var items = Mine(_state.Collections, c).Where(x => types.Contains((int)x["type"]));
            return Reply.List("userCollections", Sort(Since(items, c), null, "title"), c, x => _state.CollectionOut(x, c.Level));
        }

        private IEnumerable<JObject> Curated => _state.Collections.Where(x => (int)x["type"] == 2);

        private Reply CuratedCollections(Call c) =>
            Reply.List("userCollections", Sort(ServerState.Since(Curated, c.Number("timestamp"), 0), c.Text("sorting"), "title"), c, x => _state.CollectionOut(x, c.Level));

        /// <summary>
        /// A random choice of curated collections that stays the same for the same rand.
        /// </summary>
        private Reply StorefrontCollections(Call c)
        {
            var seed = c.Number("rand") ?? throw new ApiError(400, 1012, "Bad request", "rand is required.");
            return Reply.List("userCollections", Sort(Curated.Where(x => (int)x["recordState"] == 0), "random", "title", new Random((int)seed)), c, x => _state.CollectionOut(x, c.Level));
        }

        /// <summary>
        /// Public collections are open to all; a private one to its owner or with its hash.
        /// </summary>
        private JObject VisibleCollection(Call c, string hash)
        {
            var collection = ServerState.Get(_state.Collections, c.Id);
            if ((int?)collection["private"] == 1 && (string)collection["_owner"] != c.UserId && hash != (string)collection["_hash"])
            {
                throw new ApiError(403, 1063, "Private collection", "The link to this collection is not valid.");
            }
            return collection;
        }

        private JObject OwnCollection(Call c, string id)
        {
            var collection = ServerState.Get(_state.Collections, id);
            return (string)collection["_owner"] == c.UserId ? collection : throw ApiError.NotAllowed("This collection is not yours.");
        }

        private string Title(Call c)
        {
            var request = c.Part("userCollection");
            if ((string)request["userID"] != null && (string)request["userID"] != c.UserId) throw ApiError.NotAllowed("A collection can only be made for yourself.");
            var title = ((string)request["title"])?.Trim();
            return string.IsNullOrEmpty(title) ? throw new ApiError(400, 1011, "Title missing", "A collection needs a title.") : title;
        }

        private JObject NewCollection(Call c, string title, IEnumerable<JObject> items)
        {
            var collection = new JObject
            {
                ["id"] = _state.NewId(), ["recordState"] = 0, ["type"] = 0, ["title"] = title, ["private"] = 0,
                ["sortOrder"] = Mine(_state.Collections, c).Select(x => (int)x["sortOrder"] + 1).DefaultIfEmpty(0).Max(), ["description"] = null,
                ["copyCount"] = 0, ["_owner"] = c.UserId, ["_hash"] = Guid.NewGuid().ToString("N"), ["_followers"] = new JArray(), ["_items"] = new JArray(), ["_modified"] = ServerState.Now
            };
            foreach (var item in items)
            {
                AddItem(collection, (string)item["fontFamilyID"]);
            }
            _state.Collections.Add(collection);
            return collection;
        }

        private JObject AddItem(JObject collection, string familyId)
        {
            var item = new JObject { ["id"] = _state.NewId(), ["recordState"] = 0, ["sortOrder"] = ServerState.Items(collection).Count() + 1, ["fontFamilyID"] = familyId };
            ((JArray)collection["_items"]).Add(item);
            ServerState.Touch(collection);
            return item;
        }

        private Reply CollectionReply(JObject collection, Call c, Action<JObject> change = null)
        {
            if (change != null)
            {
                change(collection);
                ServerState.Touch(collection);
            }
            return Reply.Of("userCollection", _state.CollectionOut(collection, c.Level));
        }

        private Reply UserCollection(Call c) => CollectionReply(VisibleCollection(c, c.Text("hash")), c);

        private Reply CreateCollection(Call c) => CollectionReply(NewCollection(c, Title(c), new JObject[0]), c);

        private Reply RenameCollection(Call c) => CollectionReply(OwnCollection(c, c.Id), c, x => x["title"] = Title(c));

        private Reply DeleteCollection(Call c) => CollectionReply(OwnCollection(c, c.Id), c, x => x["recordState"] = 1);

        private Reply CopyCollection(Call c)
        {
            var source = VisibleCollection(c, null);
            // A followed collection's proxy holds no items: the client reads them from its parent.
            if ((int)source["type"] == 1) source = ServerState.Get(_state.Collections, (string)source["_parent"]);
            var copy = NewCollection(c, Title(c), ServerState.Items(source));
            copy["_parent"] = source["id"];
            CollectionReply(source, c, x => x["copyCount"] = (int)x["copyCount"] + 1);
            return CollectionReply(copy, c);
        }

        /// <summary>
        /// Following makes (or revives) the user's proxy collection (type 1) whose parent is the
        /// followed one and answers it; unfollowing takes the proxy's id and deletes the proxy.
        /// </summary>
        private Reply FollowCollection(Call c, bool follow)
        {
            var proxy = follow ? null : OwnCollection(c, c.Id);
            if (proxy != null && (int)proxy["type"] != 1) throw ApiError.NotAllowed("Only a followed collection can be unfollowed.");
            var original = follow ? VisibleCollection(c, null) : ServerState.Get(_state.Collections, (string)proxy["_parent"]);
            if ((string)original["_owner"] == c.UserId) throw ApiError.NotAllowed("You cannot follow your own collection.");
            proxy = proxy ?? Mine(_state.Collections, c).FirstOrDefault(x => (int)x["type"] == 1 && (string)x["_parent"] == (string)original["id"]);
            if (proxy == null)
            {
                proxy = NewCollection(c, null, new JObject[0]);
                proxy["type"] = 1;
                proxy["_parent"] = original["id"];
            }
            var followers = (JArray)original["_followers"];
            followers.Where(t => (string)t == c.UserId).ToList().ForEach(t => t.Remove());
            if (follow) followers.Add(c.UserId);
            ServerState.Touch(original);
            return CollectionReply(proxy, c, x => x["recordState"] = follow ? 0 : 1);
        }

        private Reply CreateCollectionItem(Call c)
        {
            var request = c.Part("userCollectionItem");
            var collection = OwnCollection(c, (string)request["userCollectionID"]);
            var familyId = (string)ServerState.Get(_state.Families, (string)request["fontFamilyID"])["id"];
            var item = ServerState.Items(collection).FirstOrDefault(i => (string)i["fontFamilyID"] == familyId) ?? AddItem(collection, familyId);
            return Reply.Of("userCollectionItem", _state.ItemOut(item, ServerState.Small));
        }

        private Reply DeleteCollectionItem(Call c)
        {
            var collection = _state.Collections.FirstOrDefault(x => ServerState.ById(ServerState.Items(x), c.Id) != null) ?? throw ApiError.NotFound(c.Id);
            var item = ServerState.ById(ServerState.Items(OwnCollection(c, (string)collection["id"])), c.Id);
            item.Remove();
            item["recordState"] = 1;
            ServerState.Touch(collection);
            return Reply.Of("userCollectionItem", _state.ItemOut(item, ServerState.Small));
        }

        private Reply DomainReply(JObject domain)
        {
            var o = _state.Project(domain, ServerState.Full);
            o["user"] = _state.Project(ServerState.ById(_state.Users, (string)domain["_user"]), ServerState.Micro);
            return Reply.Of("userWebfontDomain", o);
        }

        private Reply WebFontDomains(Call c) =>
            Reply.List("userWebfontDomains", Mine(_state.Domains, c).Where(d => (int)d["recordState"] == 0), c, d => (JObject)DomainReply(d).Json["userWebfontDomain"]);

        private Reply CreateWebFontDomain(Call c)
        {
            var name = ((string)c.Part("userWebfontDomain")["domain"])?.Trim().ToLowerInvariant();
            if (name == null || !Regex.IsMatch(name, @"^[a-z0-9-]+(\.[a-z0-9-]+)+$")) throw new ApiError(400, 1049, "Invalid domain", "This is not a domain name.");
            if (Mine(_state.Domains, c).Any(d => (int)d["recordState"] == 0 && (string)d["domain"] == name)) throw new ApiError(400, 1040, "Domain exists", "This domain is already listed.");
            var domain = new JObject { ["id"] = _state.NewId(), ["recordState"] = 0, ["created"] = ServerState.Now, ["domain"] = name, ["_user"] = c.UserId, ["_modified"] = ServerState.Now };
            _state.Domains.Add(domain);
            return DomainReply(domain);
        }

        /// <summary>
        /// The client removes a domain with recordState 1; the name itself cannot change.
        /// </summary>
        private Reply UpdateWebFontDomain(Call c)
        {
            var domain = MineById(_state.Domains, c);
            var request = c.Part("userWebfontDomain");
            var name = (string)request["domain"];
            if (name != null && !string.Equals(name, (string)domain["domain"], StringComparison.OrdinalIgnoreCase)) throw new ApiError(400, 1051, "Domain fixed", "A domain name cannot be changed.");
            domain["recordState"] = (int?)request["recordState"] ?? (int)domain["recordState"];
            ServerState.Touch(domain);
            return DomainReply(domain);
        }
    }
}
