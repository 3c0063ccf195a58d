/*
 * PDF record for a report, matched by UniqueId. LastPdfGenerate stays at DateTimeOffset.MinValue
 * until it is set.
 */
namespace CaltaLix.Models.Report
{
    public class ReportPdfState
    {
        public int Id { get; set; }
        public string UniqueId { get; set; }
        public DateTimeOffset LastModifyDateTime { get; set; }
        public PdfState State { get; set; }
        public DateTimeOffset LastPdfGenerate { get; set; } = DateTimeOffset.MinValue;
    }
}
