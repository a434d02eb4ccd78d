/*
 * Maps a login reply by JSON name to the user, the access and refresh tokens and the workspace
 * list; absent fields keep the empty defaults.
 */
using Newtonsoft.Json;

namespace HabitTrack.Desktop.Models;

public class LoginResponse
{
    [JsonProperty("user")]
    public User? User { get; set; }

    [JsonProperty("access_token")]
    public string AccessToken { get; set; } = string.Empty;

    [JsonProperty("refresh_token")]
    public string RefreshToken { get; set; } = string.Empty;

    [JsonProperty("workspaces")]
    public List<Workspace> Workspaces { get; set; } = new();
}
