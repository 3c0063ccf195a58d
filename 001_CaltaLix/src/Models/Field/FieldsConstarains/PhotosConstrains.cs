/*
 * Extension methods on FieldId that give per-field photo rules. One returns the maximum number of
 * photos an inline-photo field accepts, and the other tells whether a field is one of those
 * flagged as screenshots. MaxPhotoCount checks its argument in two steps before looking up a fixed
 * limit, and it throws instead of returning a default whenever a check fails.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CaltaLix.Models.Field.FieldsConstarains
{
    public static class PhotosConstrains
    {
        /// <summary>
        /// Максимальное количество фотографий для конкретного поля.
        /// </summary>
        public static int MaxPhotoCount(this FieldId fieldId)
        {
            // Rejects an integer cast to FieldId that matches no declared member, before InputType
            // is called on it.
            if (!Enum.IsDefined(typeof(FieldId), fieldId))
                throw new InvalidEnumArgumentException(nameof(fieldId), (int)fieldId, typeof(FieldId));

            // Only fields whose InputType is PhotoInline have limits, and any other field throws
            // here, so callers should check the input type first.
            if (fieldId.InputType() != FieldInputType.PhotoInline)
                throw new InvalidEnumArgumentException("Запрос ограничения для фото может быть только дляPhotoInline");

            // A PhotoInline field missing from this table throws SwitchExpressionException, so
            // each new inline-photo field needs its own entry. For example, PhotoCommon allows 4
            // photos and PhotoSalonOther allows 42.
            return fieldId switch
               {
                   // Общие
                   FieldId.PhotoCommon => 4,

                   // Осмотр кузова
                   FieldId.PhotoAllElements => 12,
                   FieldId.PhotoThickness => 21,

                   // Осмотр оптики
                   FieldId.PhotoInspectionWindows => 12,
                   FieldId.InspectionOptikaPhoto => 12,

                   // Документы/Криминалистика
                   FieldId.CriminalPhoto => 6,

                   // Моторный отсек
                   FieldId.PhotoUnderhood => 15,
                   FieldId.DevicePanelPhoto => 3,
                   FieldId.PhotoSalonOther => 42,

                   // Диагностика
                   FieldId.CompDiagPhoto => 21,

                   // История
                   FieldId.RegistrationHistoryPhoto => 2,
                   FieldId.HasDtpGibddPhoto => 1,
                   FieldId.WantedPhoto => 1,
                   FieldId.LimitationsPhoto => 1,
                   FieldId.DepositPhoto => 1,

                   // Ходовая
                   FieldId.PhotoDiskBrake => 12,
                   FieldId.PhotoDamper => 6,
                   FieldId.PhotoSilentFrontArm => 6,
                   FieldId.SilentRearPhoto => 6,
                   FieldId.SuspensionPhoto => 30,

                   // Завершение
                   FieldId.FinishPhoto => 1,
                   FieldId.PhotoVinEdy => 1,
                   FieldId.Fssp => 1,
                   FieldId.ExpertLogoPhoto => 1,
                   FieldId.DefectsPhoto => 22,

                   FieldId.SuspensionShortPhoto => 21,

                   FieldId.DisksPhoto => 9,
                   FieldId.HoodBoltPhoto => 2,
                   FieldId.TrunkBoltPhoto => 2,
                   _ => throw new SwitchExpressionException(fieldId)
               };
        }

        /// <summary>
        /// Plain switch with no validation: it returns true for the ten listed fields, all of which
        /// map to the History category, and false for every other id, including undefined values.
        /// </summary>
        public static bool IsScreenshot(this FieldId fieldId)
        {
            switch (fieldId)
            {
                case FieldId.Fssp:
                case FieldId.Limitations:
                case FieldId.LimitationsPhoto:
                case FieldId.Deposit:
                case FieldId.DepositPhoto:
                case FieldId.HasDtpGibdd:
                case FieldId.HasDtpGibddPhoto:
                case FieldId.Wanted:
                case FieldId.WantedPhoto:
                case FieldId.RegistrationHistoryPhoto:
                    return true;
                default:
                    return false;
            };
        }
    }
}
