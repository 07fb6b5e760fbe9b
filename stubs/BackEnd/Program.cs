// Stands in for the company's web API: every path the app's RestService and upload service call,
// the OAuth sign-in service the app gets its bearer token from, and the blob storage its shared
// access URLs name (they point back at this server). Each answer is worked out from the request and
// the state in the data folder (--data DIR, or BRIVAVAN_BACKEND_DATA, default ./backend-data), and
// what the app sends is recorded there. Start: dotnet run --project stubs/BackEnd -- --urls http://127.0.0.1:5080
// It is the Zumero sync server too (Config.ZumeroUrl names it): POST /zumero/<site database>.
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using BackEnd;

var dataDir = args.SkipWhile(a => a != "--data").Skip(1).FirstOrDefault()
    ?? Environment.GetEnvironmentVariable("BRIVAVAN_BACKEND_DATA") ?? "backend-data";
var store = new Store(dataDir, Path.Combine(AppContext.BaseDirectory, "seed"));
var siteDatabases = new SiteDatabases(store.Dir, Path.Combine(AppContext.BaseDirectory, "seed", "sitedb"));
var builder = WebApplication.CreateBuilder(args);
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
var app = builder.Build();
var ok = new { Code = 0, Message = "" };

// Every call of the API needs a bearer token from the sign-in service that has not expired; every
// request is logged to requests.log.
app.Use(async (ctx, next) =>
{
    var path = ctx.Request.Path.Value ?? "";
    var body = "";
    if (!path.StartsWith("/blob/"))
    {
        ctx.Request.EnableBuffering();
        using (var reader = new StreamReader(ctx.Request.Body, leaveOpen: true))
        {
            body = await reader.ReadToEndAsync();
        }
        ctx.Request.Body.Position = 0;
    }
    var isApi = path.StartsWith("/clockin/") || path.StartsWith("/employeeapp/") || path.StartsWith("/managerapp/");
    var header = ctx.Request.Headers.Authorization.ToString();
    var token = header.StartsWith("Bearer ") ? header.Substring(7) : "";
    bool tokenValid;
    lock (store.Sync)
    {
        tokenValid = store.Tokens.TryGetValue(token, out var expiresOn) && expiresOn > DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }
    if (isApi && !tokenValid)
    {
        ctx.Response.StatusCode = StatusCodes.Status401Unauthorized;
    }
    else
    {
        await next();
    }
    lock (store.Sync)
    {
        store.Log(ctx.Request.Method, path + ctx.Request.QueryString, ctx.Response.StatusCode, body);
    }
});

// The sign-in service: client credentials for a bearer token with an expiry.
app.MapPost("/{tenant}/oauth2/token", async (HttpRequest r) =>
{
    var form = await r.ReadFormAsync();
    return Locked(() =>
    {
        var company = store.Company;
        if (form["grant_type"] != "client_credentials" || form["client_id"] != company.OAuthClientId || form["client_secret"] != company.OAuthClientSecret)
        {
            return Results.Json(new { error = "invalid_client" }, statusCode: StatusCodes.Status401Unauthorized);
        }
        var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        foreach (var expired in store.Tokens.Where(t => t.Value <= now).Select(t => t.Key).ToList())
        {
            store.Tokens.Remove(expired);
        }
        var token = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
        store.Tokens[token] = now + company.OAuthTokenSeconds;
        store.Save("tokens.json", store.Tokens);
        return Results.Json(new
        {
            token_type = "Bearer", expires_in = company.OAuthTokenSeconds, ext_expires_in = company.OAuthTokenSeconds,
            expires_on = now + company.OAuthTokenSeconds, not_before = now, resource = form["resource"].ToString(), access_token = token
        });
    });
});

app.MapPost("/clockin/1.0/register", (RegisterIn body) => Locked(() =>
{
    if (!IsCompany(body.DatabaseId)) return Refuse(Codes.UnknownCompany, "InvalidCode");
    var device = new Device { ClockInDeviceId = Guid.NewGuid().ToString(), CompanyCode = store.Company.Code, DeviceData = body.DeviceData, RegisteredUtc = DateTime.UtcNow };
    store.Devices.Add(device);
    store.Save("devices.json", store.Devices);
    return Results.Json(new { Response = ok, device.ClockInDeviceId });
}));

