/*
 * Integer progress value, named "progress" under both Newtonsoft.Json and System.Text.Json
 * serialization.
 */
using Newtonsoft.Json;
using System;
using System.Text.Json.Serialization;

namespace CaltaLix.Models.Report;

public class ProgressResponse
{
    [JsonProperty("progress")]
    [JsonPropertyName("progress")]
    public int Progress { get; set; }
}
