/*
 * Removes parentheses, hyphens and plus signs from a phone string; null input gives null.
 */
using CaltaLix.Models;
using CaltaLix.Services;

namespace DordeVik.Helpers
{
    public static class PhoneHelpers
    {
        public static string? PhoneCleanup(string phone)
        {
            return phone?.Replace("(", "").Replace(")", "").Replace("-", "").Replace("+", "");
        }
    }
}
