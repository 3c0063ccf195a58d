/*
 * Tests of the app's service side: update checking, download and install; version comparison; the
 * home page update button and the mandatory offer at start; log export, upload and cleanup; and
 * deleting all reports. An update is published by writing version.json and a 300 000-byte app.apk
 * into the fixture server's data folder. Results are checked through the test device's started
 * activities, shared files and dialogs, and through files on the server side. Tests that publish
 * an update delete version.json when they finish.
 */
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using DordeVik.Interfaces;
using DordeVik.Services;
using DordeVik.ViewModels;
using DordeVik.Views;
using Microsoft.Data.Sqlite;
using Microsoft.Maui.Controls;
using Xunit;

namespace DordeVik.Tests;

[Collection("Phone")]
public class HomeServiceTests(PhoneFixture fixture)
{
    /// <summary>
    /// Reuses the InspectionTests helpers (Click, StartInspection, ReportOf, Stored) on the same
    /// fixture.
    /// </summary>
    readonly InspectionTests _inspection = new(fixture);

    void PublishUpdate(string version, bool mandatory = false)
    {
        // The $$ raw string makes single braces literal JSON and {{...}} the holes. IsMandatory is
        // lower-cased so it is a JSON true or false.
        var folder = Directory.CreateDirectory(Path.Combine(fixture.ServerData.Root, "update")).FullName;
        File.WriteAllText(Path.Combine(folder, "version.json"),
            $$"""{"Version":"{{version}}","ReleaseNotes":"Исправления","IsMandatory":{{mandatory.ToString().ToLower()}}}""");
        // The bytes repeat 0 to 255, so a truncated, padded or reordered download fails the
        // byte-for-byte comparison below.
        File.WriteAllBytes(Path.Combine(folder, "app.apk"), Enumerable.Range(0, 300_000).Select(z => (byte)z).ToArray());
    }

