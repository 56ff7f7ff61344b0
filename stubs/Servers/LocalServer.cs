// Stand-in for the remote services the apps call (licensing, harvest reporting, forms, cloud file store, tides,
// solunar, eBird, ZIP lookup, mentors, geocoding): one web server on 127.0.0.1, routes named after the Urls keys.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Servers
{
    /// <summary>A started server; Dispose (or Stop) shuts it down.</summary>
    public sealed class RunningServer : IDisposable
    {
        bool _stopped;
        internal RunningServer(WebApplication app, string url) { App = app; Url = url; }
        public WebApplication App { get; }
        public string Url { get; }
        public void Stop()
        {
            if (_stopped) return;
            _stopped = true;
            App.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)App).Dispose();
        }
        public void Dispose() => Stop();
    }

    public static class LocalServer
    {
        /// <summary>Starts the server on the loopback port of url; the apps' Urls point at http://127.0.0.1:5080.</summary>
        public static RunningServer Start(string url = "http://127.0.0.1:5080")
        {
            var port = new Uri(url).Port;
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port));
            var app = builder.Build();
            new Routes(app).Map();
            app.StartAsync().GetAwaiter().GetResult();
            return new RunningServer(app, "http://127.0.0.1:" + port);
        }

        /// <summary>The apps' id encryption for requests to host (tests build encrypted ids with it).</summary>
        public static string Encrypt(string host, string text) => Calc.Encrypt(host, text);
        public static string Decrypt(string host, string cipher) => Calc.Decrypt(host, cipher);
    }

    /// <summary>Dates go out as local wall-clock time without an offset, as the apps read them.</summary>
    sealed class PlainDates : JsonConverter<DateTime>
    {
        public override DateTime Read(ref Utf8JsonReader r, Type t, JsonSerializerOptions o) => r.GetDateTime();
        public override void Write(Utf8JsonWriter w, DateTime v, JsonSerializerOptions o) => w.WriteStringValue(v.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));
    }

    sealed class Routes
    {
        static readonly JsonSerializerOptions Out = new JsonSerializerOptions { PropertyNamingPolicy = null, Converters = { new PlainDates() } };
        static readonly JsonNodeOptions NodeOpts = new JsonNodeOptions { PropertyNameCaseInsensitive = true };
        static readonly JsonDocumentOptions DocOpts = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly string[] FixedPages = { "GAMECHECKPASSTHROUGH", "HUNT_WMA_BROCHURES", "HUNT_FIND", "BIOMETRICS_REQUESTING_URL" };

        readonly WebApplication app;
        readonly string root = FindRoot();
        readonly object gate = new object();
        readonly HashSet<string> apiKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, (string Json, DateTime Modified)> posted = new Dictionary<string, (string, DateTime)>();
        readonly Dictionary<string, (DateTime, JsonObject)> parsed = new Dictionary<string, (DateTime, JsonObject)>();
        State st = new State();

        public Routes(WebApplication app) { this.app = app; }

        public void Map()
        {
            // Cloud file store: sign-in, then the config files per app, Test|Prod and version.
            Api("RACKSPACEIDENTITYURL", "POST", false, (c, b) =>
            {
                var cred = At(b, "auth.RAX-KSKEY:apiKeyCredentials");
                string user = Str(cred?["username"]), key = Str(cred?["apiKey"]);
                // Any non-empty user name and API key sign in here and get a fresh token marked to
                // expire in 24 hours, unlike the real identity service, which checks the key and
                // refuses a wrong one.
                if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(key)) return Results.Text("Unauthorized", statusCode: 401);
                return new
                {
                    access = new
                    {
                        token = new { id = "local-" + Guid.NewGuid().ToString("N"), expires = DateTime.UtcNow.AddHours(24).ToString("yyyy-MM-ddTHH:mm:ss.fffZ", Inv), tenant = new { id = "local", name = "local" } },
                        user = new { id = Calc.Hash(user).ToString(), name = user, roles = new object[0] },
                        serviceCatalog = new object[0],
                    }
                };
            });
            app.MapGet("/RACKSPACESTORAGEURL/ConfigFiles/{appName}/{mode}/{file}", (HttpContext c, string appName, string mode, string file) =>
            {
                // Only the presence of X-Auth-Token is checked, so any value passes, not just a
                // token issued by the sign-in route above, unlike the real file store, which
                // refuses a token it did not issue.
                if (string.IsNullOrEmpty(c.Request.Headers["X-Auth-Token"])) return Results.Text("Unauthorized", statusCode: 401);
                if (!Regex.IsMatch(appName, "^[A-Za-z0-9]+$") || (mode != "Test" && mode != "Prod") || !Regex.IsMatch(file, "^" + appName + @"_\d+_\d+(_\d+)?\.json$"))
                    return Results.NotFound(); // the customer database (.realm) is not kept here
                (string Json, DateTime Modified)? cfg;
                lock (gate) cfg = ConfigFor(appName, mode, file);
                if (cfg == null) return Results.NotFound();
                var modified = Seconds(cfg.Value.Modified);
                if (DateTimeOffset.TryParseExact(c.Request.Headers.IfModifiedSince.ToString(), "r", Inv, DateTimeStyles.AssumeUniversal, out var since) && modified <= since.UtcDateTime)
                    return Results.StatusCode(304);
                c.Response.Headers.LastModified = modified.ToString("r", Inv);
                return Results.Text(cfg.Value.Json, "application/json");
            });
            app.MapPost("/admin/config/{appName}/{mode}", async (HttpContext c, string appName, string mode) =>
            {
                var text = await new StreamReader(c.Request.Body).ReadToEndAsync();
                if ((mode != "Test" && mode != "Prod") || Parse(text) == null) return Results.BadRequest();
                var file = c.Request.Query["file"].ToString();
                var now = Seconds(DateTime.UtcNow);
                lock (gate) posted[appName + "/" + mode + (file == "" ? "" : "/" + file)] = (text, now);
                return Results.Json(new { LastModified = now.ToString("r", Inv) }, Out);
            });
            app.MapPost("/admin/reset", () =>
            {
                lock (gate) { st = new State(); posted.Clear(); }
                return Results.Ok();
            });

            // Customers and licences.
            Api("CUSTOMERIDURL", "POST", true, (c, b) => Lookup(b));
            Api("LICENSEDATAURL", "POST", true, (c, b) =>
            {
                var cu = st.Find(Cid(c, b["customerId"]));
                if (cu == null) return new { errorCode = "404", errorMessage = "No customer was found for this customer id." };
                return new
                {
                    customerid = cu.CustomerId, name = cu.Name, address = cu.Address,
                    Licenses = cu.Licenses.Select(l => new { l.Description, l.LicenseNumber, l.Duration, StartDate = st.Day(l.Start), ExpirationDate = st.Day(l.End), StartDate2 = Opt(l.Start2), ExpirationDate2 = Opt(l.End2) }).ToList(),
                    LicenseImageData = cu.Licenses.Count == 0 ? null : Calc.Png("licence " + cu.CustomerId + " " + string.Join(",", cu.Licenses.Select(l => l.Id))),
                    ReminderRegistered = st.Devices.Any(d => d.CustomerId == cu.CustomerId),
                    cu.IsIndividual, cu.HasHardCard, cu.HardCardTypeID,
                };
            }, "/mobile/v3/LICENSEDATAURL");
            Api("CUSTOMERREVOCATIONURL", "POST", true, (c, b) =>
            {
                var cu = st.Find(Int(b["CustomerId"]));
                if (cu == null) return new { HasRevocations = false, errorCode = "404", errorMessage = "No customer was found for this customer id." };
                return new { cu.HasRevocations };
            });
            Api("LICENSEOIDURL", "POST", true, (c, b) =>
            {
                var oid = Int(b["orderId"]);
                var cu = st.Seed.Customers.FirstOrDefault(x => x.Licenses.Any(l => l.OrderId == oid) || x.Tags.Any(t => t.OrderId == oid) || x.Permits.Any(p => p.Awards.Any(a => a.OrderId == oid)));
                return new { CustomerID = cu?.CustomerId.ToString() ?? "" };
            });
            Api("CUSTOMERDATAURL", "GET", true, (c, b) =>
            {
                var parts = Rest(c).Split('/', StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length != 2 || !int.TryParse(parts[0], out var batch) || batch < 1 || !DateTime.TryParseExact(parts[1], "yyyy-MM-dd", Inv, DateTimeStyles.None, out var since))
                    return Results.BadRequest();
                var changed = st.Seed.Customers.Where(x => st.Day(x.Updated) >= since).OrderBy(x => x.CustomerId).Skip((batch - 1) * 2).Take(2);
                return new
                {
                    Customers = changed.Select(x => new
                    {
                        Id = x.CustomerId, x.FirstName, x.LastName, x.ResidencyType, BirthDate = x.Dob, x.HasRevocations,
                        Licenses = x.Licenses.Select(l => new { l.Id, l.Description, StartDate = st.Day(l.Start), ExpireDate = st.Day(l.End) }).ToList(),
                    }).ToList()
                };
            });

            // Hard cards.
            Api("CUSTOMERHARDCARD", "GET", true, (c, b) =>
            {
                var cu = st.Find(Int(Arg(c, "customerId", "cid", "id")));
                if (cu == null || !cu.HasHardCard) return Results.NotFound();
                c.Response.Headers["Hco-Tbl"] = cu.HardCardStatus.ToString(Inv);
                return Results.Bytes(Calc.Png("card " + cu.CustomerId + " " + cu.HardCardTypeID, 340, 214), "image/png");
            });
            Api("HARDCARDTYPES", "GET", true, (c, b) => st.Seed.HardCardTypes.Select(t => new
            {
                t.HardCardTypeID, t.Name, t.Description,
                ImgFrontSideUrl = Base(c) + "/HARDCARDTYPES/images/front_" + t.HardCardTypeID + ".png",
                ImgPrintSideUrl = Base(c) + "/HARDCARDTYPES/images/print_" + t.HardCardTypeID + ".png",
                t.IsDefault,
            }).ToList());
            app.MapGet("/HARDCARDTYPES/images/{name}", (string name) =>
            {
                var m = Regex.Match(name, @"^(front|print)_(\d+)\.png$");
                lock (gate)
                    if (!m.Success || !st.Seed.HardCardTypes.Any(t => t.HardCardTypeID.ToString(Inv) == m.Groups[2].Value)) return Results.NotFound();
                return Results.Bytes(Calc.Png(name, 340, 214), "image/png");
            });
            Api("GETCUSTOMERDEMOGRAPHICS", "POST", true, (c, b) =>
            {
                var cu = st.Find(Cid(c, b["customerID"]));
                if (cu == null) return Results.NotFound();
                var ce = cu.Certification;
                return new
                {
                    cu.FirstName, cu.MiddleName, cu.LastName, BirthDate = cu.Dob, cu.Gender, cu.Race, cu.EyeColor, cu.HairColor, cu.HeightFeet, cu.HeightInch, weight = cu.Weight,
                    Certifications = ce == null ? null : new { ce.CertificationTypeID, ce.CertificateIdentifier, ce.StateCertificationIssued, DateCertificationIssued = st.Day(ce.Start), DateCertificationExpires = st.Day(ce.End) },
                };
            });
            Api("GETHARDCARDLICENSEREPORT", "POST", true, (c, b) =>
                (st.Find(Cid(c, b["customerID"]))?.Licenses ?? new List<Lic>()).Where(l => st.Day(l.End) >= st.Today).Select((l, i) => new
                {
                    orderId = l.OrderId.ToString(Inv), LicenseID = l.Id.ToString(Inv), licenseTypeId = l.LicenseTypeId.ToString(Inv), LicenseOrder = (i + 1).ToString(Inv),
                    LicenseType = l.Description, startDate = st.Day(l.Start), expireDate = st.Day(l.End),
                }).ToList());
            Api("GETCUSTOMERWATERFOWLBLINDS", "POST", true, (c, b) =>
                (st.Find(Cid(c, b["customerId"]))?.Blinds ?? new List<Blind>()).Select(x => new
                {
                    x.License, StartDate = st.Day(x.Start).ToString("s", Inv), EndDate = st.Day(x.End).ToString("s", Inv),
                    x.Latitude, x.Longitude, x.County, x.BodyOfWater, x.LocationDescription,
                }).ToList());

            // Harvest tags and permits.
            Api("HARVESTTAGSURL", "POST", true, (c, b) =>
            {
                var cu = st.Find(Cid(c, b["customerId"]));
                var species = Int(b["speciesId"]);
                return new { CustomerId = cu?.CustomerId ?? 0, HarvestTags = (cu?.Tags ?? new List<Tag>()).Where(t => species == null || t.SpeciesId == species).Select(t => TagOut(cu, t)).ToList() };
            });
            Api("PERMITDATAURL", "POST", true, (c, b) =>
            {
                var cu = st.Find(Cid(c, b["customerId"]));
                var order = Int(b["OrderId"]);
                if (cu == null) return new { Permits = new object[0], HasProhibitedPermits = false, errorCode = "404", errorMessage = "No customer was found for this customer id." };
                return new
                {
                    Permits = cu.Permits.Where(p => order == null || p.Awards.Any(a => a.OrderId == order)).Select(p => new
                    {
                        p.PermitTypeId, p.PermitTypeName, p.PermitSeason,
                        PermitAwards = p.Awards.Where(a => order == null || a.OrderId == order).Select(a => new
                        {
                            a.OrderId, a.PermitUnitName, UnitStartDate = st.Day(a.Start).ToString("M/d/yyyy", Inv), UnitEndDate = st.Day(a.End).ToString("M/d/yyyy", Inv),
                            a.UnitType, PermitImageData = Calc.Png("permit " + a.OrderId + " " + a.PermitUnitName),
                        }).ToList(),
                    }).ToList(),
                    HasProhibitedPermits = cu.HasRevocations,
                };
            }, "/mobile/v3/PERMITDATAURL");

            // Biometric sign-in and push registration.
            Api("SETUSERTOKEN", "POST", true, (c, b) =>
            {
                var cu = st.Find(Int(b["CustomerID"]));
                var device = Str(b["DeviceId"]);
                if (cu == null || string.IsNullOrEmpty(device)) return new { isSuccess = "false", ErrorMessage = cu == null ? "Unknown customer." : "A device id is needed." };
                st.Biometrics[cu.CustomerId] = device;
                return new { isSuccess = "true", ErrorMessage = (string)null };
            });
            Api("UPDATEUSERTOKEN", "POST", true, (c, b) =>
            {
                var ok = st.Biometrics.TryGetValue(Int(b["CustomerId"]) ?? 0, out var device) && device == Str(b["BiometricToken"]);
                return new { sessionToken = ok ? Guid.NewGuid().ToString("N") : null };
            });
            Api("GETLOGINTOKEN", "POST", true, (c, b) =>
            {
                var cid = Int(b["CustomerId"]) ?? 0;
                var device = Str(b["DeviceId"]);
                if (!st.Biometrics.TryGetValue(cid, out var registered) || (!string.IsNullOrEmpty(device) && device != registered))
                    return new { customerId = cid, loginToken = (string)null, isSuccess = false, ErrorMessage = "Biometric sign-in is not set up for this customer on this device." };
                var token = Guid.NewGuid().ToString("N");
                st.LoginTokens[token] = cid;
                return new { customerId = cid, loginToken = token, isSuccess = true, ErrorMessage = (string)null };
            });
            Api("DEVICEREGISTRATIONURL", "POST", true, (c, b) =>
            {
                var cu = st.Find(Int(b["customerId"]));
                var token = Str(b["deviceToken"]);
                if (cu == null || string.IsNullOrEmpty(token)) return Results.BadRequest();
                if (!st.Devices.Any(d => d.Token == token && d.CustomerId == cu.CustomerId)) st.Devices.Add((token, Str(b["deviceType"]), cu.CustomerId));
                return new { isSuccess = true };
            });

            // Game check.
            Api("SAVEHARVESTDATAURL", "POST", true, (c, b) => SaveHarvest(b));
            Api("GETONLINEGAMECHECK", "POST", true, (c, b) =>
            {
                var cid = Cid(c, b["customerId"]);
                return new
                {
                    HarvestRecords = st.Harvests.Where(h => h.CustomerID == cid).Select(h => new
                    {
                        h.HarvestRecordID, h.CustomerID, h.ConfirmationNumber, h.HarvestDate, h.DateSubmitted, h.CountyID, h.LandTypeID, h.WMAID, h.SpeciesID,
                        h.HarvestTagID, h.SpeciesType, h.LocationName, h.LandType, h.DMU, h.HarvestTime, h.Answers,
                    }).ToList()
                };
            }, "/mobile/v3/GETONLINEGAMECHECK");
            Api("GAMECHECKAVAILABLEURL", "POST", true, (c, b) => new
            {
                HasAvailableForm = ((b["CustomerIDs"] as JsonArray) ?? new JsonArray()).Select(Int).Any(id =>
                    st.Find(id)?.Tags.Any(t => !t.Notched && !t.IsInvalidated && t.FormId != null && st.Day(t.End) >= st.Today) == true)
            });
            Api("HUNT_CWD_COUNTIES", "GET,POST", true, (c, b) => new { Counties = st.Seed.CwdCounties });
            Api("HUNT_CWD_DROPOFF_LOCATIONS", "GET,POST", true, (c, b) => new { Locations = st.Seed.CwdDropoffs });
            Api("HARVESTIMAGEUPLOAD", "POST", true, (c, b) =>
            {
                var image = c.Request.HasFormContentType ? c.Request.Form.Files.GetFile("Image") : null;
                if (image == null) return Results.BadRequest();
                var bytes = new MemoryStream();
                image.CopyTo(bytes);
                var name = Guid.NewGuid().ToString("N") + Path.GetExtension(image.FileName);
                st.Images[name] = bytes.ToArray();
                return new { FileName = name };
            });

            // Forms: lookups, form answers, completions; HEAD tells the game check page the service is up.
            Api("FORMSBASEURL", "POST", true, (c, b) => Form(b));
            app.MapMethods("/FORMSBASEURL/{**rest}", new[] { "GET", "HEAD" }, (HttpContext c) => Page(c, "FORMSBASEURL"));

            // Outdoors information.
            Api("TIDESDATAURL", "GET", false, (c, b) =>
            {
                var id = Arg(c, "station", "id");
                if (string.IsNullOrEmpty(id)) return Results.BadRequest();
                var station = Calc.StationFor(st.Seed.TideStations, id);
                var day = DateTime.Today;
                return new { predictions = Enumerable.Range(0, 240).Select(i => day.AddMinutes(6 * i)).Select(t => new { t = t.ToString("yyyy-MM-dd HH:mm", Inv), v = Calc.Tide(station, t).ToString("0.000", Inv) }).ToList() };
            });
            Api("SEASDATAURL", "GET", false, (c, b) =>
            {
                var id = Arg(c, "station", "id");
                return Page(c, "SEASDATAURL", "Marine forecast for " + (id == null ? "no station" : Calc.StationFor(st.Seed.SeasStations, id).Name));
            });
            Api("SOLUNARURL", "GET", false, (c, b) =>
            {
                if (!Values("Urls.SOLUNARKEY", "local-solunar-key").Contains(c.Request.Headers["x-api-key"].ToString())) return Results.Text("Unauthorized", statusCode: 401);
                var q = c.Request.Query;
                if (!int.TryParse(q["year"], out var y) || !int.TryParse(q["month"], out var m) || !int.TryParse(q["day"], out var d) || !Num(q["lat"], out var lat) || !Num(q["lng"], out var lng))
                    return Results.BadRequest();
                double tz = Num(q["tz"], out var z) ? z : 0;
                int days = int.TryParse(q["multidays"], out var md) ? Math.Clamp(md, 1, 62) : 1;
                var start = new DateTime(y, m, d);
                var output = new Dictionary<string, object>();
                for (int i = 0; i < days; i++) output[start.AddDays(i).ToString("yyyyMMdd", Inv)] = Calc.SolunarDay(start.AddDays(i), lat, lng, tz);
                return new { input = new { year = y, month = m, day = d, tz, lng, lat, multidays = days }, output };
            });
            Api("EBIRDAPIURL", "GET", false, (c, b) =>
            {
                var q = c.Request.Query;
                if (c.Request.Headers["x-eBirdApiToken"] != st.Seed.EbirdToken) return Results.Text("Unauthorized", statusCode: 401);
                if (!Num(q["lat"], out var lat) || !Num(q["lng"], out var lng)) return Results.BadRequest();
                double dist = Num(q["dist"], out var km) ? km : 25, back = Num(q["back"], out var bk) ? bk : 14;
                int max = int.TryParse(q["maxResults"], out var mr) ? mr : 100;
                return st.Seed.Birds.Where(o => Calc.Km(lat, lng, o.lat, o.lng) <= dist && o.HoursAgo <= back * 24).OrderBy(o => o.HoursAgo).Take(max).Select(o => new
                {
                    o.speciesCode, o.comName, o.sciName, o.locId, o.locName, obsDt = DateTime.Now.AddHours(-o.HoursAgo).ToString("yyyy-MM-dd HH:mm", Inv),
                    o.howMany, o.lat, o.lng, obsValid = true, obsReviewed = false,
                }).ToList();
            });
            Api("POWDERHOOKDATAURL", "GET", false, (c, b) =>
            {
                // {0}..{3} of the configured URL: lat+2, lat-2, lng+2, lng-2, wherever the URL puts them.
                var values = Rest(c).Split('/').Concat((c.Request.QueryString.Value ?? "").TrimStart('?').Split('&').Select(p => Uri.UnescapeDataString(p.Substring(p.IndexOf('=') + 1))));
                var box = values.Select(v => Num(v, out var x) ? x : double.NaN).Where(x => !double.IsNaN(x)).Take(4).ToList();
                if (box.Count < 4) return new { success = false, errors = new[] { "A bounding box (north, south, east, west) is needed." }, data = new List<JsonObject>() };
                double north = Math.Max(box[0], box[1]), south = Math.Min(box[0], box[1]), east = Math.Max(box[2], box[3]), west = Math.Min(box[2], box[3]);
                return new
                {
                    success = true, errors = new string[0],
                    data = st.Seed.Mentors.Where(o => (double)o["latitude"] <= north && (double)o["latitude"] >= south && (double)o["longitude"] <= east && (double)o["longitude"] >= west).ToList(),
                };
            });
            Api("ZIPCODELOOKUPURL", "GET", false, (c, b) =>
            {
                var zip = Int(Arg(c, "zipcode", "zip"));
                var p = st.Seed.Places.FirstOrDefault(x => int.Parse(x.Zip, Inv) == zip);
                if (p == null) return new object[0];
                return new[]
                {
                    new
                    {
                        input_index = 0,
                        city_states = new[] { new { city = p.City, state_abbreviation = p.State, state = p.StateName, mailable_city = true } },
                        zipcodes = new[] { new { zipcode = p.Zip, zipcode_type = "S", default_city = p.City, latitude = p.Lat, longitude = p.Lng, state_abbreviation = p.State, state = p.StateName } },
                    }
                };
            });
            app.MapGet("/GEOCODE/search", (HttpContext c) =>
            {
                var q = Norm(c.Request.Query["q"]);
                lock (gate)
                    return Results.Json(st.Seed.Places.Where(p => new[] { p.City, p.City + "," + p.State, p.City + "," + p.StateName, p.City + " " + p.State, p.City + " " + p.StateName, p.Zip, p.City + "," + p.State + " " + p.Zip }
                        .Any(s => Norm(s) == q)).Select(p => new { Latitude = p.Lat, Longitude = p.Lng }).ToList(), Out);
            });
            app.MapGet("/GEOCODE/reverse", (HttpContext c) =>
            {
                if (!Num(c.Request.Query["lat"], out var lat) || !Num(c.Request.Query["lng"], out var lng)) return Results.BadRequest();
                lock (gate)
                    return Results.Json(st.Seed.Places.OrderBy(p => Calc.Km(lat, lng, p.Lat, p.Lng)).Take(1).Select(p => new { Locality = p.City, AdminArea = p.State, PostalCode = p.Zip }).ToList(), Out);
            });

            // Web pages: the Urls keys opened in a web view, and anything under /page/.
            app.MapGet("/{key}/{**rest}", (HttpContext c, string key) =>
            {
                lock (gate)
                    if (key == "page" || (!apiKeys.Contains(key) && PageKeys().Contains(key))) return Page(c, key == "page" ? Rest(c).Split('/')[0] : key);
                return Results.NotFound();
            });
        }

        /// <summary>Maps /KEY (and extra paths) for the verbs; checks Authorization, parses a JSON body, runs h under the lock.</summary>
        void Api(string key, string verbs, bool auth, Func<HttpContext, JsonObject, object> h, params string[] more)
        {
            apiKeys.Add(key);
            foreach (var path in new[] { "/" + key + "/{**rest}" }.Concat(more))
                app.MapMethods(path, verbs.Split(','), async (HttpContext c) =>
                {
                    var body = new JsonObject(NodeOpts);
                    if (c.Request.HasFormContentType) await c.Request.ReadFormAsync();
                    else if (c.Request.ContentType?.Contains("json") == true)
                    {
                        var text = await new StreamReader(c.Request.Body).ReadToEndAsync();
                        if (!string.IsNullOrWhiteSpace(text)) body = Parse(text);
                    }
                    object r;
                    lock (gate)
                    {
                        if (auth && !Values("AuthString", "SyteTraLocalAuth").Contains(c.Request.Headers.Authorization.ToString())) return Results.Text("Unauthorized", statusCode: 401);
                        if (body == null) return Results.BadRequest();
                        r = h(c, body);
                    }
                    return r as IResult ?? Results.Json(r, Out);
                });
        }

        object Lookup(JsonObject q)
        {
            var found = Match(q);
            if (found.Count == 0) return new { errorCode = "1", errorMessage = "No customer was found with the information given." };
            return new { CustomerId = found[0].CustomerId.ToString(Inv), Customers = found.Select(x => new { x.CustomerId, x.FirstName, x.LastName, x.IsIndividual }).ToList() };
        }

        /// <summary>Customers matching the date of birth and every other identifying field given, whatever the field's name.</summary>
        List<Customer> Match(JsonObject q)
        {
            DateTime? dob = null;
            string last = null, first = null, id = null, ssn = null, docType = null, doc = null;
            foreach (var kv in q)
            {
                var k = kv.Key.ToLowerInvariant().Replace("_", "");
                var v = Str(kv.Value)?.Trim();
                if (string.IsNullOrEmpty(v) || k == "formname") continue;
                if (k.Contains("birth") || k.Contains("dob")) dob = Date(v);
                else if (k.Contains("last")) last = v;
                else if (k.Contains("first")) first = v;
                else if (k.Contains("social") || k.Contains("ssn")) ssn = Regex.Replace(v, @"\D", "");
                else if (k.Contains("documenttype")) docType = v;
                else if (k.Contains("document") || k.Contains("driver")) doc = v;
                else if (k.Contains("customer") || k == "id" || k == "cid") id = v;
            }
            if (dob == null || (last == null && id == null && ssn == null && doc == null)) return new List<Customer>();
            Func<string, string, bool> eq = (a, b) => b == null || string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
            return st.Seed.Customers.Where(c => c.Dob == dob && eq(c.LastName, last) && eq(c.FirstName, first) && eq(c.CustomerId.ToString(Inv), id)
                && (ssn == null || c.Ssn == ssn || (ssn.Length == 4 && c.Ssn?.EndsWith(ssn) == true)) && eq(c.DocumentTypeId, docType) && eq(c.DocumentId, doc)).ToList();
        }

        object Form(JsonObject b)
        {
            var formName = Str(b["FormName"]);
            var conf = Str(b["ConfirmationNumber"]);
            if (formName == "LicenseLookup") return Lookup(b);
            if (formName != null)
            {
                if (b.Count < 2) return new { errorCode = "2", errorMessage = "The form has no answers.", ErrorCode = 2 };
                conf = "F" + (100000 + st.NextForm++).ToString(Inv);
                st.Forms[conf] = new JsonObject(NodeOpts) { ["Answers"] = b.DeepClone(), ["Completed"] = false };
                return new { ConfirmationNumber = conf };
            }
            if (conf == null || !st.Forms.TryGetValue(conf, out var form)) return new { ErrorCode = 1, ErrorMessage = "Unknown confirmation number.", ConfirmationNumber = conf };
            form["Completed"] = true;
            form["Completion"] = b.DeepClone();
            return new { ErrorCode = 0, ConfirmationNumber = conf };
        }

        object SaveHarvest(JsonObject b)
        {
            var cu = st.Find(Int(b["CustomerID"]));
            if (cu == null) return new { ErrorCode = 1, ErrorMessage = "Unknown customer." };
            var tagId = Int(b["HarvestTagId"]);
            var tag = tagId == null ? null : cu.Tags.FirstOrDefault(t => t.Id == tagId);
            if (tagId != null && tag == null) return new { ErrorCode = 2, ErrorMessage = "This tag does not belong to the customer." };
            if (tag?.Notched == true) return new { ErrorCode = 3, ErrorMessage = "This tag has already been notched." };
            if (tag?.IsInvalidated == true) return new { ErrorCode = 4, ErrorMessage = "This tag is no longer valid." };
            var species = Int(b["SpeciesID"]) ?? tag?.SpeciesId ?? 0;
            if (species == 0) return new { ErrorCode = 5, ErrorMessage = "A species is needed." };
            int county = Int(b["CountyID"]) ?? 0, land = Int(b["LandTypeID"]) ?? 0;
            var known = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "FormName", "AppBuild", "CustomerID", "HarvestDate", "LandTypeID", "WMAID", "SpeciesID", "DMUID", "Latitude", "Longitude", "CountyID", "IPAddress", "DateSubmitted", "HarvestTagId", "HarvestTagTypeId", "ConfigurationId", "FormId" };
            var answers = b.Where(kv => !known.Contains(kv.Key)).Select(kv => (object)new { QuestionLabel = kv.Key, Alias = kv.Key, Response = Str(kv.Value) }).ToList();
            var h = st.AddHarvest(cu, tag, species, Date(Str(b["HarvestDate"])) ?? DateTime.Now, county,
                tag?.SpeciesDescription ?? CfgName("GameCheckData.Species", "Id", species, "Name") ?? st.Seed.Species.GetValueOrDefault(species.ToString(Inv)),
                CfgName("Counties", "Id", county, "Name"), CfgName("LandTypes", "Id", land, "Type"), CfgName("DeerManagementUnits", "DMUID", Int(b["DMUID"]) ?? 0, "DMUName"), answers);
            h.LandTypeID = land;
            h.WMAID = Int(b["WMAID"]) ?? 0;
            if (b["DateSubmitted"] != null) h.DateSubmitted = Str(b["DateSubmitted"]);
            return new { CustomerID = cu.CustomerId, h.ConfirmationNumber, ErrorCode = 0 };
        }

        object TagOut(Customer cu, Tag t) => new
        {
            t.Id, t.FormId, t.FormResponseId, t.LicenseTypeId, t.SpeciesId, t.SpeciesDescription, t.ConfigurationId, t.Description, t.BonusDescription,
            t.HarvestRecordId, t.NotchedBy, LicenseDescriptionAttribute = cu.Licenses.FirstOrDefault(l => l.LicenseNumber == t.LicenseNumber)?.Description,
            t.LicenseNumber, t.DateCompleted, TagDeadline = st.Day(t.Deadline), StartDate = st.Day(t.Start), ExpirationDate = st.Day(t.End),
            StartDate2 = (DateTime?)null, ExpireDate2 = (DateTime?)null, NotchedDate = t.NotchedDate ?? DateTime.MinValue, t.Notched, t.ConfirmationNumber,
            t.IsInvalidated, IsExpired = st.Day(t.End) < DateTime.Now, t.OrderId, t.OrderItemId, t.TagNumber,
        };

        IResult Page(HttpContext c, string key, string line = null)
        {
            var session = c.Request.Query["session"].ToString();
            if (session != "" && line == null)
                lock (gate) line = st.LoginTokens.TryGetValue(session, out var cid) ? "Signed in as " + st.Find(cid)?.Name : "The sign-in session is not valid.";
            var items = string.Concat(c.Request.Query.Select(kv => "<li>" + WebUtility.HtmlEncode(kv.Key) + " = " + WebUtility.HtmlEncode(kv.Value.ToString()) + "</li>"));
            var html = "<!DOCTYPE html><html><head><title>" + WebUtility.HtmlEncode(key) + "</title></head><body><h1>" + WebUtility.HtmlEncode(key) + "</h1><p>"
                + WebUtility.HtmlEncode(c.Request.Path + c.Request.QueryString.ToString()) + "</p>" + (line == null ? "" : "<p>" + WebUtility.HtmlEncode(line) + "</p>") + "<ul>" + items + "</ul></body></html>";
            return Results.Content(html, "text/html");
        }

        // ---- app configs: the apps' Data/<App>.json files, or what /admin/config posted ----

        (string Json, DateTime Modified)? ConfigFor(string appName, string mode, string file)
        {
            if (posted.TryGetValue(appName + "/" + mode + "/" + file, out var p) || posted.TryGetValue(appName + "/" + mode, out p)) return p;
            var path = AppFiles().Where(f => f.App == appName).Select(f => f.Path).FirstOrDefault();
            return path == null ? ((string, DateTime)?)null : (File.ReadAllText(path), File.GetLastWriteTimeUtc(path));
        }

        /// <summary>Each App folder's src/Data/App.json.</summary>
        IEnumerable<(string App, string Path)> AppFiles() => root == null ? Enumerable.Empty<(string, string)>() :
            Directory.GetDirectories(root).Select(d => (App: Path.GetFileName(d), Path: Path.Combine(d, "src", "Data", Path.GetFileName(d) + ".json")))
                .Where(f => File.Exists(f.Path));

        List<JsonObject> Configs()
        {
            var list = AppFiles().Select(f => Cached(f.Path, File.GetLastWriteTimeUtc(f.Path), () => File.ReadAllText(f.Path))).ToList();
            list.AddRange(posted.Select(kv => Cached("posted:" + kv.Key, kv.Value.Modified, () => kv.Value.Json)));
            return list.Where(x => x != null).ToList();
        }

        JsonObject Cached(string key, DateTime modified, Func<string> text)
        {
            if (!parsed.TryGetValue(key, out var p) || p.Item1 != modified) parsed[key] = p = (modified, Parse(text()));
            return p.Item2;
        }

        /// <summary>The configs' values at path (e.g. AuthString, Urls.SOLUNARKEY), or the fallback when none has one.</summary>
        HashSet<string> Values(string path, string fallback)
        {
            var set = Configs().Select(c => Str(At(c, path))).Where(s => !string.IsNullOrEmpty(s)).ToHashSet();
            if (set.Count == 0) set.Add(fallback);
            return set;
        }

        HashSet<string> PageKeys() => Configs().SelectMany(c => (At(c, "Urls") as JsonObject)?.Select(kv => kv.Key) ?? Enumerable.Empty<string>())
            .Concat(FixedPages).ToHashSet(StringComparer.OrdinalIgnoreCase);

        string CfgName(string list, string idField, int id, string nameField) => Configs().SelectMany(c => (At(c, list) as JsonArray)?.OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>())
            .Where(o => Int(o[idField]) == id).Select(o => Str(o[nameField])).FirstOrDefault();

        // ---- small helpers ----

        int? Cid(HttpContext c, JsonNode v)
        {
            var s = Str(v);
            if (s == null) return null;
            if (int.TryParse(s, NumberStyles.Integer, Inv, out var i)) return i;
            try { return Int(Calc.Decrypt(c.Request.Host.Host, s)); }
            catch (Exception e) when (e is FormatException || e is System.Security.Cryptography.CryptographicException) { return null; }
        }

        DateTime? Opt(int? days) => days == null ? (DateTime?)null : st.Day(days.Value);
        static string Base(HttpContext c) => c.Request.Scheme + "://" + c.Request.Host;
        static string Rest(HttpContext c) => c.Request.RouteValues["rest"] as string ?? "";
        static DateTime Seconds(DateTime t) => new DateTime(t.Ticks - t.Ticks % TimeSpan.TicksPerSecond, DateTimeKind.Utc);
        static bool Num(string s, out double v) => double.TryParse(s, NumberStyles.Float, Inv, out v);
        static int? Int(string s) => int.TryParse(s, NumberStyles.Integer, Inv, out var i) ? i : (int?)null;
        static int? Int(JsonNode v) => Int(Str(v));
        static string Str(JsonNode v) => v == null ? null : v.GetValueKind() == JsonValueKind.String ? v.GetValue<string>() : v.ToJsonString();
        static string Norm(string s) => Regex.Replace(Regex.Replace((s ?? "").Trim().ToLowerInvariant(), @"\s*,\s*", ","), @"\s+", " ").Replace(",usa", "").Replace(",united states", "");

        static JsonNode At(JsonNode n, string path)
        {
            foreach (var part in path.Split('.')) n = (n as JsonObject)?[part];
            return n;
        }

        static JsonObject Parse(string text)
        {
            try { return JsonNode.Parse(text, NodeOpts, DocOpts) as JsonObject; }
            catch (JsonException) { return null; }
        }

        static DateTime? Date(string s) =>
            DateTime.TryParse(s, Inv, DateTimeStyles.AllowWhiteSpaces, out var d) || DateTime.TryParseExact(s, new[] { "MMddyyyy", "yyyyMMdd" }, Inv, DateTimeStyles.None, out d) ? d : (DateTime?)null;

        /// <summary>Named query value, else the last path segment after the key, else the first query value ({0} may sit anywhere).</summary>
        static string Arg(HttpContext c, params string[] names)
        {
            foreach (var n in names)
                if (c.Request.Query.TryGetValue(n, out var v)) return v.ToString();
            var seg = Rest(c).Split('/', StringSplitOptions.RemoveEmptyEntries).LastOrDefault();
            return seg ?? c.Request.Query.Select(kv => kv.Value.ToString()).FirstOrDefault();
        }

        static string FindRoot()
        {
            foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                    if (File.Exists(Path.Combine(d.FullName, "SyteTra.sln"))) return d.FullName;
            return null;
        }
    }
}
