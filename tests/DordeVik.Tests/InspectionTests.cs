/*
 * UI tests of the inspection flow: starting a report from the home page, filling fields across the
 * category pages, VIN cleaning, camera and gallery photos, brand and model choice, defects, the
 * drafts list with delete, the cars list refresh, and the debounced field saver. ReportPage's
 * private _report and _reportViews fields are read by reflection to reach the report model and the
 * view made for each FieldId. Stored results are checked in the database through Stored, polled
 * with Eventually because saving happens in the background. All UI access goes through
 * fixture.OnMain.
 */
using CaltaLix.Models.Field;
using CaltaLix.Models.Report;
using DordeVik.Components;
using DordeVik.Components.DynamicDefect;
using DordeVik.Components.Multiselect;
using DordeVik.Components.Photo.PhotoInline;
using DordeVik.Views;
using DordeVik.Views.Report;
using Microsoft.EntityFrameworkCore;
using Microsoft.Maui.Controls;
using SkiaSharp;
using Xunit;

namespace DordeVik.Tests;

[Collection("Phone")]
public class InspectionTests(PhoneFixture fixture)
{
    /// <summary>
    /// A new user starts an inspection from the home page.
    /// </summary>
    public ReportPage StartInspection(string email)
    {
        // Registering logs the new user in and lands on AboutPage, so no separate login is needed.
        new AccountTests(fixture).Register("Мария", "Котова", email, "secret-1", "secret-1");
        var home = fixture.WaitForPage<AboutPage>();
        Click(home, "Начать осмотр");
        return fixture.WaitForPage<ReportPage>();
    }

    /// <summary>
    /// Clicks the first Button in root's tree whose text matches exactly, on the main thread. The
    /// true is only OnMain's result.
    /// </summary>
    public void Click(Element root, string text) =>
        fixture.OnMain(() => { PhoneFixture.Find<Button>(root, z => z.Text == text).SendClicked(); return true; });

    public static ReportModel? Stored(string uniqueId)
    {
        // A new context on each call, so every poll reads the database rather than entities
        // already tracked. Include loads the Fields collection, which the indexer reads.
        using var db = new DordeVik.ApplicationContext();
        return db.Reports.Include(z => z.Fields).FirstOrDefault(z => z.UniqueId == uniqueId);
    }

