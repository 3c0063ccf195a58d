/*
 * Builds the field list of a report and fills in its starting values. InitCategory appends a
 * fixed, ordered set of FieldModel entries with only their FieldId set, then calls SetInitValues
 * to preselect two kinds of select fields, store three serialized name lists and stamp the report
 * version. AddMissedFields brings a report saved with fewer fields up to date by copying every
 * absent field from a freshly built full report. GetDefectsByField tells which defect units belong
 * to the two defect-list fields, and gives an empty list for every other field.
 */
using System.Collections.Generic;
using System.Linq;
using CaltaLix.Data.Defects;
using CaltaLix.Data.Lang;
using CaltaLix.Models.Field;
using CaltaLix.Models.Types;
using Newtonsoft.Json;

namespace CaltaLix.Models.Report
{
    /// <summary>
    /// A static class with no fields of its own; every method works only on the report or field id
    /// passed in.
    /// </summary>
    public static class ReportInitializer
    {
        /// <summary>
        /// Appends to report.Fields without clearing it or checking ids. It should run on a report
        /// whose list does not already hold these ids, because a second call would leave two
        /// entries for each FieldId.
        /// </summary>
        public static void InitCategory(ReportModel report){
            // The array order becomes the order of report.Fields. Each entry carries only its
            // FieldId here, and any value it needs comes from SetInitValues or later input.
            report.Fields.AddRange( new FieldModel[] {
                new FieldModel() {FieldId = FieldId.City},
                new FieldModel() {FieldId = FieldId.Vin},
                new FieldModel() {FieldId = FieldId.Brand},
                new FieldModel() {FieldId = FieldId.Model},
                new FieldModel() {FieldId = FieldId.Year},
                new FieldModel() {FieldId = FieldId.Transmission},
                new FieldModel() {FieldId = FieldId.BodyType},
                new FieldModel() {FieldId = FieldId.Fuel},
                new FieldModel() {FieldId = FieldId.Volume},
                new FieldModel() {FieldId = FieldId.Gear},
                new FieldModel() {FieldId = FieldId.Mileage},
                new FieldModel() {FieldId = FieldId.Price},
                new FieldModel() {FieldId = FieldId.Pts},
                new FieldModel() {FieldId = FieldId.OwnersCount},
                new FieldModel() {FieldId = FieldId.Law},
                new FieldModel() {FieldId = FieldId.VinEqual},
                new FieldModel() {FieldId = FieldId.PhotoCommon},
                new FieldModel() {FieldId = FieldId.CommonComment},
                new FieldModel() {FieldId = FieldId.BodyDefects},
                new FieldModel(){FieldId = FieldId.BodyThickness},
                new FieldModel(){FieldId = FieldId.DefectsPhoto},
                new FieldModel(){FieldId = FieldId.DisksPhoto},
                new FieldModel(){FieldId = FieldId.DisksPhotoComment},
                new FieldModel(){FieldId = FieldId.VisualInspectionHeader},
                new FieldModel(){FieldId = FieldId.PhotoAllElements},
                new FieldModel(){FieldId = FieldId.CommentAllElements},
                new FieldModel(){FieldId = FieldId.PhotoThickness},
                new FieldModel(){FieldId = FieldId.WindowsHeader},
                new FieldModel(){FieldId = FieldId.PhotoInspectionWindows},
                new FieldModel(){FieldId = FieldId.CommentInspectionWindows},
                new FieldModel(){FieldId = FieldId.OptikaHeader},
                new FieldModel(){FieldId = FieldId.OptikaDefects},
                new FieldModel(){FieldId = FieldId.InspectionOptikaPhoto},
                new FieldModel(){FieldId = FieldId.InspectionOptikaComment},
                new FieldModel(){FieldId = FieldId.PhotoSalonOther},
                new FieldModel(){FieldId = FieldId.Heater},
                new FieldModel(){FieldId = FieldId.DevicePanelPhoto},
                new FieldModel(){FieldId = FieldId.DevicePanelComment},
                new FieldModel(){FieldId = FieldId.Condition},
                new FieldModel(){FieldId = FieldId.SlonLight},
                new FieldModel(){FieldId = FieldId.SlonControls},
                new FieldModel(){FieldId = FieldId.Multimedia},
                new FieldModel(){FieldId = FieldId.SalonComment},
                new FieldModel(){FieldId = FieldId.InnerLeftFrontHandle},
                new FieldModel(){FieldId = FieldId.InnerRightFrontHandle},
                new FieldModel(){FieldId = FieldId.InnerLeftRearHandle},
                new FieldModel(){FieldId = FieldId.InnerRightRearHandle},
                new FieldModel(){FieldId = FieldId.Panorama},
                new FieldModel(){FieldId = FieldId.PanoramaCurtain},
                new FieldModel(){FieldId = FieldId.HoodBoltPhoto},
                new FieldModel(){FieldId = FieldId.TrunkBoltPhoto},
                new FieldModel(){FieldId = FieldId.OilNeck},
                new FieldModel(){FieldId = FieldId.EngineOil},
                new FieldModel(){FieldId = FieldId.TransmittionOil},
                new FieldModel(){FieldId = FieldId.Antifreeze},
                new FieldModel(){FieldId = FieldId.Dot},
                new FieldModel(){FieldId = FieldId.Gur},
                new FieldModel(){FieldId = FieldId.WetEngine},
                new FieldModel(){FieldId = FieldId.Belts},
                new FieldModel(){FieldId = FieldId.Radiators},
                new FieldModel(){FieldId = FieldId.Turbo},
                new FieldModel(){FieldId = FieldId.ColdStart},
                new FieldModel(){FieldId = FieldId.UnderhoodSounds},
                new FieldModel(){FieldId = FieldId.Vibrations},
                new FieldModel(){FieldId = FieldId.Gases},
                new FieldModel(){FieldId = FieldId.PhotoUnderhood},
                new FieldModel(){FieldId = FieldId.UnderhoodComment},
                new FieldModel(){FieldId = FieldId.HavePts},
                new FieldModel(){FieldId = FieldId.Epts},
                new FieldModel(){FieldId = FieldId.PoliceShield},
                new FieldModel(){FieldId = FieldId.BodyPanel},
                new FieldModel(){FieldId = FieldId.LkpPanel},
                new FieldModel(){FieldId = FieldId.EngineNumber},
                new FieldModel(){FieldId = FieldId.WorkingEngine},
                new FieldModel(){FieldId = FieldId.WorkingTransmission},
                new FieldModel(){FieldId = FieldId.StickerVin},
                new FieldModel(){FieldId = FieldId.CriminalPhoto},
                new FieldModel(){FieldId = FieldId.CriminalComment},
                new FieldModel(){FieldId = FieldId.DiskBrakeFrontLeft},
                new FieldModel(){FieldId = FieldId.DiskBrakeFrontRight},
                new FieldModel(){FieldId = FieldId.DiskBrakeRearLeft},
                new FieldModel(){FieldId = FieldId.DiskBrakeRearRight},
                new FieldModel(){FieldId = FieldId.PhotoDiskBrake},
                new FieldModel(){FieldId = FieldId.BrakeComment},
                new FieldModel(){FieldId = FieldId.WheelBearingFrontLeft},
                new FieldModel(){FieldId = FieldId.WheelBearingFrontRight},
                new FieldModel(){FieldId = FieldId.WheelBearingRearLeft},
                new FieldModel(){FieldId = FieldId.WheelBearingRearRight},
                new FieldModel(){FieldId = FieldId.DamperFrontLeft},
                new FieldModel(){FieldId = FieldId.DamperFrontRight},
                new FieldModel(){FieldId = FieldId.DamperRearLeft},
                new FieldModel(){FieldId = FieldId.DamperRearRight},
                new FieldModel(){FieldId = FieldId.PhotoDamper},
                new FieldModel(){FieldId = FieldId.SilentFrontArmLeft},
                new FieldModel(){FieldId = FieldId.SilentFrontArmRight},
                new FieldModel(){FieldId = FieldId.PhotoSilentFrontArm},
                new FieldModel(){FieldId = FieldId.BallBearingLeft},
                new FieldModel(){FieldId = FieldId.BallBearingRight},
                new FieldModel(){FieldId = FieldId.StabilizerRackFrontLeft},
                new FieldModel(){FieldId = FieldId.StabilizerRackFrontRight},
                new FieldModel(){FieldId = FieldId.StabilizerRackRearLeft},
                new FieldModel(){FieldId = FieldId.StabilizerRackRearRight},
                new FieldModel(){FieldId = FieldId.StabilizerSleeveFront},
                new FieldModel(){FieldId = FieldId.StabilizerSleeveRear},
                new FieldModel(){FieldId = FieldId.SilentRearComment},
                new FieldModel(){FieldId = FieldId.SilentRearPhoto},
                new FieldModel(){FieldId = FieldId.EnginePallet},
                new FieldModel(){FieldId = FieldId.FrontCrankshaftOilSealFront},
                new FieldModel(){FieldId = FieldId.FrontCrankshaftOilSealRear},
                new FieldModel(){FieldId = FieldId.TransmissionBody},
                new FieldModel(){FieldId = FieldId.SuspensionComment},
                new FieldModel(){FieldId = FieldId.SuspensionPhoto},
                new FieldModel(){FieldId = FieldId.PhotoVinEdy},
                new FieldModel(){FieldId = FieldId.ActiveErrors},
                new FieldModel(){FieldId = FieldId.InMemoryErrors},
                new FieldModel(){FieldId = FieldId.CompDiagComment},
                new FieldModel(){FieldId = FieldId.CompDiagPhoto},
                new FieldModel(){FieldId = FieldId.Fssp},
                new FieldModel(){FieldId = FieldId.Limitations},
                new FieldModel(){FieldId = FieldId.LimitationsPhoto},
                new FieldModel(){FieldId = FieldId.Deposit},
                new FieldModel(){FieldId = FieldId.DepositPhoto},
                new FieldModel(){FieldId = FieldId.HasDtpGibdd},
                new FieldModel(){FieldId = FieldId.RegistrationHistoryPhoto},
                new FieldModel(){FieldId = FieldId.HasDtpGibddPhoto},
                new FieldModel(){FieldId = FieldId.Wanted},
                new FieldModel(){FieldId = FieldId.WantedPhoto},
                new FieldModel(){FieldId = FieldId.DiagonsticCard},
                new FieldModel(){FieldId = FieldId.DiagonsticCardNumber},
                new FieldModel(){FieldId = FieldId.HistoryTo},
                new FieldModel(){FieldId = FieldId.RepairCalc},
                new FieldModel(){FieldId = FieldId.MileageFail},
                new FieldModel(){FieldId = FieldId.HasUrFace},
                new FieldModel(){FieldId = FieldId.Verdict},
                new FieldModel(){FieldId = FieldId.AveragePrice},
                new FieldModel(){FieldId = FieldId.RepairPrice},
                new FieldModel(){FieldId = FieldId.FinishPhoto},
                new FieldModel(){FieldId = FieldId.ExpertCompany},
                new FieldModel(){FieldId = FieldId.ExpertLogoPhoto},
                new FieldModel(){FieldId = FieldId.ReportVersion},
                new FieldModel(){FieldId = FieldId.BodyDefectsRu},
                new FieldModel(){FieldId = FieldId.OptikaDefectsLampRu},
                new FieldModel(){FieldId = FieldId.OptikaDefectsRepeatRu},
                new FieldModel(){FieldId = FieldId.SuspensionShortPhoto},
                new FieldModel(){FieldId = FieldId.SuspensionShortPhotoComment}
            });
            // Must come after AddRange: the loop and the indexer writes in SetInitValues act on
            // the fields just appended, so running it first would find none of them.
            SetInitValues(report);
        }

