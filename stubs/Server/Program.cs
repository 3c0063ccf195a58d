// Stand-in for the app's back-end server: the API that the app calls, on loopback only.
using System.Security.Claims;
using CaltaLix.Dtos;
using CaltaLix.Models.Field;
using Microsoft.AspNetCore.Authentication;
using Server;

var app = ServerApp.Build(args);
app.Run();

namespace Server
{
    public static class ServerApp
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";

        /// <summary>
        /// Builds the server on --urls (loopback only), with its data folder.
        /// </summary>
        public static WebApplication Build(string[] args, ServerData? data = null)
        {
            var builder = WebApplication.CreateBuilder(args);
            var url = builder.Configuration["urls"] ?? DefaultUrl;
            if (!new Uri(url).IsLoopback) throw new ArgumentException("The server listens on loopback only: " + url);
            builder.WebHost.UseUrls(url);
            builder.Services.AddSingleton(data ?? new ServerData());
            builder.Services.AddSingleton<Accounts>();
            builder.Services.AddSingleton<ReportStore>();
            builder.Services.AddSingleton<ReportPdfs>();
            builder.Services.AddAuthentication(BearerHandler.Scheme)
                .AddScheme<AuthenticationSchemeOptions, BearerHandler>(BearerHandler.Scheme, null);
            builder.Services.AddAuthorization();
            builder.Services.AddSignalR();

            var app = builder.Build();
            app.UseAuthentication();
            app.UseAuthorization();
            MapAuth(app);
            MapReports(app);
            MapFiles(app);
            app.MapHub<SyncHub>("/hubs/sync");
            return app;
        }

        static string? Ip(HttpContext context) => context.Connection.RemoteIpAddress?.ToString();

        public static int UserId(this ClaimsPrincipal user) => int.Parse(user.FindFirstValue(ClaimTypes.NameIdentifier)!);

        static void MapAuth(WebApplication app)
        {
            app.MapPost("/api/auth/register", (RegisterRequestDto request, Accounts accounts, HttpContext context) =>
            {
                var (response, error) = accounts.Register(request, Ip(context));
                return response != null ? Results.Ok(response) : Results.BadRequest(new { message = error });
            });
            app.MapPost("/api/auth/login", (LoginRequestDto request, Accounts accounts, HttpContext context) =>
                accounts.Login(request, Ip(context)) is { } response
                    ? Results.Ok(response)
                    : Results.Json(new { message = "Неверный e-mail или пароль" }, statusCode: 401));
            app.MapPost("/api/auth/refresh", (RefreshTokenRequestDto request, Accounts accounts, HttpContext context) =>
                accounts.Refresh(request, Ip(context)) is { } response
                    ? Results.Ok(response)
                    : Results.Json(new { message = "Сессия истекла" }, statusCode: 401));
            app.MapPost("/api/auth/logout", (RefreshTokenRequestDto request, Accounts accounts, HttpContext context) =>
            {
                accounts.Logout(request, Ip(context));
                return Results.Ok();
            });
        }

        static void MapReports(WebApplication app)
        {
            app.MapPost("/api/report/post", SaveReport).RequireAuthorization();
            app.MapPost("/api/report/put", SaveReport).RequireAuthorization();
            app.MapPost("/api/photos", async (HttpRequest request, ServerData data, ReportStore reports, ClaimsPrincipal user) =>
            {
                var form = await request.ReadFormAsync();
                var file = form.Files["File"];
                var uniqueId = form["UniqueId"].ToString();
                if (file == null || !int.TryParse(form["FieldId"], out var fieldId) || reports.Get(user.UserId(), uniqueId) == null)
                    return Results.BadRequest(new { message = "File, UniqueId of your report and FieldId are required" });

                var path = data.PhotoPath(uniqueId, (FieldId)fieldId, file.FileName);
                Directory.CreateDirectory(Path.GetDirectoryName(path)!);
                await using (var stream = File.Create(path)) await file.CopyToAsync(stream);
                return Results.Ok(new { file = Path.GetFileName(path) });
            }).RequireAuthorization().DisableAntiforgery();

            // The app asks for the PDF with a plain client, so these need no token.
            app.MapPost("/api/report/prepare/{uid}", (string uid, ReportPdfs pdfs) =>
                pdfs.Prepare(uid) ? Results.Ok() : Results.NotFound(new { message = "No such report" }));
            app.MapGet("/api/report/progress/{uid}", (string uid, ReportPdfs pdfs) =>
                Results.Ok(new CaltaLix.Models.Report.ProgressResponse { Progress = pdfs.Progress(uid) }));
            app.MapGet("/downloadPdf", (string uid, ReportPdfs pdfs) =>
                pdfs.Progress(uid) == 100 ? Results.File(pdfs.PdfPath(uid), "application/pdf", uid + ".pdf") : Results.NotFound());
        }

        /// <summary>
        /// The cars list, the app's update and the log archives, as files of the data folder.
        /// </summary>
        static void MapFiles(WebApplication app)
        {
            app.MapGet("/api/cars", (ServerData data) =>
            {
                var path = Path.Combine(data.Root, "cars.json");
                return File.Exists(path) ? Results.File(path, "application/json") : Results.NotFound();
            });
            // update/version.json holds the newest version; without it there is no update.
            app.MapGet("/api/update/check", (ServerData data, HttpRequest request) =>
            {
                var path = Path.Combine(data.Root, "update", "version.json");
                if (!File.Exists(path)) return Results.NotFound();
                var version = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(path))!.AsObject();
                if (string.IsNullOrWhiteSpace((string?)version["DownloadUrl"]))
                    version["DownloadUrl"] = $"{request.Scheme}://{request.Host}/api/update/apk";
                return Results.Text(version.ToJsonString(), "application/json");
            });
            app.MapGet("/api/update/apk", (ServerData data) =>
            {
                var folder = Path.Combine(data.Root, "update");
                var apk = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.apk").FirstOrDefault() : null;
                return apk != null ? Results.File(apk, "application/vnd.android.package-archive") : Results.NotFound();
            });
            app.MapPost("/api/logs", async (HttpRequest request, ServerData data) =>
            {
                var folder = Directory.CreateDirectory(Path.Combine(data.Root, "logs")).FullName;
                var path = Path.Combine(folder, $"logs_{DateTime.UtcNow:yyyyMMdd_HHmmss_fff}.zip");
                await using (var file = File.Create(path)) await request.Body.CopyToAsync(file);
                return Results.Ok();
            });
        }

        static async Task<IResult> SaveReport(HttpRequest request, ReportStore reports, ClaimsPrincipal user)
        {
            using var reader = new StreamReader(request.Body);
            try
            {
                var report = reports.Save(user.UserId(), await reader.ReadToEndAsync());
                return Results.Ok(new { uniqueId = report.UniqueId });
            }
            catch (Exception ex) when (ex is ArgumentException or Newtonsoft.Json.JsonException)
            {
                return Results.BadRequest(new { message = ex.Message });
            }
        }
    }
}