// The company's configuration; its URLs name this server.
app.MapPost("/employeeapp/1.0/config", (ConfigIn body, HttpRequest r) => Locked(() =>
{
    if (!IsCompany(body.DatabaseId)) return Refuse(Codes.UnknownCompany, "InvalidCode");
    var config = (JsonObject)store.Company.Config.DeepClone();
    config["InstanceId"] = store.Company.InstanceId;
    config["ZumeroUrl"] = Self(r);
    config["LogoUrl"] = Self(r) + "/logo.png";
    config["Response"] = JsonSerializer.SerializeToNode(ok);
    return Results.Json(config);
}));

app.MapGet("/logo.png", () => Results.File(Path.Combine(store.Dir, "logo.png"), "image/png"));

// Login is the book on of Single/Shared mode: PIN only, at the site of the employee's duty.
app.MapPost("/clockin/1.0/login", (PunchIn body, HttpRequest r) => Locked(() => Punch(body, true, r)));
app.MapPost("/clockin/1.0/punch", (PunchIn body, HttpRequest r) => Locked(() => Punch(body, false, r)));

app.MapPost("/clockin/1.0/proofofpresence", (PopIn body) => Locked(() =>
{
    if (!store.Devices.Any(d => d.ClockInDeviceId == body.ClockInDeviceId)) return Refuse(Codes.UnknownDevice, "Registration", true);
    var employee = store.Employees.FirstOrDefault(e => SamePin(e.Pin, body.Pin));
    if (employee == null) return Refuse(Codes.WrongPin, "ErrorCode_620", true);
    if (!store.Punches.Any(p => p.EmployeeId == employee.Id && p.CallId?.ToString() == body.DutyCallId)) return Refuse(Codes.UnknownCall, "No such call was punched.", true);
    var proofs = new JsonArray((body.ProofOfPresence ?? new List<ProofIn>()).Select(p => (JsonNode)new JsonObject
    {
        ["TypeOfProof"] = p.TypeOfProof, ["FileName"] = p.FileName, ["StatusCode"] = p.StatusCode,
        ["Stored"] = store.BlobFile("proofofpresence", p.FileName ?? "") is string f && File.Exists(f)
    }).ToArray());
    Record("proofofpresence", employee.Id, body.DutyCallId, proofs);
    return Results.Json(ok);
}));

app.MapGet("/managerapp/1.0/login", (HttpRequest r) => Locked(() =>
{
    if (!IsCompany(Q(r, "ClockInId"))) return Results.StatusCode(StatusCodes.Status404NotFound);
    var manager = store.Managers.FirstOrDefault(m => m.Username == Q(r, "UserName"));
    if (manager == null || AppCrypto.Decrypt(Q(r, "EncryptedPassword")) != manager.Password) return Results.StatusCode(StatusCodes.Status401Unauthorized);
    var token = AppCrypto.Encrypt(JsonSerializer.Serialize(new
    {
        store.Company.InstanceId, manager.Username, ExpiaryDateTime = DateTime.UtcNow.AddHours(store.Company.ManagerTokenHours)
    }));
    return Results.Json(new { Response = ok, UserAuthToken = token });
}));

app.MapGet("/managerapp/1.0/sitedetails", (HttpRequest r) => Locked(() =>
{
    if (!ManagerTokenValid(Q(r, "UserAuthToken"))) return Results.StatusCode(StatusCodes.Status401Unauthorized);
    var site = store.Sites.FirstOrDefault(s => SameSin(s.Sin, Q(r, "SIN")));
    if (site == null) return Refuse(Codes.UnknownSin, "The site number (SIN) is not known.");
    return Results.Json(new { Response = ok, site.Id, SiteName = site.Name, ZumeroCredentials = Zumero(site) });
}));

