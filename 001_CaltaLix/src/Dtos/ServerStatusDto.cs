namespace CaltaLix.Dtos
{
    /// <summary>
    /// DTO для ответа со статусом сервера
    /// </summary>
    public class ServerStatusDto
    {
        /// <summary>
        /// Версия приложения сервера
        /// </summary>
        public string AppVersion { get; set; } = string.Empty;
    }
}
