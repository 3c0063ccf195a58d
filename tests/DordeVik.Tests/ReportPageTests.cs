/*
 * Checks that each category page of a report builds the expected view for each of its fields, and
 * that working those views once writes values that reach the stored report. A nested page subclass
 * exposes the leading children of the page's main stack, which the tests pair one by one with the
 * category's ordered fields. ViewFor maps a field's input type to the view a page should build;
 * the first test compares types with it, the second counts the kinds of views it managed to fill.
 * Touch acts as a user on one view, and pages are built on the main loop through the fixture.
 */
using CaltaLix.Models.Category;
using CaltaLix.Models.Field;
using CaltaLix.Models.Report;
using DordeVik.Components;
using DordeVik.Components.BrandModel;
using DordeVik.Components.DynamicDefect;
using DordeVik.Components.Multiselect;
using DordeVik.Components.Photo.PhotoInline;
using DordeVik.Views.Report;
using Microsoft.EntityFrameworkCore;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Xunit;

namespace DordeVik.Tests;

[Collection("Phone")]
public class ReportPageTests(PhoneFixture fixture)
{
    /// <summary>
    /// The subclass exists to reach MainStack; FieldViews takes the first count children, so the
    /// tests rely on the field views coming first in the stack and in the same order as the fields.
    /// </summary>
    class CategoryPage(ReportModel report, CategoryType category) : ReportPage(report, category)
    {
        public List<View> FieldViews(int count) => MainStack.Children.Take(count).Cast<View>().ToList();
    }

    /// <summary>
    /// Arm order matters: the named Multiselect types match before the prefix test on the enum
    /// name, so MultiselectOil gives MultiselectTopView while any other Multiselect-named type
    /// gives Multiselect3ChoiceView, and every type not listed falls to Select2ChoiseView.
    /// </summary>
    static Type ViewFor(FieldInputType type) => type switch
    {
        FieldInputType.None or FieldInputType.Vin or FieldInputType.Number => typeof(EntryView),
        FieldInputType.Text => typeof(EditorView),
        FieldInputType.Date => typeof(DateView),
        FieldInputType.Picker => typeof(PickerView),
        FieldInputType.Header => typeof(Label),
        FieldInputType.PhotoInline => typeof(PhotoInlineView),
        FieldInputType.BrandModel => typeof(BrandModelTopView),
        FieldInputType.DynamicDefect => typeof(DefectsTopView),
        FieldInputType.Choise2Window or FieldInputType.Choise2OilNech => typeof(Multiselect2ChoiseView),
        FieldInputType.MultiselectOil or FieldInputType.MultiselectAntifreeze or FieldInputType.MultiselectRadiators
            or FieldInputType.MultiselectCondition => typeof(MultiselectTopView),
        FieldInputType.SelectYesNo => typeof(SelectYesNoView),
        _ when type.ToString().StartsWith("Multiselect") => typeof(Multiselect3ChoiceView),
        _ => typeof(Select2ChoiseView)
    };

    [Fact]
    public void EveryCategoryPageGivesEachEnabledFieldItsView()
    {
        // A second report with every value set to null checks that the page builds the same views
        // for stored answers and for missing ones.
        var report = new ReportModel(true, 1);
        // A value that was never stored comes back from the database as null.
        var unanswered = new ReportModel(true, 1);
        foreach (var field in unanswered.Fields) field.Value = null;
        fixture.OnMain(() =>
        {
            foreach (var category in Categories.GetCategoryTypesOrdered())
            {
                var fields = report.GetFieldsByCategoryOrdered(category).ToList();
                var views = new CategoryPage(report, category).FieldViews(fields.Count);
                Assert.Equal(fields.Select(z => ViewFor(z.InputType())), views.Select(z => z.GetType()));
                Assert.Equal(views.Select(z => z.GetType()), new CategoryPage(unanswered, category).FieldViews(fields.Count).Select(z => z.GetType()));
            }
            // The returned value only selects the OnMain overload that yields a result; it is not
            // checked.
            return true;
        });
    }

