using System.Text.Json.Serialization;

namespace CaltaLix.Data.Defects;

/// <summary>
/// Members have no explicit values, so each number depends on position. Inserting a member shifts
/// the numbers of all later members.
/// </summary>
public enum DefectUnit
{
    /// <summary>
    /// Передний бампер
    /// </summary>
    BumperFrontState,
    /// <summary>
    /// Капот
    /// </summary>
    HoodState,
    /// <summary>
    /// Правое переднее крыло
    /// </summary>
    RightFrontFendelState,
    /// <summary>
    /// Правая передняя стойка
    /// </summary>
    RightFrontRackState,
    /// <summary>
    ///Правая передняя дверь
    /// </summary>
    RightFrontDoorState,

    /// <summary>
    /// Правый порог.
    /// </summary>
    RightThresholdState,
    /// <summary>
    /// Правая задняя дверь
    /// </summary>
    RightRearDoorState,
    /// <summary>
    /// Правая задняя стойка
    /// </summary>
    RightRearRackState,
    /// <summary>
    /// Правое заднее крыло
    /// </summary>
    RightRearFendelState,
    /// <summary>
    /// Крышка багажника
    /// </summary>
    TrunkState,
    /// <summary>
    /// Задний бампер
    /// </summary>
    BumperRearState,
    /// <summary>
    /// Левое заднее крыло
    /// </summary>
    LeftRearFendelState,
    /// <summary>
    /// Левая задняя стойка
    /// </summary>
    LeftRearRackState,
    /// <summary>
    /// Левая дверь
    /// </summary>
    LeftRearDoorState,

    /// <summary>
    /// Левый порог.
    /// </summary>
    LeftThresholdState,

    /// <summary>
    /// Левая передняя дверь
    /// </summary>
    LeftFrontDoorState,
    /// <summary>
    /// Левая передняя стойка
    /// </summary>
    LeftFrontRackState,
    /// <summary>
    /// Левое переднее крыло
    /// </summary>
    LeftFrontFendelState,
    /// <summary>  
    /// Крыша
    /// </summary>
    RoofState,

    /// <summary>
    /// These six doorway and center-pillar units have no summary, but they do have ranks in the
    /// walk-around order.
    /// </summary>
    LeftFrontDoorwayState,
    LeftCenterRackState,
    LeftRearDoorwayState,
    RightRearDoorwayState,
    RightCenterRackState,
    RightFrontDoorwayState,
    /// <summary>
    /// Правый лонжерон
    /// </summary>
    RightSparState,
    /// <summary>
    /// Левый лонжерон
    /// </summary>
    LeftSparState,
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
    /// Правый задний фонарь
    /// </summary>
    LampRearRight,
    /// <summary>
    /// Левый задний фонарь
    /// </summary>
    LampRearLeft,
    /// <summary>
    /// Ремонт на левой стороне
    /// </summary>
    RepeatLeft,
    /// <summary>
    /// Ремонт на правой стороне
    /// </summary>
    RepeatRight,

    /// <summary>
    /// This unit has no view position, so it always sorts last in the defect view.
    /// </summary>
    AdditionalLighting,
}
