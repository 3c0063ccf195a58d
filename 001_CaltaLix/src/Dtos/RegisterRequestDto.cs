/*
 * Registration request. Under data-annotation validation, FirstName, LastName, Email and Password
 * are required, and Email must also pass the email-address format check. Phone and DeviceInfo may
 * be left null.
 */
using System.ComponentModel.DataAnnotations;

namespace CaltaLix.Dtos
{
    public class RegisterRequestDto
    {
        [Required]
        public string FirstName { get; set; } = null!;

        [Required]
        public string LastName { get; set; } = null!;

        [Required]
        [EmailAddress]
        public string Email { get; set; } = null!;

        [Required]
        public string Password { get; set; } = null!;

        public string? Phone { get; set; }

        /// <summary>
        /// Информация об устройстве (опционально)
        /// </summary>
        public string? DeviceInfo { get; set; }
    }
}
