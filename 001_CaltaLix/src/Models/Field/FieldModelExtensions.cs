/*
 * Extension methods that tell the form how each field is entered, turn its stored string Value
 * into display text, and place it in the on-screen order. InputType(FieldModel) forwards to
 * InputType(FieldId), and GetFieldValueString uses that input kind to choose how to decode Value.
 * Value may be plain text, a yes/no code read by SelectYesNoFabric, or JSON for Choice3, Choise2,
 * StringWithBool lists or Defect lists. Option labels come either from the Names.MultiValues table
 * for the kind or from names stored inside the JSON. GetFromJson and SetByJson are a matched pair
 * for fields that hold a JSON array of strings, and GetViewPosition is a separate ordering lookup.
 */
using CaltaLix.Data.Defects;
using CaltaLix.Data.Lang;
using CaltaLix.Models.Category;
using CaltaLix.Models.Types;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CaltaLix.Models.Field
{
    /// <summary>
    /// Stateless helpers: every method reads only its arguments and static lookups, and only
    /// SetByJson changes anything, namely the given field's Value.
    /// </summary>
    public static class FieldModelExtensions
    {
        /// <summary>
        /// Reads Value as a JSON array of strings and never returns null: a null Value or the JSON
        /// literal null both yield an empty sequence. Malformed JSON, or JSON that is not an array,
        /// makes Json.NET throw.
        /// </summary>
        public static IEnumerable<string> GetFromJson(this FieldModel field)
        {

            // A null Value is first replaced by empty text, and a null result from deserialization
            // falls back to an empty collection.
            return JsonConvert.DeserializeObject<IEnumerable<string>>(field.Value ?? "") ?? [];
        }

        /// <summary>
        /// Overwrites Value with the JSON form of the list, so a later GetFromJson returns the same
        /// strings in the same order.
        /// </summary>
        public static void SetByJson(this FieldModel field, IEnumerable<string> strings)
        {
            // Passing null stores the text "null", which GetFromJson reads back as an empty
            // sequence through its fallback.
            field.Value = JsonConvert.SerializeObject(strings);
        }

        public static FieldInputType InputType(this FieldModel fieldModel)
        {
            // Both overloads share one mapping, so a field's kind depends only on its FieldId and
            // never on its current Value.
            return InputType(fieldModel.FieldId);
        }

        /// <summary>
        /// Maps each field identifier to the input kind that decides both how the field is edited
        /// and how GetFieldValueString decodes its Value. Many identifiers share one kind, and
        /// fields of the same kind draw their option labels from the same Names.MultiValues entry.
        /// </summary>
        public static FieldInputType InputType(this FieldId fieldId)
        {
            // Every kind this switch returns has a matching case in GetFieldValueString. Adding a
            // mapping to a new kind therefore also needs a case there, or formatting will throw.
            switch (fieldId)
            {
                case FieldId.City: return FieldInputType.Picker;
                // VIN has an input kind of its own, separate from Text, but GetFieldValueString
                // still returns its Value unchanged.
                case FieldId.Vin: return FieldInputType.Vin;
                case FieldId.Brand: return FieldInputType.BrandModel;
                // Model gets None, so it has no editor of its own here, yet its Value is still
                // shown as plain text.
                case FieldId.Model: return FieldInputType.None;
                case FieldId.Year: return FieldInputType.Picker;
                case FieldId.Transmission: return FieldInputType.Picker;
                case FieldId.BodyType: return FieldInputType.Picker;
                case FieldId.Fuel: return FieldInputType.Picker;
                // Number kinds store digits as text; no parsing happens in this file, and the text
                // is displayed as is.
                case FieldId.Volume: return FieldInputType.Number;
                case FieldId.Gear: return FieldInputType.Picker;
                case FieldId.Mileage: return FieldInputType.Number;
                case FieldId.Price: return FieldInputType.Number;
                case FieldId.Pts: return FieldInputType.Picker;
                case FieldId.OwnersCount: return FieldInputType.Number;
                case FieldId.Law: return FieldInputType.Picker;
                // SelectYesNo fields are shown as the Russian words for yes and no instead of
                // using a label table.
                case FieldId.VinEqual: return FieldInputType.SelectYesNo;
                case FieldId.CommonComment: return FieldInputType.Text;
                case FieldId.PhotoInspectionWindows: return FieldInputType.PhotoInline;
                case FieldId.InspectionComment: return FieldInputType.Text;
                case FieldId.AveragePrice: return FieldInputType.Picker;
                case FieldId.Verdict: return FieldInputType.Text;
                case FieldId.RepairPrice: return FieldInputType.SelectYesNo;
                case FieldId.FinishPhoto: return FieldInputType.PhotoInline;
                case FieldId.ExpertCompany: return FieldInputType.Text;
                case FieldId.ExpertLogoPhoto: return FieldInputType.PhotoInline;
                case FieldId.DevicePanelPhoto: return FieldInputType.PhotoInline;
                case FieldId.DevicePanelComment: return FieldInputType.Text;
                case FieldId.Heater: return FieldInputType.SelectWorkNotWork;
                // MultiselectCondition and the Oil, Antifreeze and Radiators kinds carry their
                // option names inside the stored JSON list, not in Names.MultiValues.
                case FieldId.Condition: return FieldInputType.MultiselectCondition;
                case FieldId.SlonLight: return FieldInputType.SelectNormNotNorm;
                case FieldId.SlonControls: return FieldInputType.SelectNormNotNorm;
                case FieldId.SalonComment: return FieldInputType.Text;
                // OilNeck is the only field here mapped to a two-flag Choise2 kind.
                case FieldId.OilNeck: return FieldInputType.Choise2OilNech;
                case FieldId.EngineOil: return FieldInputType.MultiselectOil;
                case FieldId.TransmittionOil: return FieldInputType.MultiselectOil;
                case FieldId.Antifreeze: return FieldInputType.MultiselectAntifreeze;
                case FieldId.Dot: return FieldInputType.MultiselectDot;
                case FieldId.Gur: return FieldInputType.MultiselectGur;
                case FieldId.WetEngine: return FieldInputType.MultiselectWetEngine;
                case FieldId.Belts: return FieldInputType.MultiselectBelts;
                case FieldId.Radiators: return FieldInputType.MultiselectRadiators;
                case FieldId.Turbo: return FieldInputType.MultiselectTurbo;
                case FieldId.ColdStart: return FieldInputType.Select2ColdStart;
                case FieldId.UnderhoodSounds: return FieldInputType.Select2UnderhoodSounds;
                case FieldId.Vibrations: return FieldInputType.Select2Vibrations;
                case FieldId.Gases: return FieldInputType.Select2Gases;
                case FieldId.PhotoUnderhood: return FieldInputType.PhotoInline;
                case FieldId.UnderhoodComment: return FieldInputType.Text;
                case FieldId.HavePts: return FieldInputType.Select2HavePts;
                case FieldId.Epts: return FieldInputType.SelectYesNo;
                case FieldId.PhotoPts: return FieldInputType.PhotoInline;
                case FieldId.PoliceShield: return FieldInputType.MultiselectPoliceShield;
                case FieldId.PhotoPoliceShield: return FieldInputType.PhotoInline;
                case FieldId.BodyPanel: return FieldInputType.SelectNormNotNorm;
                case FieldId.PhotoBodyPanel: return FieldInputType.PhotoInline;
                case FieldId.LkpPanel: return FieldInputType.SelectNormNotNorm;
                case FieldId.PhotoLkpPanel: return FieldInputType.PhotoInline;
                case FieldId.EngineNumber: return FieldInputType.SelectNormNotNorm;
                case FieldId.WorkingTransmission: return FieldInputType.SelectNormNotNorm;
                case FieldId.WorkingEngine: return FieldInputType.SelectNormNotNorm;
                case FieldId.StickerVin: return FieldInputType.SelectNormNotNorm;
                case FieldId.PhotoStickerVin: return FieldInputType.PhotoInline;
                case FieldId.CriminalComment: return FieldInputType.Text;
                // DynamicDefect fields hold a JSON list of Defect objects, each with its own
                // selectable values; BodyDefects uses the same kind.
                case FieldId.OptikaDefects: return FieldInputType.DynamicDefect;
                case FieldId.BodyThickness: return FieldInputType.Number;
                case FieldId.BodyDefects: return FieldInputType.DynamicDefect;
                case FieldId.DefectsPhoto: return FieldInputType.PhotoInline;
                case FieldId.DisksPhoto: return FieldInputType.PhotoInline;
                case FieldId.DisksPhotoComment: return FieldInputType.Text;
                case FieldId.PhotoCommon: return FieldInputType.PhotoInline;
                // All four wheel corners share one kind, so they show the same option labels and
                // differ only in their identifier.
                case FieldId.DiskBrakeFrontLeft: return FieldInputType.MultiselectDiskBrake;
                case FieldId.DiskBrakeFrontRight: return FieldInputType.MultiselectDiskBrake;
                case FieldId.DiskBrakeRearLeft: return FieldInputType.MultiselectDiskBrake;
                case FieldId.DiskBrakeRearRight: return FieldInputType.MultiselectDiskBrake;
                case FieldId.PhotoDiskBrake: return FieldInputType.PhotoInline;
                case FieldId.BrakeComment: return FieldInputType.Text;
                case FieldId.WheelBearingFrontLeft: return FieldInputType.MultiselectWheelBearing;
                case FieldId.WheelBearingFrontRight: return FieldInputType.MultiselectWheelBearing;
                case FieldId.WheelBearingRearLeft: return FieldInputType.MultiselectWheelBearing;
                case FieldId.WheelBearingRearRight: return FieldInputType.MultiselectWheelBearing;
                case FieldId.DamperFrontLeft: return FieldInputType.Select2WheelDamper;
                case FieldId.DamperFrontRight: return FieldInputType.Select2WheelDamper;
                case FieldId.DamperRearLeft: return FieldInputType.Select2WheelDamper;
                case FieldId.DamperRearRight: return FieldInputType.Select2WheelDamper;
                case FieldId.PhotoDamper: return FieldInputType.PhotoInline;
                case FieldId.SilentFrontArmLeft: return FieldInputType.MultiselectSilent;
                case FieldId.SilentFrontArmRight: return FieldInputType.MultiselectSilent;
                case FieldId.PhotoSilentFrontArm: return FieldInputType.PhotoInline;
                // Ball joints and stabilizer racks all use Select2OkBacklash, a two-way choice
                // stored in the same yes/no encoding as SelectYesNo.
                case FieldId.BallBearingLeft: return FieldInputType.Select2OkBacklash;
                case FieldId.BallBearingRight: return FieldInputType.Select2OkBacklash;
                case FieldId.StabilizerRackFrontLeft: return FieldInputType.Select2OkBacklash;
                case FieldId.StabilizerRackFrontRight: return FieldInputType.Select2OkBacklash;
                case FieldId.StabilizerRackRearLeft: return FieldInputType.Select2OkBacklash;
                case FieldId.StabilizerRackRearRight: return FieldInputType.Select2OkBacklash;
                case FieldId.StabilizerSleeveFront: return FieldInputType.Select2StabilizerSleeve;
                case FieldId.StabilizerSleeveRear: return FieldInputType.Select2StabilizerSleeve;
                case FieldId.SilentRearPhoto: return FieldInputType.PhotoInline;
                case FieldId.EnginePallet: return FieldInputType.MultiselectEnginePallet;
                // Both crankshaft seals and the transmission body reuse the EnginePallet kind, so
                // they display the same three option labels as the engine pallet.
                case FieldId.FrontCrankshaftOilSealFront: return FieldInputType.MultiselectEnginePallet;
                case FieldId.FrontCrankshaftOilSealRear: return FieldInputType.MultiselectEnginePallet;
                case FieldId.TransmissionBody: return FieldInputType.MultiselectEnginePallet;
                case FieldId.SuspensionComment: return FieldInputType.Text;
                case FieldId.SuspensionPhoto: return FieldInputType.PhotoInline;
                case FieldId.SilentRearComment: return FieldInputType.Text;
                case FieldId.PhotoVinEdy: return FieldInputType.PhotoInline;
                case FieldId.ActiveErrors: return FieldInputType.Text;
                case FieldId.InMemoryErrors: return FieldInputType.Text;
                case FieldId.CompDiagComment: return FieldInputType.Text;
                case FieldId.CompDiagPhoto: return FieldInputType.PhotoInline;
                case FieldId.Fssp: return FieldInputType.PhotoInline;
                case FieldId.Limitations: return FieldInputType.Select2Limitations;
                case FieldId.LimitationsPhoto: return FieldInputType.PhotoInline;
                case FieldId.Deposit: return FieldInputType.Select2NoYes;
                case FieldId.DepositPhoto: return FieldInputType.PhotoInline;
                case FieldId.HasDtpGibdd: return FieldInputType.Select2HasDtpGibdd;
                case FieldId.RegistrationHistoryPhoto: return FieldInputType.PhotoInline;
                case FieldId.HasDtpGibddPhoto: return FieldInputType.PhotoInline;
                case FieldId.Wanted: return FieldInputType.Select2Wanted;
                case FieldId.WantedPhoto: return FieldInputType.PhotoInline;
                case FieldId.DiagonsticCard: return FieldInputType.SelectYesNo;
                // The diagnostic card number uses the Number kind and its date uses Date, which is
                // displayed as the raw stored text.
                case FieldId.DiagonsticCardNumber: return FieldInputType.Number;
                case FieldId.DiagonsticCardDate: return FieldInputType.Date;
                case FieldId.HistoryTo: return FieldInputType.SelectYesNo;
                case FieldId.RepairCalc: return FieldInputType.Select2RepairCalc;
                case FieldId.MileageFail: return FieldInputType.Select2MileageFail;
                case FieldId.HasUrFace: return FieldInputType.Select2UrFace;

                // Header kinds mark section titles; they carry no value, and GetFieldValueString
                // returns empty text for them.
                case FieldId.VisualInspectionHeader: return FieldInputType.Header;
                case FieldId.PhotoAllElements: return FieldInputType.PhotoInline;
                case FieldId.PhotoThickness: return FieldInputType.PhotoInline;
                case FieldId.CommentAllElements: return FieldInputType.Text;
                case FieldId.WindowsHeader: return FieldInputType.Header;
                case FieldId.CommentInspectionWindows: return FieldInputType.Text;
                case FieldId.InspectionOptikaPhoto: return FieldInputType.PhotoInline;
                case FieldId.InspectionOptikaComment: return FieldInputType.Text;
                case FieldId.PhotoSalonOther: return FieldInputType.PhotoInline;
                case FieldId.Multimedia: return FieldInputType.SelectNormNotNorm;
                case FieldId.CriminalPhoto: return FieldInputType.PhotoInline;
                case FieldId.OptikaHeader: return FieldInputType.Header;
                case FieldId.InnerLeftFrontHandle: return FieldInputType.SelectNormNotNorm;
                case FieldId.InnerRightFrontHandle: return FieldInputType.SelectNormNotNorm;
                case FieldId.InnerLeftRearHandle: return FieldInputType.SelectNormNotNorm;
                case FieldId.InnerRightRearHandle: return FieldInputType.SelectNormNotNorm;
                // Panorama and its curtain use a three-flag Choice3 kind, so any combination of
                // the three labels can be selected.
                case FieldId.Panorama: return FieldInputType.MultiselectNormNotNormAbsent;
                case FieldId.PanoramaCurtain: return FieldInputType.MultiselectNormNotNormAbsent;
                case FieldId.SuspensionShortPhoto: return FieldInputType.PhotoInline;
                case FieldId.SuspensionShortPhotoComment: return FieldInputType.Text;
                case FieldId.HoodBoltPhoto: return FieldInputType.PhotoInline;
                case FieldId.TrunkBoltPhoto: return FieldInputType.PhotoInline;
                // Any identifier without a case, including one added to FieldId later, falls back
                // to Text and is shown as raw Value.
                default: return FieldInputType.Text;
            }
        }

        /// <summary>
        /// Builds the display text for a field from its input kind and stored Value. Unselected or
        /// empty choices give empty text. For raw-text kinds a null Value is returned as null, not
        /// as empty text. Multi-choice results are joined with ", ", and defect lists are split
        /// over CRLF-separated lines. Label lookups index Names.MultiValues by kind, so that table
        /// must list enough labels for every flag or choice a stored value can set.
        /// </summary>
        public static string GetFieldValueString(this FieldModel field)
        {
            // Starts empty so cases that append, or that find nothing selected, return empty text
            // instead of null.
            string result = "";
            switch (field.InputType())
            {
                case FieldInputType.Vin:
                case FieldInputType.Text:
                case FieldInputType.Picker:
                case FieldInputType.Number:
                case FieldInputType.BrandModel:
                case FieldInputType.None:
                    // Vin, Text, Picker, Number, BrandModel and None are returned exactly as
                    // stored, with no trimming or formatting.
                    result = field.Value;
                    break;
                // Dates are not parsed or reformatted; the display shows whatever text the editor
                // saved.
                case FieldInputType.Date:
                    result = field.Value;
                    break;
                // Three-flag kinds: Value is a Choice3 JSON object, and flags Ch1, Ch2 and Ch3
                // select labels 0, 1 and 2 of the kind's Names.MultiValues list, always in that
                // order whatever order they were ticked in.
                case FieldInputType.MultiselectDot:
                case FieldInputType.MultiselectGur:
                case FieldInputType.MultiselectWetEngine:
                case FieldInputType.MultiselectBelts:
                case FieldInputType.MultiselectTurbo:
                case FieldInputType.MultiselectDiskBrake:
                case FieldInputType.MultiselectWheelBearing:
                case FieldInputType.MultiselectSilent:
                case FieldInputType.MultiselectEnginePallet:
                case FieldInputType.MultiselectPoliceShield:
                case FieldInputType.MultiselectNormNotNormAbsent:
                    // A null Value becomes empty text, and both that and the literal null
                    // deserialize to null, which the check below turns into an empty result.
                    Choice3 choice = JsonConvert.DeserializeObject<Choice3>(field.Value ?? "");
                    if (choice != null)
                    {
                        // Each selected label is followed by ", ". For example, with Ch1 and Ch3
                        // set and labels A, B, C, the text grows to "A, C, " before trimming.
                        if (choice.Ch1)
                        {
                            result += Names.MultiValues()[field.InputType()][0].name + ", ";
                        }
                        if (choice.Ch2)
                        {
                            result += Names.MultiValues()[field.InputType()][1].name + ", ";
                        }
                        if (choice.Ch3)
                        {
                            result += Names.MultiValues()[field.InputType()][2].name + ", ";
                        }
                        // Removes the trailing ", ", so "A, C, " becomes "A, C". When nothing is
                        // selected the result is still empty and this step is skipped.
                        if (result.Length > 2)
                            result = result.Substring(0, result.Length - 2);
                    }
                    break;
                // List kinds: Value is a JSON list of StringWithBool items that carry their own
                // names, so the display follows the stored list order and needs no label table.
                case FieldInputType.MultiselectOil:
                case FieldInputType.MultiselectAntifreeze:
                case FieldInputType.MultiselectRadiators:
                case FieldInputType.MultiselectCondition:
                    List<StringWithBool> choiceCh = JsonConvert.DeserializeObject<List<StringWithBool>>(field.Value ?? "");
                    if (choiceCh != null)
                    {
                        // Keeps only selected items and concatenates "Name, " for each. For
                        // example, items Clean (selected), Dark (not), Low (selected) give "Clean,
                        // Low, " before trimming.
                        result = choiceCh
                            .Where(item => item.Selected)
                            .Aggregate("", (current, item) => current + item.Name + ", ");
                        if (result.Length > 2)
                            result = result.Substring(0, result.Length - 2);
                    }
                    break;
                // Defect lists: Value is a JSON list of Defect objects. Each defect with at least
                // one selected value becomes a heading line followed by an indented line of its
                // selected value names.
                case FieldInputType.DynamicDefect:
                    List<Defect> dynamicDefect = JsonConvert.DeserializeObject<List<Defect>>(field.Value ?? "");
                    if (dynamicDefect != null)
                    {
                        // Defects with no selected value are skipped entirely, so no empty heading
                        // is printed.
                        foreach (var defect in dynamicDefect.Where(z => z.Values.Any(x => x.Selected)))
                        {
                            // The heading is the defect unit's display name for the mobile UI from
                            // Names.GetName, then a colon and CRLF.
                            result += Names.GetName(defect.DefectUnit, NameTarget.UiMobile) + ":\r\n";
                            // Holds only this defect's selected names. Because the filter above
                            // guarantees at least one, res is never shorter than two characters.
                            string res = defect.Values.Where(z => z.Selected).Aggregate("", (current, item) => current + item.Name + ", ");
                            // For a unit named Hood with Scratch and Dent selected, this appends "
                            // - Scratch, Dent, ".
                            result += "  - " + res;
                            // The length is checked on res, but the trim is applied to result.
                            // This works because res was just appended, so the last two characters
                            // of result are res's trailing ", ".
                            if (res.Length > 2)
                                result = result.Substring(0, result.Length - 2);
                            // Each block ends with CRLF, including the last one, so a non-empty
                            // result for this kind always ends in a line break. The example above
                            // yields "Hood:\r\n  - Scratch, Dent\r\n".
                            result += "\r\n";
                        }

                    }
                    break;
                // SelectYesNoFabric.FromString turns the stored text into None, Yes or No. None
                // leaves the result empty.
                case FieldInputType.SelectYesNo:
                    var choiceSelect = SelectYesNoFabric.FromString(field.Value);
                    switch (choiceSelect)
                    {
                        case SelectYesNo.None:
                            break;
                        case SelectYesNo.Yes:
                            // Russian for yes.
                            result = "да";
                            break;
                        case SelectYesNo.No:
                            // Russian for no.
                            result = "нет";
                            break;
                        default:
                            // Reached only if FromString returns a SelectYesNo value other than
                            // the three handled here.
                            throw new ArgumentOutOfRangeException();
                    }
                    break;
                // Two-way kinds store the same yes/no encoding as SelectYesNo but show
                // kind-specific labels: Yes means label 0 and No means label 1 of the kind's
                // Names.MultiValues list.
                case FieldInputType.Select2ColdStart:
                case FieldInputType.Select2UnderhoodSounds:
                case FieldInputType.Select2Vibrations:
                case FieldInputType.Select2Gases:
                case FieldInputType.SelectWorkNotWork:
                case FieldInputType.SelectNormNotNorm:
                case FieldInputType.SelectLightNotLight:
                case FieldInputType.SelectRemoveMarks:
                case FieldInputType.Select2WheelDamper:
                case FieldInputType.Select2OkBacklash:
                case FieldInputType.Select2StabilizerSleeve:
                case FieldInputType.Select2Limitations:
                case FieldInputType.Select2HavePts:
                case FieldInputType.Select2RepairCalc:
                case FieldInputType.Select2MileageFail:
                case FieldInputType.Select2UrFace:
                case FieldInputType.Select2HasDtpGibdd:
                case FieldInputType.Select2Wanted:
                case FieldInputType.Select2NoYes:
                    switch (SelectYesNoFabric.FromString(field.Value))
                    {
                        case SelectYesNo.None:
                            break;
                        case SelectYesNo.Yes:
                            // For a norm/not-norm style list, a stored Yes shows its first label
                            // and No shows its second, so the label order in the table decides the
                            // meaning of each stored answer.
                            result = Names.MultiValues()[field.InputType()][0].name;
                            break;
                        case SelectYesNo.No:
                            result = Names.MultiValues()[field.InputType()][1].name;
                            break;
                        default:
                            // As in the SelectYesNo case, only an unhandled SelectYesNo value
                            // lands here.
                            throw new ArgumentOutOfRangeException();
                    }
                    break;
                // Two-flag kinds: Value is a Choise2 JSON object whose Ch1 and Ch2 pick labels 0
                // and 1 of the kind's list; both may be set at once.
                case FieldInputType.Choise2Window:
                case FieldInputType.Choise2OilNech:
                    // A null, empty or literal null Value gives a fresh Choise2, so the flag
                    // checks below need no null test, unlike the Choice3 case.
                    Choise2 choise2 = JsonConvert.DeserializeObject<Choise2>(field.Value ?? "") ?? new Choise2();
                    if (choise2.Ch1)
                    {
                        result += Names.MultiValues()[field.InputType()][0].name + ", ";
                    }

                    if (choise2.Ch2)
                    {
                        result += Names.MultiValues()[field.InputType()][1].name + ", ";
                    }

                    // Same trailing ", " trim as the three-flag case; with only Ch2 set the result
                    // is just label 1.
                    if (result.Length > 2)
                        result = result.Substring(0, result.Length - 2);
                    break;
                // Headers show no value, and photo fields below do the same, so neither
                // contributes text.
                case FieldInputType.Header: break;
                // Throws for any kind without a case here. Every kind InputType returns is
                // covered, so this is reached only if a new mapping is added there without a
                // matching case.
                default:
                    throw new ArgumentOutOfRangeException();
                // The position after default does not matter in a C# switch; photo fields still
                // produce empty text.
                case FieldInputType.PhotoInline:
                    break;
            }
            // Null only when a raw-text kind had a null Value; otherwise a string, possibly empty.
            return result;
        }

        /// <summary>
        /// The field's category comes only from its FieldId through the Categories lookup, so it is
        /// fixed regardless of Value.
        /// </summary>
        public static CategoryType GetCategoryType(this FieldModel field)
        {
            return Categories.GetCategoryTypeByFieldId(field.FieldId);
        }

        /// <summary>
        /// Returns the display order of a field within its section, and 999 for any identifier not
        /// listed.
        /// </summary>
        public static int GetViewPosition(this FieldId fieldId)
        {
            // Numbering restarts at 1 in each section marked by the Russian comments, so positions
            // only order fields that share a section; comparing positions across sections means
            // nothing. The fallback 999 is larger than every listed position, which puts unlisted
            // fields after listed ones when sorting ascending. For example, in the underhood
            // section PhotoUnderhood (1) comes before OilNeck (4) and UnderhoodComment (21).
            return fieldId switch
            {
                // Общая информация
                FieldId.City => 1,          // Город
                FieldId.Vin => 2,           // VIN
                FieldId.Brand => 3,         // Марка
                FieldId.Model => 4,         // Модель
                FieldId.Year => 5,          // Год
                FieldId.Transmission => 6,  // Коробка
                FieldId.BodyType => 7,      // Кузов
                FieldId.Fuel => 8,          // Топливо
                FieldId.Volume => 9,        // Объем
                FieldId.Gear => 10,          // Привод
                FieldId.Mileage => 11,       // Пробег
                FieldId.Price => 12,          // Цена
                FieldId.Pts => 13,            // ПТС
                FieldId.OwnersCount => 14,     // Владельцев по ПТС
                FieldId.Law => 15,             // Ограничения
                FieldId.VinEqual => 16,         // VIN на автомобиле и в документах совпадают
                FieldId.PhotoCommon => 17,      // Фото
                FieldId.CommonComment => 18,    // Комментарий

                // Визуальный осмотр
                FieldId.VisualInspectionHeader => 1,        // Text
                FieldId.BodyDefects => 2,                   // Косметические дефекты
                FieldId.BodyThickness => 3,                 // Толщина ЛКП, мкм
                FieldId.PhotoAllElements => 4,              // Фото осмотра всех элементов
                FieldId.DisksPhoto => 5,                    // Фото дисков/шин
                FieldId.DisksPhotoComment => 6,             // Комментарий к фото комплектности
                FieldId.DefectsPhoto => 7,                  // Фото дефектов
                FieldId.CommentAllElements => 8,            // Комментарии к осмотру всех элементов
                FieldId.PhotoThickness => 9,                // Фото замера толщины ЛКП
                FieldId.WindowsHeader => 10,                // Text
                FieldId.PhotoInspectionWindows => 11,       // Фотографии дефектов стекол
                FieldId.CommentInspectionWindows => 12,     // Комментарии к осмотру стекол
                FieldId.OptikaHeader => 13,                 // Text
                FieldId.OptikaDefects => 14,                // Дефекты оптики
                FieldId.InspectionOptikaPhoto => 15,        // Фотографии дефектов оптики
                FieldId.InspectionOptikaComment => 16,      // Комментарии к осмотру оптики

                // Осмотр салона
                FieldId.DevicePanelPhoto => 1,              // Общее фото салона
                FieldId.DevicePanelComment => 2,            // Комментарии к общему фото салона
                FieldId.PhotoSalonOther => 3,               // Другие фото салона
                FieldId.Heater => 4,                        // Печка
                FieldId.Condition => 5,                     // Cостояние элементов
                FieldId.SlonLight => 6,                     // Осветительные приборы
                FieldId.SlonControls => 7,                  // Элементы управления
                FieldId.Multimedia => 8,                    // Мультимедийный комплекс
                FieldId.InnerLeftFrontHandle => 9,          // Внутренняя ручка передняя левая
                FieldId.InnerRightFrontHandle => 10,        // Внутренняя ручка передняя правая
                FieldId.InnerLeftRearHandle => 11,          // Внутренняя ручка задняя левая
                FieldId.InnerRightRearHandle => 12,         // Внутренняя ручка задняя правая
                FieldId.Panorama => 13,                     // Панорама
                FieldId.PanoramaCurtain => 14,              // Шторка люка
                FieldId.SalonComment => 15,                 // Комментарии к осмотру салона

                // Осмотр под капотом
                FieldId.PhotoUnderhood => 1,            // Фото моторного отсека
                FieldId.HoodBoltPhoto => 2,             // Фото болтов капота
                FieldId.TrunkBoltPhoto => 3,            // Фото болтов багажника
                FieldId.OilNeck => 4,                   // Где проверялся уровень масла двигателя?
                FieldId.EngineOil => 5,                 // Масло в двигателе
                FieldId.TransmittionOil => 6,           // Масло в коробке передач
                FieldId.Antifreeze => 7,                // Антифриз
                FieldId.Dot => 8,                       // Тормозная жидкость
                FieldId.Gur => 9,                       // Масло ГУР
                FieldId.WetEngine => 10,                // Сырость в двигателе
                FieldId.Belts => 11,                    // Ремни
                FieldId.Radiators => 12,                // Радиаторы
                FieldId.Turbo => 13,                     // Турбонаддув
                FieldId.ColdStart => 14,                // Запуск на холодную
                FieldId.UnderhoodSounds => 15,          // Звуки под капотом во время работы ДВС
                FieldId.Vibrations => 16,               // Вибрация на холостых двигателя
                FieldId.Gases => 17,                    // Отработанные газы
                FieldId.EngineNumber => 18,             // Номер двигателя
                FieldId.WorkingEngine => 19,            // Работа двигателя
                FieldId.WorkingTransmission => 20,      // Работа КПП
                FieldId.UnderhoodComment => 21,         // Комментарии к осмотру под капотом

                // Криминалистика
                FieldId.HavePts => 1,                   // Наличие ПТС
                FieldId.Epts => 2,                      // Наличие ЭПТС
                FieldId.PoliceShield => 3,              // Защита от подделки на ПТС
                FieldId.BodyPanel => 4,                 // Панель кузова
                FieldId.LkpPanel => 5,                  // Панель ЛКП
                FieldId.StickerVin => 7,                // Стикер VIN-кода
                FieldId.CriminalPhoto => 8,             // Фотографии дефектов
                FieldId.CriminalComment => 9,           // Комментарии к криминалистике

                // Подвеска
                FieldId.DiskBrakeFrontLeft => 1,            // Тормозной диск передний левый
                FieldId.DiskBrakeFrontRight => 2,           // Тормозной диск передний правый
                FieldId.DiskBrakeRearLeft => 3,             // Тормозной диск задний левый
                FieldId.DiskBrakeRearRight => 4,            // Тормозной диск задний правый
                FieldId.PhotoDiskBrake => 5,                // Фото
                FieldId.BrakeComment => 6,                  // Комментарии к тормозам
                FieldId.WheelBearingFrontLeft => 7,         // Ступичный подшипник передний левый
                FieldId.WheelBearingFrontRight => 8,        // Ступичный подшипник передний правый
                FieldId.WheelBearingRearLeft => 9,          // Ступичный подшипник задний левый
                FieldId.WheelBearingRearRight => 10,        // Ступичный подшипник задний правый
                FieldId.DamperFrontLeft => 11,              // Амортизатор передний левый
                FieldId.DamperFrontRight => 12,             // Амортизатор передний правый
                FieldId.DamperRearLeft => 13,               // Амортизатор задний левый
                FieldId.DamperRearRight => 14,              // Амортизатор задний правый
                FieldId.PhotoDamper => 15,                  // Фото
                FieldId.SilentFrontArmLeft => 16,           // Сайлентблок переднего рычага левый
                FieldId.SilentFrontArmRight => 17,          // Сайлентблок переднего рычага правый
                FieldId.PhotoSilentFrontArm => 18,          // Фото
                FieldId.BallBearingLeft => 19,              // Шаровая опора левая
                FieldId.BallBearingRight => 20,             // Шаровая опора правая
                FieldId.StabilizerRackFrontLeft => 21,      // Стойка стабилизатора передняя левая
                FieldId.StabilizerRackFrontRight => 22,     // Стойка стабилизатора передняя правая
                FieldId.StabilizerRackRearLeft => 23,       // Стойка стабилизатора задняя левая
                FieldId.StabilizerRackRearRight => 24,      // Стойка стабилизатора задняя правая
                FieldId.StabilizerSleeveFront => 25,        // Втулка стабилизатора передняя
                FieldId.StabilizerSleeveRear => 26,         // Втулка стабилизатора задняя
                FieldId.SilentRearComment => 27,            // Комментарии
                FieldId.SilentRearPhoto => 28,              // Фото
                FieldId.EnginePallet => 29,                 // Поддон двигателя
                FieldId.FrontCrankshaftOilSealFront => 30,  // Сальник коленвала передний
                FieldId.FrontCrankshaftOilSealRear => 31,   // Сальник коленвала задний
                FieldId.TransmissionBody => 32,             // Корпус КПП
                FieldId.SuspensionComment => 33,            // Комментарии к осмотру подвески
                FieldId.SuspensionPhoto => 34,              // Фото

                // Компьютерная диагностика
                FieldId.PhotoVinEdy => 1,               // Фото
                FieldId.ActiveErrors => 2,              // Активные ошибки
                FieldId.InMemoryErrors => 3,            // Ошибки в памяти
                FieldId.CompDiagComment => 4,           // Комментарии
                FieldId.CompDiagPhoto => 5,             // Фото

                // ЕАИС
                FieldId.RegistrationHistoryPhoto => 1,  // Фото истории регистраций
                FieldId.HasDtpGibdd => 2,               // Есть в базе ГИБДД
                FieldId.HasDtpGibddPhoto => 3,          // Фото
                FieldId.Wanted => 4,                    // Розыск
                FieldId.WantedPhoto => 5,               // Фото
                FieldId.Limitations => 6,               // Ограничения
                FieldId.LimitationsPhoto => 7,          // Фото
                FieldId.DiagonsticCard => 8,            // Диагностическая карта ТС
                FieldId.DiagonsticCardNumber => 9,      // Номер диагностической карты ТС
                FieldId.DiagonsticCardDate => 10,       // Дата заполнения диагностической карты
                FieldId.Fssp => 11,                     // Сведения о задолженности перед службой судебных приставов
                FieldId.Deposit => 12,                  // Залог
                FieldId.DepositPhoto => 13,             // Фото
                FieldId.HistoryTo => 14,                // История ТО
                FieldId.RepairCalc => 15,               // Расчет ремонта
                FieldId.MileageFail => 16,              // Проверка на сбой пробега
                FieldId.HasUrFace => 17,                // Юридическое лицо в истории владения

                // Оценка стоимости
                FieldId.RepairPrice => 1,               // Стоимость ремонта
                FieldId.AveragePrice => 2,              // Среднерыночная стоимость
                FieldId.Verdict => 3,                   // Вердикт
                FieldId.FinishPhoto => 4,               // Фото
                FieldId.ExpertCompany => 5,             // Экспертная организация
                FieldId.ExpertLogoPhoto => 6,           // Фото логотипа

                FieldId.SuspensionShortPhoto => 1,      // Фото
                FieldId.SuspensionShortPhotoComment => 2,   // Комментарии

                _ => 999,
            };
        }
    }
}
