namespace CaltaLix.Helpers
{
    /// <summary>
    /// The returned paths use forward slashes whatever the host OS separator is.
    /// </summary>
    internal static class PathHelper
    {
        /// <summary>
        /// Путь к директории отчётов на сервере.
        /// Начинается и заканчивается прямым слэшом
        /// </summary>
        public static string GetReportsPath()
            => "/reports/";

        /// <summary>
        /// Путь к папке с фотографиями для отчёта.
        /// Начинается и заканчивается прямым слэшом
        /// </summary>
        public static string GetReportPhotosFolder(string uniqueId)
            => Path.Combine(GetReportsPath(), uniqueId + "/Photo/");
    }
}
