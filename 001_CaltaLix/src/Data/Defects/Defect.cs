/*
 * Reads defect entries from a field's JSON value and sets the order in which defect units are
 * shown. GetDefects parses FieldModel.Value as a list of Defect, each pairing one DefectUnit with
 * a list of flagged strings. GetDefectUnitsInViewOrder takes every DefectUnit value, drops the
 * excluded spar units and sorts the rest by a fixed view position.
 */
using CaltaLix.Models.Field;
using CaltaLix.Models.Types;
using Newtonsoft.Json;

namespace CaltaLix.Data.Defects;


public class Defect
{
    public DefectUnit DefectUnit { get; set; }
    public List<StringWithBool> Values { get; set; } = [];
}

public static class DefectExtensions
{
    public static List<Defect> GetDefects(this FieldModel model)
    {
        // A JSON literal null makes DeserializeObject return null, and that becomes an empty list.
        return JsonConvert.DeserializeObject<List<Defect>>(model.Value) ?? [];
    }

    public static IEnumerable<DefectUnit> GetDefectUnitsInViewOrder()
    {
        // OrderBy is stable, so units that share position 999 keep the order Enum.GetValues
        // returns them in.
        return Enum.GetValues(typeof(DefectUnit)).Cast<DefectUnit>().Where(z => !ExcludedDefectUnits().Contains(z)).OrderBy(defect => defect.GetViewPosition());
    }

    /// <summary>
    /// Positions run hood, front, right side front to back, trunk and rear, then left side back to
    /// front, then roof. Any unit not listed gets 999 and sorts last.
    /// </summary>
    private static int GetViewPosition(this DefectUnit defect) => defect switch
    {
        DefectUnit.HoodState => 0,
        DefectUnit.BumperFrontState => 1,
        DefectUnit.LampFrontRight => 2,
        DefectUnit.RepeatRight => 3,
        DefectUnit.RightFrontFendelState => 4,
        DefectUnit.RightFrontDoorState => 5,
        DefectUnit.RightFrontDoorwayState => 6,
        DefectUnit.RightFrontRackState => 7,
        DefectUnit.RightThresholdState => 8,
        DefectUnit.RightCenterRackState => 9,
        DefectUnit.RightRearDoorState => 10,
        DefectUnit.RightRearDoorwayState => 11,
        DefectUnit.RightRearRackState => 12,
        DefectUnit.RightRearFendelState => 13,
        DefectUnit.LampRearRight => 14,
        DefectUnit.TrunkState => 15,
        DefectUnit.BumperRearState => 16,
        DefectUnit.LampRearLeft => 17,
        DefectUnit.LeftRearFendelState => 18,
        DefectUnit.LeftRearRackState => 19,
        DefectUnit.LeftRearDoorState => 20,
        DefectUnit.LeftRearDoorwayState => 21,
        DefectUnit.LeftThresholdState => 22,
        DefectUnit.LeftCenterRackState => 23,
        DefectUnit.LeftFrontDoorState => 24,
        DefectUnit.LeftFrontDoorwayState => 25,
        DefectUnit.LeftFrontRackState => 26,
        DefectUnit.LeftFrontFendelState => 27,
        DefectUnit.RepeatLeft => 28,
        DefectUnit.LampFrontLeft => 29,
        DefectUnit.RoofState => 30,
        DefectUnit.RightSparState => 31,
        DefectUnit.LeftSparState => 32,
        DefectUnit.FrontPanelState => 33,
        _ => 999,
    };

    /// <summary>
    /// LeftSparState and RightSparState still have positions 31 and 32, but this filter keeps them
    /// out of the ordered result.
    /// </summary>
    private static HashSet<DefectUnit> ExcludedDefectUnits()
    {
        return new HashSet<DefectUnit> { DefectUnit.LeftSparState, DefectUnit.RightSparState };
    }
}