// A manager gives an employee (known by PIN) a badge.
app.MapPut("/managerapp/1.0/employeerfid", (HttpRequest r) => Locked(() =>
{
    if (!ManagerTokenValid(Q(r, "UserAuthToken"))) return Results.StatusCode(StatusCodes.Status401Unauthorized);
    var employee = store.Employees.FirstOrDefault(e => SamePin(e.Pin, Q(r, "pin")));
    if (employee == null) return Refuse(Codes.WrongPin, "ErrorCode_620", true);
    var badge = Q(r, "rfid");
    if (string.IsNullOrWhiteSpace(badge)) return Refuse(Codes.UnknownBadge, "ScannedCodeIsEmpty", true);
    if (store.Employees.Any(e => e != employee && e.Badge == badge)) return Refuse(Codes.BadgeInUse, "This badge belongs to another employee.", true);
    employee.Badge = badge;
    store.Save("employees.json", store.Employees);
    return Results.Json(ok);
}));

app.MapGet("/employeeapp/1.0/engagement/config", (HttpRequest r) => Locked(() =>
{
    if (!IsCompany(Q(r, "clockinId"))) return Refuse(Codes.UnknownCompany, "InvalidCode");
    var e = store.Employees.FirstOrDefault(x => SamePin(x.Pin, Q(r, "employeePin")));
    if (e == null) return Refuse(Codes.WrongPin, "ErrorCode_620");
    return Results.Json(new
    {
        EmployeePortalConfig = new
        {
            Employee = new
            {
                e.Id, e.Name, EmailAddress = e.Email, LocationLatitude = e.Lat, LocationLongitude = e.Lon, LocationFound = true,
                StandardLocationId = 0, PortalEventsStandardLocationFirst = false, IsTerminated = false, BranchId = 1
            },
            Access = e.PortalAccess,
            Settings = new { SearchForEventWorkRange = e.SearchRangeMiles }
        },
        Response = ok
    });
}));

app.MapGet("/employeeapp/1.0/engagement/authorizeportalcredentials", (HttpRequest r) => Locked(() =>
{
    // ReasonForFailure: 0 InvalidCredentials, 2 None, 3 InvalidParams, 4 NoPortalAccess.
    var e = store.Employees.FirstOrDefault(x => string.Equals(x.PortalUsername, Q(r, "username"), StringComparison.OrdinalIgnoreCase));
    var reason = !IsCompany(Q(r, "clockinId")) ? 3
        : e == null || AppCrypto.Decrypt(Q(r, "encryptedPassword")) != e.PortalPassword ? 0
        : e.PortalAccess?["EmployeeHasPortalAccess"]?.GetValue<bool>() != true ? 4 : 2;
    return Results.Json(new { Response = ok, IsSuccess = reason == 2, ReasonForFailure = reason });
}));

// Shifts and events starting between the dates, within the distance (miles) of the employee's home:
// one day's work a reply, under that day's header. The reply's StartDate is where the next page
// starts (the finish date when no work is left), as the app's "more on scrolling" reads it.
app.MapGet("/employeeapp/1.0/engagement/searchforwork", (HttpRequest r) => Locked(() =>
{
    if (!IsCompany(Q(r, "clockinId"))) return Refuse(Codes.UnknownCompany, "InvalidCode");
    var e = store.Employees.FirstOrDefault(x => x.Id.ToString() == Q(r, "employeeId"));
    if (e == null) return Refuse(Codes.UnknownEmployee, "The employee is not known.");
    var style = DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal;
    if (!DateTime.TryParse(Q(r, "startDate"), CultureInfo.InvariantCulture, style, out var from)
        || !DateTime.TryParse(Q(r, "endDate"), CultureInfo.InvariantCulture, style, out var to)
        || !int.TryParse(Q(r, "distance"), out var distance))
    {
        return Refuse(Codes.BadRequest, "TryAgain");
    }
    var today = DateTime.UtcNow.Date;
    var found = store.WorkItems
        .Select(w => (w, start: today.AddDays(w.DayOffset) + TimeSpan.Parse(w.Start, CultureInfo.InvariantCulture), miles: Miles(e.Lat, e.Lon, w.Lat, w.Lon)))
        .Select(x => (x.w, x.start, end: x.start.Date + TimeSpan.Parse(x.w.End, CultureInfo.InvariantCulture), x.miles))
        .Select(x => (x.w, x.start, end: x.end <= x.start ? x.end.AddDays(1) : x.end, x.miles))
        .Where(x => x.start >= from && x.start < to && x.miles <= distance)
        .OrderBy(x => x.start)
        .ToList();
    var day = found.Select(x => x.start.Date).FirstOrDefault();
    var page = found.Where(x => x.start.Date == day)
        .Select(x => new { x.w.Id, x.w.Type, x.w.Description, x.w.Address, Distance = (double?)Math.Round(x.miles, 1), StartTime = x.start, FinishTime = x.end })
        .ToList();
    if (page.Count > 0)
    {
        page.Insert(0, new { Id = 0L, Type = 2, Description = (string)null, Address = (string)null, Distance = (double?)null, StartTime = day, FinishTime = day });
    }
    var next = found.Select(x => x.start.Date).FirstOrDefault(d => d > day);
    return Results.Json(new { Response = ok, SearchForWorkModel = new { StartDate = next == default ? to : next, FinishDate = to, WorkSummaries = page } });
}));

