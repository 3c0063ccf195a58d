/*
 * Builds the display text for field ids, categories and defect units, plus the fixed answer lists,
 * once in the static constructor, and serves them through lookup methods and properties. Each
 * field id, defect unit and category maps to a name. Each defect unit also maps to the field id of
 * the defect list it uses, each input type maps to a list of (text, flag) options, and nine field
 * ids map to picker lists. The GetName extension methods choose one of a FieldName's two strings
 * by NameTarget, and GetDefectUnitIntoUi goes back from displayed text to a unit. When
 * construction ends, the field and category tables are checked against their enums, so a missing
 * entry makes the first use of Names fail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CaltaLix.Data.Defects;
using CaltaLix.Models.Category;
using CaltaLix.Models.Field;
using DefectUnit = CaltaLix.Data.Defects.DefectUnit;

namespace CaltaLix.Data.Lang;

/// <summary>
/// Static only, so every table exists exactly once per process. Most tables are private, but
/// DefectValues, CategoryTypeNames, MultiValues, PickerValues and the public list properties return
/// the live collections rather than copies, so a change one caller makes to them is seen by every
/// other caller.
/// </summary>
public static class Names
{
    /// <summary>
    /// Runs once, before the first access to any member of Names. The order of assignments matters:
    /// a get-only property read before it is assigned is still null. So YearsNames must be set
    /// before PickerValues, and every list named in MultiValuesRu and PickerValues must be assigned
    /// above that dictionary. The two checks come last so that they see the finished tables.
    /// </summary>
    static Names()
    {
        // Computed once, here and first, so the year list stays fixed for the life of the process.
        // PickerValues below reads it, and it would be null if this line moved after that
        // dictionary.
        YearsNames = CalcYears();
        // Every CategoryType value needs an entry, or CheckCatNames at the end of the constructor
        // throws. Names need not be distinct: Suspension and SuspensionShort share the same text.
        CategoryTypeNamesRu = new Dictionary<CategoryType, string>
        {
            {CategoryType.Common, "Общее"},
            {CategoryType.Saloon, "Салон"},
            {CategoryType.FinishShort, "Окончание осмотра"},
            {CategoryType.Criminal, "Криминал"},
            {CategoryType.Underhood, "Подкапотное"},
            {CategoryType.Inspection, "Осмотр"},
            {CategoryType.CompDiag, "Компьютерная диагностика"},
            {CategoryType.History, "История авто"},
            {CategoryType.Suspension, "Подвеска"},
            {CategoryType.SuspensionShort, "Подвеска"},
            {CategoryType.System, "system"}
        };
        // Seven body defect labels. The property is public and the list is mutable, so every
        // caller shares this one instance.
        BodyDefectsRu = new List<string>
        {
            "Скол (сколы)",
            "Треб. пол-ка",
            "Кос-кий окрас",
            "Лок. ремонт",
            "Заменен эл-нт",
            "Коррозия",
            "Дефекты"
        };

        // Six labels, a different set from BodyDefectsRu. Its property is marked Obsolete.
        BodyDefectsRuOld = new List<string>
        {
            "Окрас", "Локальный ремонт", "Заменен", "Коррозия", "Повреждения", "Сколы"
        };
        // Nine lamp defect labels, a longer set than the repeater list below.
        OptikaDefectsLampRu = new List<string>
        {
            "Не горит ближний",
            "Не горит дальний",
            "Не горит поворотник",
            "Не горит ПТФ",
            "Не горит ДХО",
            "Трещина",
            "Запотевание",
            "Заменена",
            "Не оригинал"
        };

        // Five labels. DefectValuesRu points the two repeaters and AdditionalLighting at the field
        // id of the same name.
        OptikaDefectsRepeatRu = new List<string>
        {
            "Не горит поворотник",
            "Трещина",
            "Запотевание",
            "Не оригинал",
            "Заменен"
        };

        // Covers every DefectUnit except Info, so Info.GetName() throws KeyNotFoundException. No
        // completeness check runs on this table. The UiName strings here must stay distinct,
        // because GetDefectUnitIntoUi searches by them and takes the first match.
        DefectUnitNamesRu = new Dictionary<DefectUnit, FieldName>
        {
            {DefectUnit.BumperFrontState, new FieldName("Передний бампер", "Пер. бампер")},
            {DefectUnit.BumperRearState, new FieldName("Задний бампер", "Зад. бампер")},
            {DefectUnit.LeftFrontFendelState, new FieldName("Переднее левое крыло", "П/л крыло")},
            {DefectUnit.LeftFrontDoorState, new FieldName("Передняя левая дверь", "П/л дверь")},
            {DefectUnit.LeftRearDoorState, new FieldName("Задняя левая дверь", "З/л дверь")},
            {DefectUnit.LeftRearFendelState, new FieldName("Заднее левое крыло", "З/л крыло")},
            {DefectUnit.RightFrontFendelState, new FieldName("Переднее правое крыло", "П/п крыло")},
            {DefectUnit.RightFrontDoorState, new FieldName("Передняя правая дверь", "П/п дверь")},
            {DefectUnit.RightRearDoorState, new FieldName("Задняя правая дверь", "З/п дверь")},
            {DefectUnit.RightRearFendelState, new FieldName("Заднее правое крыло", "З/п крыло")},
            {DefectUnit.FrontPanelState, new FieldName("Передняя панель", "Пер. панель")},
            {DefectUnit.LeftFrontRackState, new FieldName("Передняя левая стойка", "П/л стойка")},
            {DefectUnit.LeftCenterRackState, new FieldName("Средняя левая стойка", "Ср/л стойка")},
            {DefectUnit.LeftRearRackState, new FieldName("Задняя левая стойка", "З/л стойка")},
            {DefectUnit.LeftFrontDoorwayState, new FieldName("Передний левый дверной проём", "П/л дверной проём")},
            {DefectUnit.LeftRearDoorwayState, new FieldName("Задний левый дверной проём", "З/л дверной проём")},
            {DefectUnit.LeftThresholdState, new FieldName("Левый порог", "Левый порог")},
            {DefectUnit.RightFrontRackState, new FieldName("Передняя правая стойка", "П/п стойка")},
            {DefectUnit.RightCenterRackState, new FieldName("Средняя правая стойка", "Ср/п стойка")},
            {DefectUnit.RightRearRackState, new FieldName("Задняя правая стойка", "З/пр стойка")},
            {DefectUnit.RightFrontDoorwayState, new FieldName("Передний правый дверной проём", "П/п дверной проём")},
            {DefectUnit.RightRearDoorwayState, new FieldName("Задний правый дверной проём", "З/п дверной проём")},
            {DefectUnit.RightThresholdState, new FieldName("Правый порог", "Правый порог")},
            {DefectUnit.HoodState, new FieldName("Капот", "Капот")},
            {DefectUnit.TrunkState, new FieldName("Багажник", "Багажник")},
            {DefectUnit.RoofState, new FieldName("Крыша", "Крыша")},
            {DefectUnit.RightSparState, new FieldName("Правый лонжерон", "Правый лонжерон")},
            {DefectUnit.LeftSparState, new FieldName("Левый лонжерон", "Левый лонжерон")},
            {DefectUnit.LampFrontLeft, new FieldName("Фара передняя левая", "Фара передняя левая")},
            {DefectUnit.LampFrontRight, new FieldName("Фара передняя правая", "Фара передняя правая")},
            {DefectUnit.LampRearRight, new FieldName("Фонарь задний правый", "Фонарь задний правый")},
            {DefectUnit.LampRearLeft, new FieldName("Фонарь задний левый", "Фонарь задний левый")},
            {DefectUnit.RepeatLeft, new FieldName("Повторитель левый", "Повторитель левый")},
            {DefectUnit.RepeatRight, new FieldName("Повторитель правый", "Повторитель правый")},
            {DefectUnit.AdditionalLighting, new FieldName("Доп. освещение", "Доп. освещение")}
        };
    
        // Chooses, for each unit, which defect list applies, given as a FieldId. The 28 body units
        // get BodyDefectsRu, the four lamps get OptikaDefectsLampRu, and the two repeaters plus
        // AdditionalLighting get OptikaDefectsRepeatRu. Info has no entry here either, so code
        // that reads this table for Info must expect a missing key.
        DefectValuesRu = new Dictionary<DefectUnit, FieldId>
        {
            {DefectUnit.BumperFrontState, FieldId.BodyDefectsRu},
            {DefectUnit.HoodState, FieldId.BodyDefectsRu},
            {DefectUnit.RightFrontFendelState, FieldId.BodyDefectsRu},
            {DefectUnit.RightFrontRackState, FieldId.BodyDefectsRu},
            {DefectUnit.RightFrontDoorState, FieldId.BodyDefectsRu},
            {DefectUnit.RightThresholdState, FieldId.BodyDefectsRu},
            {DefectUnit.RightRearDoorState, FieldId.BodyDefectsRu},
            {DefectUnit.RightRearRackState, FieldId.BodyDefectsRu},
            {DefectUnit.RightRearFendelState, FieldId.BodyDefectsRu},
            {DefectUnit.TrunkState, FieldId.BodyDefectsRu},
            {DefectUnit.BumperRearState, FieldId.BodyDefectsRu},
            {DefectUnit.LeftRearFendelState, FieldId.BodyDefectsRu},
            {DefectUnit.LeftRearRackState, FieldId.BodyDefectsRu},
            {DefectUnit.LeftRearDoorState, FieldId.BodyDefectsRu},
            {DefectUnit.LeftThresholdState, FieldId.BodyDefectsRu},
            {DefectUnit.LeftFrontDoorState, FieldId.BodyDefectsRu},
            {DefectUnit.LeftFrontRackState, FieldId.BodyDefectsRu},
            {DefectUnit.LeftFrontFendelState, FieldId.BodyDefectsRu},
            {DefectUnit.RoofState, FieldId.BodyDefectsRu},
            {DefectUnit.LeftFrontDoorwayState, FieldId.BodyDefectsRu},
            {DefectUnit.LeftCenterRackState, FieldId.BodyDefectsRu},
            {DefectUnit.LeftRearDoorwayState, FieldId.BodyDefectsRu},
            {DefectUnit.RightRearDoorwayState, FieldId.BodyDefectsRu},
            {DefectUnit.RightCenterRackState, FieldId.BodyDefectsRu},
            {DefectUnit.RightFrontDoorwayState, FieldId.BodyDefectsRu},
            {DefectUnit.RightSparState, FieldId.BodyDefectsRu},
            {DefectUnit.LeftSparState, FieldId.BodyDefectsRu},
            {DefectUnit.FrontPanelState, FieldId.BodyDefectsRu},
            {DefectUnit.LampFrontLeft, FieldId.OptikaDefectsLampRu},
            {DefectUnit.LampFrontRight, FieldId.OptikaDefectsLampRu},
            {DefectUnit.LampRearRight, FieldId.OptikaDefectsLampRu},
            {DefectUnit.LampRearLeft, FieldId.OptikaDefectsLampRu},
            {DefectUnit.RepeatLeft, FieldId.OptikaDefectsRepeatRu},
            {DefectUnit.RepeatRight, FieldId.OptikaDefectsRepeatRu},
            {DefectUnit.AdditionalLighting, FieldId.OptikaDefectsRepeatRu}
        };

        // Must contain every FieldId, or CheckFieldsNames aborts the static constructor, so a new
        // FieldId value needs its pair added here. Many ids share the same text, such as the
        // comment and photo labels. That is fine, because lookups only go from id to text and
        // never back.
        FieldIdNamesRu = new Dictionary<FieldId, FieldName>
        {
            {FieldId.Brand, new FieldName("Марка", "Марка")},
            {FieldId.Model, new FieldName("Модель", "Модель")},
            {FieldId.Year, new FieldName("Год", "Год")},
            {FieldId.Price, new FieldName("Цена", "Цена")},
            {FieldId.Vin, new FieldName("VIN", "VIN")},
            {FieldId.Transmission, new FieldName("КПП", "КПП")},
            {FieldId.Fuel, new FieldName("Топливо", "Топливо")},
            {FieldId.Volume, new FieldName("Объем", "Объем")},
            {FieldId.EngineNumber, new FieldName("№ двигателя", "№ двигателя")},
            {FieldId.BodyType, new FieldName("Кузов", "Кузов")},
            {FieldId.Gear, new FieldName("Привод", "Привод")},
            {FieldId.Pts, new FieldName("ПТС", "ПТС")},
            {FieldId.OwnersCount, new FieldName("Кол-во владельцев", "Кол-во владельцев")},
            {FieldId.Mileage, new FieldName("Пробег", "Пробег")},
            {FieldId.City, new FieldName("Город", "Город")},
            {FieldId.Law, new FieldName("Право", "Право")},
            {FieldId.SalonComment, new FieldName("Комментарии по салону", "Комментарии по салону")},
            {FieldId.VinEqual, new FieldName("VIN совпадает", "VIN совпадает")},
            {FieldId.Verdict, new FieldName("Вердикт эксперта", "Вердикт эксперта")},
            {FieldId.AveragePrice, new FieldName("Цена по рынку", "Цена по рынку")},
            {
                FieldId.RepairPrice, new FieldName("Вложения <10%", "Вложения в техническую часть менее 10% стоимости авто:")
            },
            {FieldId.FinishPhoto, new FieldName("Фото окончания осмотра", "Фото окончания осмотра")},
            {FieldId.PhotoInspectionWindows, new FieldName("Фото остекления", "Фото остекления")},
            {FieldId.HavePts, new FieldName("ПТС на осмотре", "ПТС на осмотре")},
            {FieldId.Epts, new FieldName("ЭПТС", "ЭПТС")},
            {FieldId.PhotoPts, new FieldName("Фото ПТС", "Фото ПТС")},
            {FieldId.PoliceShield, new FieldName("Полицейская шильда", "Полицейская шильда")},
            {FieldId.PhotoPoliceShield, new FieldName("Фото полицейской шильды", "Фото полицейской шильды")},
            {FieldId.BodyPanel, new FieldName("Маркируемая площадка", "Маркируемая площадка")},
            {FieldId.PhotoBodyPanel, new FieldName("Фото", "Фото")},
            {FieldId.LkpPanel, new FieldName("ЛКП площадки", "ЛКП площадки")},
            {FieldId.PhotoLkpPanel, new FieldName("Фото", "Фото")},
            {FieldId.OilNeck, new FieldName("Маслозаливная горловина", "Маслозаливная горловина")},
            {FieldId.EngineOil, new FieldName("Масло двигателя", "Масло двигателя")},
            {FieldId.TransmittionOil, new FieldName("Масло КПП", "Масло КПП")},
            {FieldId.Antifreeze, new FieldName("Антифриз", "Антифриз")},
            {FieldId.Dot, new FieldName("Тормозная жидкость", "Тормозная жидкость")},
            {FieldId.Gur, new FieldName("ГУР", "ГУР")},
            {FieldId.WetEngine, new FieldName("Запотевания двигателя", "Запотевания двигателя")},
            {FieldId.Belts, new FieldName("Приводные ремни", "Приводные ремни")},
            {FieldId.Radiators, new FieldName("Радиаторы", "Радиаторы")},
            {FieldId.Turbo, new FieldName("Турбонагнетатель и патрубки", "Турбонагнетатель и патрубки")},
            {FieldId.ColdStart, new FieldName("Холодный пуск", "Холодный пуск")},
            {FieldId.UnderhoodSounds, new FieldName("Постороннее звуки", "Постороннее звуки")},
            {FieldId.Vibrations, new FieldName("Вибрации", "Вибрации")},
            {FieldId.Gases, new FieldName("Картерные газы", "Картерные газы")},
            {FieldId.UnderhoodComment, new FieldName("Комментарий", "Комментарий")},
            {FieldId.PhotoUnderhood, new FieldName("Фото под капотом", "Фото под капотом")},
            {FieldId.WorkingEngine, new FieldName("Работа ДВС", "Работа ДВС")},
            {FieldId.WorkingTransmission, new FieldName("Работа КПП", "Работа КПП")},
            {FieldId.Heater, new FieldName("Работоспособность печки", "Работоспособность печки")},
            {FieldId.DevicePanelPhoto, new FieldName("Приборная панель / контр. лампы", "Приборная панель / контр. лампы")},
            {FieldId.DevicePanelComment, new FieldName("Комментарий", "Комментарий")},
            {FieldId.SlonLight, new FieldName("Освещение внутри салона", "Освещение внутри салона")},
            {FieldId.SlonControls, new FieldName("Органы управления", "Органы управления")},
            {FieldId.BodyThickness, new FieldName("Толщина окраса", "Толщина окраса")},
            {FieldId.StickerVin, new FieldName("Наклейка с VIN", "Наклейка с VIN")},
            {FieldId.PhotoStickerVin, new FieldName("Фото наклейки с VIN", "Фото наклейки с VIN")},
            {FieldId.Condition, new FieldName("Кондиционер", "Кондиционер")},
            {FieldId.CommonComment, new FieldName("Комментарий", "Комментарий")},
            {FieldId.InspectionComment, new FieldName("Комментарий", "Комментарий")},
            {FieldId.CriminalComment, new FieldName("Комментарий", "Комментарий")},
            {FieldId.OptikaDefects, new FieldName("Дефекты оптики", "Дефекты оптики")},
            {FieldId.PhotoCommon, new FieldName("Общий вид", "Общий вид")},
            {FieldId.DiskBrakeFrontLeft, new FieldName("Тормозной диск передний левый", "Тормозной диск передний левый")},
            {FieldId.DiskBrakeFrontRight, new FieldName("Тормозной диск передний правый", "Тормозной диск передний правый")},
            {FieldId.DiskBrakeRearLeft, new FieldName("Тормозной диск задний левый", "Тормозной диск задний левый")},
            {FieldId.DiskBrakeRearRight, new FieldName("Тормозной диск задний правый", "Тормозной диск задний правый")},
            {FieldId.PhotoDiskBrake, new FieldName("Торм. диски", "Торм. диски")},
            {FieldId.BrakeComment, new FieldName("Комментарий", "Комментарий")},
            {FieldId.WheelBearingFrontLeft, new FieldName("Ступица передний левый", "Ступица передний левый")},
            {FieldId.WheelBearingFrontRight, new FieldName("Ступица передний правый", "Ступица передний правый")},
            {FieldId.WheelBearingRearLeft, new FieldName("Ступица задний левый", "Ступица задний левый")},
            {FieldId.WheelBearingRearRight, new FieldName("Ступица задний правый", "Ступица задний правый")},
            {FieldId.DamperFrontLeft, new FieldName("Амортизатор передний левый", "Амортизатор передний левый")},
            {FieldId.DamperFrontRight, new FieldName("Амортизатор передний правый", "Амортизатор передний правый")},
            {FieldId.DamperRearLeft, new FieldName("Амортизатор задний левый", "Амортизатор задний левый")},
            {FieldId.DamperRearRight, new FieldName("Амортизатор задний правый", "Амортизатор задний правый")},
            {FieldId.PhotoDamper, new FieldName("Амортизаторы", "Амортизаторы")},
            {FieldId.SilentFrontArmLeft, new FieldName("Задний с/б переднего рычага левый", "Задний с/б переднего рычага левый")},
            {FieldId.SilentFrontArmRight, new FieldName("Задний с/б переднего рычага правый", "Задний с/б переднего рычага правый")},
            {FieldId.PhotoSilentFrontArm, new FieldName("Фото передних с/блоков", "Фото передних с/блоков")},
            {FieldId.BallBearingLeft, new FieldName("Шаровая опора левая", "Шаровая опора левая")},
            {FieldId.BallBearingRight, new FieldName("Шаровая опора правая", "Шаровая опора правая")},
            {FieldId.StabilizerRackFrontLeft, new FieldName("Стойка стабилизатора передний левый", "Стойка стабилизатора передний левый")},
            {FieldId.StabilizerRackFrontRight, new FieldName("Стойка стабилизатора передний правый", "Стойка стабилизатора передний правый")},
            {FieldId.StabilizerRackRearLeft, new FieldName("Стойка стабилизатора задний левый", "Стойка стабилизатора задний левый")},
            {FieldId.StabilizerRackRearRight, new FieldName("Стойка стабилизатора задний правый", "Стойка стабилизатора задний правый")},
            {FieldId.StabilizerSleeveFront, new FieldName("Втулки передних стабилизаторов", "Втулки передних стабилизаторов")},
            {FieldId.StabilizerSleeveRear, new FieldName("Втулки задних стабилизаторов", "Втулки задних стабилизаторов")},
            {FieldId.SilentRearComment, new FieldName("Комментарии по задним с/б", "Комментарии по задним с/б")},
            {FieldId.SilentRearPhoto, new FieldName("Фото задних с/блоков", "Фото задних с/блоков")},
            {FieldId.EnginePallet, new FieldName("Поддон ДВС", "Поддон ДВС")},
            {FieldId.FrontCrankshaftOilSealFront, new FieldName("Передний сальник коленвала", "Передний сальник коленвала")},
            {FieldId.FrontCrankshaftOilSealRear, new FieldName("Задний сальник коленвала", "Задний сальник коленвала")},
            {FieldId.TransmissionBody, new FieldName("Корпус КПП", "Корпус КПП")},
            {FieldId.SuspensionComment, new FieldName("Комментарий", "Комментарий")},
            {FieldId.SuspensionPhoto, new FieldName("Фото днища и подвески", "Фото днища и подвески")},
            {FieldId.PhotoVinEdy, new FieldName("Фото VIN в ЭБУ", "Фото VIN в ЭБУ")},
            {FieldId.ActiveErrors, new FieldName("Активные ошибки", "Активные ошибки")},
            {FieldId.InMemoryErrors, new FieldName("Ошибки в памяти", "Ошибки в памяти")},
            {FieldId.CompDiagComment, new FieldName("Дополнительно", "Дополнительно")},
            {FieldId.CompDiagPhoto, new FieldName("Фото", "Фото")},
            {FieldId.Fssp, new FieldName("ФССП фото", "ФССП фото")},
            {FieldId.Limitations, new FieldName("Наличие ограничений", "Наличие ограничений")},
            {FieldId.LimitationsPhoto, new FieldName("Фото", "Фото")},
            {FieldId.Deposit, new FieldName("Является предметом залога (reestr-zalogov.ru)", "Является предметом залога (reestr-zalogov.ru)")},
            {FieldId.DepositPhoto, new FieldName("Фото", "Фото")},
            {FieldId.HasDtpGibdd, new FieldName("Зарегистрированные ДТП (гибдд.рф)", "Зарегистрированные ДТП (гибдд.рф)")},
            {FieldId.RegistrationHistoryPhoto, new FieldName("История регистраций", "История регистраций")},
            {FieldId.HasDtpGibddPhoto, new FieldName("Фото", "Фото")},
            {FieldId.Wanted, new FieldName("Нахождение автомобиля в розыске (гибдд.рф)", "Нахождение автомобиля в розыске (гибдд.рф)")},
            {FieldId.WantedPhoto, new FieldName("Фото", "Фото")},
            {FieldId.DiagonsticCard, new FieldName("Действующая диаг-кая карта (данные РСА)", "Действующая диаг-кая карта (данные РСА)")},
            {FieldId.DiagonsticCardNumber, new FieldName("Номер ДК", "Номер ДК")},
            {FieldId.DiagonsticCardDate, new FieldName("Срок действия", "Срок действия")},
            {FieldId.HistoryTo, new FieldName("История ТО", "История ТО")},
            {FieldId.RepairCalc, new FieldName("Расчеты рем. работ", "Расчеты рем. работ")},
            {FieldId.MileageFail, new FieldName("Скрутка пробега", "Скрутка пробега")},
            {FieldId.HasUrFace, new FieldName("Юр. лица", "Юр. лица")},
            {FieldId.VisualInspectionHeader, new FieldName("Визуальный осмотр кузова", "Визуальный осмотр кузова")},
            {FieldId.PhotoAllElements, new FieldName("Фото всех элементов", "Фото каждого элемента кузова")},
            {FieldId.PhotoThickness, new FieldName("Фото толщиномера", "Фото толщиномера")},
            {FieldId.CommentAllElements, new FieldName("Комментарий по кузову", "Комментарий по кузову")},
            {FieldId.WindowsHeader, new FieldName("Остекление", "Остекление")},
            {FieldId.CommentInspectionWindows, new FieldName("Комментарий", "Комментарий")},
            {FieldId.InspectionOptikaPhoto, new FieldName("Фото оптики", "Фото оптики")},
            {FieldId.InspectionOptikaComment, new FieldName("Комментарий", "Комментарий")},
            {
                FieldId.PhotoSalonOther,
                new FieldName("Дверные карты, руль, педали, органы управления, сиденья, потолок",
                    "Дверные карты, руль, педали, органы управления, сиденья, потолок")
            },
            {FieldId.Multimedia, new FieldName("Мультимедиа", "Мультимедиа")},
            {FieldId.CriminalPhoto, new FieldName("Фото", "Фото")},
            {FieldId.OptikaHeader, new FieldName("Оптика", "Оптика")},
            {FieldId.BodyDefects, new FieldName("Дефекты кузова", "Дефекты кузова")},
            {FieldId.ReportVersion, new FieldName("Версия отчета", "Версия отчета")},
            {FieldId.BodyDefectsRu, new FieldName("", "")},
            {FieldId.OptikaDefectsLampRu, new FieldName("", "")},
            {FieldId.OptikaDefectsRepeatRu, new FieldName("", "")},
            {FieldId.ExpertCompany, new FieldName("Компания", "Компания")},
            {FieldId.ExpertLogoPhoto, new FieldName("Логотип", "Логотип")},
            {FieldId.DefectsPhoto, new FieldName("Фото дефектов", "Фото дефектов")},
            {FieldId.SuspensionShortPhoto, new FieldName("Фото подвески", "Фото подвески")},
            {FieldId.SuspensionShortPhotoComment, new FieldName("Комментарий", "Комментарий")},
            {FieldId.DisksPhoto, new FieldName("Фото колёс", "Фото колёс")},
            {FieldId.DisksPhotoComment, new FieldName("Комментарий", "Комментарий")},
            {FieldId.InnerLeftFrontHandle, new FieldName("Ручка левая пер.", "Ручка левая пер.")},
            {FieldId.InnerRightFrontHandle, new FieldName("Ручка правая пер.", "Ручка правая пер.")},
            {FieldId.InnerLeftRearHandle, new FieldName("Ручка левая зад.", "Ручка левая зад.")},
            {FieldId.InnerRightRearHandle, new FieldName("Ручка правая зад.", "Ручка правая зад.")},
            {FieldId.Panorama, new FieldName("Панорама", "Панорама")},
            {FieldId.PanoramaCurtain, new FieldName("Шторка панорамы", "Шторка панорамы")},
            {FieldId.HoodBoltPhoto, new FieldName("Фото болтов капота", "Фото болтов капота")},
            {FieldId.TrunkBoltPhoto, new FieldName("Фото болтов багажника", "Фото болтов багажника")}
        };
    
        // Each option is a (text, flag) pair. The flag is kept exactly as written and is later
        // exposed by MultiValues under the tuple name image.
        MultiselectOilRu = new List<(string, bool)>
        {
            ("нет щупа", false),
            ("светлое", true),
            ("темное", false),
            ("запах гари", false),
            ("уровень", true),
            ("минимум", true)
        };

        // Same last two options as the oil list, both flagged true, after two options flagged
        // false.
        MultiselectAntifreezeRu = new List<(string, bool)>
        {
            ("мутный", false),
            ("следы масла", false),
            ("уровень", true),
            ("минимум", true)
        };

        // Unlike the oil and antifreeze lists, the final option here carries false.
        MultiselectDotRu = new List<(string, bool)>
        {
            ("темная", false),
            ("уровень", true),
            ("минимум", false)
        };

        // Ends with the same two options as the Dot list and the same flags; only the first option
        // differs.
        MultiselectGurRu = new List<(string, bool)>
        {
            ("ЭУР", true),
            ("уровень", true),
            ("минимум", false)
        };

        // Only the middle option carries true.
        MultiselectWetEngineRu = new List<(string, bool)>
        {
            ("есть", false), ("нет", true), ("течь масла", false)
        };

        // Only the first option carries true.
        MultiselectBeltsRu = new List<(string, bool)>
        {
            ("норма", true), ("не норма", false), ("шум", false)
        };

        // Four options, and only the first carries true.
        MultiselectRadiatorsRu = new List<(string, bool)>
        {
            ("норма", true), ("осыпавшиеся соты", false), ("забитые соты", false), ("следы деформации", false)
        };

        // Only the last option carries true, the reverse of the belts list.
        MultiselectTurboRu = new List<(string, bool)>
        {
            ("запотевания", false), ("течь", false), ("норма", true)
        };

        // Same three texts as MultiselectNormNotNormAbsentRu, but here the third option carries
        // false instead of true.
        MultiselectPoliceShieldRu = new List<(string, bool)>
        {
            ("норма", true), ("не норма", false), ("отсутствует", false)
        };

        // Two of the three options carry true; this is the only difference from the police shield
        // list above.
        MultiselectNormNotNormAbsentRu = new List<(string, bool)>
        {
            ("норма", true), ("не норма", false), ("отсутствует", true)
        };

        // Four options, with the first and last carrying true.
        MultiselectConditionRu = new List<(string, bool)>
        {
            ("работает", true), ("не работает", false), ("проверить", false), ("отсутствует", true)
        };

        // This and the next three lists are two-option pairs. They differ in the wording of the
        // answers and in whether the first or the second answer carries true; in each of the four,
        // the answer listed first carries true.
        Select2YesIsOkNoRu = new List<(string, bool)>
        {
            ("да", true), ("нет", false)
        };

        // Shared by three input types in MultiValuesRu: Select2Vibrations, Select2Gases and
        // Select2NoYes.
        Select2NoIsOkYesRu = new List<(string, bool)>
        {
            ("нет", true), ("да", false)
        };

        // Used only for Select2HavePts in MultiValuesRu.
        Select2HaveIsOkNoRu = new List<(string, bool)>
        {
            ("есть", true), ("нет", false)
        };

        // Backs eight input types in MultiValuesRu, all through this one list object.
        Select2NoIsOkHaveRu = new List<(string, bool)>
        {
            ("нет", true), ("есть", false)
        };

        // Neither option carries true in this list.
        Select2WindowsRu = new List<(string, bool)>
            {("не оригинал", false), ("сколы", false)};

        // Built from the lists assigned above and from the expression-bodied properties below.
        // Each of those properties returns a new list on every read, so this dictionary holds the
        // one instance made here. Keys that share a list share one object, so editing it through
        // one key changes it for every key. Nine input types, Vin through None, map to null, so
        // callers must test the value for null as well as checking that the key exists; a key
        // absent from the dictionary makes the indexer throw.
        MultiValuesRu = new Dictionary<FieldInputType, List<(string, bool)>>
        {
            {FieldInputType.Choise2Window, Select2WindowsRu},
            {FieldInputType.Choise2OilNech, Select2OilNechRu},
            {FieldInputType.SelectLightNotLight, Select2LightWorkRu},
            {FieldInputType.MultiselectOil, MultiselectOilRu},
            {FieldInputType.MultiselectDot, MultiselectDotRu},
            {FieldInputType.MultiselectGur, MultiselectGurRu},
            {FieldInputType.MultiselectWetEngine, MultiselectWetEngineRu},
            {FieldInputType.MultiselectBelts, MultiselectBeltsRu},
            {FieldInputType.MultiselectRadiators, MultiselectRadiatorsRu},
            {FieldInputType.MultiselectTurbo, MultiselectTurboRu},
            {FieldInputType.MultiselectAntifreeze, MultiselectAntifreezeRu},
            {FieldInputType.MultiselectCondition, MultiselectConditionRu},
            {FieldInputType.MultiselectPoliceShield, MultiselectPoliceShieldRu},
            {FieldInputType.MultiselectNormNotNormAbsent, MultiselectNormNotNormAbsentRu},
            {FieldInputType.Select2ColdStart, Select2WasClodStartRu},
            {FieldInputType.Select2UnderhoodSounds, Select2HasUnderhoodSoundsRu},
            {FieldInputType.Select2Vibrations, Select2NoIsOkYesRu},
            {FieldInputType.Select2Gases, Select2NoIsOkYesRu},
            {FieldInputType.SelectWorkNotWork, Select2WorkNotWorkRu},
            {FieldInputType.SelectNormNotNorm, Select2NormNotNormRu},
            {FieldInputType.SelectRemoveMarks, Select2NoIsOkHaveRu},
            {FieldInputType.Select2Limitations, Select2NoIsOkHaveRu},
            {FieldInputType.Select2HavePts, Select2HaveIsOkNoRu},
            {FieldInputType.Select2RepairCalc, Select2NoIsOkHaveRu},
            {FieldInputType.Select2MileageFail, Select2NoIsOkHaveRu},
            {FieldInputType.Select2HaveDtp, Select2NoIsOkHaveRu},
            {FieldInputType.Select2UrFace, Select2NoIsOkHaveRu},
            {FieldInputType.Select2HasDtpGibdd, Select2NoIsOkHaveRu},
            {FieldInputType.Select2Wanted, Select2NoIsOkHaveRu},
            {FieldInputType.Select2NoYes, Select2NoIsOkYesRu},
            {FieldInputType.Vin, null},
            {FieldInputType.Text, null},
            {FieldInputType.Date, null},
            {FieldInputType.Picker, null},
            {FieldInputType.Header, null},
            {FieldInputType.PhotoInline, null},
            {FieldInputType.Number, null},
            {FieldInputType.SelectYesNo, Select2YesIsOkNoRu},
            {FieldInputType.BrandModel, null},
            {FieldInputType.None, null},
            {FieldInputType.MultiselectDiskBrake, MultiselectDiskBrakeRu},
            {FieldInputType.MultiselectWheelBearing, MultiselectWheelBearingRu},
            {FieldInputType.Select2WheelDamper, Select2WheelDamperRu},
            {FieldInputType.MultiselectSilent, MultiselectSilentRu},
            {FieldInputType.Select2OkBacklash, Select2OkBacklashRu},
            {FieldInputType.Select2StabilizerSleeve, Select2StabilizerSleeveRu},
            {FieldInputType.MultiselectEnginePallet, MultiselectEnginePalletRu}
        };
    
        // This list and the seven after it are used only as PickerValues entries, except
        // PtsNamesRu, which is also exposed as a public property. List order is kept as written.
        TransmissionTypeNamesRu = new List<string>
        {
            "Автоматическая", "Роботизированная", "Вариатор", "Механическая "
        };
    
        // Three options, read through PickerValues[FieldId.Gear].
        GearTypeNamesRu = new List<string>
        {
            "Передний", "Задний", "Полный" 
        };
    
        // Public, and the same object that PickerValues holds under FieldId.Pts, so a change made
        // through either is visible through both.
        PtsNamesRu = new List<string>
        {
            "Оригинал", "Электронный", "Дубликат (утерян)", "Дубликат (сдан)"
        };
    
        // Five options, read through PickerValues[FieldId.Fuel].
        FuelTypeNamesRu = new List<string>
        {
            "Бензин",
            "Дизель",
            "Гибрид",
            "Электро",
            "ГБО"
        };
    
        // Eleven options, read through PickerValues[FieldId.BodyType].
        BodyTypeNamesRu = new List<string>
        {
            "Седан",
            "Хэтчбэк",
            "Лифтбэк",
            "Универсал",
            "Кроссовер",
            "Купе",
            "Минивен",
            "Внедорожник",
            "Пикап",
            "Кабриолет",
            "Другое"
        };
    
        // Two options, read through PickerValues[FieldId.City].
        CityNamesRu = new List<string>
        {
            "Санкт-Петербург",
            "Москва"
        };
    
        // Three options, read through PickerValues[FieldId.AveragePrice].
        AveragePriceNamesRu = new List<string>
        {
            "Низкая",
            "Средняя",
            "Высокая"
        };
    
        // Eight options, read through PickerValues[FieldId.Law].
        LawNamesRu = new List<string>
        {
            "Физическое лицо",
            "Юридическое лицо",
            "Дилер - собственность",
            "Дилер - комиссия",
            "Дилер - отсутствует",
            "Посредник - цепочка ДКП",
            "Посредник - доверенность",
            "Посредник - отсутствует"
        };

        // Only these nine field ids have picker lists, and any other id makes the indexer throw.
        // Year points at YearsNames, which is why CalcYears runs at the top of the constructor.
        // The values are the same list instances as the properties, not copies.
        PickerValues = new Dictionary<FieldId, List<string>>
        {
            {FieldId.Transmission, TransmissionTypeNamesRu},
            {FieldId.Year, YearsNames},
            {FieldId.Fuel, FuelTypeNamesRu},
            {FieldId.BodyType, BodyTypeNamesRu},
            {FieldId.Gear, GearTypeNamesRu},
            {FieldId.Pts, PtsNamesRu},
            {FieldId.City, CityNamesRu},
            {FieldId.Law, LawNamesRu},
            {FieldId.AveragePrice, AveragePriceNamesRu}
        };

        // Runs only after all the tables exist. An ArgumentException raised here escapes the
        // static constructor, so the runtime wraps it in a TypeInitializationException, and every
        // later use of Names in the same process fails the same way.
        CheckFieldsNames();
        // Reads the category table through CategoryTypeNames(), which returns the same dictionary
        // as CategoryTypeNamesRu.
        CheckCatNames();
    }

    /// <summary>
    /// Walks every FieldId value and writes one line for each value missing from FieldIdNamesRu.
    /// Each line is shaped as an initializer entry, for example {FieldId.Price, ""}, followed by CR
    /// LF, so the exception message lists every gap at once instead of stopping at the first. When
    /// nothing is missing, nothing is thrown.
    /// </summary>
    public static void CheckFieldsNames()
    {
        var builder = new StringBuilder();
        // Enum.GetValues yields boxed values, hence the casts back to FieldId below.
        foreach (var item in Enum.GetValues(typeof(FieldId)))
        {
            if (!FieldIdNamesRu.ContainsKey((FieldId)item))
            {
                // The doubled braces in the interpolated string produce single literal braces in
                // the output.
                builder.Append($"{{FieldId.{item}, \"\"}},\r\n");
            }
        }


        var errors = builder.ToString();
        // The builder only gets text when a value is missing, so this test amounts to asking
        // whether at least one miss was found.
        if (!string.IsNullOrWhiteSpace(errors))
        {
            throw new ArgumentException(errors);
        }
    }

    /// <summary>
    /// Same pattern as CheckFieldsNames, applied to CategoryType. It reads through the public
    /// accessor, so if called after startup it checks whatever the live dictionary holds at that
    /// moment.
    /// </summary>
    public static void CheckCatNames()
    {
        var builder = new StringBuilder();
        foreach (var item in Enum.GetValues(typeof(CategoryType)))
        {
            if (!CategoryTypeNames().ContainsKey((CategoryType)item))
            {
                builder.Append($"{{CategoryType.{item}, \"\"}},\r\n");
            }
        }


        var errors = builder.ToString();
        if (!string.IsNullOrWhiteSpace(errors))
        {
            throw new ArgumentException(errors);
        }
    }


    /// <summary>
    /// Generic form of the two checks for any enum-keyed dictionary. Only the keys are tested; TD
    /// is never inspected. The placeholder in the message is always a two-string List initializer,
    /// whatever TD is. Example: run on DefectUnitNamesRu, it would report exactly one line, for
    /// Info, and then throw.
    /// </summary>
    public static void CheckNames<T, TD>(Dictionary<T, TD> dictionary) where T : Enum
    {
        var builder = new StringBuilder();
        // typeof(T).Name is the short type name without its namespace, for example DefectUnit.
        var typeName = typeof(T).Name;
        foreach (var item in Enum.GetValues(typeof(T)))
        {
            if (!dictionary.ContainsKey((T)item))
            {
                builder.Append($"{{{typeName}.{item}, new List<string>() {{\"\", \"\"}}}},\r\n");
            }
        }


        var errors = builder.ToString();
        if (!string.IsNullOrWhiteSpace(errors))
        {
            throw new ArgumentException(errors);
        }
    }

    /// <summary>
    /// Returns the live dictionary rather than a copy, so any change made by a caller is seen
    /// everywhere.
    /// </summary>
    public static Dictionary<DefectUnit, FieldId> DefectValues()
    {
        return DefectValuesRu;
    }
    
    /// <summary>
    /// No access modifier, so it is private. Outside code reaches it only through
    /// PickerValues[FieldId.Year].
    /// </summary>
    static List<string> YearsNames { get; }

    /// <summary>
    /// Produces ascending year strings from 2005 up to and including the current year by the local
    /// clock. A current year of 2005 gives one entry, "2005", and each later year adds one more. If
    /// the clock read a year before 2005, the list would be empty.
    /// </summary>
    private static List<string> CalcYears()
    {
        var list = new List<string>();
        var year = 2005;
        while (year <= DateTime.Now.Year)
        {
            list.Add(year.ToString());
            year++;
        }

        return list;
    }

    /// <summary>
    /// Returns the live category dictionary, the same object CheckCatNames reads.
    /// </summary>
    public static Dictionary<CategoryType, string> CategoryTypeNames()
    {
        return CategoryTypeNamesRu;
    }

    /// <summary>
    /// The indexer throws KeyNotFoundException for a missing id. Once Names has loaded, the
    /// constructor check has already confirmed that every FieldId is present, so this lookup does
    /// not fail on a defined value.
    /// </summary>
    public static string GetName(this FieldId fieldId, NameTarget target = NameTarget.UiMobile)
    {
        return GetName(FieldIdNamesRu[fieldId], target);
    }

    /// <summary>
    /// Info has no entry in DefectUnitNamesRu, so calling this on DefectUnit.Info throws
    /// KeyNotFoundException.
    /// </summary>
    public static string GetName(this DefectUnit defectUnit, NameTarget target = NameTarget.UiMobile)
    {
        return GetName(DefectUnitNamesRu[defectUnit], target);
    }

    /// <summary>
    /// A category has one name for the app and the report alike, so the target is not read.
    /// </summary>
    public static string GetName(this CategoryType categoryType, NameTarget target = NameTarget.UiMobile)
    {
        return CategoryTypeNamesRu[categoryType];
    }

    /// <summary>
    /// Only NameTarget.Report selects ReportName; UiMobile and any other target get UiName. For
    /// most entries the two strings are equal. For RepairPrice and PhotoAllElements they differ, so
    /// there the target changes the text returned.
    /// </summary>
    static string GetName(FieldName name, NameTarget target)
    {
        return target == NameTarget.Report ? name.ReportName : name.UiName;
    }

    /// <summary>
    /// Returns the live dictionary, whose values may be null. The tuple element names name and
    /// image exist only at compile time, so this return type converts from the unnamed tuples held
    /// in MultiValuesRu without copying anything.
    /// </summary>
    public static Dictionary<FieldInputType, List<(string name, bool image)>> MultiValues()
    {
        return MultiValuesRu;
    }

    static Dictionary<CategoryType, string> CategoryTypeNamesRu { get; }

    /// <summary>
    /// Public and mutable, and the same instance every time it is read.
    /// </summary>
    public static List<string> BodyDefectsRu { get; }
    [Obsolete]
    public static List<string> BodyDefectsRuOld { get; }
    public static List<string> OptikaDefectsLampRu { get; }
    public static List<string> OptikaDefectsRepeatRu { get; }

    /// <summary>
    /// Private, exposed only through DefectValues().
    /// </summary>
    static Dictionary<DefectUnit, FieldId> DefectValuesRu { get; }
    /// <summary>
    /// Private, and read only by GetName and CheckFieldsNames.
    /// </summary>
    static Dictionary<FieldId, FieldName> FieldIdNamesRu { get; }

    /// <summary>
    /// This and the list properties below are get-only and assigned once in the static constructor.
    /// Unlike the expression-bodied group further down, each of them returns the same instance on
    /// every read.
    /// </summary>
    static List<(string, bool)> MultiselectOilRu { get; }
    static List<(string, bool)> MultiselectAntifreezeRu { get; }
    static List<(string, bool)> MultiselectDotRu { get; }
    static List<(string, bool)> MultiselectGurRu { get; }
    static List<(string, bool)> MultiselectWetEngineRu { get; }
    static List<(string, bool)> MultiselectBeltsRu { get; }
    static List<(string, bool)> MultiselectRadiatorsRu { get; }
    static List<(string, bool)> MultiselectTurboRu { get; }
    static List<(string, bool)> MultiselectPoliceShieldRu { get; }
    static List<(string, bool)> MultiselectNormNotNormAbsentRu { get; }
    static List<(string, bool)> MultiselectConditionRu { get; }
    static List<(string, bool)> Select2YesIsOkNoRu { get; }
    static List<(string, bool)> Select2NoIsOkYesRu { get; }
    static List<(string, bool)> Select2HaveIsOkNoRu { get; }
    static List<(string, bool)> Select2NoIsOkHaveRu { get; }
    static List<(string, bool)> Select2WindowsRu { get; }


    /// <summary>
    /// Expression-bodied, so every read builds a fresh list. MultiValuesRu keeps the copy made
    /// during construction; later reads of this property get a separate list, so changes to it
    /// reach nothing else. The properties through Select2OkBacklashRu behave the same way.
    /// </summary>
    static List<(string, bool)> Select2LightWorkRu => new()
    {
        ("горит", true), ("не горит", false)
    };

    static List<(string, bool)> Select2OilNechRu => new()
    {
        ("эмульсия", false), ("нагар", false)
    };

    static List<(string, bool)> MultiselectEnginePalletRu => new()
    {
        ("Ок", true), ("Запотевание", false), ("Течь", false)
    };

    static List<(string, bool)> Select2StabilizerSleeveRu => new()
    {
        ("Износ", false), ("Требуется замена", false), ("Норма", true)
    };

    static List<(string, bool)> MultiselectSilentRu => new()
    {
        ("Норма", true), ("Трещины", false), ("Надрывы", false)
    };

    static List<(string, bool)> Select2WheelDamperRu => new()
    {
        ("Ок", true), ("Следы масла", false)
    };

    static List<(string, bool)> MultiselectWheelBearingRu => new()
    {
        ("Ок", true), ("Гул", false), ("Люфт", false)
    };

    static List<(string, bool)> MultiselectDiskBrakeRu => new()
    {
        ("Отлично", true), ("Износ", false), ("Под замену", false)
    };

    static List<(string, bool)> Select2NormNotNormRu => new()
    {
        ("норма", true), ("не норма", false)
    };

    static List<(string, bool)> Select2WorkNotWorkRu => new()
    {
        ("работает", true), ("не работает", false)
    };

    static List<(string, bool)> Select2HasUnderhoodSoundsRu => new()
    {
        ("отсутствует", true), ("присутствует", false)
    };

    static List<(string, bool)> Select2WasClodStartRu => new()
    {
        ("проводился", true), ("не проводился", false)
    };

    static List<(string, bool)> Select2OkBacklashRu => new()
    {
        ("Ок", true), ("Люфт", false)
    };
    
    /// <summary>
    /// Keyed by input type; see MultiValues for the null values and the sharing of list objects
    /// between keys.
    /// </summary>
    static Dictionary<FieldInputType, List<(string, bool)>> MultiValuesRu { get; }


    //Таблицы с заранее прописанными вариантами ответа
    static List<string> TransmissionTypeNamesRu { get; }
    /// <summary>
    /// Private like its neighbours here except PtsNamesRu. These lists are reached through
    /// PickerValues.
    /// </summary>
    static List<string> GearTypeNamesRu { get; }
    /// <summary>
    /// Public, and the same list object that PickerValues holds under FieldId.Pts.
    /// </summary>
    public static List<string> PtsNamesRu { get; }
    static List<string> FuelTypeNamesRu { get; }
    static List<string> BodyTypeNamesRu { get; }
    static List<string> CityNamesRu { get; }
    static List<string> AveragePriceNamesRu { get; }
    static List<string> LawNamesRu { get; }

    /// <summary>
    /// Public dictionary of the live picker lists; only nine field ids are keys.
    /// </summary>
    public static Dictionary<FieldId, List<string>> PickerValues { get; }


    /// <summary>
    /// Does a linear search over DefectUnitNamesRu, comparing UiName with str by the ordinal,
    /// case-sensitive string ==. With no match, FirstOrDefault returns a default pair whose Key is
    /// the enum's first member, AdditionalLighting. So an unknown string gives the same result as
    /// that unit's real name, and callers cannot tell the two apart from the return value.
    /// </summary>
    public static CaltaLix.Data.Defects.DefectUnit GetDefectUnitIntoUi(string str)
    {
        return DefectUnitNamesRu.FirstOrDefault(z => z.Value.UiName == str).Key;
    }
    
    /// <summary>
    /// A plain static field, not a get-only property and not readonly. It is assigned in the static
    /// constructor like the rest of the tables.
    /// </summary>
    private static Dictionary<DefectUnit, FieldName> DefectUnitNamesRu;

    
    
    /// <summary>
    /// Ignores both the field argument and the type argument and returns the same constant text on
    /// every call.
    /// </summary>
    internal static string bi<T>(FieldId field) where T : Enum
    {
        return "Устарело";
    }
}
