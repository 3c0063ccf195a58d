/*
 * Holds two read-only strings, UiName and ReportName, both set once in the constructor.
 */
namespace CaltaLix.Data
{
    public class FieldName
    {
        public FieldName(string uiName, string reportName)
        {
            UiName = uiName;
            ReportName = reportName;
        }

        public string UiName { get; }
        public string ReportName { get; }
    }
}
