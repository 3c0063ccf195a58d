/*
 * Report entity whose fields are read and written by FieldId through an indexer. Extensions add
 * JSON export, a short content hash, the stored version number and the ordered visible fields of a
 * category. Constructing with isInit true sets the type, the creation time and a timestamp-based
 * UniqueId before the category fields are filled.
 */
using CaltaLix.Data.Lang;
using CaltaLix.Models.Category;
using CaltaLix.Models.Field;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaLix.Models.Report
{
	public class ReportModel
    {
        [NotMapped] public static int CurrentVersion = 1;

        public int Id { get; set; }
        public int CreatorId { get; set; }
		public string UniqueId { get; set; }
		public ReportType ReportType { get; set; }
        public DateTimeOffset CreatedDateTime { get; set; }
        public ReportState State { get; set; }
        public DateTimeOffset LastModyfyDateTime { get; set; }
        public List<FieldModel> Fields { get; set; } = [];
        /// <summary>
        /// Starts with an empty handler, and OnReportChanged invokes it directly.
        /// </summary>
        public event EventHandler ReportChanged = new((x, y) => { });

        public ReportModel()
		{
        }
        public ReportModel(bool isInit, int creatorId)
        {
            if (isInit)
            {
                ReportType = ReportType.Tiny;
                CreatedDateTime = DateTimeOffset.UtcNow;
                // The "s" format gives the date and time joined by '-', 'T' and ':'. Replacing the
                // separators with '_' gives an id such as report_YYYY_MM_DDThh_mm_ss.
                var stroke = CreatedDateTime.ToString("s").Replace(" ", "_").Replace(".", "_").Replace("-", "_").Replace(":", "_").Replace("/", "_");
                UniqueId = $"report_{stroke}";
                ReportInitializer.InitCategory(this);
			}
            CreatorId = creatorId;
		}

        public int FieldsNotEmptyCount() => 0;

        /// <summary>
        /// Returns the first field with that id, or null if there is none. Setting an id that has
        /// no field does nothing, and setting an existing one fires that field's ValueChanged.
        /// </summary>
        public string? this[FieldId id]
        {
            get => Fields.FirstOrDefault(z => z.FieldId == id)?.Value;  
            set
            {
                var field = Fields.FirstOrDefault(z => z.FieldId == id);
                if(field != null) field.Value = value;
            }
        }

        public void OnReportChanged() => ReportChanged.Invoke(this, null);
    }

    public static class ReportModelExtensions
    {
        public static string ToJson(this ReportModel report) => Newtonsoft.Json.JsonConvert.SerializeObject(report, Newtonsoft.Json.Formatting.Indented);

        public static string GetHash(this ReportModel report)
        {
            var text = ToJson(report);
            using var sha256 = System.Security.Cryptography.SHA256.Create();
            // Hashes the indented JSON as UTF-16 bytes and keeps only the first 4 bytes, so the
            // Base64 result is always 8 characters long.
            return Convert.ToBase64String(sha256.ComputeHash(System.Text.Encoding.Unicode.GetBytes(text))[..4]);
        }

        public static FieldModel? GetFieldModel(this ReportModel report, FieldId fieldId) => report.Fields.FirstOrDefault(z => z.FieldId == fieldId);

        public static int Version(this ReportModel report)
        {
            // Returns 0 when there is no ReportVersion field or when its value is not an integer.
            if (report.Fields.Any(z => z.FieldId == FieldId.ReportVersion) && int.TryParse(report[FieldId.ReportVersion], out var value)) return value;
            return 0;
        }

        public static IEnumerable<FieldModel> GetFieldsByCategoryOrdered(this ReportModel report, CategoryType categoryType) => report.Fields.Where(z => z.GetCategoryType() == categoryType).
            Where(z => z.IsFieldEnabled()).OrderBy(z => z.FieldId.GetViewPosition());
	}
}