    [Fact]
    public async Task EachFieldViewWritesWhatTheReportReads()
    {
        var report = new ReportModel(true, 1);
        var touched = new List<FieldModel>();
        var entries = new List<EntryView>();
        Multiselect3ChoiceView? wetEngine = null;
        fixture.OnMain(() =>
        {
            foreach (var category in Categories.GetCategoryTypesOrdered())
            {
                var fields = report.GetFieldsByCategoryOrdered(category).ToList();
                var views = new CategoryPage(report, category).FieldViews(fields.Count);
                for (var i = 0; i < fields.Count; i++)
                {
                    // Touch returns false for views it does not fill, such as a picker with no
                    // items, so only fields that were really set are expected in the database.
                    if (Touch(views[i], fields[i])) touched.Add(fields[i]);
                    if (views[i] is EntryView entry) entries.Add(entry);
                    // The wet engine view is kept so its answer image can be checked after its
                    // tap.
                    if (fields[i].FieldId == FieldId.WetEngine) wetEngine = (Multiselect3ChoiceView)views[i];
                }
            }
            return true;
        });
        // Entry text is saved through a debouncer, so each pending save is flushed before the
        // database is polled.
        foreach (var entry in entries) await entry.DebouncedSaver.FlushPendingSavesAsync();

        // The first answer, sweating present, is a fault.
        Assert.Equal("cross_red.png", fixture.OnMain(() => ((FileImageSource)((Image)wetEngine!.FindByName("Image1")).Source).File));
        // Exactly six distinct view kinds must have been filled; on failure the message lists
        // their names.
        var kinds = touched.Select(z => ViewFor(z.InputType())).Distinct().ToList();
        Assert.True(kinds.Count == 6, string.Join(", ", kinds.Select(z => z.Name)));
        // The database is polled because the other views save in their own time; each touched
        // field must come back non-empty and equal to the string the in-memory field gives.
        PhoneFixture.Eventually(() =>
        {
            using var db = new ApplicationContext();
            var stored = db.Reports.Include(z => z.Fields).FirstOrDefault(z => z.UniqueId == report.UniqueId);
            return stored != null && touched.All(t =>
                stored.GetFieldModel(t.FieldId)!.GetFieldValueString() is { Length: > 0 } text && text == t.GetFieldValueString());
        });
    }

    /// <summary>
    /// Does what a user does with the field's view, once.
    /// </summary>
    static bool Touch(View view, FieldModel field)
    {
        // Descendants are collected once; each case then takes the first inner control of the type
        // it needs.
        var descendants = view.GetVisualTreeDescendants().OfType<View>().ToList();
        switch (view)
        {
            case EntryView:
                // VIN fields get a VIN-like string with spaces and lower case, every other entry a
                // number.
                descendants.OfType<Entry>().First().Text = field.InputType() == FieldInputType.Vin ? "xta 21099 0000 00001" : "1250";
                return true;
            case EditorView:
                descendants.OfType<Editor>().First().Text = "Без замечаний";
                return true;
            case PickerView:
                var picker = descendants.OfType<Picker>().First();
                // An empty picker has nothing to select, so the field counts as not touched.
                if (picker.Items.Count == 0) return false;
                picker.SelectedIndex = 0;
                return true;
            case DateView:
                descendants.OfType<DatePicker>().First().Date = new DateTime(2020, 5, 17);
                return true;
            case Select2ChoiseView or SelectYesNoView or Multiselect2ChoiseView or Multiselect3ChoiceView:
                // The first descendant with a tap gesture is tapped, which picks the first answer
                // the view offers.
                PhoneFixture.Tap(descendants.First(z => z.GestureRecognizers.OfType<TapGestureRecognizer>().Any()));
                return true;
            // Headers, photo, brand-model, defect and MultiselectTopView fields fall here and are
            // left unset.
            default:
                return false;
        }
    }
}
