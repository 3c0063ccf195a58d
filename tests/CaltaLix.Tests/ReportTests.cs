/*
 * Unit tests for ReportModel. They cover construction with a full default field set, filling in
 * fields missing from a loaded report, the content hash that tells whether a report changed, and
 * the rating text. Values are read and written as strings through the FieldId indexer, and
 * structured values are JSON held in those strings.
 */
using CaltaLix.Data.Defects;
using CaltaLix.Data.Lang;
using CaltaLix.Models.Field;
using CaltaLix.Models.Report;
using CaltaLix.Models.Report.Helpers;
using CaltaLix.Models.Types;
using CaltaLix.Services;
using Newtonsoft.Json;
using Xunit;

namespace CaltaLix.Tests;

public class ReportTests
{
    [Fact]
    public void NewReportHasEveryFieldWithDefaults()
    {
        // The second argument becomes CreatorId, and the generated UniqueId is expected to start
        // with "report_".
        var report = new ReportModel(true, 7);

        Assert.Equal(7, report.CreatorId);
        Assert.StartsWith("report_", report.UniqueId);
        // No FieldId may appear twice: the field count must equal the count of distinct ids.
        Assert.Equal(report.Fields.Count, report.Fields.Select(z => z.FieldId).Distinct().Count());
        Assert.Equal(ReportModel.CurrentVersion, report.Version());
        // A new report holds the list of Russian defect names as JSON in its BodyDefectsRu field.
        Assert.Equal(Names.BodyDefectsRu, JsonConvert.DeserializeObject<List<string>>(report[FieldId.BodyDefectsRu]!));
        // Every field of the SelectRemoveMarks input type must start with the Yes answer.
        Assert.All(report.Fields.Where(z => z.InputType() == FieldInputType.SelectRemoveMarks),
            z => Assert.Equal(SelectYesNo.Yes, SelectYesNoFabric.FromString(z.Value!)));
    }

    [Fact]
    public void AddMissedFieldsKeepsStoredValues()
    {
        // A report built with an initializer holds only Vin, like a stored report from before
        // other fields existed.
        var report = new ReportModel { Fields = [new FieldModel { FieldId = FieldId.Vin, Value = "stored" }] };

        ReportInitializer.AddMissedFields(report);

        Assert.Equal("stored", report[FieldId.Vin]);
        // After filling, the report must have as many fields as a freshly constructed one, while
        // the stored Vin value stays as it was.
        Assert.Equal(new ReportModel(true, 0).Fields.Count, report.Fields.Count);
    }

    [Fact]
    public void HashFollowsFields()
    {
        var report = new ReportModel(true, 1);
        var hash = report.GetHash();
        // Hashing the same fields twice gives the same value, and changing a single field value
        // must change it.
        Assert.Equal(hash, report.GetHash());

        report[FieldId.Vin] = "XTA21099000000001";

        Assert.NotEqual(hash, report.GetHash());
    }

    [Fact]
    public void HashCacheServiceSeesChanges()
    {
        var saved = HashCacheService.ComputeHash("data");
        Assert.False(HashCacheService.HasChanged("data", saved));
        Assert.True(HashCacheService.HasChanged("data2", saved));
        // An empty saved hash always counts as changed, so data with no hash on record is treated
        // as new.
        Assert.True(HashCacheService.HasChanged("data", ""));
    }

    [Fact]
    public void RatingNeedsYearMileageAndDefectNames()
    {
        var report = new ReportModel(true, 1);
        // The checks run in a fixed order: year first, then mileage, then defect names. With the
        // names set to an empty JSON list "[]", the result is the word "defects" instead of a
        // score.
        Assert.Equal("Не указан год", report.CalculateRating());
        report[FieldId.Year] = (DateTime.Today.Year - 5).ToString();
        Assert.Equal("Не указан пробег", report.CalculateRating());
        report[FieldId.Mileage] = "50000";
        report[FieldId.BodyDefectsRu] = "[]";
        Assert.Equal("defects", report.CalculateRating());
    }

    [Fact]
    public void RatingSubtractsPenalties()
    {
        var report = new ReportModel(true, 1);
        report[FieldId.Year] = (DateTime.Today.Year - 5).ToString();
        report[FieldId.Mileage] = "50000";
        report[FieldId.Pts] = Names.PtsNamesRu[0];
        foreach (var id in new[] { FieldId.HistoryTo, FieldId.MileageFail, FieldId.HasUrFace, FieldId.HasDtpGibdd, FieldId.RepairCalc })
            report[id] = "1";
        report[FieldId.BodyDefects] = JsonConvert.SerializeObject(new List<Defect>
        {
            new() { DefectUnit = DefectUnit.HoodState, Values = [new() { Name = Names.BodyDefectsRu[1], Selected = true }] }
        });
        report[FieldId.WorkingEngine] = "2";

        // With a car five years old, 50000 mileage, the first PTS name, five flag fields set to
        // "1", one selected hood defect and WorkingEngine set to "2", the penalties must leave
        // exactly 4.3/5. Changing any penalty weight changes this figure.
        Assert.Equal("4.3/5", report.CalculateRating());
    }
}
