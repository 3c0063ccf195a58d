/*
 * Request with a required Email that must also look like an email address, a required Password,
 * and an optional DeviceInfo.
 */
using System.ComponentModel.DataAnnotations;

namespace CaltaLix.Dtos
{
    public class LoginRequestDto
    {
        [Required]
        [EmailAddress]
        public string Email { get; set; } = null!;

        [Required]
        public string Password { get; set; } = null!;

        /// <summary>
        /// Информация об устройстве (опционально)
        /// </summary>
        public string? DeviceInfo { get; set; }
    }
}
