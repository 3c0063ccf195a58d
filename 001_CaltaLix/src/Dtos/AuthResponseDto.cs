namespace CaltaLix.Dtos
{
    /// <summary>
    /// Returned after login, registration and refresh. The refresh token is returned alongside the
    /// access token.
    /// </summary>
    public class AuthResponseDto
    {
        /// <summary>
        /// The user fields are nullable, while both tokens are declared non-null and must be set.
        /// </summary>
        public int UserId { get; set; }
        public string? Email { get; set; }
        public string? FirstName { get; set; }
        public string? LastName { get; set; }
        public string? Role { get; set; }

        /// <summary>
        /// Токен доступа (для авторизации запросов)
        /// </summary>
        public string AccessToken { get; set; } = null!;

        /// <summary>
        /// Токен обновления (для получения новых access токенов)
        /// </summary>
        public string RefreshToken { get; set; } = null!;

        /// <summary>
        /// Время жизни access токена в секундах
        /// </summary>
        public long ExpiresIn { get; set; }
    }
}