app.MapGet("/employeeapp/1.0/engagement/requestwork", (HttpRequest r) => Locked(() =>
{
    // ReasonForFailure: 60 EmployeeIsRequired, 100 DutyAlreadyRequested, 116 InvalidParams.
    var e = store.Employees.FirstOrDefault(x => x.Id.ToString() == Q(r, "employeeId"));
    var isShift = Q(r, "dutyId") != "null";
    var item = store.WorkItems.FirstOrDefault(w => w.Id.ToString() == Q(r, isShift ? "dutyId" : "eventId") && (w.Type == 0) == isShift);
    var reason = !IsCompany(Q(r, "clockinId")) || item == null ? 116 : e == null ? 60
        : store.Received.Any(x => x.Kind == "workrequest" && x.EmployeeId == e.Id && x.Key == item.Id.ToString()) ? 100 : 0;
    if (reason == 0)
    {
        Record("workrequest", e.Id, item.Id.ToString(), new JsonObject { ["Comment"] = Q(r, "comment") });
    }
    return Results.Json(new { Response = ok, IsSuccess = reason == 0, ReasonForFailure = reason });
}));

// The site's book for the duty's day: its own entries (the briefing), the incidents and tours in its
// site database, and the punches made there that day.
app.MapGet("/employeeapp/1.0/servicedelivery/dailyoccurrencebook", (HttpRequest r) => Locked(() =>
{
    if (!IsCompany(Q(r, "clockinId"))) return Refuse(Codes.UnknownCompany, "InvalidCode");
    int.TryParse(Q(r, "dutyId"), out var dutyId);
    var duty = store.Duties.FirstOrDefault(d => d.Id == dutyId / 1000);
    if (duty == null) return Refuse(Codes.NoDuty, "There is no such duty.");
    var day = DateTime.UtcNow.Date.AddDays(dutyId % 1000 - DateTime.UtcNow.DayOfYear);
    var site = store.Sites.First(s => s.Id == duty.SiteId);
    var entries = (site.OccurrenceBook ?? new List<JsonObject>()).Select(o =>
        {
            var entry = (JsonObject)o.DeepClone();
            entry["LastUpdated"] = day.AddMinutes(entry["Minute"]?.GetValue<int>() ?? 0);
            entry.Remove("Minute");
            return entry;
        })
        .Concat(siteDatabases.Occurrences(site, dutyId % 1000).Select(o =>
        {
            o["EmployeeName"] = store.Employees.FirstOrDefault(e => e.Id == o["EmployeeId"]?.GetValue<long>())?.Name;
            return o;
        }))
        .Concat(store.Punches.Where(p => p.SiteId == site.Id && p.TimeUtc.Date == day).Select(p => new JsonObject
        {
            ["EntryType"] = p.RequestType == 40 ? 7 : 6,
            ["Title"] = p.RequestType switch { 10 => "Book on", 20 => "Book off", 30 => "Check call", 40 => "SOS", _ => "Punch" },
            ["EmployeeId"] = p.EmployeeId,
            ["EmployeeName"] = store.Employees.FirstOrDefault(e => e.Id == p.EmployeeId)?.Name,
            ["LastUpdated"] = p.TimeUtc
        }))
        .OrderByDescending(x => x["LastUpdated"].GetValue<DateTime>())
        .ToList();
    return Results.Json(new { Response = ok, DailyOccurrenceBook = new { DutyId = dutyId, SiteId = site.Id, duty.PayLevelId, DailyOccurrences = entries } });
}));