        /// <summary>
        /// Gives a newly created report its default values. It only assigns values and never adds
        /// or removes fields.
        /// </summary>
        private static void SetInitValues(ReportModel report){
            // Walks every entry in report.Fields, including any that were present before
            // InitCategory appended its set, so those also receive the default.
            foreach (var field in report.Fields)
            {
                // InputType() is worked out per field. Only the SelectLightNotLight and
                // SelectRemoveMarks kinds start preselected, and all other fields keep whatever
                // Value they already had.
                if( field.InputType() == FieldInputType.SelectLightNotLight ||
                    field.InputType() == FieldInputType.SelectRemoveMarks){
                     // Value holds JSON text of SelectYesNo.Yes rather than a plain word. Code
                     // that reads it back should deserialize it, not compare it with a raw string.
                     field.Value = JsonConvert.SerializeObject(SelectYesNo.Yes);
                }
            }
            // The three Ru fields store JSON copies of lists from Names, taken at this moment. A
            // report created now keeps these lists even if Names changes later.
            report[FieldId.BodyDefectsRu] = JsonConvert.SerializeObject(Names.BodyDefectsRu);
            report[FieldId.OptikaDefectsLampRu] = JsonConvert.SerializeObject(Names.OptikaDefectsLampRu);
            report[FieldId.OptikaDefectsRepeatRu] = JsonConvert.SerializeObject(Names.OptikaDefectsRepeatRu);
            // Marks the report with the version current at creation. AddMissedFields leaves an
            // existing ReportVersion entry as it is, so upgraded reports keep their old version
            // text.
            report[FieldId.ReportVersion] = ReportModel.CurrentVersion.ToString();
        }

