/*
 * Two name targets: UiMobile is 0 and Report is 1.
 */
namespace CaltaLix.Data.Lang;
public enum NameTarget
{
    UiMobile = 0,
    Report = 1,
}
