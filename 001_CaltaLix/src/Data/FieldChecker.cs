/*
 * Cleans up raw text from the VIN and price input fields. Each checker is looked up by field id in
 * Checkers and returns a ValidationResult holding the cleaned value, a validity flag, and
 * SetReturnValue set to true so that value can replace the input.
 */
using CaltaLix.Models.Field;
using System.Globalization;
using System.Text.RegularExpressions;

namespace CaltaLix.Data
{
    public class ValidationResult
    {
        public bool SetReturnValue;
        public bool IsValid = true;
        public string Value = "";
    }

    public static class FieldChecker
    {
        /// <summary>
        /// Проверки и обрезка значений некоторых полей ввода.
        /// </summary>
        public static Dictionary<FieldId, Func<string, FieldModel, ValidationResult>> Checkers { get; } = new()
        {
            { FieldId.Vin, CheckVin },
            { FieldId.Price, CheckPrice }
        };

        public static ValidationResult CheckVin(string str, FieldModel field)
        {
            str ??= "";
            string s = Regex.Replace(str, "[^a-zA-Z0-9]", "").ToUpperInvariant();
            // This runs after upper-casing, so both 'o' and 'O' are dropped. It also runs before
            // truncation, so the 17 characters that are kept never include one.
            s = Regex.Replace(s, "[O]", "");

            ValidationResult vr = new ValidationResult
            {
                SetReturnValue = true,
                Value = s
            };

            if (vr.Value.Length > 17)
            {
                vr.Value = vr.Value.Substring(0, 17);
            }
            vr.IsValid = vr.Value.Length == 17;

            return vr;
        }

        private static ValidationResult CheckPrice(string str, FieldModel field)
        {
            if (str == null)
                str = "";

            int d;
            // An empty or overflowing digit string fails to parse and leaves d at 0, which the
            // "#,#" format renders as an empty string. A parsed value is grouped with spaces, so
            // "1234567 rub" becomes "1 234 567".
            int.TryParse(Regex.Replace(str, "[^0-9]", ""), out d);

            NumberFormatInfo format = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
            format.NumberGroupSeparator = " ";

            return new ValidationResult
            {
                SetReturnValue = true,
                Value = d.ToString("#,#", format),
                IsValid = true
            };
        }
    }
}
