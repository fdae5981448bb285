// Stand-in for the app's backend servers, which can't be had here: the auth portal (login,
// password reset), the settings service (user roles), the licence server (it always refuses), the
// company's web service (/webapi/version, the v2 handshake, each sFunction) and the GPS service.
// One ASP.NET Core app on 127.0.0.1 (port from --urls) answers them all from data.json; what the
// app writes (reports, uploads, reset requests, client ids) is kept in memory while it runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;

namespace PelnoRio.Backend
{
    public static class Program
    {
        public static void Main(string[] args) => Build(args).Run();

        /// <summary>
        /// Builds the app with every route; without --urls it listens on http://127.0.0.1:5080.
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            var app = builder.Build();
            var server = new Server(Path.Combine(AppContext.BaseDirectory, "data.json"));

            app.MapPost("/authentication/login", (HttpRequest r) => server.LogIn(r));
            app.MapPost("/authentication/PWResetRequest", (HttpRequest r) => server.ResetPassword(r));
            app.MapGet("/Settings/Setting/{**spec}", (HttpRequest r) => server.UserRoles(r));
            app.MapGet("/workspace/{kundenNr}/{userGuid}/Licenseinfos", () => Server.Licence());
            app.MapGet("/webapi/version", () => server.Version());
            app.MapGet("/webapi/v2/default", (HttpRequest r) => server.Handshake(r));
            app.MapMethods("/webapi/{domain}", new[] { "GET", "POST" }, (HttpRequest r) => server.WebService(r));
            app.MapGet("/GPSWebService/Sys/rest/GetTrackersCurrentPositions/{**json}", (HttpRequest r) => server.Gps(r, true));
            app.MapGet("/GPSWebService/Sys/rest/GetPositionDataMobile/{**json}", (HttpRequest r) => server.Gps(r, false));
            return app;
        }
    }

    /// <summary>
    /// The data and the calls on it. Each call works under one lock, so a read after a write
    /// shows the write.
    /// </summary>
    public sealed class Server
    {
        private static readonly JsonSerializerOptions Out = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        private static readonly JsonNodeOptions In = new() { PropertyNameCaseInsensitive = true };
        private static readonly string[] Statuses = { "Erledigt", "Geplant", "Ausführung", "Nicht ausgeführt" };

        // The web service functions that answer a list of the domain as it is.
        private static readonly Dictionary<string, string> Lists = new()
        {
            ["WERKSTATT_INVENTARSTAMM"] = "machines", ["WERKSTATT_FAELLIGEARBEITEN"] = "maintenance",
            ["WERKSTATT_PROJECTLIST"] = "projects", ["WERKSTATT_PERSONALSTAMM"] = "employees",
            ["WERKSTATT_ERSATZTEILSTAMM"] = "functions", ["WERKSTATT_LOHNARTEN"] = "wageTypes",
            ["WERKSTATT_TAETIGKEIT"] = "activities", ["WERKSTATT_CHECKLIST"] = "checklist",
            ["WERKSTATT_SETTINGS"] = "settings",
        };

        private readonly JsonObject _data;
        private readonly List<(string User, DateTime Time)> _passwordResets = new();
        private readonly Dictionary<string, string> _clientIds = new();

        public Server(string dataFile)
        {
            _data = JsonNode.Parse(File.ReadAllText(dataFile), In, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }).AsObject();
        }

        public async Task<IResult> LogIn(HttpRequest r)
        {
            var body = await Body(r);
            lock (_data)
            {
                var user = User(Str(body?["username"]), Str(body?["password"]) ?? "");
                if (user == null)
                    return Json(new JsonObject { ["isSuccess"] = false, ["result"] = "Invalid username or password", ["data"] = null });

                // The web service is this app, at the address the request came to.
                var self = $"{r.Scheme}://{r.Host}";
                return Json(new JsonObject
                {
                    ["isSuccess"] = true,
                    ["result"] = "Logged in",
                    ["data"] = new JsonObject
                    {
                        ["adrNr"] = Copy(user["adrNr"]),
                        ["guid"] = new JsonArray(Copy(user["guid"])),
                        ["seldenorRestServiceURI"] = self + "/RestAPI",
                        ["dblibWebSrvcURI"] = self,
                        ["username"] = Copy(user["username"]),
                        ["name"] = Copy(user["name"]),
                        ["prename"] = Copy(user["prename"]),
                        ["seldenorUserUsername"] = Copy(user["username"]),
                        ["domains"] = new JsonArray(Items(user, "domains").Select(d => (JsonNode)new JsonObject { ["name"] = Copy(d) }).ToArray()),
                    },
                });
            }
        }

        public async Task<IResult> ResetPassword(HttpRequest r)
        {
            var name = Str((await Body(r))?["userName_or_email"]);
            lock (_data)
            {
                var user = List(_data, "users").FirstOrDefault(u => Same(u["username"], name) || Same(u["email"], name));
                if (user == null)
                    return Json(new JsonObject { ["isSuccess"] = false, ["result"] = $"No user '{name}' is known" });
                // Nothing is mailed here; the request is only kept in _passwordResets, though the
                // answer says a link was sent, unlike a real reset service, which mails that link.
                _passwordResets.Add((Str(user["username"]), DateTime.UtcNow));
                return Json(new JsonObject { ["isSuccess"] = true, ["result"] = $"A link to reset the password was sent to {Str(user["email"])}." });
            }
        }

        /// <summary>
        /// The path's last part reads "Organization:4711&amp;user:max&amp;domain:DEMO&amp;Setting:USER_ROLES".
        /// </summary>
        public IResult UserRoles(HttpRequest r)
        {
            var spec = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var pair in ((string)r.RouteValues["spec"] ?? "").Split('&').Select(p => p.Split(':', 2)).Where(p => p.Length == 2))
                spec[pair[0]] = pair[1];
            lock (_data)
            {
                var user = User(spec.GetValueOrDefault("user"), null);
                if (user == null || Str(user["adrNr"]) != spec.GetValueOrDefault("Organization")
                    || !HasDomain(user, spec.GetValueOrDefault("domain")) || spec.GetValueOrDefault("Setting") != "USER_ROLES")
                    return Json(new JsonObject { ["data"] = new JsonObject { ["valueText"] = "", ["valueArray"] = new JsonArray() }, ["isSuccess"] = false, ["errorMessage"] = "No such user, domain or setting" });
                var roles = Items(user, "roles");
                return Json(new JsonObject { ["data"] = new JsonObject { ["valueText"] = Copy(roles.FirstOrDefault()), ["valueArray"] = Copy(roles) }, ["isSuccess"] = true, ["errorMessage"] = null });
            }
        }

        /// <summary>
        /// No app licence is granted here, to anyone.
        /// </summary>
        public static IResult Licence() =>
            Json(new JsonObject { ["data"] = new JsonObject { ["ignoreAppLicenses"] = false, ["appIDs"] = new JsonArray() } });

        public IResult Version()
        {
            lock (_data)
                return Json(_data["webservice"]);
        }

        /// <summary>
        /// The v2 handshake carries the credentials in its query and is answered with 200 either way.
        /// </summary>
        public IResult Handshake(HttpRequest r)
        {
            var q = r.Query;
            lock (_data)
            {
                var user = User(q["Username"], q["Password"].ToString());
                var ok = user != null && HasDomain(user, q["Domain"]) && Guid.TryParse(q["sClientID"], out _);
                if (ok)
                    _clientIds[$"{Str(user["username"])}/{q["Domain"]}"] = q["sClientID"];
                return Json(new JsonObject
                {
                    ["ReturnCode"] = ok ? 0 : 1,
                    ["Message"] = ok ? "OK" : "Invalid username, password, domain or client id",
                    ["ServerVersion"] = "2.3.0",
                    ["SeldenorMobileDataVersion"] = 20191010,
                    ["isSuccess"] = ok,
                    ["Result"] = ok ? "OK" : "Refused",
                });
            }
        }

        public async Task<IResult> WebService(HttpRequest r)
        {
            var body = r.Method == "POST" ? await Body(r) : null;
            var function = r.Query["sFunction"].ToString();
            var domainName = (string)r.RouteValues["domain"];
            lock (_data)
            {
                var user = BasicUser(r);
                if (user == null || !HasDomain(user, domainName))
                    return Denied(r);
                if (_data["domains"]?[domainName] is not JsonObject d)
                    return Fail(404, $"Unknown domain '{domainName}'");
                if (Lists.TryGetValue(function, out var key))
                    return Json(d[key] ?? new JsonArray());

                switch (function)
                {
                    case "WERKSTATT_SERVICEHISTORY":
                        return Json(new JsonArray(List(d, "history").Where(h => Str(h["INR"]) == r.Query["INR"].ToString()).Select(Copy).ToArray()));
                    case "WERKSTATT_INVENTAR_IMAGES_ONE":
                        return Json(Images(d, body));
                    case "WERKSTATT_FILEFOLDERLIST_ONE":
                        return Json(Folder(d, Str(body?["INR"])));
                    case "WERKSTATT_FILE":
                        return Files(d)[r.Query["FileName"].ToString()] is JsonNode content
                            ? Json(new JsonObject { ["ByteArray"] = Str(content) })
                            : Fail(404, $"No file '{r.Query["FileName"]}'");
                    case "WERKSTATTCOMMIT_IMAGES":
                        return Json(Upload(d, body));
                    case "WERKSTATTCOMMIT_SERVICES":
                        return Json(Submit(d, body, user));
                    default:
                        return Fail(400, $"Unknown function '{function}'");
                }
            }
        }

        /// <summary>
        /// The path's last part is JSON: {"KundenNr":"4711","Domain":"DEMO"} (plus the usergroup
        /// for the position data). Each tracker's current position is the last one it has.
        /// </summary>
        public IResult Gps(HttpRequest r, bool positionsOnly)
        {
            JsonNode query;
            try { query = JsonNode.Parse((string)r.RouteValues["json"] ?? "", In); }
            catch (JsonException) { return Json(new JsonObject { ["StatusCode"] = 1, ["StatusMessage"] = "The request data is not JSON" }); }
            lock (_data)
            {
                var user = BasicUser(r);
                var domain = Str(query?["Domain"]);
                if (user == null || !HasDomain(user, domain) || Str(user["adrNr"]) != Str(query?["KundenNr"]))
                    return Denied(r);

                var gps = _data["domains"]?[domain]?["gps"] as JsonObject ?? new JsonObject();
                var trackers = List(gps, "trackers").Where(t => Items(t, "positions").Count > 0).ToList();
                JsonObject Current(JsonObject tracker)
                {
                    var position = Items(tracker, "positions").Last().DeepClone().AsObject();
                    position["ID_Tracker"] = Copy(tracker["ID_Tracker"]);
                    position["IsCurrentPosition"] = true;
                    return position;
                }

                if (positionsOnly)
                    return Json(new JsonObject { ["StatusCode"] = 0, ["StatusMessage"] = "OK", ["PositionDataList"] = new JsonArray(trackers.Select(t => (JsonNode)Current(t)).ToArray()) });

                var markers = trackers.Select(t =>
                {
                    var marker = Current(t);
                    foreach (var (name, value) in t.Where(p => p.Key != "positions"))
                        marker[name] = Copy(value);
                    return (JsonNode)marker;
                });
                return Json(new JsonObject
                {
                    ["StatusCode"] = 0,
                    ["StatusMessage"] = "OK",
                    ["PositionDataMobile"] = new JsonObject
                    {
                        ["constructionsites"] = Copy(Items(gps, "constructionsites")),
                        ["icons"] = Copy(Items(gps, "icons")),
                        ["mapviews"] = Copy(Items(gps, "mapviews")),
                        ["markers"] = new JsonArray(markers.ToArray()),
                        ["markersgruppen"] = new JsonArray(trackers.Select(t => Str(t["Gruppe"])).Distinct().Select(g => (JsonNode)g).ToArray()),
                        ["statusicons"] = Copy(Items(gps, "statusicons")),
                    },
                });
            }
        }

        /// <summary>
        /// A machine's picture is the file in its folder named like the machine.
        /// </summary>
        private static JsonObject Images(JsonObject d, JsonNode body)
        {
            var images = new JsonArray();
            foreach (var inr in (body?["INRs"] as JsonArray ?? new JsonArray()).Select(Str))
                foreach (var file in Files(d).Where(f => f.Key.StartsWith(inr + "\\")))
                {
                    var name = file.Key.Substring(inr.Length + 1);
                    if (!name.Contains('\\') && Path.GetFileNameWithoutExtension(name) == inr)
                        images.Add(new JsonObject { ["INR"] = inr, ["InventarImage"] = Str(file.Value) });
                }
            return new JsonObject { ["Images"] = images };
        }

        /// <summary>
        /// The tree of a machine's files; every level has both "files" and "dirs". A path ending in
        /// a backslash is an empty folder.
        /// </summary>
        private static JsonObject Folder(JsonObject d, string inr)
        {
            static JsonObject Dir() => new JsonObject { ["files"] = new JsonArray(), ["dirs"] = new JsonObject() };
            var root = Dir();
            foreach (var path in Files(d).Select(f => f.Key).Where(p => p.StartsWith(inr + "\\")))
            {
                var parts = path.Substring(inr.Length + 1).Split('\\');
                var dir = root;
                foreach (var part in parts.SkipLast(1))
                    dir = (dir["dirs"][part] ??= Dir()).AsObject();
                if (parts[^1] != "")
                    dir["files"].AsArray().Add(parts[^1]);
            }
            return root;
        }

        /// <summary>
        /// Uploads land in the machine's "Rapport" folder, where the app looks for them.
        /// </summary>
        private static JsonObject Upload(JsonObject d, JsonNode body)
        {
            if (body?["Images"] is not JsonArray images || images.Count == 0)
                return Result(false, "No images in the request");
            foreach (var image in images)
            {
                if (image is not JsonObject)
                    return Result(false, "An image is not a JSON object");
                var name = Str(image["FileName"]);
                if (!List(d, "machines").Any(m => Str(m["INR"]) == Str(image["INR"])))
                    return Result(false, $"Unknown machine '{Str(image["INR"])}'");
                if (string.IsNullOrWhiteSpace(name) || name.Contains("..") || name.Contains(':') || name.StartsWith('\\') || name.StartsWith('/'))
                    return Result(false, $"Bad file name '{name}'");
                if (!IsBase64(Str(image["ImageBase64"])))
                    return Result(false, $"The content of '{name}' is not base64");
            }
            foreach (var image in images)
                Files(d)[$"{Str(image["INR"])}\\Rapport\\{Str(image["FileName"]).Replace('/', '\\')}"] = Str(image["ImageBase64"]);
            return Result(true, $"{images.Count} file(s) saved");
        }

        /// <summary>
        /// Stores the report by its GUID (a resubmission replaces it), sets the linked planned
        /// maintenance's status and puts the report in the machine's history.
        /// </summary>
        private static JsonObject Submit(JsonObject d, JsonNode report, JsonObject user)
        {
            var error = Check(d, report);
            if (error != null)
                return Result(false, error);

            var guid = Str(report["GUID"]);
            var stored = report.DeepClone().AsObject();
            stored["user"] = Copy(user["username"]);
            stored["received"] = DateTime.UtcNow;
            (d["reports"] ??= new JsonObject())[guid] = stored;

            var planned = List(d, "maintenance").FirstOrDefault(m => Same(m["GUID"], Str(report["GUID2"])));
            if (planned != null)
                planned["STATUS"] = Str(report["Status"]);

            var history = (d["history"] ??= new JsonArray()).AsArray();
            foreach (var old in history.Where(h => Same(h["GUID"], guid)).ToList())
                history.Remove(old);
            history.Add(new JsonObject
            {
                ["INR"] = Str(report["INR"]),
                ["GUID"] = guid,
                ["DATUM"] = DateTime.ParseExact(Str(report["DATUM"]), "dd.MM.yyyy", CultureInfo.InvariantCulture).ToString("yyyy-MM-dd'T'HH:mm:ss"),
                ["TAETIGKEIT"] = Str(report["TAETIGKEIT"]),
                ["LARGETEXTTEXT1"] = Str(report["TEXT"]),
                ["INTERVAL"] = planned == null ? "" : Str(planned["INTERVAL"]),
                ["KM"] = (int)Num(report["ZAEHLERSTAND_KM"]),
                ["STD"] = (int)Num(report["ZAEHLERSTAND_H"]),
            });
            return Result(true, $"Report {guid} saved");
        }

        /// <summary>
        /// The first thing in the report the domain's data doesn't know, or null.
        /// </summary>
        private static string Check(JsonObject d, JsonNode report)
        {
            if (report is not JsonObject x)
                return "The report is not a JSON object";
            bool Known(string list, string key, JsonNode value) => List(d, list).Any(e => Str(e[key]) == Str(value));

            if (!Guid.TryParse(Str(x["GUID"]), out _))
                return "The report has no GUID";
            if (!Known("machines", "INR", x["INR"]))
                return $"Unknown machine '{Str(x["INR"])}'";
            if (!DateTime.TryParseExact(Str(x["DATUM"]), "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
                return $"The date '{Str(x["DATUM"])}' is not dd.MM.yyyy";
            if (!Statuses.Contains(Str(x["Status"])))
                return $"Unknown status '{Str(x["Status"])}'";
            if (!Known("projects", "AUFTR_NR", x["BST"]))
                return $"Unknown construction site {Str(x["BST"])}";
            foreach (var row in List(x, "Personal"))
            {
                if (!Known("employees", "INR", row["INRPERS"]))
                    return $"Unknown employee '{Str(row["INRPERS"])}'";
                if (!Known("wageTypes", "LSTA", row["LSTA"]))
                    return $"Unknown wage type {Str(row["LSTA"])}";
                // Profession rows (group 1) name a profession; absences and expenses name none.
                var profession = Str(row["INRFUNK"]);
                if (Str(row["LSTA_GROUP"]) == "1" ? !List(d, "functions").Any(f => Str(f["NR"]) == profession && Str(f["GATTUNG"]) == "F") : profession != "")
                    return $"Bad profession '{profession}' of employee '{Str(row["INRPERS"])}'";
            }
            foreach (var row in List(x, "Materials"))
                if (!Known("functions", "NR", row["INR"]))
                    return $"Unknown material '{Str(row["INR"])}'";
            foreach (var row in List(x, "Zeit"))
                if (!Known("employees", "INR", row["INRPERS"]) || !TimeSpan.TryParse(Str(row["ZEIT_VON"]), out var from)
                    || !TimeSpan.TryParse(Str(row["ZEIT_BIS"]), out var to) || from >= to)
                    return $"Bad time row {Str(row["ZEIT_VON"])}-{Str(row["ZEIT_BIS"])} of employee '{Str(row["INRPERS"])}'";
            foreach (var row in List(x, "Checkliste"))
                if (!List(d, "checklist").Any(c => Str(c["GRUPPE"]) == Str(row["Gruppe"]) && Str(c["TEXT"]) == Str(row["Text"])))
                    return $"Unknown checklist item '{Str(row["Text"])}'";
            return null;
        }

        private JsonObject User(string username, string password) =>
            List(_data, "users").FirstOrDefault(u => Same(u["username"], username) && (password == null || Str(u["password"]) == password));

        private JsonObject BasicUser(HttpRequest r)
        {
            var header = r.Headers.Authorization.ToString();
            if (!header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                return null;
            string pair;
            try { pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim())); }
            catch (FormatException) { return null; }
            var colon = pair.IndexOf(':');
            return colon < 0 ? null : User(pair.Substring(0, colon), pair.Substring(colon + 1));
        }

        private static bool HasDomain(JsonObject user, string domain) => Items(user, "domains").Any(d => Str(d) == domain);

        private static IResult Denied(HttpRequest r)
        {
            r.HttpContext.Response.Headers.WWWAuthenticate = "Basic realm=\"PelnoRio\"";
            return Fail(401, "Wrong user, password or domain");
        }

        private static IResult Fail(int status, string message) => Json(new JsonObject { ["Msg"] = message }, status);

        private static JsonObject Result(bool ok, string message) =>
            new JsonObject { ["Successful"] = ok, ["MsgID"] = ok ? 0 : 1, ["Msg"] = message };

        private static IResult Json(JsonNode node, int status = 200) =>
            Results.Text(node.ToJsonString(Out), "application/json; charset=utf-8", statusCode: status);

        private static async Task<JsonObject> Body(HttpRequest r)
        {
            try { return await JsonNode.ParseAsync(r.Body, In) as JsonObject; }
            catch (JsonException) { return null; }
        }

        private static JsonObject Files(JsonObject d) => (d["files"] ??= new JsonObject()).AsObject();

        private static JsonArray Items(JsonNode owner, string key) => owner?[key] as JsonArray ?? new JsonArray();

        private static IEnumerable<JsonObject> List(JsonNode owner, string key) => Items(owner, key).OfType<JsonObject>();

        private static string Str(JsonNode node) => node is JsonValue ? node.ToString() : null;

        private static double Num(JsonNode node) => double.TryParse(Str(node), NumberStyles.Float, CultureInfo.InvariantCulture, out var n) ? n : 0;

        private static bool Same(JsonNode node, string text) => text != null && string.Equals(Str(node), text, StringComparison.OrdinalIgnoreCase);

        private static JsonNode Copy(JsonNode node) => node?.DeepClone();

        private static bool IsBase64(string text) => text != null && Convert.TryFromBase64String(text, new byte[text.Length], out _);
    }
}
