/*
 * Turns JSON text into a SelectYesNo and falls back to SelectYesNo.None when the text is null,
 * blank or fails to deserialize.
 */
using Newtonsoft.Json;

namespace CaltaLix.Models.Types
{
    public static class SelectYesNoFabric
    {
        public static SelectYesNo FromString(string str)
        {
            SelectYesNo res = SelectYesNo.None;
            try
            {
                if (!string.IsNullOrWhiteSpace(str))
                {
                    res = JsonConvert.DeserializeObject<SelectYesNo>(str);
                }
            }
            catch { }

            return res;
        }
    }
}