        /// <summary>
        /// Upgrades a report loaded with an older or shorter field list. Fields already present
        /// keep their values, and only missing ids are added.
        /// </summary>
        public static void AddMissedFields(ReportModel report){
            // Builds a complete report with new ReportModel(true, ...) to serve as the reference field
            // list, so a report saved with fewer fields can be brought up to the current set
            // without losing what it already holds.
            var reportFull = new ReportModel(true, report.CreatorId);
            // The loop follows reportFull's field order, so missing fields are added in that
            // order.
            foreach (var field in reportFull.Fields)
            {
                // Matches by FieldId alone. All returns true on an empty list, so a report with no
                // fields receives every field. For example, a report holding only City and Vin
                // gets every other id appended after Vin. The added objects are those of
                // reportFull, so they keep whatever values its constructor gave them. The check
                // scans report.Fields once per reference field, and it sees fields added earlier
                // in this same loop.
                if( report.Fields.All(x => x.FieldId != field.FieldId))
                    report.Fields.Add(field);
            }
        }

        /// <summary>
        /// Returns a new list on each call, so the caller may change it without affecting later
        /// calls. The switch has cases only for BodyDefects and OptikaDefects.
        /// </summary>
        public static List<DefectUnit> GetDefectsByField(FieldId fieldId){
            switch (fieldId)
            {
                // The defect units covered by the BodyDefects field: bumpers, hood, fenders,
                // racks, doors, thresholds, trunk, roof, doorways, spars and the front panel,
                // listed in the order shown. Code that pairs these units with stored values or
                // with the BodyDefectsRu names may depend on this order, so reordering or
                // inserting units should be done with care.
                case FieldId.BodyDefects:
                    return new List<DefectUnit>(){
                        DefectUnit.BumperFrontState, DefectUnit.HoodState, DefectUnit.RightFrontFendelState,
                        DefectUnit.RightFrontRackState, DefectUnit.RightFrontDoorState, DefectUnit.RightThresholdState,
                        DefectUnit.RightRearDoorState, DefectUnit.RightRearRackState, DefectUnit.RightRearFendelState,
                        DefectUnit.TrunkState, DefectUnit.BumperRearState, DefectUnit.LeftRearFendelState,
                        DefectUnit.LeftRearRackState, DefectUnit.LeftRearDoorState, DefectUnit.LeftThresholdState,
                        DefectUnit.LeftFrontDoorState, DefectUnit.LeftFrontRackState, DefectUnit.LeftFrontFendelState,
                        DefectUnit.RoofState, DefectUnit.LeftFrontDoorwayState, DefectUnit.LeftCenterRackState,
                        DefectUnit.LeftRearDoorwayState, DefectUnit.RightRearDoorwayState, DefectUnit.RightCenterRackState,
                        DefectUnit.RightFrontDoorwayState, DefectUnit.RightSparState, DefectUnit.LeftSparState, DefectUnit.FrontPanelState
                    };
                // The defect units covered by the OptikaDefects field: four lamps, two repeaters
                // and additional lighting. The lamp and repeater units match the split between the
                // OptikaDefectsLampRu and OptikaDefectsRepeatRu name lists stored by
                // SetInitValues.
                case FieldId.OptikaDefects:
                    return new List<DefectUnit>(){
                        DefectUnit.LampFrontLeft, DefectUnit.LampFrontRight, DefectUnit.LampRearRight, DefectUnit.LampRearLeft,
                        DefectUnit.RepeatLeft, DefectUnit.RepeatRight, DefectUnit.AdditionalLighting
                    };
                // Any other field id, including every non-defect field, gets an empty list and
                // never null. Callers can iterate the result without a null check.
                default:
                    return new List<DefectUnit>();
            }
        }
    }
}