// Forms: where the published schemas are (read), where submissions go (write), and the notice
// that one was uploaded. Ids travel as comma-separated lists (PublishedFormsRequestData).
app.MapPost("/employeeapp/1.0/form/read", (FormsIn body, HttpRequest r) => Locked(() =>
{
    if (!IsCompany(body.ClockinId)) return Refuse(Codes.UnknownCompany, "InvalidCode");
    var asked = Guids(body.PublishedGuids);
    var locations = asked.Where(g => File.Exists(store.BlobFile("forms", $"{g}.json"))).Select(g => new { Key = g, Value = $"{g}.json" }).ToList();
    if (asked.Count > 0 && locations.Count == 0) return Refuse(Codes.UnknownForm, "UnsupportedForm");
    return Results.Json(new { Response = ok, FormToken = Sas(r, "forms", "r"), FileLocations = locations });
}));

app.MapPost("/employeeapp/1.0/form/write", (FormsIn body, HttpRequest r) => Locked(() =>
{
    if (!IsCompany(body.ClockinId)) return Refuse(Codes.UnknownCompany, "InvalidCode");
    var published = Guids(body.PublishedGuids).FirstOrDefault();
    if (!File.Exists(store.BlobFile("forms", $"{published}.json"))) return Refuse(Codes.UnknownForm, "UnsupportedForm");
    var locations = Guids(body.SumbissionGuids).Select(s => new { Key = s, Value = $"{published}/{s}" }).ToList();
    return Results.Json(new { Response = ok, FormToken = Sas(r, "submissions", "rw"), FileLocations = locations });
}));

app.MapPost("/employeeapp/1.0/form/submitted", (FormsIn body) => Locked(() =>
{
    if (!IsCompany(body.ClockinId)) return Refuse(Codes.UnknownCompany, "InvalidCode");
    var folder = $"{Guids(body.PublishedGuids).FirstOrDefault()}/{Guids(body.SumbissionGuids).FirstOrDefault()}";
    var file = store.BlobFile("submissions", folder + "/submission.json");
    if (file == null || !File.Exists(file)) return Refuse(Codes.SubmissionMissing, "SubmissionFailed");
    store.Received.RemoveAll(x => x.Kind == "formsubmission" && x.Key == folder);
    Record("formsubmission", 0, folder, new JsonObject
    {
        ["Submission"] = File.ReadAllText(file),
        ["Photos"] = new JsonArray(Directory.GetFiles(Path.GetDirectoryName(file)).Select(Path.GetFileName).Where(n => n != "submission.json").Select(n => (JsonNode)n).ToArray())
    });
    return Results.Json(new { Response = ok });
}));

app.MapGet("/clockin/1.0/incidenttoken", (HttpRequest r) => PhotoTokens(r, "incidents"));
app.MapGet("/clockin/1.0/tourtoken", (HttpRequest r) => PhotoTokens(r, "tours"));

// Blob storage behind the shared access URLs: PUT stores, GET returns, while the URL's signature
// holds and its se= expiry has not passed (else 403, as the storage service answers).
app.MapMethods("/blob/{container}/{**name}", new[] { "PUT", "GET" }, async (string container, string name, HttpRequest r) =>
{
    var isPut = HttpMethods.IsPut(r.Method);
    string file;
    lock (store.Sync)
    {
        var se = Q(r, "se");
        var sp = Q(r, "sp");
        // Only the container, permissions and expiry are signed and checked here; sv, sr and any
        // start time are ignored, unlike Azure Storage, whose service SAS signature also covers
        // the version, the resource type and the start.
        var valid = sp.Contains(isPut ? 'w' : 'r')
            && DateTimeOffset.TryParse(se, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var expiry) && expiry > DateTimeOffset.UtcNow
            && Q(r, "sig") == AppCrypto.Sign(store.SasSecret, container, sp, se);
        file = valid ? store.BlobFile(container, name) : null;
    }
    if (file == null) return Results.StatusCode(StatusCodes.Status403Forbidden);
    if (!isPut) return File.Exists(file) ? Results.File(file, "application/octet-stream") : Results.NotFound();
    Directory.CreateDirectory(Path.GetDirectoryName(file));
    // A PUT is stored whatever its headers, unlike Azure Storage, whose Put Blob also requires an
    // x-ms-blob-type header.
    using (var stream = File.Create(file))
    {
        await r.Body.CopyToAsync(stream);
    }
    return Results.StatusCode(StatusCodes.Status201Created);
});

