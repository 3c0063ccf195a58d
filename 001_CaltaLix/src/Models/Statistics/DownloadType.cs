/*
 * String constants for two download kinds, each equal to its own name.
 */
namespace CaltaLix.Models.Statistics;

public static class DownloadType
{
    public const string Report = "Report";
    public const string Dkp = "Dkp";
}
