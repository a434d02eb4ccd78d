/*
 * Maps workspace and workspace member JSON by field name; the workspace Id is read from public_id.
 */
using Newtonsoft.Json;

namespace HabitTrack.Desktop.Models;

public class Workspace
{
    [JsonProperty("public_id")]
    public string Id { get; set; } = string.Empty;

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
    /// Type team gets " (Equipo)"; every other value, unknown ones included, gets " (Personal)".
    /// </summary>
    public override string ToString() => Name + 
        (Type == "team" ? " (Equipo)" : " (Personal)");
}

public class WorkspaceMember
{
    [JsonProperty("id")]
    public string Id { get; set; } = string.Empty;

    [JsonProperty("name")]
    public string Name { get; set; } = string.Empty;

    [JsonProperty("role")]
    public string Role { get; set; } = "member"; // owner, admin, member

    /// <summary>
    /// Only roles owner and admin can edit; the default member role cannot.
    /// </summary>
    [JsonIgnore]
    public bool CanEdit => Role == "owner" || Role == "admin";
}