// The sync of a site database (SiteDatabases), named after the site's Zumero user, who signs in
// with basic authentication.
app.MapPost("/zumero/{dbname}", async (string dbname, HttpRequest r) =>
{
    var request = await JsonNode.ParseAsync(r.Body);
    var header = r.Headers.Authorization.ToString();
    var credentials = header.StartsWith("Basic ") ? Base64Text(header.Substring(6)).Split(':', 2) : new[] { "", "" };
    return Locked(() =>
    {
        var site = store.Sites.FirstOrDefault(s => s.ZumeroUser == dbname);
        if (site == null) return Results.NotFound();
        if (credentials.Length < 2 || credentials[0] != site.ZumeroUser || credentials[1] != site.ZumeroPassword) return Results.StatusCode(StatusCodes.Status401Unauthorized);
        return Results.Json(siteDatabases.Sync(site, request));
    });
});

app.Run();

string Base64Text(string base64)
{
    try { return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(base64)); }
    catch (FormatException) { return ""; }
}

IResult Locked(Func<IResult> handler)
{
    lock (store.Sync)
    {
        return handler();
    }
}

// A refusal: the code and a message the app can look up as a text key (flat for the paths the app
// reads as a plain Response).
IResult Refuse(int code, string message, bool flat = false) =>
    flat ? Results.Json(new { Code = code, Message = message }) : Results.Json(new { Response = new { Code = code, Message = message } });

string Q(HttpRequest r, string key) => r.Query[key].ToString();

string Self(HttpRequest r) => $"{r.Scheme}://{r.Host}";

bool IsCompany(string code) => string.Equals(code?.Trim(), store.Company.Code, StringComparison.OrdinalIgnoreCase);

// PINs and SINs are compared as numbers, since the app pads them with leading zeros.
bool SamePin(string a, string b) => !string.IsNullOrEmpty(a) && !string.IsNullOrEmpty(b) && a.TrimStart('0') == b.TrimStart('0');

bool SameSin(string a, string b) => SamePin(a, b);

List<Guid> Guids(string list) => (list ?? "").Split(',', ';').Select(s => Guid.TryParse(s.Trim(), out var g) ? g : Guid.Empty).Where(g => g != Guid.Empty).ToList();

object Zumero(Site site) => new { username = AppCrypto.Encrypt(site.ZumeroUser), password = AppCrypto.Encrypt(site.ZumeroPassword) };

void Record(string kind, int employeeId, string key, JsonNode data)
{
    store.Received.Add(new Received { TimeUtc = DateTime.UtcNow, Kind = kind, EmployeeId = employeeId, Key = key, Data = data });
    store.Save("received.json", store.Received);
}

bool ManagerTokenValid(string token)
{
    var json = AppCrypto.Decrypt(token ?? "");
    var node = json == null ? null : JsonNode.Parse(json);
    return node?["InstanceId"]?.GetValue<int>() == store.Company.InstanceId && node["ExpiaryDateTime"]?.GetValue<DateTime>() > DateTime.UtcNow;
}

// A shared access URL of a container, e.g. http://127.0.0.1:5080/blob/forms?sv=..&sr=c&sp=r&se=2030-01-01T10%3A00%3A00Z&sig=..
string Sas(HttpRequest r, string container, string permissions)
{
    var se = DateTime.UtcNow.AddMinutes(store.Company.SasMinutes).ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
    var sig = AppCrypto.Sign(store.SasSecret, container, permissions, se);
    return $"{Self(r)}/blob/{container}?sv=2019-02-02&sr=c&sp={permissions}&se={Uri.EscapeDataString(se)}&sig={Uri.EscapeDataString(sig)}";
}

