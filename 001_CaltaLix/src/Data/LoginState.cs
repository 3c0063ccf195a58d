using CaltaLix.Models.User;

namespace CaltaLix.Data
{
    /// <summary>
    /// Определяет является ли текущий пользователь зарегистрированным в базе
    /// путём проверки наличия e-mail.
    /// </summary>
    public class LoginState
    {
        UserModel? _user = null;

        /// <summary>
        /// Login is judged only by a non-blank e-mail. A user with a whitespace-only e-mail counts
        /// as logged out.
        /// </summary>
        public bool IsLogined => !string.IsNullOrWhiteSpace(User?.Email);

        public UserModel? User
        {
            get => _user;
            // Raises UserChanged on every assignment, even when the same user or null is set
            // again.
            set
            {
                _user = value;
                UserChanged?.Invoke(this, _user);
            }
        }

        /// <summary>
        /// Starts with an empty handler, so invoking the event never finds it null unless it is
        /// reassigned.
        /// </summary>
        public event EventHandler<UserModel?>
            UserChanged = (x, y) => { };
    }
}
