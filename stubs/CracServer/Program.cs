// Replacement of the referral server's v4 REST API (as RestAPI/CRACMethods.cs calls it), for local runs and tests.
using System.Collections.Concurrent;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Net.Http.Headers;

namespace CracServer
{
    internal record User(int UserID, string Username, string Password, bool IsPatient, int PatientID, bool IsBotswanaUser);
    internal record Site(int SiteID, int Parent_SiteID, string Name, string Description, bool IsBotswanaSite);
    internal record Patient(int PatientID, int SiteID, int Author_UserID, string VisibleID, string FirstName, string LastName, string Gender, string Email, string DOB)
    {
        public string SiteName { get; set; }
    }
    internal record Data(List<User> Users, List<Site> Sites, List<Patient> Patients);
    internal record Login(string Username, string Password);

    public static class Server
    {
        static readonly JsonSerializerOptions Indented = new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static void Main(string[] args) => Build(args).Run();

        // Options: --urls (default http://localhost:5080), --data <file> (default data.json beside the program),
        // --store <folder> (default ./received) for the referrals, x-rays and attachments received.
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (builder.Configuration["urls"] == null)
            {
                builder.WebHost.UseUrls("http://localhost:5080");
            }
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
            var data = JsonSerializer.Deserialize<Data>(File.ReadAllText(builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data.json")));
            var store = Directory.CreateDirectory(builder.Configuration["store"] ?? "received").FullName;
            foreach (var p in data.Patients)
            {
                p.SiteName = data.Sites.FirstOrDefault(s => s.SiteID == p.SiteID)?.Name;
            }
            var tokens = new ConcurrentDictionary<string, User>();
            var app = builder.Build();

            IResult Auth(string token)
            {
                if (token == null || !tokens.TryGetValue(token, out var u))
                {
                    return Results.Unauthorized();
                }
                var p = data.Patients.FirstOrDefault(x => x.PatientID == u.PatientID);
                return Results.Ok(new { u.UserID, AuthToken = token, HitServer = true, u.IsPatient, u.PatientID, PatientFirstname = p?.FirstName,
                    PatientLastname = p?.LastName, PatientVisibleId = p?.VisibleID, u.IsBotswanaUser });
            }
            IEnumerable<Site> Under(int id) => data.Sites.Where(s => s.Parent_SiteID == id).SelectMany(s => Under(s.SiteID).Prepend(s));
            IResult Keep(string token, string kind, string idName, JsonObject body)
            {
                if (!tokens.ContainsKey(token))
                {
                    return Results.Unauthorized();
                }
                int n;
                lock (tokens)
                {
                    n = Directory.GetFiles(store, kind + "-*.json").Length + 1;
                    File.WriteAllText(Path.Combine(store, $"{kind}-{n}.json"), body.ToJsonString(Indented));
                }
                return Results.Ok(new Dictionary<string, object> { [idName] = n, ["PatientID"] = (int?)body["PatientID"] ?? 0, ["PostID"] = (string)body["PostID"] });
            }

            app.MapPost("api/v4/auth", (Login l) =>
            {
                var u = data.Users.FirstOrDefault(x => x.Username == l.Username && x.Password == l.Password);
                var token = Guid.NewGuid().ToString("N");
                if (u != null)
                {
                    tokens[token] = u;
                }
                return Auth(token);
            });
            app.MapGet("api/v4/Auth/{token}", (string token) => Auth(token));
            app.MapGet("api/v4/sites/{token}/{id:int}", (string token, int id, string By) =>
                !tokens.ContainsKey(token) ? Results.Unauthorized() : By != "SiteRecursive" ? Results.BadRequest() : Results.Ok(Under(id)));
            app.MapGet("api/v4/patients/{token}/{site:int}", (string token, int site, string By) =>
            {
                if (!tokens.ContainsKey(token))
                {
                    return Results.Unauthorized();
                }
                if (By == "Site")
                {
                    return Results.Ok(data.Patients.Where(p => p.SiteID == site));
                }
                var term = By?.StartsWith("Search-") == true ? By.Substring(7) : null;
                return term == null ? Results.BadRequest() : Results.Ok(data.Patients.Where(p => new[] { p.VisibleID, p.FirstName, p.LastName }
                    .Any(s => s?.Contains(term, StringComparison.OrdinalIgnoreCase) == true)));
            });
            app.MapPost("api/v4/Referral/{token}", (string token, JsonObject body) => Keep(token, "referral", "ReferralID", body));
            app.MapPost("api/v4/Xray/{token}", (string token, JsonObject body) => Keep(token, "xray", "XrayID", body));
            app.MapPost("api/v4/upload/{token}/{postId}", async (string token, string postId, HttpRequest req) =>
            {
                if (!tokens.ContainsKey(token))
                {
                    return Results.Unauthorized();
                }
                var dir = Directory.CreateDirectory(Path.Combine(store, Path.GetFileName(postId))).FullName;
                foreach (var f in (await req.ReadFormAsync()).Files)
                {
                    var path = Path.Combine(dir, Path.GetFileName(f.FileName));
                    using (var s = File.Create(path))
                    {
                        await f.CopyToAsync(s);
                    }
                    var cd = ContentDispositionHeaderValue.Parse(f.ContentDisposition).Parameters;
                    File.WriteAllText(path + ".json", JsonSerializer.Serialize(cd.ToDictionary(p => p.Name.Value, p => HeaderUtilities.RemoveQuotes(p.Value).Value), Indented));
                }
                return Results.Ok(new { Status = "OK", ResKey = Guid.NewGuid().ToString("N") });
            });
            return app;
        }
    }
}
