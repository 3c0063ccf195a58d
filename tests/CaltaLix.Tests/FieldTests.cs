/*
 * Unit tests for the field layer: the per-field checkers that clean and validate typed input,
 * GetFieldValueString that turns each stored value format into report text, and the name tables.
 * Each test builds a FieldModel through the Field helper and checks the text or flags that come
 * back.
 */
using CaltaLix.Data;
using CaltaLix.Data.Defects;
using CaltaLix.Data.Lang;
using CaltaLix.Models.Category;
using CaltaLix.Models.Field;
using CaltaLix.Models.Types;
using Newtonsoft.Json;
using Xunit;

namespace CaltaLix.Tests;

public class FieldTests
{
    /// <summary>
    /// A string is stored unchanged, so "" and raw input stay plain text; any other object, such as
    /// Choise2 or a list, is serialized with Newtonsoft, which is the stored form
    /// GetFieldValueString has to read back.
    /// </summary>
    static FieldModel Field(FieldId id, object value) =>
        new() { FieldId = id, Value = value as string ?? JsonConvert.SerializeObject(value) };

    [Fact]
    public void VinIsCleanedCutAndChecked()
    {
        // The checker is taken from the Checkers table, so this also proves the Vin entry is
        // registered. Worked case: "xta 21099-o0123456789" loses the space, the hyphen and the
        // letter o, is upper-cased to the 18 characters XTA210990123456789, and is then cut to 17.
        var vin = FieldChecker.Checkers[FieldId.Vin]("xta 21099-o0123456789", Field(FieldId.Vin, ""));
        Assert.Equal("XTA210990123456789"[..17], vin.Value);
        Assert.True(vin.IsValid);

        // Once cleaned, this input leaves only six characters, and the result must be marked
        // invalid.
        Assert.False(FieldChecker.CheckVin("ab-c 123", Field(FieldId.Vin, "")).IsValid);
    }

    [Fact]
    public void PriceIsRegrouped()
    {
        // The currency word is dropped and the digits are grouped in threes with spaces, so
        // 1250000 becomes "1 250 000". SetReturnValue must be set because the checker changed the
        // text.
        var price = FieldChecker.Checkers[FieldId.Price]("1250000 руб", Field(FieldId.Price, ""));
        Assert.True(price.SetReturnValue);
        Assert.Equal("1 250 000", price.Value);
    }

    [Fact]
    public void ValueStringReadsEachStoredFormat()
    {
        // With both Choise2 flags set, both labels are joined with ", ". With no flag set, the
        // result is empty rather than a separator or a placeholder.
        Assert.Equal("эмульсия, нагар", Field(FieldId.OilNeck, new Choise2 { Ch1 = true, Ch2 = true }).GetFieldValueString());
        Assert.Equal("", Field(FieldId.OilNeck, new Choise2()).GetFieldValueString());

        // EnginePallet stores a Choice3 and must report the MultiselectEnginePallet input type.
        // Flags 1 and 3 give the first and third labels.
        var pallet = Field(FieldId.EnginePallet, new Choice3 { Ch1 = true, Ch3 = true });
        Assert.Equal(FieldInputType.MultiselectEnginePallet, pallet.InputType());
        Assert.Equal("Ок, Течь", pallet.GetFieldValueString());

        // Only names marked Selected are listed, in list order, so the unselected middle item is
        // skipped.
        var oil = Field(FieldId.EngineOil, new List<StringWithBool>
        {
            new() { Name = "Норма", Selected = true }, new() { Name = "Грязное" }, new() { Name = "Мало", Selected = true }
        });
        Assert.Equal("Норма, Мало", oil.GetFieldValueString());

        // Only units with at least one selected value appear. Each one is written as its name, a
        // colon and CRLF, then a line made of two spaces, a dash and the comma-joined values,
        // ending in CRLF. The roof unit has nothing selected and is left out.
        var defects = Field(FieldId.BodyDefects, new List<Defect>
        {
            new() { DefectUnit = DefectUnit.HoodState, Values = [new() { Name = "Скол (сколы)", Selected = true }, new() { Name = "Коррозия", Selected = true }] },
            new() { DefectUnit = DefectUnit.RoofState, Values = [new() { Name = "Коррозия" }] }
        });
        Assert.Equal(DefectUnit.HoodState.GetName() + ":\r\n  - Скол (сколы), Коррозия\r\n", defects.GetFieldValueString());

        // The same SelectYesNo value is worded by field: "да" for VinEqual, but "работает" or "не
        // работает" for Heater. An empty stored value gives an empty string.
        Assert.Equal("да", Field(FieldId.VinEqual, SelectYesNo.Yes).GetFieldValueString());
        Assert.Equal("", Field(FieldId.VinEqual, "").GetFieldValueString());
        Assert.Equal("работает", Field(FieldId.Heater, SelectYesNo.Yes).GetFieldValueString());
        Assert.Equal("не работает", Field(FieldId.Heater, SelectYesNo.No).GetFieldValueString());

        // A field that was never answered may hold null.
        foreach (var id in new[] { FieldId.OilNeck, FieldId.EnginePallet, FieldId.EngineOil, FieldId.BodyDefects })
            Assert.Equal("", new FieldModel { FieldId = id, Value = null }.GetFieldValueString());
    }

    [Fact]
    public void NamesCoverEveryFieldAndCategory()
    {
        Names.CheckFieldsNames();
        Names.CheckCatNames();
        Assert.Equal("Марка", Names.GetName(FieldId.Brand));
        // With NameTarget.Report the short report wording is returned, as the abbreviated bumper
        // and finish names show.
        Assert.Equal("Пер. бампер", DefectUnit.BumperFrontState.GetName(NameTarget.Report));
        Assert.Equal("Окончание осмотра", CategoryType.FinishShort.GetName(NameTarget.Report));
    }
}
