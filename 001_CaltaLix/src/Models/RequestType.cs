/*
 * Five request kinds; None is 0 and so the default.
 */
namespace CaltaLix.Models;
public enum RequestType
{
    None,
    GetReportsIds,
    ValidateConnection,
    GetNotExistingPhotos,
    IsVinExist
}
