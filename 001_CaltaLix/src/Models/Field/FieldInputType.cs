/*
 * Lists the input kinds a field can take. Values follow position except for two explicit jumps, so
 * inserting a member mid-list shifts every later number.
 */
namespace CaltaLix.Models.Field;

public enum FieldInputType
{
    Vin,
    Text,
    Date,
    Picker,
    Header,
    PhotoInline,
    Number,
    /// <summary>
    /// Deleting these two would move Choise2Window from 9 to 7 and renumber everything after it.
    /// </summary>
    [Obsolete] MultiselectOptika,
    [Obsolete] MultiselectBeaing,
    Choise2Window,
    /// <summary>
    /// The explicit 11 leaves 10 unused after Choise2Window at 9.
    /// </summary>
    Choise2OilNech = 11,
    MultiselectOil,
    MultiselectAntifreeze,
    MultiselectDot,
    MultiselectGur,
    MultiselectWetEngine,
    MultiselectBelts,
    MultiselectRadiators,
    MultiselectTurbo,
    Select2ColdStart,
    Select2UnderhoodSounds,
    Select2Vibrations,
    Select2Gases,
    SelectYesNo,
    SelectWorkNotWork,
    SelectNormNotNorm,
    SelectLightNotLight,
    /// <summary>
    /// SelectLightNotLight is 27, so 28 is skipped.
    /// </summary>
    SelectRemoveMarks = 29,
    MultiselectCondition,
    BrandModel,
    /// <summary>
    /// None is 32, not 0, so default(FieldInputType) is Vin.
    /// </summary>
    None,
    MultiselectDiskBrake,
    MultiselectWheelBearing,
    Select2WheelDamper,
    MultiselectSilent,
    Select2OkBacklash,
    Select2StabilizerSleeve,
    MultiselectEnginePallet,
    DynamicDefect,
    Select2Limitations,
    Select2HavePts,
    MultiselectPoliceShield,
    Select2RepairCalc,
    Select2MileageFail,
    Select2HaveDtp,
    Select2UrFace,
    Select2HasDtpGibdd,
    Select2Wanted,
    Select2NoYes,
    MultiselectNormNotNormAbsent
}
