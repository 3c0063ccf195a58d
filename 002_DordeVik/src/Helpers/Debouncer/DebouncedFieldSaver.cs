using DordeVik.Services;
using CaltaLix.Models;
using CaltaLix.Services;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using System;
using System.Threading.Tasks;

namespace DordeVik.Helpers.Debouncer
{
    /// <summary>
    /// Saves one form field after typing pauses, and only when the text's hash differs from the
    /// last saved or loaded value.
    /// </summary>
    public class DebouncedFieldSaver : IDisposable
    {
        private readonly DordeVik.Helpers.Debouncer.Debouncer _debouncer;
        private readonly Func<string, Task> _saveAction;
        public string FieldName { get; }

        private readonly TimeSpan _delay;
        private readonly ILogger _logger = App.GetService<LoggingService>().CreateLogger<DebouncedFieldSaver>();

        // Хеш последних сохранённых данных (для сравнения при debounce)
        private string _lastHash = "";
        // Текущие данные (для уже scheduled сохранения)
        private string _currentValue = "";

        public DebouncedFieldSaver(
            Func<string, Task> saveAction,
            TimeSpan? delay,
            string fieldName)
        {
            FieldName = fieldName;
            // Defaults to 800 ms when no delay is given, which is longer than the 500 ms default
            // of Debouncer.
            _delay = delay ?? TimeSpan.FromMilliseconds(800);
            _debouncer = new DordeVik.Helpers.Debouncer.Debouncer(_delay);
            _saveAction = saveAction;
        }

        /// <summary>
        /// Сохранить последний хеш (вызывается при загрузке данных из БД)
        /// </summary>
        public void InitializeHash(string initialValue)
        {
            // Call this after loading from the database so the first debounce or flush skips
            // saving unchanged loaded text.
            _currentValue = initialValue ?? "";
            _lastHash = HashCacheService.ComputeHash(_currentValue);
        }

        /// <summary>
        /// Вызывается при каждом изменении текста в TextBox.
        /// </summary>
        public void SaveWithDebounce(string value)
        {
            // Stored for FlushPendingSavesAsync, which can save before the debounce timer has
            // fired.
            _currentValue = value ?? "";

            _debouncer.Debounce(async () =>
            {
                // Hashes the value captured in this call; a newer keystroke cancels this callback
                // before it runs.
                var currentHash = HashCacheService.ComputeHash(value ?? "");

                // Сравниваем хеш с последним сохранённым
                if (currentHash == _lastHash)
                {
                    _logger.LogDebug("[DebouncedSaver] Данные не изменились, сохранение пропущено");
                    return; // Не сохраняем, если хеш не изменился
                }

                // The hash is updated before awaiting the save and cleared if the save fails, so
                // a flush retries the same text.
                _lastHash = currentHash; // Обновляем хеш перед сохранением

                try
                {
                    await _saveAction(value);
                    // The log shows only the first 50 characters and the first 8 hash characters.
                    _logger.LogDebug($"[DebouncedSaver] Сохранено: {value?.Substring(0, Math.Min(value.Length, 50))}..., Hash: {currentHash.Substring(0, 8)}");
                }
                catch (Exception ex)
                {
                    // Save errors are logged and not rethrown, so the debounce callback never
                    // faults.
                    _logger.LogDebug($"[DebouncedSaver] Ошибка сохранения: {ex.Message}");
                    _lastHash = "";
                }
            });
        }

        public void Cancel()
        {
            _debouncer.Cancel();
        }

        /// <summary>
        /// Немедленно сохраняет данные, если они были изменены, и отменяет pending debounce.
        /// Вызывается при навигации с экрана.
        /// </summary>
        public async Task FlushPendingSavesAsync()
        {
            // Отменяем pending debounce task
            _debouncer.Cancel();

            // Проверяем, изменился ли хеш с последнего сохранения
            var currentHash = HashCacheService.ComputeHash(_currentValue ?? "");
            // Nothing is saved when the latest text matches the last saved or loaded hash.
            if (currentHash != _lastHash)
            {
                _lastHash = currentHash;

                try
                {
                    await _saveAction(_currentValue);
                    _logger.LogDebug($"[DebouncedSaver] FlushPendingSaves: saved {_currentValue?.Substring(0, Math.Min(_currentValue.Length, 50))}..., Hash: {currentHash.Substring(0, 8)}");
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, $"[DebouncedSaver] FlushPendingSaves: error saving");
                    _lastHash = "";
                }
            }
        }

        public void Dispose()
        {
            _debouncer?.Dispose();
        }
    }
}
