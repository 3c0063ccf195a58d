/*
 * Carries report, DKP and total download counts for one year and month, along with a month name.
 */
namespace CaltaLix.Dtos
{
    public class MonthlyStatisticDto
    {
        public int Year { get; set; }
        public int Month { get; set; }
        public string MonthName { get; set; } = null!;
        public int ReportDownloads { get; set; }
        public int DkpDownloads { get; set; }
        public int TotalDownloads { get; set; }
    }
}
