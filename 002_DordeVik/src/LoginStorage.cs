/*
 * Keeps the current user in State and mirrors AuthService: an authenticated event rebuilds the
 * user from the service's properties, and a logout event clears it. LoadLoginAsync must run first
 * at startup. It initializes AuthService and, if no session exists, does a one-time migration of a
 * JSON user saved in SecureStorage. LogoffAsync signs out, clears that storage, resets State and
 * navigates to the login route. Login and registration only forward to AuthService; State changes
 * through the event.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DordeVik.Interfaces;
using DordeVik.Services;
using DordeVik.Views.Login;
using CaltaLix.Data;
using CaltaLix.Models.User;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;

namespace DordeVik
{
    public class LoginStorage
    {
        private readonly ILogger<LoginStorage> _logger;
        private readonly AuthService _authService;
        /// <summary>
        /// Legacy keys: they are only read during migration and removed afterwards or on logoff.
        /// </summary>
        private const string SecureStorageUserKey = "user_data";
        private const string SecureStorageLoginTimeKey = "login_time";

        /// <summary>
        /// LogoffAsync replaces the whole object, while other paths only set State.User. Code
        /// holding an earlier State reference therefore keeps the old instance.
        /// </summary>
        public LoginState State { get; private set; } = new LoginState();

        public LoginStorage(LoggingService loggingService, AuthService authService)
        {
            _logger = loggingService.CreateLogger<LoginStorage>();
            _authService = authService;
            // Registered as a singleton, so this subscription lasts for the app's lifetime.
            _authService.AuthenticationStateChanged += OnAuthenticationStateChanged;
        }

        private void OnAuthenticationStateChanged(object sender, bool isAuthenticated)
        {
            if (isAuthenticated)
            {
                UpdateUserFromAuthService();
            }
            else
            {
                State.User = null;
            }
        }

        private void UpdateUserFromAuthService()
        {
            // A null UserId becomes 0, and a null name gives empty first and last names. The name
            // is split on single spaces and only the first two words are used: "Anna Maria
            // Petrova" gives FirstName "Anna" and LastName "Maria".
            var newUser = new CaltaLix.Models.User.UserModel()
            {
                Id = _authService.UserId.GetValueOrDefault(),
                Email = _authService.UserEmail,
                FirstName = _authService.UserName?.Split(' ').FirstOrDefault() ?? "",
                LastName = _authService.UserName?.Split(' ').Skip(1).FirstOrDefault() ?? ""
            };
            
            // The user is replaced only when Id or Email differs. A name-only change keeps the
            // existing object and its old names.
            if (State.User == null || 
                State.User.Id != newUser.Id || 
                State.User.Email != newUser.Email)
            {
                State.User = newUser;
            }
        }

        /// <summary>
        /// Returns the user that was also placed in State, or null when nobody is signed in or
        /// loading fails.
        /// </summary>
        public async Task<UserModel> LoadLoginAsync()
        {
            try
            {
                // Инициализируем сервис авторизации
                await _authService.InitializeAsync();
                
                // Даем время на обработку deep links и обновления кэша
                await Task.Delay(50);
                
                // Проверяем статус авторизации
                if (_authService.IsAuthenticated)
                {
                    UpdateUserFromAuthService();
                    return State.User;
                }
                else
                {
                    // Если не авторизован, пробуем загрузить из старого хранилища для миграции
                    var stored = await SecureStorage.GetAsync(SecureStorageUserKey);
                    // The migrated user is placed in State even though AuthService holds no
                    // session. The keys are removed only after deserialization succeeds. If the
                    // JSON is malformed, the catch runs, the keys stay and migration is tried
                    // again on the next start.
                    if (!string.IsNullOrEmpty(stored))
                    {
                        // Пытаемся мигрировать старые данные
                        var user = JsonConvert.DeserializeObject<UserModel>(stored);
                        // Очищаем старые данные после попытки миграции
                        SecureStorage.Remove(SecureStorageUserKey);
                        SecureStorage.Remove(SecureStorageLoginTimeKey);
                        State.User = user;
                        return user;
                    }
                    else
                    {
                        State.User = null;
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including in AuthService initialization, is treated as signed out.
                _logger.LogError(ex, "Failed to load login");
                State.User = null;
                return null;
            }
        }

        /// <summary>
        /// State is reset and navigation happens even when logout or storage removal throws.
        /// </summary>
        public async Task LogoffAsync()
        {
            try
            {
                await _authService.LogoutAsync();
                SecureStorage.Remove(SecureStorageUserKey);
                SecureStorage.Remove(SecureStorageLoginTimeKey);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to logout");
            }
            
            State = new LoginState();
            
            // Shell.Current is null while the loading page is still the window's content, so
            // navigation is skipped then.
            if (Shell.Current != null)
            {
                await Shell.Current.GoToAsync("//LoginPage");
            }
        }

        /// <summary>
        /// Выполняет вход пользователя
        /// </summary>
        /// <param name="email">Email пользователя</param>
        /// <param name="password">Пароль пользователя</param>
        /// <returns>Кортеж с результатом авторизации</returns>
        public async Task<(bool success, string error)> LoginAsync(string email, string password)
        {
            // Does not touch State; the user appears there only when AuthService raises
            // AuthenticationStateChanged.
            return await _authService.LoginAsync(email, password);
        }

        /// <summary>
        /// Выполняет регистрацию нового пользователя
        /// </summary>
        /// <param name="firstName">Имя пользователя</param>
        /// <param name="lastName">Фамилия пользователя</param>
        /// <param name="email">Email для регистрации</param>
        /// <param name="password">Пароль для регистрации</param>
        /// <param name="phone">Номер телефона (опционально)</param>
        /// <returns>Кортеж с результатом регистрации</returns>
        public async Task<(bool success, string error)> RegisterAsync(string firstName, string lastName, string email, string password, string? phone = null)
        {
            return await _authService.RegisterAsync(firstName, lastName, email, password, phone);
        }
    }
}
