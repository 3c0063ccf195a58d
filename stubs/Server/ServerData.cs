// Stand-in for the app's back-end: its data folder and the reports and photos kept there.
using CaltaLix.Models.Field;
using CaltaLix.Models.Report;
using CaltaLix.Models.Types;
using Newtonsoft.Json;

namespace Server;

/// <summary>
/// Everything the server keeps lies under one folder: DORDEVIK_SERVER_DATA, or server-data in the
/// temp folder. Paths that the report library names from its root ("/reports/...") lie under it too.
/// </summary>
public class ServerData
{
    public ServerData(string? root = null)
    {
        Root = Path.GetFullPath(root ?? (Environment.GetEnvironmentVariable("DORDEVIK_SERVER_DATA") is { Length: > 0 } path
            ? path
            : Path.Combine(Path.GetTempPath(), "server-data")));
        Directory.CreateDirectory(Root);
    }

    public string Root { get; }

    public string MapPath(string path) => Path.Combine(Root, path.TrimStart('/', '\\'));

    public string PhotoPath(string uniqueId, FieldId fieldId, string fileName) =>
        MapPath($"/reports/{uniqueId}/Photo/{fieldId}/{Path.GetFileName(fileName)}");
}

/// <summary>
/// Each user's reports, one file each, as the app sent them.
/// </summary>
public class ReportStore(ServerData data)
{
    readonly object _lock = new();

    string UserFolder(int userId) => Directory.CreateDirectory(Path.Combine(data.Root, "users", userId.ToString())).FullName;

    string ReportPath(int userId, string uniqueId) => Path.Combine(UserFolder(userId), Path.GetFileName(uniqueId) + ".json");

    public ReportModel Save(int userId, string json)
    {
        var report = JsonConvert.DeserializeObject<ReportModel>(json) ?? throw new ArgumentException("Empty report");
        if (string.IsNullOrWhiteSpace(report.UniqueId)) throw new ArgumentException("The report has no UniqueId");
        lock (_lock) File.WriteAllText(ReportPath(userId, report.UniqueId), json);
        return report;
    }

    public ReportModel? Get(int userId, string uniqueId)
    {
        var path = ReportPath(userId, uniqueId);
        lock (_lock) return File.Exists(path) ? JsonConvert.DeserializeObject<ReportModel>(File.ReadAllText(path)) : null;
    }

    /// <summary>
    /// Finds a report of any user, with its owner.
    /// </summary>
    public (ReportModel report, int userId)? Find(string uniqueId)
    {
        var users = Path.Combine(data.Root, "users");
        if (!Directory.Exists(users)) return null;
        foreach (var folder in Directory.GetDirectories(users))
        {
            if (int.TryParse(Path.GetFileName(folder), out var userId) && Get(userId, uniqueId) is { } report)
                return (report, userId);
        }
        return null;
    }

    public Dictionary<string, string> Hashes(int userId)
    {
        lock (_lock)
        {
            return Directory.GetFiles(UserFolder(userId), "*.json")
                .Select(z => JsonConvert.DeserializeObject<ReportModel>(File.ReadAllText(z))!)
                .ToDictionary(z => z.UniqueId, z => z.GetHash());
        }
    }

    /// <summary>
    /// The photos named in the report's photo fields that have not been uploaded.
    /// </summary>
    public List<FieldIdWithString> MissingPhotos(int userId, string uniqueId)
    {
        var report = Get(userId, uniqueId);
        if (report == null) return new List<FieldIdWithString>();
        return report.Fields
            .Where(z => z.InputType() == FieldInputType.PhotoInline && !string.IsNullOrWhiteSpace(z.Value))
            .SelectMany(z => z.GetFromJson().Select(name => new FieldIdWithString { FieldId = z.FieldId, Str = name }))
            .Where(z => !File.Exists(data.PhotoPath(uniqueId, z.FieldId, z.Str)))
            .ToList();
    }
}
