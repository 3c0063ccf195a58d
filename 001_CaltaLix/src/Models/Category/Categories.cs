/*
 * Assigns every field id to a category, and in the app each category is a page. It also builds the
 * ordered list of pages to show. GetCategoryTypeByFieldId is a fixed, stateless switch.
 * GetCategoryTypesOrdered starts from a fixed page order and filters it through
 * IsCategoryTypeEnabled, which checks the static DisabledCategoryTypes set, holding Suspension and
 * History. Fields mapped to those two categories keep their mapping, but their pages drop out of
 * the ordered list. A category reaches that list only if it is named in it and is not disabled;
 * System, for example, appears in the switch but never in the list.
 */
using CaltaLix.Models.Field;

namespace CaltaLix.Models.Category
{
    /// <summary>
    /// Категории полей
    /// В приложении каждой категории соответствует страница
    /// </summary>
    public static class Categories
    {
        /// <summary>
        /// Категории отключённые на данный момент
        /// </summary>
        static readonly HashSet<CategoryType> DisabledCategoryTypes = new HashSet<CategoryType> { 
            CategoryType.Suspension, CategoryType.History };

        /// <summary>
        /// Returns the category for a field id, for example Vin gives Common, Multimedia gives
        /// Saloon and ReportVersion gives System. Some regions do not match their labels: the
        /// fields in the service region land in Inspection or Saloon, and the Finish region maps to
        /// FinishShort. Any id not listed falls to the discard arm and becomes Common instead of
        /// throwing. A field missing from this switch therefore quietly ends up on the Common page.
        /// </summary>
        public static CategoryType GetCategoryTypeByFieldId(FieldId fieldId)
            => fieldId switch
            {
                #region Common
                FieldId.City => CategoryType.Common,
                FieldId.Vin => CategoryType.Common,
                FieldId.Brand => CategoryType.Common,
                FieldId.Model => CategoryType.Common,
                FieldId.Year => CategoryType.Common,
                FieldId.Transmission => CategoryType.Common,
                FieldId.BodyType => CategoryType.Common,
                FieldId.Fuel => CategoryType.Common,
                FieldId.Volume => CategoryType.Common,
                FieldId.Gear => CategoryType.Common,
                FieldId.Mileage => CategoryType.Common,
                FieldId.Price => CategoryType.Common,
                FieldId.Pts => CategoryType.Common,
                FieldId.OwnersCount => CategoryType.Common,
                FieldId.Law => CategoryType.Common,
                FieldId.VinEqual => CategoryType.Common,
                FieldId.PhotoCommon => CategoryType.Common,
                FieldId.CommonComment => CategoryType.Common,
                #endregion

                #region Inspection
                FieldId.BodyDefects => CategoryType.Inspection,
                FieldId.BodyThickness => CategoryType.Inspection,
                FieldId.DefectsPhoto => CategoryType.Inspection,
                FieldId.DisksPhoto => CategoryType.Inspection,
                FieldId.DisksPhotoComment => CategoryType.Inspection,
                FieldId.PhotoInspectionWindows => CategoryType.Inspection,
                FieldId.InspectionComment => CategoryType.Inspection,
                FieldId.VisualInspectionHeader => CategoryType.Inspection,
                #endregion

                #region Finish
                FieldId.RepairPrice => CategoryType.FinishShort,
                FieldId.AveragePrice => CategoryType.FinishShort,
                FieldId.Verdict => CategoryType.FinishShort,
                FieldId.FinishPhoto => CategoryType.FinishShort,
                FieldId.ExpertCompany => CategoryType.FinishShort,
                FieldId.ExpertLogoPhoto => CategoryType.FinishShort,
                #endregion
                #region Saloon
                FieldId.DevicePanelPhoto => CategoryType.Saloon,
                FieldId.DevicePanelComment => CategoryType.Saloon,
                FieldId.Heater => CategoryType.Saloon,
                FieldId.Condition => CategoryType.Saloon,
                FieldId.SlonLight => CategoryType.Saloon,
                FieldId.SlonControls => CategoryType.Saloon,
                FieldId.SalonComment => CategoryType.Saloon,
                FieldId.InnerLeftFrontHandle=> CategoryType.Saloon,
                FieldId.InnerRightFrontHandle=> CategoryType.Saloon,
                FieldId.InnerLeftRearHandle => CategoryType.Saloon,
                FieldId.InnerRightRearHandle => CategoryType.Saloon,
                FieldId.Panorama => CategoryType.Saloon,
                FieldId.PanoramaCurtain => CategoryType.Saloon,
                #endregion

                #region Underhood
                FieldId.PhotoUnderhood => CategoryType.Underhood,
                FieldId.OilNeck => CategoryType.Underhood,
                FieldId.EngineOil => CategoryType.Underhood,
                FieldId.TransmittionOil => CategoryType.Underhood,
                FieldId.Antifreeze => CategoryType.Underhood,
                FieldId.Dot => CategoryType.Underhood,
                FieldId.Gur => CategoryType.Underhood,
                FieldId.WetEngine => CategoryType.Underhood,
                FieldId.Belts => CategoryType.Underhood,
                FieldId.Radiators => CategoryType.Underhood,
                FieldId.Turbo => CategoryType.Underhood,
                FieldId.ColdStart => CategoryType.Underhood,
                FieldId.UnderhoodSounds => CategoryType.Underhood,
                FieldId.Vibrations => CategoryType.Underhood,
                FieldId.Gases => CategoryType.Underhood,
                FieldId.WorkingEngine => CategoryType.Underhood,
                FieldId.WorkingTransmission => CategoryType.Underhood,
                FieldId.EngineNumber => CategoryType.Underhood,
                FieldId.UnderhoodComment => CategoryType.Underhood,
                FieldId.HoodBoltPhoto => CategoryType.Underhood,
                FieldId.TrunkBoltPhoto => CategoryType.Underhood,

                #endregion
                #region Criminal
                FieldId.HavePts => CategoryType.Criminal,
                FieldId.Epts => CategoryType.Criminal,
                FieldId.PhotoPts => CategoryType.Criminal,
                FieldId.PoliceShield => CategoryType.Criminal,
                FieldId.PhotoPoliceShield => CategoryType.Criminal,
                FieldId.BodyPanel => CategoryType.Criminal,
                FieldId.LkpPanel => CategoryType.Criminal,
                FieldId.StickerVin => CategoryType.Criminal,
                FieldId.CriminalPhoto => CategoryType.Criminal,
                FieldId.CriminalComment => CategoryType.Criminal,
                #endregion
                #region Suspension
                FieldId.DiskBrakeFrontLeft => CategoryType.Suspension,
                FieldId.DiskBrakeFrontRight => CategoryType.Suspension,
                FieldId.DiskBrakeRearLeft => CategoryType.Suspension,
                FieldId.DiskBrakeRearRight => CategoryType.Suspension,
                FieldId.PhotoDiskBrake => CategoryType.Suspension,
                FieldId.BrakeComment => CategoryType.Suspension,

                FieldId.WheelBearingFrontLeft => CategoryType.Suspension,
                FieldId.WheelBearingFrontRight => CategoryType.Suspension,
                FieldId.WheelBearingRearLeft => CategoryType.Suspension,
                FieldId.WheelBearingRearRight => CategoryType.Suspension,

                FieldId.DamperFrontLeft => CategoryType.Suspension,
                FieldId.DamperFrontRight => CategoryType.Suspension,
                FieldId.DamperRearLeft => CategoryType.Suspension,
                FieldId.DamperRearRight => CategoryType.Suspension,
                FieldId.PhotoDamper => CategoryType.Suspension,

                FieldId.SilentFrontArmLeft => CategoryType.Suspension,
                FieldId.SilentFrontArmRight => CategoryType.Suspension,
                FieldId.PhotoSilentFrontArm => CategoryType.Suspension,
                FieldId.BallBearingLeft => CategoryType.Suspension,
                FieldId.BallBearingRight => CategoryType.Suspension,

                FieldId.StabilizerRackFrontLeft => CategoryType.Suspension,
                FieldId.StabilizerRackFrontRight => CategoryType.Suspension,
                FieldId.StabilizerRackRearLeft => CategoryType.Suspension,
                FieldId.StabilizerRackRearRight => CategoryType.Suspension,
                FieldId.StabilizerSleeveFront => CategoryType.Suspension,
                FieldId.StabilizerSleeveRear => CategoryType.Suspension,

                FieldId.SilentRearComment => CategoryType.Suspension,
                FieldId.SilentRearPhoto => CategoryType.Suspension,

                FieldId.EnginePallet => CategoryType.Suspension,
                FieldId.FrontCrankshaftOilSealFront => CategoryType.Suspension,
                FieldId.FrontCrankshaftOilSealRear => CategoryType.Suspension,
                FieldId.TransmissionBody => CategoryType.Suspension,

                FieldId.SuspensionComment => CategoryType.Suspension,
                FieldId.SuspensionPhoto => CategoryType.Suspension,
                #endregion
                #region CompDiag
                FieldId.PhotoVinEdy => CategoryType.CompDiag,
                FieldId.ActiveErrors => CategoryType.CompDiag,
                FieldId.InMemoryErrors => CategoryType.CompDiag,
                FieldId.CompDiagComment => CategoryType.CompDiag,
                FieldId.CompDiagPhoto => CategoryType.CompDiag,
                #endregion

                #region History
                FieldId.Fssp => CategoryType.History,
                FieldId.Limitations => CategoryType.History,
                FieldId.LimitationsPhoto => CategoryType.History,
                FieldId.Deposit => CategoryType.History,
                FieldId.DepositPhoto => CategoryType.History,
                FieldId.HasDtpGibdd => CategoryType.History,
                FieldId.RegistrationHistoryPhoto => CategoryType.History,
                FieldId.HasDtpGibddPhoto => CategoryType.History,
                FieldId.Wanted => CategoryType.History,
                FieldId.WantedPhoto => CategoryType.History,
                FieldId.DiagonsticCard => CategoryType.History,
                FieldId.DiagonsticCardNumber => CategoryType.History,
                FieldId.DiagonsticCardDate => CategoryType.History,
                FieldId.HistoryTo => CategoryType.History,
                FieldId.RepairCalc => CategoryType.History,
                FieldId.MileageFail => CategoryType.History,
                FieldId.HasUrFace => CategoryType.History,
                #endregion

                #region Служебные категории заполнений
                FieldId.PhotoAllElements => CategoryType.Inspection,
                FieldId.CommentAllElements => CategoryType.Inspection,
                FieldId.PhotoThickness => CategoryType.Inspection,
                FieldId.WindowsHeader => CategoryType.Inspection,
                FieldId.CommentInspectionWindows => CategoryType.Inspection,

                FieldId.OptikaDefects => CategoryType.Inspection,
                FieldId.InspectionOptikaPhoto => CategoryType.Inspection,
                FieldId.InspectionOptikaComment => CategoryType.Inspection,

                FieldId.PhotoSalonOther => CategoryType.Saloon,
                FieldId.Multimedia => CategoryType.Saloon,
                FieldId.OptikaHeader => CategoryType.Inspection,
                #endregion
                #region Системные
                FieldId.BodyDefectsRu => CategoryType.System,
                FieldId.OptikaDefectsLampRu => CategoryType.System,
                FieldId.OptikaDefectsRepeatRu => CategoryType.System,
                FieldId.ReportVersion => CategoryType.System,
                #endregion

                FieldId.SuspensionShortPhoto => CategoryType.SuspensionShort,
                FieldId.SuspensionShortPhotoComment => CategoryType.SuspensionShort,

                _ => CategoryType.Common,
            };

        /// <summary>
        /// Получить список типов категорий, заказанных в порядке следования на страницах программы.
        /// </summary>

        public static List<CategoryType> GetCategoryTypesOrdered() =>
            new List<CategoryType>
            {
                CategoryType.Common,
                CategoryType.Inspection,
                CategoryType.Criminal,
                CategoryType.Underhood,
                CategoryType.Saloon,
                CategoryType.CompDiag,
                CategoryType.History,
                CategoryType.Suspension,
                CategoryType.SuspensionShort,
                CategoryType.FinishShort,
            }.Where(IsCategoryTypeEnabled).ToList();

        /// <summary>
        /// Returns true unless the category is in DisabledCategoryTypes; for example Suspension
        /// gives false and Common gives true. GetCategoryTypesOrdered uses it as the Where
        /// predicate. Disabling a category therefore removes its page from the ordering, while
        /// GetCategoryTypeByFieldId still maps fields to it.
        /// </summary>
        public static bool IsCategoryTypeEnabled(CategoryType categoryType) => !DisabledCategoryTypes.Contains(categoryType);
    }
}
