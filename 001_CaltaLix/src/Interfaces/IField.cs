/*
 * Describes a field by its id, its string value and its FieldId.
 */
using CaltaLix.Models.Field;

namespace CaltaLix.Interfaces;
public interface IField
{
    int Id { get; set; }
    string Value { get; set; }
    FieldId FieldId { get; set; }
}
