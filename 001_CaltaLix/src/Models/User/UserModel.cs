/*
 * Plain data record of an application user: identifiers, contact details, role and a password
 * field.
 */
namespace CaltaLix.Models.User
{
    /// <summary>
    /// Пользователь приложения
    /// </summary>
    public class UserModel
    {
        public int Id { get; set; }
        public string Email { get; set; } = string.Empty;
        public string FirstName { get; set; } = string.Empty;
        public string LastName { get; set; } = string.Empty;
        public string Phone { get; set; } = string.Empty;
        /// <summary>
        /// RegistrationPage passes this value as the password argument of RegisterAsync.
        /// </summary>
        public string PasswordHash { get; set; } = string.Empty;
        public Role Role { get; set; }
    }
}
