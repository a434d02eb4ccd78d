using System.Collections.Generic;
using Newtonsoft.Json;

namespace HabitTrack.Desktop.Models;

// Respuesta de login.
// Viene envuelta en el sobre: { success, data: { user, access_token, refresh_token, workspaces } }.
public class LoginResponse
{
    /// <summary>
    /// null! marks that User is expected to be filled by deserialization; a response without "user"
    /// leaves it null.
    /// </summary>
    [JsonProperty("user")] public User User { get; set; } = null!;
    [JsonProperty("access_token")] public string AccessToken { get; set; } = string.Empty;
    [JsonProperty("refresh_token")] public string RefreshToken { get; set; } = string.Empty;
    /// <summary>
    /// Workspaces defaults to an empty list when the field is absent.
    /// </summary>
    [JsonProperty("workspaces")] public List<Workspace> Workspaces { get; set; } = new();
}
