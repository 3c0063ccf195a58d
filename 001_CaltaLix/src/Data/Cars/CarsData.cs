/*
 * Maps string keys to string lists under the JSON key "data", for either System.Text.Json or
 * Newtonsoft.Json.
 */
using System.Text.Json.Serialization;

namespace CaltaLix.Data.Cars;


public class CarsData
{
    [JsonPropertyName("data")]
    [Newtonsoft.Json.JsonProperty("data")]
    public Dictionary<string, List<string>> Data { get; set; }
}
