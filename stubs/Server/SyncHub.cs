// Stand-in for the app's back-end: the sync hub.
using System.Security.Claims;
using CaltaLix.Models.Types;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.SignalR;

namespace Server;

/// <summary>
/// Each connection joins its user's group, so a change is told to the user's other connections.
/// </summary>
[Authorize]
public class SyncHub(ReportStore reports) : Hub
{
    int UserId => int.Parse(Context.User!.FindFirstValue(ClaimTypes.NameIdentifier)!);
    string UserGroup => "user-" + UserId;

    public override async Task OnConnectedAsync()
    {
        await Groups.AddToGroupAsync(Context.ConnectionId, UserGroup);
        await base.OnConnectedAsync();
    }

    public Dictionary<string, string> GetReportHashes() => reports.Hashes(UserId);

    public List<FieldIdWithString> GetMissingPhotos(string uniqueId) => reports.MissingPhotos(UserId, uniqueId);

    public Task NotifyReportChanged(string uniqueId, string action) =>
        Clients.OthersInGroup(UserGroup).SendAsync("ReportChanged", uniqueId, action);

    public Task NotifyPhotoUploaded(string uniqueId, string fieldId, string fileName) =>
        Clients.OthersInGroup(UserGroup).SendAsync("PhotoUploaded", uniqueId, fieldId, fileName);
}
