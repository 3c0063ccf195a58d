/*
 * Builds display text for a multiselect control: a header that joins the names of the selected
 * items, or a placeholder when none are selected. It also picks one of four icon file names from
 * the combination of two flags.
 */
using CaltaLix.Models.Types;
using Newtonsoft.Json;

namespace DordeVik.Components.Multiselect;

public class MultiselectHelper
{
    public static string HeaderText(IEnumerable<StringWithBool> values)
    {
        var selectedValues = values.Where(z => z.Selected).Select(z => z.Name).ToList();

        if (!selectedValues.Any())
            return "Выбери...";

        // Every name is followed by a separator, so selecting A and B gives "A, B, " with the
        // separator left on the end.
        return selectedValues.Aggregate("", (current, name) => current + (name + ", "));
    }

    public static string GetImageName(bool isOk, bool isSelect)
    {
        if (isOk && isSelect)
            return "ok_green.png";

        else if (isOk && !isSelect)
            return "ok_grey.png";

        else if (!isOk && isSelect)
            return "cross_red.png";

        else
            return "cross_grey.png";
    }
}