    [Fact]
    public async Task NewerUpdateIsDownloadedWholeAndHandedToTheInstaller()
    {
        var updates = fixture.Service<IUpdateService>();
        PublishUpdate("1.0.0");
        // Version 1.0.0 equals the installed version (shown as "Versión" 1.0.0 on the home page
        // later), so no update may be offered.
        Assert.Null(await updates.CheckForUpdatesAsync());

        PublishUpdate("1.0.1");
        var update = await updates.CheckForUpdatesAsync();
        Assert.Equal("1.0.1", update!.Version);
        var progress = new List<int>();
        var apk = await updates.DownloadApkAsync(update, progress.Add);

        Assert.Equal(File.ReadAllBytes(Path.Combine(fixture.ServerData.Root, "update", "app.apk")), File.ReadAllBytes(apk));
        // The progress callback must fire more than twice, never go down, and end at 100.
        Assert.True(progress.Count > 2 && progress.SequenceEqual(progress.Order()) && progress[^1] == 100);
        updates.InstallApk(apk);
        // Installing must start an activity for the downloaded path with the Android
        // package-archive MIME type.
        Assert.Contains(Android.Device.StartedActivities, z => z.Data!.Path == apk && z.Type == "application/vnd.android.package-archive");

        // A later download that breaks off leaves no update to install.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var broken = Task.Run(async () =>
        {
            using var client = await listener.AcceptTcpClientAsync();
            var stream = client.GetStream();
            // Reads the request once so the client's send completes before the answer.
            await stream.ReadAsync(new byte[4096]);
            // The headers promise 300000 bytes, but only 1000 follow before the connection closes,
            // so the download ends short.
            await stream.WriteAsync("HTTP/1.1 200 OK\r\nContent-Length: 300000\r\n\r\n"u8.ToArray());
            await stream.WriteAsync(new byte[1000]);
        });
        update.DownloadUrl = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/app.apk";
        // A short download must return null, and GetDownloadedUpdateAsync must then find nothing
        // to install.
        Assert.Null(await updates.DownloadApkAsync(update));
        await broken;
        listener.Stop();
        Assert.Null(await updates.GetDownloadedUpdateAsync());
    }

    [Fact]
    public void VersionsOfUnequalLengthCompareByTheirParts()
    {
        var updates = fixture.Service<IUpdateService>();
        // Missing parts count as zero, so "1.2" equals "1.2.0". Parts compare as numbers, so 9 is
        // less than 10 and "1.9" comes before "1.10", unlike a string comparison.
        Assert.Equal(0, updates.CompareVersions("1.2", "1.2.0"));
        Assert.Equal(1, updates.CompareVersions("1.2.1", "1.2"));
        Assert.Equal(-1, updates.CompareVersions("1.9", "1.10"));
    }

    [Fact]
    public void HomePageButtonInstallsTheUpdate()
    {
        PublishUpdate("2.0.0");
        new AccountTests(fixture).Register("Нина", "Орлова", "nina.update@example.com", "secret-1", "secret-1");
        var home = fixture.WaitForPage<AboutPage>();
        var vm = (AboutViewModel)home.BindingContext;
        // 2.0.0 is newer than the installed 1.0.0, so the button becomes visible with the version
        // in its text. This is polled because the check runs after login.
        PhoneFixture.Eventually(() => fixture.OnMain(() => vm.IsUpdateAvailable && vm.UpdateButtonText == "Обновить до v2.0.0"));
        // The activity count is taken before the click, so only an activity started by the button
        // counts.
        var installs = Android.Device.StartedActivities.Count;

        _inspection.Click(home, "Обновить до v2.0.0");

        PhoneFixture.Eventually(() => Android.Device.StartedActivities.Count > installs);
        Assert.Contains(fixture.Phone.Dialogs, z => z.StartsWith("Обновление скачано"));
        // After the install is handed off, the page must still reach the server-found status, and
        // the shown version stays 1.0.0 (0).
        PhoneFixture.Eventually(() => fixture.OnMain(() => ((Label)home.FindByName("LabelSyncStatus")).Text) == "✓ Сервер найден");
        Assert.Equal("Версия: 1.0.0 (0)", fixture.OnMain(() => vm.AppVersion));
        File.Delete(Path.Combine(fixture.ServerData.Root, "update", "version.json"));
    }

    [Fact]
    public void MandatoryUpdateIsOfferedOnStartWithoutLater()
    {
        PublishUpdate("3.0.0", mandatory: true);
        var installs = Android.Device.StartedActivities.Count;

        // Only a restart runs the start-up check. The limit passed to Eventually is raised to 30
        // for it.
        fixture.Restart();

        PhoneFixture.Eventually(() => Android.Device.StartedActivities.Count > installs, 30);
        var offer = fixture.Phone.Dialogs.First(z => z.StartsWith("Доступно обновление"));
        // The offer dialog must carry the mandatory-update line.
        Assert.Contains("Это обязательное обновление!", offer);
        File.Delete(Path.Combine(fixture.ServerData.Root, "update", "version.json"));
        // Waits for the shell, so the next test finds the app running.
        fixture.Phone.WaitFor<AppShell>();
    }

    [Fact]
    public void ExportedLogsAreZippedAndShared()
    {
        // Logs off first, so the service page is reached from a known state.
        new AccountTests(fixture).OnLoginPage();
        fixture.OnMain(() => Shell.Current.GoToAsync("//ServicePage"));
        var page = fixture.WaitForPage<ServicePage>();

        _inspection.Click(page, "📋 Экспортировать логи");

        PhoneFixture.Eventually(() => Android.Device.SharedFiles.Any(z => z.EndsWith(".zip")));
        using var zip = ZipFile.OpenRead(Android.Device.SharedFiles.Last(z => z.EndsWith(".zip")));
        // Today's log file, named log-yyyyMMdd.log, must be inside the shared zip.
        Assert.Contains(zip.Entries, z => z.Name == $"log-{DateTime.Now:yyyyMMdd}.log");
    }

    [Fact]
    public void DeleteAllLeavesAnEmptyMigratedDatabase()
    {
        var inspection = _inspection.StartInspection("nina.drop@example.com");
        var report = _inspection.ReportOf(inspection);
        // Leaving the report page stores the report. The test waits until it is in the database,
        // so there is something for the delete to remove.
        fixture.OnMain(() => inspection.Navigation.PopAsync());
        PhoneFixture.Eventually(() => InspectionTests.Stored(report.UniqueId) != null);
        fixture.OnMain(() => Shell.Current.GoToAsync("//ServicePage"));
        var page = fixture.WaitForPage<ServicePage>();

        _inspection.Click(page, "🗑️ Удалить все отчеты");

        PhoneFixture.Eventually(() => fixture.Phone.Dialogs.Contains("Готово: Все отчеты успешно удалены"));
        using var db = new ApplicationContext();
        Assert.Empty(db.Reports);
        // After the delete, the database must be empty of reports and have no pending migrations,
        // so its schema is fully current.
        Assert.Empty(Microsoft.EntityFrameworkCore.RelationalDatabaseFacadeExtensions.GetPendingMigrations(db.Database));
    }

    [Fact]
    public async Task LogsAreUploadedAndOldOnesCleanedUp()
    {
        var logs = fixture.Service<LoggingService>();
        var old = Path.Combine(logs.GetLogsPath(), "log-20200101.log");
        // A log written 20 days back must be included in the upload and then removed by cleanup,
        // while today's log stays.
        File.WriteAllText(old, "old");
        File.SetLastWriteTime(old, DateTime.Now.AddDays(-20));

        await logs.UploadLogsToServerAsync();
        await logs.CleanupOldLogsAsync();

        // Archive names sort in order, so the last one is taken as the newest upload.
        var uploaded = Directory.GetFiles(Path.Combine(fixture.ServerData.Root, "logs"), "*.zip").Order().Last();
        using (var zip = ZipFile.OpenRead(uploaded)) Assert.Contains(zip.Entries, z => z.Name == "log-20200101.log");
        Assert.False(File.Exists(old));
        Assert.True(File.Exists(Path.Combine(logs.GetLogsPath(), $"log-{DateTime.Now:yyyyMMdd}.log")));

        // A failed upload leaves no archive behind either.
        var archives = Directory.GetFiles(Path.GetTempPath(), "logs_*.zip");
        logs.SetLogServerUrl(fixture.ServerUrl + "api/missing");
        await logs.UploadLogsToServerAsync();
        logs.SetLogServerUrl(fixture.ServerUrl + "api/logs");
        Assert.Empty(Directory.GetFiles(Path.GetTempPath(), "logs_*.zip").Except(archives));
    }
}