IResult PhotoTokens(HttpRequest r, string container) => Locked(() => !IsCompany(Q(r, "databaseid"))
    ? Refuse(Codes.UnknownCompany, "InvalidCode")
    : Results.Json(new { Response = ok, PhotoToken = Sas(r, container, "rw"), VideoToken = Sas(r, container + "-videos", "rw") }));

double Miles(double lat1, double lon1, double lat2, double lon2)
{
    var rad = Math.PI / 180;
    var a = Math.Pow(Math.Sin((lat2 - lat1) * rad / 2), 2) + Math.Cos(lat1 * rad) * Math.Cos(lat2 * rad) * Math.Pow(Math.Sin((lon2 - lon1) * rad / 2), 2);
    return 3958.8 * 2 * Math.Asin(Math.Sqrt(a));
}

// The day's calls of a duty: book on (type 1), check calls (2) every CheckCallMinutes, book off (3),
// each due at its operational time with WindowMinutes either side; made when a punch matched it.
List<Call> Calls(Duty duty, DateTime day, int dutyId)
{
    var start = day + TimeSpan.Parse(duty.Start, CultureInfo.InvariantCulture);
    var end = day + TimeSpan.Parse(duty.End, CultureInfo.InvariantCulture);
    var window = TimeSpan.FromMinutes(duty.WindowMinutes);
    var due = new List<(int type, DateTime time)> { (1, start) };
    for (var t = start.AddMinutes(duty.CheckCallMinutes); duty.CheckCallMinutes > 0 && t < end; t = t.AddMinutes(duty.CheckCallMinutes))
    {
        due.Add((2, t));
    }
    due.Add((3, end));
    return due.Select((c, i) =>
    {
        var id = dutyId * 100 + i + 1;
        var made = store.Punches.Where(p => p.CallId == id).Select(p => (DateTime?)p.TimeUtc).Min();
        return new Call(id, c.type, c.time - window, c.time, c.time + window, made);
    }).ToList();
}

