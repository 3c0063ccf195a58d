/*
 * Request with a required RefreshToken string, checked by data-annotation validation, plus an
 * optional DeviceInfo.
 */
using System.ComponentModel.DataAnnotations;

namespace CaltaLix.Dtos
{
    public class RefreshTokenRequestDto
    {
        [Required]
        public string RefreshToken { get; set; } = null!;

        /// <summary>
        /// Информация об устройстве (опционально)
        /// </summary>
        public string? DeviceInfo { get; set; }
    }
}
