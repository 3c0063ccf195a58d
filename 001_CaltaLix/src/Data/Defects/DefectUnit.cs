namespace CaltaLix.Data.Defects;

/// <summary>
/// Members take implicit values from 0 in declaration order, so AdditionalLighting is 0 and is also
/// default(DefectUnit). Reordering or inserting members shifts every later value, so any stored
/// integers would then point at different units.
/// </summary>
public enum DefectUnit
{
    /// <summary>
    /// This unit has no view position, so it always sorts last in the defect view.
    /// </summary>
    AdditionalLighting,
    /// <summary>
    /// Правая задняя стойка
    /// </summary>
    RightRearRackState,
    /// <summary>
    /// Правое заднее крыло
    /// </summary>
    RightRearFendelState,
    /// <summary>
    /// Ремонт на правой стороне
    /// </summary>
    RepeatRight,
    /// <summary>
    /// Ремонт на левой стороне
    /// </summary>
    RepeatLeft,
    /// <summary>
    /// Правый лонжерон
    /// </summary>
    RightSparState,
    /// <summary>
    /// Левый лонжерон
    /// </summary>
    LeftSparState,
    /// <summary>
    /// Крыша
    /// </summary>
    RoofState,
    /// <summary>
    /// Левая передняя стойка
    /// </summary>
    LeftFrontRackState,
    LeftCenterRackState,
    /// <summary>
    /// Левая задняя стойка
    /// </summary>
    LeftRearRackState,
    /// <summary>
    /// Левое переднее крыло
    /// </summary>
    LeftFrontFendelState,
    /// <summary>
    /// Задний бампер
    /// </summary>
    BumperRearState,
    /// <summary>
    /// Крышка багажника
    /// </summary>
    TrunkState,
    /// <summary>
    /// Правая передняя стойка
    /// </summary>
    RightFrontRackState,
    RightCenterRackState,
    /// <summary>
    /// Правое переднее крыло
    /// </summary>
    RightFrontFendelState,
    /// <summary>
    /// Капот
    /// </summary>
    HoodState,
    /// <summary>
    /// Передний бампер
    /// </summary>
    BumperFrontState,
    Info,
    /// <summary>
    ///Правая передняя дверь
    /// </summary>
    RightFrontDoorState,
    /// <summary>
    /// Правая задняя дверь
    /// </summary>
    RightRearDoorState,
    /// <summary>
    /// Левая передняя дверь
    /// </summary>
    LeftFrontDoorState,
    /// <summary>
    /// Левая дверь
    /// </summary>
    LeftRearDoorState,
    RightFrontDoorwayState,
    RightRearDoorwayState,
    LeftFrontDoorwayState,
    LeftRearDoorwayState,
    /// <summary>
    /// Правый порог.
    /// </summary>
    RightThresholdState,
    /// <summary>
    /// Левый порог.
    /// </summary>
    LeftThresholdState,
    /// <summary>
    /// Панель облицовки бампера
    /// </summary>
    FrontPanelState,
    /// <summary>
    /// Левая передняя фара
    /// </summary>
    LampFrontLeft,
    /// <summary>
    /// Правая передняя фара
    /// </summary>
    LampFrontRight,
    /// <summary>
    /// Левый задний фонарь
    /// </summary>
    LampRearLeft,
    /// <summary>
    /// Правый задний фонарь
    /// </summary>
    LampRearRight,
    /// <summary>
    /// Левое заднее крыло
    /// </summary>
    LeftRearFendelState
}