// Book on, check call, book off or SOS (RequestType 10/20/30/40) by PIN or badge, at the site of the
// SIN, or without one at the site of the employee's duty. The duty id is the duty's id times 1000
// plus the day of the year. The company's duress code typed as the SIN names no site.
IResult Punch(PunchIn p, bool isLogin, HttpRequest r)
{
    if (!store.Devices.Any(d => d.ClockInDeviceId == p.ClockInDeviceId)) return Refuse(Codes.UnknownDevice, "Registration");
    if (!isLogin && !IsCompany(p.DatabaseId)) return Refuse(Codes.UnknownCompany, "InvalidCode");
    var byBadge = !string.IsNullOrEmpty(p.RFID);
    var employee = byBadge ? store.Employees.FirstOrDefault(e => e.Badge == p.RFID) : store.Employees.FirstOrDefault(e => SamePin(e.Pin, p.Pin));
    if (employee == null) return byBadge ? Refuse(Codes.UnknownBadge, "The badge is not known.") : Refuse(Codes.WrongPin, "ErrorCode_620");
    Site site = null;
    if (!string.IsNullOrEmpty(p.Sin?.TrimStart('0')) && p.Sin != store.Company.Config["DuressCode"]?.ToString())
    {
        site = store.Sites.FirstOrDefault(s => SameSin(s.Sin, p.Sin));
        if (site == null) return Refuse(Codes.UnknownSin, "The site number (SIN) is not known.");
    }
    var requestType = isLogin ? 10 : p.CallType;
    var duty = store.Duties.FirstOrDefault(d => d.EmployeeId == employee.Id && (site == null || d.SiteId == site.Id));
    var now = DateTime.UtcNow;
    if (duty == null)
    {
        if (requestType != 40) return Refuse(Codes.NoDuty, "You have no duty at this site today.");
        store.Punches.Add(new Punch { TimeUtc = now, ClockInDeviceId = p.ClockInDeviceId, EmployeeId = employee.Id, SiteId = site?.Id ?? 0, RequestType = 40, ByBadge = byBadge, Gps = p.GpsData });
        store.Save("punches.json", store.Punches);
        return Results.Json(new { Response = ok, EmployeeId = employee.Id });
    }
    site = store.Sites.First(s => s.Id == duty.SiteId);
    var day = now.Date;
    var dutyId = duty.Id * 1000 + day.DayOfYear;
    var ofType = Calls(duty, day, dutyId).Where(c => c.Type == requestType switch { 10 => 1, 20 => 3, 30 => 2, _ => 0 }).ToList();
    var call = requestType == 30 ? ofType.FirstOrDefault(c => c.Actual == null && c.Post >= now) ?? ofType.LastOrDefault(c => c.Actual == null) : ofType.FirstOrDefault();
    store.Punches.Add(new Punch
    {
        TimeUtc = now, ClockInDeviceId = p.ClockInDeviceId, EmployeeId = employee.Id, SiteId = site.Id, DutyId = dutyId,
        CallId = call?.Id, RequestType = requestType, ByBadge = byBadge, Gps = p.GpsData
    });
    store.Save("punches.json", store.Punches);

    // Proof of presence is asked for at book on only.
    var bookOn = requestType == 10;
    var token = bookOn && (site.EmployeePhotoBookOn || site.IdCardPhotoBookOn) ? Sas(r, "proofofpresence", "rw") : null;
    var proofs = new[] { (1, site.EmployeePhotoBookOn), (2, site.IdCardPhotoBookOn) }
        .Where(x => token != null && x.Item2).Select(x => new { TypeOfProof = x.Item1, FileName = "", SasUri = token }).ToList();
    var pin = int.TryParse(employee.Pin, out var n) ? n : 0;
    return Results.Json(new
    {
        Response = ok, SiteCardId = site.Id.ToString(), RequestedProofOfPresence = proofs, DutyId = dutyId.ToString(), DutyCallId = call?.Id.ToString(),
        hasServiceDeliveryLicence = duty.ServiceDeliveryLicence, hasIdCardPhotoBookOn = bookOn && site.IdCardPhotoBookOn,
        hasEmployeePhotoBookOn = bookOn && site.EmployeePhotoBookOn, hasDisplayActualForCheckCalls = true, ProofOfPresenceToken = token,
        SiteName = site.Name, site.Sin, SiteCardAddress1 = site.Address1, SiteCardAddress2 = site.Address2, SiteCardCity = site.City,
        SiteCardZipCode = site.ZipCode, SiteCardTel = site.Tel, SiteInstructions = site.Instructions, CustomerName = site.Customer,
        EmployeeId = employee.Id, ZumeroCredentials = duty.ServiceDeliveryLicence ? Zumero(site) : null,
        DutyCallsReponse = new
        {
            callList = Calls(duty, day, dutyId).Select(c => new
            {
                id = c.Id, type = c.Type, pin, employeeId = employee.Id, preTime = c.Pre, operationalTime = c.Op, postTime = c.Post, actualTime = c.Actual
            })
        },
        duty.AllowCallsOutsideTimeWindow, SiteGPSGeofenceDistance = site.GeofenceDistance, oPayLevelId = duty.PayLevelId
    });
}

/// <summary>The refusal codes; their texts are in the config's errorCodes (seed/company.json).</summary>
static class Codes
{
    public const int UnknownCompany = 10, UnknownDevice = 11, WrongPin = 20, UnknownBadge = 21, UnknownSin = 22, NoDuty = 23,
        UnknownEmployee = 24, BadgeInUse = 25, UnknownCall = 26, UnknownForm = 30, SubmissionMissing = 31, BadRequest = 40;
}

record Call(int Id, int Type, DateTime Pre, DateTime Op, DateTime Post, DateTime? Actual);
record RegisterIn(JsonNode DeviceData, string DatabaseId, string Pin);
record ConfigIn(string DatabaseId, ulong ModifiedDateTime);
record PunchIn(string DatabaseId, int CallType, string Pin, string RFID, string Sin, string ClockInDeviceId, JsonNode GpsData);
record PopIn(string ClockInDeviceId, string Pin, string DutyCallId, List<ProofIn> ProofOfPresence);
record ProofIn(int TypeOfProof, string FileName, int StatusCode, string StatusMessage);
record FormsIn(string ClockinId, string PublishedGuids, string SumbissionGuids);
