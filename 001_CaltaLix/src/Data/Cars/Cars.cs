/*
 * Supplies a built-in brand-to-models table, where each key is a brand name and its list holds
 * that brand's model names, with keys and models in alphabetical order.
 */
namespace CaltaLix.Data.Cars;

/// <summary>
/// Встроенный список марок и моделей
/// </summary>
public static class Cars
{
    /// <summary>
    /// The expression body builds a new dictionary and new lists on every read, so a caller may add
    /// or remove entries without changing what the next reader gets. One model name may sit under
    /// two brands, as Niva does under Chevrolet and Lada.
    /// </summary>
    public static Dictionary<string, List<string>> Data => new()
    {
        { "Audi", new List<string> { "A3", "A4", "A6", "Q3", "Q5", "Q7" } },
        { "BMW", new List<string> { "3 Series", "5 Series", "X1", "X3", "X5" } },
        { "Chevrolet", new List<string> { "Aveo", "Cruze", "Lacetti", "Niva" } },
        { "Ford", new List<string> { "Fiesta", "Focus", "Kuga", "Mondeo" } },
        { "Hyundai", new List<string> { "Creta", "Elantra", "Solaris", "Tucson" } },
        { "Kia", new List<string> { "Ceed", "Optima", "Rio", "Sorento", "Sportage" } },
        { "Lada", new List<string> { "Granta", "Kalina", "Largus", "Niva", "Priora", "Vesta", "XRAY" } },
        { "Mazda", new List<string> { "3", "6", "CX-5" } },
        { "Mercedes-Benz", new List<string> { "C-Class", "E-Class", "GLC", "GLE" } },
        { "Mitsubishi", new List<string> { "ASX", "Lancer", "Outlander", "Pajero" } },
        { "Nissan", new List<string> { "Almera", "Juke", "Qashqai", "X-Trail" } },
        { "Renault", new List<string> { "Duster", "Kaptur", "Logan", "Sandero" } },
        { "Skoda", new List<string> { "Fabia", "Kodiaq", "Octavia", "Rapid" } },
        { "Toyota", new List<string> { "Camry", "Corolla", "Land Cruiser", "RAV4" } },
        { "Volkswagen", new List<string> { "Golf", "Jetta", "Passat", "Polo", "Tiguan" } }
    };
}
