using Newtonsoft.Json;

namespace HabitTrack.Desktop.Models;

/// <summary>
/// Representa un grupo (uno o varios contenedores)
/// </summary>
public class Workspace
{
    /// <summary>
    /// Id público del grupo (los grupos ya no llevan Id numérico separado).
    /// </summary>
    [JsonProperty("public_id")]
    public string Id { get; set; } = string.Empty;

    /// <summary>
    /// Type is compared against "team"; any other value, including unknown ones, displays as
    /// personal.
    /// </summary>
    [JsonProperty("name")]
    public string Name { get; set; } = string.Empty;

    [JsonProperty("description")]
    public string? Description { get; set; }

    [JsonProperty("type")]
    public string Type { get; set; } = "personal";

    [JsonProperty("created_at")]
    public DateTime CreatedAt { get; set; }

    [JsonProperty("member_count")]
    public int MemberCount { get; set; }

    /// <summary>
    /// Example: Name "Casa" with Type "team" shows "Casa (Equipo)".
    /// </summary>
    public override string ToString() => $"{Name} ({(Type == "team" ? "Equipo" : "Personal")})";
}

/// <summary>
/// Persona asignable a una tarea
/// </summary>
public record Assignee(
    string? Id,
    string Name)
{
    /// <summary>
    /// Opción "sin asignar"
    /// </summary>
    public static readonly Assignee None = new(null, "(Sin asignar)");

    public override string ToString() => Name;
}

/// <summary>
/// Miembro del grupo
/// </summary>
public class WorkspaceMember
{
    /// <summary>
    /// Members without "role" default to "member", which cannot edit.
    /// </summary>
    [JsonProperty("id")]
    public string Id { get; set; } = string.Empty;

    [JsonProperty("name")]
    public string Name { get; set; } = string.Empty;

    [JsonProperty("role")]
    public string Role { get; set; } = "member";

    /// <summary>
    /// Computed from Role and not serialized, so cached member JSON carries only the role.
    /// </summary>
    [JsonIgnore]
    public bool CanEdit => Role == "owner" || Role == "admin";
}
