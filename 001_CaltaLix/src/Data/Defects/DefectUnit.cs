namespace CaltaLix.Data.Defects;

/// <summary>
/// Members take implicit values from 0 in declaration order, so AdditionalLighting is 0 and is also
/// default(DefectUnit). Reordering or inserting members shifts every later value, so any stored
/// integers would then point at different units.
/// </summary>
public enum DefectUnit
{
    AdditionalLighting,
    RightRearRackState,
    RightRearFendelState,
    RepeatRight,
    RepeatLeft,
    RightSparState,
    LeftSparState,
    RoofState,
    LeftFrontRackState,
    LeftCenterRackState,
    LeftRearRackState,
    LeftFrontFendelState,
    BumperRearState,
    TrunkState,
    RightFrontRackState,
    RightCenterRackState,
    RightFrontFendelState,
    HoodState,
    BumperFrontState,
    Info,
    RightFrontDoorState,
    RightRearDoorState,
    LeftFrontDoorState,
    LeftRearDoorState,
    RightFrontDoorwayState,
    RightRearDoorwayState,
    LeftFrontDoorwayState,
    LeftRearDoorwayState,
    RightThresholdState,
    LeftThresholdState,
    FrontPanelState,
    LampFrontLeft,
    LampFrontRight,
    LampRearLeft,
    LampRearRight,
    LeftRearFendelState
}
