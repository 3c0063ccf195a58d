/*
 * Describes a category by id, name, CategoryType and a list of fields of type T.
 */
using CaltaLix.Models.Category;

namespace CaltaLix.Interfaces;
public interface ICategory<T> where T : IField
{
    int Id { get; set; }
    string Name { get; set; }
    CategoryType Type { get; set; }
    List<T> Fields { get; set; }
}
