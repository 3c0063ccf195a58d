/*
 * Three values, with None as 0 and so the default.
 */
namespace CaltaLix.Models.Types;

public enum SelectYesNo
{
    None, Yes, No
}
