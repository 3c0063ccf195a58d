/*
 * Pairs a FieldId with a string value as a plain holder with no behavior.
 */
using CaltaLix.Models.Field;
using System.Security;

namespace CaltaLix.Models.Types
{
    public class FieldIdWithString
    {
        public FieldId FieldId { get; set; }
        public string Str { get; set; }
    }
}
