namespace DordeVik.Exchange
{
    /// <summary>
    /// Counters for reports and photos: the number to upload and the number uploaded successfully.
    /// </summary>
    public class UploadStatus
    {
        public int ReportsToUpload { get; set; }   // Отчетов, требующих загрузки
        public int ReportsUploaded { get; set; }   // Отчетов успешно загружено
        public int PhotosToUpload { get; set; }    // Фотографий, требующих загрузки
        public int PhotosUploaded { get; set; }    // Фотографий успешно загружено
    }
}
