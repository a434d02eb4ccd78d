using Newtonsoft.Json;

namespace HabitTrack.Desktop.Models;

// Contenedor (carpeta/proyecto/objetivo) tal como lo entrega el servidor.
public class Container
{
    // Largo máximo del nombre de un contenedor.
    public const int MaxNameLength = 255;

    /// <summary>
    /// Server ids are longs; tasks send them back as container_id.
    /// </summary>
    [JsonProperty("id")] public long Id { get; set; }
    [JsonProperty("name")] public string Name { get; set; } = string.Empty;
    [JsonProperty("type")] public string Type { get; set; } = "project";
    [JsonProperty("parent_id")] public long? ParentId { get; set; }
    [JsonProperty("is_default_bucket")] public bool IsDefaultBucket { get; set; }

    // Atajos derivados del tipo.
    [JsonIgnore] public bool IsProject => Type == "project";
    /// <summary>
    /// Type "objective" is what the client shows as a horizon.
    /// </summary>
    [JsonIgnore] public bool IsHorizon => Type == "objective";
}
