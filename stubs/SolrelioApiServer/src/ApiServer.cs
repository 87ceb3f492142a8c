// Stand-in for the store's REST API server (/api/v2), written from the calls of the client in
// Solrelio.API: HTTP plumbing, routing, X-Token auth, the error envelope and the list headers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SolrelioApiServer
{
    /// <summary>
    /// A small HttpListener server answering every route the client calls from in-memory state.
    /// Tests run it in-process: <c>new ApiServer("http://127.0.0.1:PORT/")</c>, <see cref="Start"/>,
    /// then <c>new ApiClient(server.HostUrl)</c>.
    /// </summary>
    public sealed partial class ApiServer : IDisposable
    {
        private const string API_BASE = "/api/v2/";

        /// <summary>
        /// A 1x1 transparent PNG, the answer to every asset URL (/assets/Uploads/...).
        /// </summary>
        private const string ASSET_PNG = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==";

        private enum Auth
        {
            None,
            Optional,
            Required
        }

        private sealed class Route
        {
            public string Method;
            public string[] Segments;
            public Auth Auth;
            public Func<Call, Reply> Handler;

            public bool Matches(string[] segments) => segments.Length == Segments.Length &&
                Segments.Zip(segments, (pattern, s) => pattern.StartsWith("{") ? s.Length > 0 : string.Equals(pattern, s, StringComparison.OrdinalIgnoreCase)).All(m => m);
        }

        private readonly HttpListener _listener = new HttpListener();
        private readonly ServerState _state;
        private readonly List<Route> _routes = new List<Route>();
        private readonly List<string> _receivedRequests = new List<string>();
        private bool _isClosed;

        public ApiServer(string prefixUrl = "http://127.0.0.1:5080/")
        {
            PrefixUrl = prefixUrl.EndsWith("/") ? prefixUrl : prefixUrl + "/";
            _listener.Prefixes.Add(PrefixUrl);
            _state = new ServerState(HostUrl);
            MapRoutes();
        }

        public string PrefixUrl { get; }

        /// <summary>
        /// The host the client is given (it appends "/api/v2" itself), without a trailing slash.
        /// </summary>
        public string HostUrl => PrefixUrl.TrimEnd('/');

        /// <summary>
        /// "METHOD /path?query" of every request received, oldest first.
        /// </summary>
        public string[] ReceivedRequests
        {
            get { lock (_receivedRequests) return _receivedRequests.ToArray(); }
        }

        /// <summary>
        /// False leaves foundry objects out of font families and suggestions: Mono cannot
        /// deserialise the client's TypeFoundryDataObject (it has a WPF Color).
        /// </summary>
        public bool EmbedFoundries
        {
            get { lock (_state.Sync) return _state.EmbedFoundries; }
            set { lock (_state.Sync) _state.EmbedFoundries = value; }
        }

        /// <summary>
        /// The account starts without a payment method, so renting answers with the payment
        /// error until this is called.
        /// </summary>
        public void MarkAccountPaid()
        {
            lock (_state.Sync) _state.IsAccountPaid = true;
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "SolrelioApiServer" }.Start();
        }

        public void Stop()
        {
            if (_isClosed) return;
            _isClosed = true;
            _listener.Close();
        }

        public void Dispose() => Stop();

        private void Map(string method, string path, Auth auth, Func<Call, Reply> handler) =>
            _routes.Add(new Route { Method = method, Segments = path.Split('/'), Auth = auth, Handler = handler });

        /// <summary>
        /// The routes of 010's IAuthService, ICommonService, IFontService and IUserService, and 004's update feed. A
        /// literal segment wins over an {id} (/userCollections/curated), so literals come first.
        /// </summary>
        private void MapRoutes()
        {
            Map("POST", "oauth/token", Auth.None, Token);
            Map("GET", "encodings", Auth.None, Encodings);
            Map("GET", "filterNodes", Auth.None, FilterNodes);
            Map("GET", "suggestions", Auth.None, Suggestions);
            Map("GET", "promoBanners", Auth.None, PromoBanners);
            Map("GET", "foundries", Auth.None, Foundries);
            Map("GET", "foundries/{id}", Auth.None, Foundry);
            Map("GET", "fontFamilies", Auth.None, FontFamilies);
            Map("GET", "fontFamilies/{id}", Auth.None, FontFamily);
            Map("POST", "metaInfo", Auth.Optional, MetaInfo);
            Map("GET", "fontFamilies/{id}/fontPreviews", Auth.Optional, FontPreviews);
            Map("GET", "fontFamilies/{id}/download", Auth.Required, DownloadFontFamily);
            Map("GET", "fonts/{id}/download", Auth.Required, DownloadFont);
            Map("GET", "synchronizationItems", Auth.Required, SynchronizationItems);
            Map("GET", "userUmbrellaItems", Auth.Required, UmbrellaItems);
            Map("POST", "userUmbrellaItems/userSubscription", Auth.Required, PerformSubscription);
            Map("POST", "userUmbrellaItems/userWebFont", Auth.Required, CreateWebFont);
            Map("GET", "userUmbrellaItems/userWebfont/csscodes", Auth.Required, CssCodes);
            Map("PUT", "userUmbrellaItems/{id}/userSubscription", Auth.Required, UpdateSubscription);
            Map("PUT", "userUmbrellaItems/{id}/trialUserSubscription", Auth.Required, UpdateTrialSubscription);
            Map("PUT", "userUmbrellaItems/{id}/userWebfont", Auth.Required, c => UpdateWebFont(c, false));
            Map("PUT", "userUmbrellaItems/{id}/userWebfont/upgrade", Auth.Required, c => UpdateWebFont(c, true));
            Map("GET", "userCollections", Auth.Required, UserCollections);
            Map("POST", "userCollections", Auth.Required, CreateCollection);
            Map("GET", "userCollections/curated", Auth.None, CuratedCollections);
            Map("GET", "userCollections/storefront", Auth.None, StorefrontCollections);
            Map("GET", "userCollections/{id}", Auth.Optional, UserCollection);
            Map("PUT", "userCollections/{id}", Auth.Required, RenameCollection);
            Map("DELETE", "userCollections/{id}", Auth.Required, DeleteCollection);
            Map("POST", "userCollections/{id}/copy", Auth.Required, CopyCollection);
            Map("PUT", "userCollections/{id}/follow", Auth.Required, c => FollowCollection(c, true));
            Map("DELETE", "userCollections/{id}/unfollow", Auth.Required, c => FollowCollection(c, false));
            Map("POST", "userCollectionItems", Auth.Required, CreateCollectionItem);
            Map("DELETE", "userCollectionItems/{id}", Auth.Required, DeleteCollectionItem);
            Map("GET", "userWebfontDomains", Auth.Required, WebFontDomains);
            Map("POST", "userWebfontDomains", Auth.Required, CreateWebFontDomain);
            Map("PUT", "userWebfontDomains/{id}", Auth.Required, UpdateWebFontDomain);
            Map("GET", "app/sparkle/{id}", Auth.None, Appcast);
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    // Stop() ends the wait with an exception.
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        /// <summary>
        /// Requests are answered one at a time; every answer carries X-Server-Timestamp, lists
        /// X-Total-Count and errors X-Error-Code.
        /// </summary>
        private void Serve(HttpListenerContext context)
        {
            var request = context.Request;
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            lock (_receivedRequests) _receivedRequests.Add(request.HttpMethod + " " + request.Url.PathAndQuery);

            Reply reply;
            long serverTimestamp;
            lock (_state.Sync)
            {
                serverTimestamp = ServerState.Now;
                try
                {
                    reply = Dispatch(request.HttpMethod, request.Url, request.Headers["X-Token"], body);
                }
                catch (ApiError e)
                {
                    reply = e.ToReply();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    reply = new ApiError(500, 1013, "Server error", e.Message).ToReply();
                }
            }

            var response = context.Response;
            try
            {
                response.StatusCode = reply.Status;
                response.AddHeader("X-Server-Timestamp", serverTimestamp.ToString());
                if (reply.TotalCount != null) response.AddHeader("X-Total-Count", reply.TotalCount.ToString());
                if (reply.ErrorCode != null) response.AddHeader("X-Error-Code", reply.ErrorCode.ToString());
                if (reply.FileName != null) response.AddHeader("Content-Disposition", $"attachment; filename=\"{reply.FileName}\"");
                var bytes = reply.Bytes ?? Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply.Json));
                response.ContentType = reply.ContentType ?? "application/json; charset=utf-8";
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.Close();
            }
            catch (Exception)
            {
                // The client went away.
            }
        }

        private Reply Dispatch(string method, Uri url, string token, string body)
        {
            var path = url.AbsolutePath;
            if (path.StartsWith("/assets/Uploads/", StringComparison.OrdinalIgnoreCase))
            {
                return new Reply { Bytes = Convert.FromBase64String(ASSET_PNG), ContentType = "image/png" };
            }
            if (!path.StartsWith(API_BASE, StringComparison.OrdinalIgnoreCase)) return Page(path, token);
            var segments = path.Substring(API_BASE.Length).TrimEnd('/').Split('/');
            var candidates = _routes.Where(r => r.Matches(segments)).ToList();
            if (candidates.Count == 0) throw new ApiError(404, 404, "Not found", $"No route for {path}.");
            var route = candidates.FirstOrDefault(r => r.Method == method) ?? throw new ApiError(405, 1009, "Bad HTTP method", $"{method} is not served for {path}.");

            var call = new Call
            {
                Args = route.Segments.Zip(segments, (pattern, s) => pattern.StartsWith("{") ? s : null).Where(s => s != null).ToArray(),
                Query = ParseQuery(url.Query)
            };
            try
            {
                call.Body = string.IsNullOrWhiteSpace(body) ? null : JObject.Parse(body);
            }
            catch (JsonException)
            {
                throw new ApiError(400, 1010, "Bad body", "The body is not a JSON object.");
            }
            var output = call.Text("output") ?? "small";
            call.Level = Array.IndexOf(ServerState.OutputLevels, output);
            if (call.Level < 0) throw new ApiError(400, 1004, "Bad output level", $"Output level '{output}' is not one of micro, small, medium, full.");
            if (route.Auth == Auth.Required && string.IsNullOrEmpty(token)) throw new ApiError(401, 1203, "Not signed in", "This call needs an access token (X-Token).");
            if (route.Auth != Auth.None && !string.IsNullOrEmpty(token)) call.User = _state.Authenticate(token);
            return route.Handler(call);
        }

        private static Dictionary<string, string> ParseQuery(string query)
        {
            string Decode(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var pair in query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var i = pair.IndexOf('=');
                result[Decode(i < 0 ? pair : pair.Substring(0, i))] = i < 0 ? "" : Decode(pair.Substring(i + 1));
            }
            return result;
        }
    }

    /// <summary>
    /// One request as the handlers see it.
    /// </summary>
    internal sealed class Call
    {
        public string[] Args;
        public Dictionary<string, string> Query;
        public JObject Body;
        public JObject User;
        public int Level;

        public string Id => Args[0];

        public string UserId => (string)User?["id"];

        public string Text(string name) => Query.TryGetValue(name, out var v) && v.Length > 0 ? v : null;

        public long? Number(string name) =>
            Text(name) == null ? (long?)null : long.TryParse(Text(name), out var n) ? n : throw new ApiError(400, 400, "Bad request", $"'{name}' must be a number.");

        /// <summary>
        /// The object under a key of the body, else the "body parameter not found" error.
        /// </summary>
        public JObject Part(string key) => Body?[key] as JObject ?? throw ApiError.Missing(key);
    }

    /// <summary>
    /// What a handler answers: a JSON object (with X-Total-Count for lists) or file bytes.
    /// </summary>
    internal sealed class Reply
    {
        public int Status = 200;
        public JObject Json;
        public int? TotalCount;
        public int? ErrorCode;
        public byte[] Bytes;
        public string ContentType;
        public string FileName;

        public static Reply Of(string key, JToken value) => new Reply { Json = new JObject { [key] = value } };

        /// <summary>
        /// A page (offset, count) of the items, with the count of all of them in X-Total-Count.
        /// </summary>
        public static Reply List(string key, IEnumerable<JObject> items, Call call, Func<JObject, JObject> project)
        {
            var all = items.ToList();
            var page = all.Skip((int)(call.Number("offset") ?? 0)).Take((int)(call.Number("count") ?? int.MaxValue));
            return new Reply { Json = new JObject { [key] = new JArray(page.Select(project)) }, TotalCount = all.Count };
        }
    }

    /// <summary>
    /// An error answer: the status, X-Error-Code and the {"error":{...}} envelope 010 reads
    /// (ErrorDataObject), with a code from 005's ApiCallErrors.
    /// </summary>
    internal sealed class ApiError : Exception
    {
        private readonly JObject _error;

        public ApiError(int status, int code, string title, string message, string actionTitle = null, string actionLink = null) : base(message)
        {
            Status = status;
            _error = new JObject
            {
                ["code"] = code, ["title"] = title, ["message"] = message, ["shouldRetry"] = status >= 500 ? 1 : 0, ["redirectTo"] = null,
                ["actionTitle"] = actionTitle, ["actionLink"] = actionLink, ["actionLinkOpensInExternalBrowser"] = actionLink == null ? 0 : 1
            };
        }

        public int Status { get; }

        public static ApiError Missing(string key) => new ApiError(400, 1010, "Missing body parameter", $"The body must hold '{key}'.");

        public static ApiError NotFound(string id) => new ApiError(404, 1005, "Not found", $"Nothing with id '{id}' exists.");

        public static ApiError NotAllowed(string message) => new ApiError(403, 1006, "Not allowed", message);

        public Reply ToReply() => new Reply { Status = Status, ErrorCode = (int)_error["code"], Json = new JObject { ["error"] = _error } };
    }

    public static class Program
    {
        /// <summary>
        /// Serves on the URL given (default http://127.0.0.1:5080/) until Enter or Ctrl+C.
        /// </summary>
        public static void Main(string[] args)
        {
            using (var server = new ApiServer(args.Length > 0 ? args[0] : "http://127.0.0.1:5080/"))
            {
                server.Start();
                Console.WriteLine($"Solrelio API stand-in listening on {server.HostUrl}/api/v2 (Enter or Ctrl+C stops it)");
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stop.Set();
                };
                // Without a console (stdin at its end) only Ctrl+C or a signal stops it.
                new Thread(() => { if (Console.ReadLine() != null) stop.Set(); }) { IsBackground = true }.Start();
                stop.WaitOne();
            }
        }
    }
}
