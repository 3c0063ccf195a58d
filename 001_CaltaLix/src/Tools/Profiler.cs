using System.Diagnostics;

namespace CaltaLix.Tools
{
    public sealed class Profiler
    {
        private readonly bool _enabled;
        private readonly Stopwatch _stopwatch = new();

        public Profiler(bool enabled)
        {
            _enabled = enabled;
            // The timer starts at construction even when disabled, so a later restart measures
            // from here.
            _stopwatch.Start();
        }

        /// <summary>
        /// Restarts the timer if enabled.
        /// For methods, call it at the start.
        /// </summary>
        /// <param name="str"></param>
        public void FromLastTimeMs(string str)
        {
            // When disabled, the timer keeps running untouched and the string is ignored.
            if (!_enabled) return;

            _stopwatch.Restart();
        }
    }
}