    public ReportModel ReportOf(ReportPage page) =>
        (ReportModel)typeof(ReportPage).GetField("_report", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(page)!;

    /// <summary>
    /// The view that the report page made for the field.
    /// </summary>
    public TView FieldView<TView>(Page page, FieldId fieldId) where TView : View => fixture.OnMain(() =>
        (TView)((Dictionary<FieldId, View>)typeof(ReportPage).GetField("_reportViews", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!
            .GetValue(page)!)[fieldId]);

    /// <summary>
    /// Sets the text of the first InputView found inside the field view, which covers both Entry
    /// and Editor.
    /// </summary>
    public void Type(View view, string text) => fixture.OnMain(() => { PhoneFixture.Find<InputView>(view).Text = text; return true; });

    [Fact]
    public void InspectionFilledAcrossCategoriesIsStored()
    {
        var common = StartInspection("maria.fill@example.com");
        var report = ReportOf(common);
        Type(FieldView<EntryView>(common, FieldId.Mileage), "85000");
        // Picker index 3 must be stored as "2008" according to the assertion below, which ties
        // this test to the order of the year list.
        fixture.OnMain(() => { PhoneFixture.Find<Picker>(FieldView<PickerView>(common, FieldId.Year)).SelectedIndex = 3; return true; });

        // Each category button pushes a new ReportPage. The NotSame checks prove that a new page,
        // not the same one, is shown.
        Click(common, "Продолжить осмотр");
        var inspection = fixture.WaitForPage<ReportPage>();
        Assert.NotSame(common, inspection);
        Type(FieldView<EditorView>(inspection, FieldId.CommentAllElements), "Царапина на двери");
        Click(inspection, "Завершить осмотр");
        var finish = fixture.WaitForPage<ReportPage>();
        Assert.NotSame(inspection, finish);

        // After finishing, the report must be of the Full type, hold the values from both pages
        // and keep its creator.
        PhoneFixture.Eventually(() => Stored(report.UniqueId) is { } stored && stored.ReportType == ReportType.Full &&
            stored[FieldId.Mileage] == "85000" && stored[FieldId.Year] == "2008" &&
            stored[FieldId.CommentAllElements] == "Царапина на двери" && stored.CreatorId == report.CreatorId);
    }

    [Fact]
    public void VinIsStoredCleaned()
    {
        var common = StartInspection("maria.vin@example.com");
        // The same cleaning as the checker: spaces dropped, the letter O removed and letters
        // upper-cased, which leaves the 17 characters XTA21090000123456. The entry must show this
        // right away, and the same value must be stored.
        Type(FieldView<EntryView>(common, FieldId.Vin), "xta 2109O 0000 123456");
        Assert.Equal("XTA21090000123456", fixture.OnMain(() => PhoneFixture.Find<Entry>(FieldView<EntryView>(common, FieldId.Vin)).Text));

        Click(common, "Продолжить осмотр");
        PhoneFixture.Eventually(() => Stored(ReportOf(common).UniqueId)?[FieldId.Vin] == "XTA21090000123456");
    }

    [Fact]
    public void PhotosFromCameraAndGalleryAreKeptUpToTheLimit()
    {
        var common = StartInspection("maria.photo@example.com");
        var report = ReportOf(common);
        var field = report.GetFieldModel(FieldId.PhotoCommon)!;
        var view = FieldView<PhotoInlineView>(common, FieldId.PhotoCommon);

        Click(view, "Сделать фото");
        var camera = fixture.WaitForPage<CameraPage>();
        Click(camera, "📷");
        // The 📷 button on CameraPage takes one photo, and its name is added to the field's JSON
        // list.
        PhoneFixture.Eventually(() => field.GetFromJson().Count() == 1);

        foreach (var old in Directory.GetFiles(Android.Device.Gallery)) File.Delete(old);
        // The gallery is emptied first, so only these four 1200×900 images are offered.
        for (var i = 0; i < 4; i++) SaveGalleryImage(Path.Combine(Android.Device.Gallery, $"IMG_{i}.jpg"), 1200, 900);
        fixture.OnMain(() => camera.Navigation.PopAsync());
        Click(FieldView<PhotoInlineView>(fixture.WaitForPage<ReportPage>(), FieldId.PhotoCommon), "Галерея");

        // With one camera photo already there, three gallery images are taken and one is refused
        // with a message counting it. This puts the field's limit at four photos.
        PhoneFixture.Eventually(() => fixture.Phone.Dialogs.Any(z => z.Contains("Фотографий не было загружено: 1 шт.")));
        var folder = Path.Combine(App.GetService<CaltaLix.Interfaces.IFileWorker>().GetReportPhotosFolder(report.UniqueId), "PhotoCommon");
        Assert.Equal(4, field.GetFromJson().Count());
        foreach (var name in field.GetFromJson())
        {
            using var photo = SKBitmap.Decode(Path.Combine(folder, name));
            // Each saved photo must be square even though the source is 1200×900, and each must
            // have a non-empty _ico.jpg thumbnail beside it.
            Assert.Equal(photo.Width, photo.Height);
            Assert.True(new FileInfo(Path.Combine(folder, name.Replace(".jpg", "_ico.jpg"))).Length > 0);
        }
        PhoneFixture.Eventually(() => Stored(report.UniqueId)?.GetFieldModel(FieldId.PhotoCommon)!.GetFromJson().Count() == 4);

        var first = field.GetFromJson().First();
        fixture.OnMain(() =>
        {
            // Find takes the first ✕ button, which the check below expects to remove the first
            // photo's name, its file and its thumbnail.
            PhoneFixture.Find<Button>(FieldView<PhotoInlineView>(fixture.CurrentPage, FieldId.PhotoCommon), z => z.Text == "✕").SendClicked();
            return true;
        });
        PhoneFixture.Eventually(() => !field.GetFromJson().Contains(first) && !File.Exists(Path.Combine(folder, first)) &&
                                      !File.Exists(Path.Combine(folder, first.Replace(".jpg", "_ico.jpg"))));
    }

    [Fact]
    public void GalleryPhotoIsTurnedUprightAndABrokenOneIsTold()
    {
        var common = StartInspection("maria.gallery@example.com");
        var field = ReportOf(common).GetFieldModel(FieldId.PhotoCommon)!;
        foreach (var old in Directory.GetFiles(Android.Device.Gallery)) File.Delete(old);
        // A 600×600 test image with a red top half and a blue bottom half.
        using (var bitmap = new SKBitmap(600, 600))
        {
            using (var canvas = new SKCanvas(bitmap))
            {
                canvas.Clear(SKColors.Blue);
                canvas.DrawRect(0, 0, 600, 300, new SKPaint { Color = SKColors.Red });
            }
            var jpeg = bitmap.Encode(SKEncodedImageFormat.Jpeg, 90).ToArray();
            // EXIF orientation 3: the phone was upside down.
            byte[] exif = [0xFF, 0xE1, 0x00, 0x22, .. "Exif\0\0MM\0\x2A\0\0\0\x08"u8, 0, 1, 0x01, 0x12, 0, 3, 0, 0, 0, 1, 0, 3, 0, 0, 0, 0, 0, 0];
            // The EXIF segment is inserted right after the JPEG start marker, which takes up the
            // first two bytes.
            File.WriteAllBytes(Path.Combine(Android.Device.Gallery, "IMG_0.jpg"), [.. jpeg[..2], .. exif, .. jpeg[2..]]);
        }
        // A text file named as a JPEG must give the gallery error message rather than stop the
        // import.
        File.WriteAllText(Path.Combine(Android.Device.Gallery, "IMG_1.jpg"), "not a picture");

        Click(FieldView<PhotoInlineView>(common, FieldId.PhotoCommon), "Галерея");

        PhoneFixture.Eventually(() => fixture.Phone.Dialogs.Any(z => z.Contains("Обнаружена ошибка при загрузке фото из галереи")));
        var folder = Path.Combine(App.GetService<CaltaLix.Interfaces.IFileWorker>().GetReportPhotosFolder(ReportOf(common).UniqueId), "PhotoCommon");
        using var photo = SKBitmap.Decode(Path.Combine(folder, field.GetFromJson().Single()));
        // Turned upright, the image is flipped: blue must now be in the upper half at (450,150)
        // and red in the lower half at (150,450). Single proves that only the good photo was kept.
        Assert.True(photo.GetPixel(450, 150).Blue > 200 && photo.GetPixel(150, 450).Red > 200);
    }

    [Fact]
    public void FailedFieldSaveIsTriedAgainOnFlush()
    {
        var saved = new List<string>();
        // The first save throws IOException and the second succeeds.
        var fails = 1;
        var saver = new DordeVik.Helpers.Debouncer.DebouncedFieldSaver(async value =>
        {
            await Task.Yield();
            if (fails-- > 0) throw new IOException("database is locked");
            saved.Add(value);
        }, TimeSpan.FromMilliseconds(10), "Mileage");

        saver.SaveWithDebounce("85000");

        // Flush is called on every poll. The value that failed must be kept and tried again,
        // ending with exactly one save of "85000".
        PhoneFixture.Eventually(() => { saver.FlushPendingSavesAsync().GetAwaiter().GetResult(); return saved.SequenceEqual(["85000"]); }, 5);
    }

    public static void SaveGalleryImage(string path, int width, int height)
    {
        using var bitmap = new SKBitmap(width, height);
        using (var canvas = new SKCanvas(bitmap)) canvas.Clear(SKColors.OrangeRed);
        using var file = File.Create(path);
        // The images are plain-coloured JPEGs at quality 80, enough for size and count checks.
        bitmap.Encode(file, SKEncodedImageFormat.Jpeg, 80);
    }

    [Fact]
    public void BrandAndModelArePickedFromTheCarsList()
    {
        var common = StartInspection("maria.brand@example.com");
        var report = ReportOf(common);
        // Tapping the first view with a gesture recognizer inside the brand field opens
        // BrandModelPage.
        PhoneFixture.Tap(PhoneFixture.Find<View>(FieldView<DordeVik.Components.BrandModel.BrandModelTopView>(common, FieldId.Brand),
            z => z.GestureRecognizers.Count > 0));
        var page = fixture.WaitForPage<DordeVik.Components.BrandModel.BrandModelPage>();
        var list = fixture.OnMain(() => PhoneFixture.Find<CollectionView>(page));
        // The brand entry must take focus when the page opens.
        PhoneFixture.Eventually(() => fixture.OnMain(() => PhoneFixture.Find<Entry>(page, z => z.Placeholder == "Марка").IsFocused));
        var brand = fixture.OnMain(() => list.ItemsSource.Cast<string>().First());

        // Selecting a brand must switch the list to that brand's models from CarsService.
        // Selecting a model must then return to ReportPage and store both values.
        fixture.OnMain(() => { list.SelectedItem = brand; return true; });
        var models = fixture.Service<DordeVik.Data.CarsService>().GetCarsModels[brand];
        PhoneFixture.Eventually(() => fixture.OnMain(() => list.ItemsSource.Cast<string>().SequenceEqual(models)));
        fixture.OnMain(() => { list.SelectedItem = models[0]; return true; });

        fixture.WaitForPage<ReportPage>();
        PhoneFixture.Eventually(() => Stored(report.UniqueId) is { } stored && stored[FieldId.Brand] == brand && stored[FieldId.Model] == models[0]);
    }

    [Fact]
    public void DefectChosenForAUnitIsStored()
    {
        var common = StartInspection("maria.defect@example.com");
        var report = ReportOf(common);
        Click(common, "Продолжить осмотр");
        var inspection = fixture.WaitForPage<ReportPage>();
        var defects = FieldView<DefectsTopView>(inspection, FieldId.BodyDefects);
        var hood = CaltaLix.Data.Lang.Names.GetName(CaltaLix.Data.Defects.DefectUnit.HoodState);

        // Choosing the hood in the picker opens MultiselectItemsPage. Marking the third value and
        // going back stores it.
        fixture.OnMain(() => { var picker = PhoneFixture.Find<Picker>(defects); picker.SelectedItem = hood; return true; });
        var values = fixture.WaitForPage<MultiselectItemsPage>();
        fixture.OnMain(() => { values.Data[2].Selected = true; return values.Navigation.PopAsync(); });

        // Expected text: the unit name, a colon and CRLF, then a line of two spaces, a dash and
        // the third defect name, ending in CRLF.
        PhoneFixture.Eventually(() => Stored(report.UniqueId)?.GetFieldModel(FieldId.BodyDefects)!.GetFieldValueString()
            == hood + ":\r\n  - " + CaltaLix.Data.Lang.Names.BodyDefectsRu[2] + "\r\n");
    }

    [Fact]
    public void InspectionsListShowsOpensAndDeletesADraft()
    {
        var common = StartInspection("maria.list@example.com");
        var report = ReportOf(common);
        Type(FieldView<EntryView>(common, FieldId.Mileage), "120000");
        // Leaving the report page stores the draft before the list is opened.
        fixture.OnMain(() => common.Navigation.PopAsync());
        PhoneFixture.Eventually(() => Stored(report.UniqueId) != null);

        fixture.OnMain(() => Shell.Current.GoToAsync("//InspectionsPage"));
        var list = fixture.WaitForPage<InspectionsPage>();
        var vm = (DordeVik.ViewModels.InspectionsViewModel)list.BindingContext;
        // The drafts list must show only this report, and the finished tab must show none.
        PhoneFixture.Eventually(() => fixture.OnMain(() => vm.Reports.Select(z => z.UniqueId).ToList()).SequenceEqual([report.UniqueId]));
        Click(list, "Завершенные");
        Assert.Empty(fixture.OnMain(() => vm.Reports.ToList()));
        Click(list, "Черновики");

        // Tapping row 0 must reopen the draft with its stored mileage.
        fixture.OnMain(() => { PhoneFixture.Find<ListView>(list).NotifyRowTapped(0, null); return true; });
        var opened = fixture.WaitForPage<ReportPage>();
        Assert.Equal("120000", ReportOf(opened)[FieldId.Mileage]);
        fixture.OnMain(() => opened.Navigation.PopAsync());
        fixture.WaitForPage<InspectionsPage>();

        // The report folder is the reports path with the unique id appended directly, with no
        // separator added here.
        var folder = App.GetService<CaltaLix.Interfaces.IFileWorker>().GetReportsPath() + report.UniqueId;
        Assert.True(Directory.Exists(folder));
        var offMain = false;
        // Records whether any change to the list was raised off the main thread. The assert below
        // requires that none was.
        vm.Reports.CollectionChanged += (_, _) => offMain |= fixture.Phone.Loop.IsDispatchRequired;
        fixture.OnMain(() => { vm.DeleteReportCommand.Execute(report.UniqueId); return true; });
        // Delete marks the row Removed rather than erasing it, removes the photo folder and
        // empties the list.
        PhoneFixture.Eventually(() => Stored(report.UniqueId)!.State == ReportState.Removed && !Directory.Exists(folder) &&
                                      fixture.OnMain(() => vm.Reports.Count) == 0);
        Assert.False(offMain);
    }

    [Fact]
    public void CarsListIsRefreshedFromTheServerAndCached()
    {
        var cached = Path.Combine(DordeVik.FileWorker.GetValdazoPath(), "cars_data.json");
        // The local cache is deleted, and the server offers two brands.
        File.Delete(cached);
        File.WriteAllText(Path.Combine(fixture.ServerData.Root, "cars.json"), """{"data":{"Москвич":["3","6"],"ГАЗ":["Волга"]}}""");
        var cars = fixture.Service<DordeVik.Data.CarsService>();

        fixture.OnMain(() => cars.Init());

        // Init must fetch the server list and write the cache file.
        PhoneFixture.Eventually(() => File.Exists(cached) && cars.GetCarsModels.ContainsKey("Москвич"));
        File.Delete(Path.Combine(fixture.ServerData.Root, "cars.json"));
        // With the server file gone, a second Init must still give the same models.
        fixture.OnMain(() => cars.Init());
        Assert.Equal(["3", "6"], cars.GetCarsModels["Москвич"]);
    }
}
