using Newtonsoft.Json;

namespace HabitTrack.Desktop.Models;

/// <summary>
/// Unidad organizativa del espacio de trabajo: puede ser un proyecto, un
/// objetivo o un contenedor libre, y se anida en una jerarquía ilimitada.
/// </summary>
public class Container
{
    /// <summary>
    /// Upper bound on the container name, in characters.
    /// </summary>
    public const int MaxNameLength = 255;

    [JsonProperty("id")]
    public long Id { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; } = string.Empty;

    [JsonProperty("type")]
    public string Type { get; set; } = "project";

    /// <summary>
    /// Null for a top-level container.
    /// </summary>
    [JsonProperty("parent_id")]
    public long? ParentId { get; set; }

    [JsonProperty("is_default_bucket")]
    public bool IsDefaultBucket { get; set; }

    [JsonIgnore]
    public bool IsProject => Type == "project";

    /// <summary>
    /// Type "objective" is what the client treats as a horizon.
    /// </summary>
    [JsonIgnore]
    public bool IsHorizon => Type == "objective";
}
