using CaltaLix.Models.Field;
using CaltaLix.Models.Report;
using CaltaLix.Pdf;
using CaltaLix.Pdf.DkpSaver;
using CaltaLix.Pdf.PdfSaver;
using DordeVik.Components;
using DordeVik.Interfaces;
using DordeVik.Views;
using DordeVik.Views.Report;
using PdfSharp.Drawing;

using Server;
using PdfDocument = UglyToad.PdfPig.PdfDocument;
using Xunit;

namespace DordeVik.Tests;

[Collection("Phone")]
public class SyncTests(PhoneFixture fixture)
{
    readonly InspectionTests _inspection = new(fixture);

    /// <summary>
    /// The server keeps each report as JSON under users, then the creator id, then the report's
    /// unique id.
    /// </summary>
    string StoredOnServer(ReportModel report) =>
        Path.Combine(fixture.ServerData.Root, "users", report.CreatorId.ToString(), report.UniqueId + ".json");

    /// <summary>
    /// ForceUploadReports is called only after the service reports a validated connection; its
    /// result is the success flag.
    /// </summary>
    bool Upload()
    {
        PhoneFixture.Eventually(() => fixture.Service<IServerExchange>().IsValidate);
        return fixture.Service<IServerExchange>().ForceUploadReports().GetAwaiter().GetResult();
    }

    [Fact]
    public void NewReportAndItsPhotosReachTheServerOnce()
    {
        var page = _inspection.StartInspection("sync.new@example.com");
        var report = _inspection.ReportOf(page);
        _inspection.Click(_inspection.FieldView<DordeVik.Components.Photo.PhotoInline.PhotoInlineView>(page, FieldId.PhotoCommon), "Сделать фото");
        _inspection.Click(fixture.WaitForPage<CameraPage>(), "📷");
        var field = report.GetFieldModel(FieldId.PhotoCommon)!;
        // Waits until the local store holds exactly one photo name in the field, so the upload
        // sees the photo.
        PhoneFixture.Eventually(() => InspectionTests.Stored(report.UniqueId)?.GetFieldModel(FieldId.PhotoCommon)!.GetFromJson().Count() == 1);
        var progress = new List<int>();
        ((DordeVik.Services.SignalRSyncService)fixture.Service<IServerExchange>()).SyncProgressChanged += (_, e) => progress.Add(e.PhotosUploaded);

        Assert.True(Upload());

        var photo = fixture.ServerData.PhotoPath(report.UniqueId, FieldId.PhotoCommon, field.GetFromJson().Single());
        Assert.True(File.Exists(StoredOnServer(report)));
        Assert.True(File.Exists(photo));
        // The progress handler is added before the upload, and one of its reports must say one
        // photo was uploaded.
        Assert.Contains(1, progress);
        // Write times of the report JSON and the photo are taken; after a 1.5 s pause a second
        // upload must leave both unchanged, showing neither was sent again.
        var written = (File.GetLastWriteTimeUtc(StoredOnServer(report)), File.GetLastWriteTimeUtc(photo));
        Thread.Sleep(1500);
        Assert.True(Upload());
        Assert.Equal(written, (File.GetLastWriteTimeUtc(StoredOnServer(report)), File.GetLastWriteTimeUtc(photo)));

        // The photo and its thumbnail are on the phone; the server lacks the photo again.
        File.Delete(photo);
        var sync = (DordeVik.Services.SignalRSyncService)fixture.Service<IServerExchange>();
        Assert.Equal((1, 2), sync.GetReportUploadStatusAsync(report.UniqueId).GetAwaiter().GetResult());
    }

    [Fact]
    public void ChangedFieldIsPutOnTheNextPass()
    {
        var page = _inspection.StartInspection("sync.change@example.com");
        var report = _inspection.ReportOf(page);
        var mileage = _inspection.FieldView<EntryView>(page, FieldId.Mileage);
        _inspection.Type(mileage, "1000");
        // The typed value is flushed so it is saved before the upload reads the report.
        mileage.DebouncedSaver.FlushPendingSavesAsync().GetAwaiter().GetResult();
        Assert.True(Upload());
        Assert.Contains("\"1000\"", File.ReadAllText(StoredOnServer(report)));

        _inspection.Type(mileage, "2000");
        mileage.DebouncedSaver.FlushPendingSavesAsync().GetAwaiter().GetResult();
        // A short pause separates the second change from the first pass; the server file must then
        // hold the new value.
        Thread.Sleep(500);
        Assert.True(Upload());
        Assert.Contains("\"2000\"", File.ReadAllText(StoredOnServer(report)));
    }

