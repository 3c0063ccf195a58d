namespace CaltaLix.Models.Category;

/// <summary>
/// Values are explicit in places: FinishShort is 7, Saloon is 5 and History is 10. A new implicit
/// member after History would become 11 and clash with SuspensionShort.
/// </summary>
public enum CategoryType
{
    Common, //Общее
    Inspection, //Осмотр при дневном свете по кругу
    Criminal, //Криминалистика
    Underhood = 4, //Под капотом
    Saloon,
    Suspension = 8,
    CompDiag = 9,
    History,
    FinishShort = 7,
    SuspensionShort = 11,
    System = 666,
}