    [Fact]
    public void FinishedReportIsDownloadedAsPdfAndCompleted()
    {
        var page = _inspection.StartInspection("sync.pdf@example.com");
        var report = _inspection.ReportOf(page);
        _inspection.Type(_inspection.FieldView<EntryView>(page, FieldId.Vin), "XTA21099012345678");
        // Brand and model are written straight into the report on the main loop rather than
        // through their view.
        fixture.OnMain(() => { report[FieldId.Brand] = "Lada"; report[FieldId.Model] = "Vesta"; return true; });
        PhoneFixture.Eventually(() => fixture.Service<IServerExchange>().IsValidate);
        // The action sheet shown on finishing is answered with the option that opens the report
        // page.
        fixture.Phone.AnswerActionSheet = (_, _) => "Открыть отчет";
        _inspection.Click(page, "Завершить осмотр");
        var finish = fixture.WaitForPage<ReportPage>();

        _inspection.Click(finish, "Скачать отчет");

        // Waits up to 60 s for the device to open a file whose path holds the report id; the last
        // such file must lie in the Download folder of external storage.
        PhoneFixture.Eventually(() => Android.Device.OpenedFiles.Any(z => z.Contains(report.UniqueId)), 60);
        var pdf = Android.Device.OpenedFiles.Last(z => z.Contains(report.UniqueId));
        Assert.StartsWith(Path.Combine(Android.Device.ExternalStorage, "Download"), pdf);
        using (var document = PdfDocument.Open(pdf))
        {
            var text = document.GetPage(1).Text;
            Assert.Contains("XTA21099012345678", text);
            Assert.Contains("Lada", text);
        }
        // Downloading marks the stored report as Complite and returns the app to the home page.
        Assert.Equal(ReportState.Complite, InspectionTests.Stored(report.UniqueId)!.State);
        fixture.WaitForPage<AboutPage>();
    }

    [Fact]
    public void FailedUploadWarnsAndDownloadsNothing()
    {
        var page = _inspection.StartInspection("sync.offline@example.com");
        var report = _inspection.ReportOf(page);
        var sync = (DordeVik.Services.SignalRSyncService)fixture.Service<IServerExchange>();
        PhoneFixture.Eventually(() => sync.IsValidate);
        _inspection.Click(page, "Завершить осмотр");
        var finish = fixture.WaitForPage<ReportPage>();
        // The sync service is stopped after the finish page appears, so the upload made by the
        // download button fails.
        sync.StopAsync().GetAwaiter().GetResult();

        _inspection.Click(finish, "Скачать отчет");

        // The warning must match exactly, line break included.
        PhoneFixture.Eventually(() => fixture.Phone.Dialogs.Contains("Предупреждение: Ошибка загрузки на сервер.\r\n"));
        // The button stays enabled, the report stays a draft and the server holds no report file.
        Assert.True(fixture.OnMain(() => PhoneFixture.Find<Button>(finish, z => z.Text == "Скачать отчет").IsEnabled));
        Assert.Equal(ReportState.Draft, InspectionTests.Stored(report.UniqueId)!.State);
        Assert.False(File.Exists(StoredOnServer(report)));
        sync.StopAsync().GetAwaiter().GetResult();
        // ValidateConnection must connect again, leaving the shared service working for the other
        // tests in the collection.
        Assert.True(sync.ValidateConnection().GetAwaiter().GetResult());
    }

    [Fact]
    public async Task EveryComputerDiagnosticsPhotoIsPrinted()
    {
        // The PDF is built from its own temporary ServerData, apart from the fixture's server.
        var data = new ServerData(Directory.CreateTempSubdirectory().FullName);
        var report = new ReportModel(true, 1);
        var names = Enumerable.Range(0, 10).Select(z => $"diag_{z}.jpg").ToList();
        foreach (var name in names)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(data.PhotoPath(report.UniqueId, FieldId.CompDiagPhoto, name))!);
            // Every photo is 321 wide, so its images in the PDF can be picked out by width.
            InspectionTests.SaveGalleryImage(data.PhotoPath(report.UniqueId, FieldId.CompDiagPhoto, name), 321, 241);
        }
        report.GetFieldModel(FieldId.CompDiagPhoto)!.SetByJson(names);

        using var pdf = await new PdfReportSaver().CreateReport(report, new ServerPdf(data), "Иван Петров");

        using var document = PdfDocument.Open(pdf!.ToArray());
        // Counting images 321 wide over all pages checks that each of the ten photos is printed
        // once.
        Assert.Equal(10, document.GetPages().Sum(z => z.GetImages().Count(image => image.WidthInSamples == 321)));
    }

    [Fact]
    public void DkpTemplateIsFilledWithCityVinAndYear()
    {
        var pdf = new ServerPdf(fixture.ServerData);
        // The template is made here: one page carrying a single word.
        var template = Path.Combine(Directory.CreateTempSubdirectory().FullName, "dkp.pdf");
        using (var document = new PdfSharp.Pdf.PdfDocument())
        {
            document.AddPage();
            using (var graphics = XGraphics.FromPdfPage(document.Pages[0]))
                graphics.DrawString("ДОГОВОР", new XFont(PdfBase.FontName, 14), XBrushes.Black, 200, 40);
            document.Save(template);
        }
        var report = new ReportModel(true, 1);
        report[FieldId.City] = "Казань";
        report[FieldId.Vin] = "XTA21099012345678";
        report[FieldId.Year] = "2015";

        // The filled template must still be one page, keep the template's word and hold city, VIN
        // and year as separate words.
        using var filled = new DkpSaver().CreateDkp(template, report, pdf);

        using var result = UglyToad.PdfPig.PdfDocument.Open(filled.ToArray());
        var words = result.GetPage(1).GetWords().Select(z => z.Text).ToList();
        Assert.Equal(1, result.NumberOfPages);
        Assert.Contains("ДОГОВОР", words);
        Assert.Contains("Казань", words);
        Assert.Contains("XTA21099012345678", words);
        Assert.Contains("2015", words);
    }
}
