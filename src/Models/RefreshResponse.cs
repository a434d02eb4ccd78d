/*
 * Holds the data of a token refresh reply: the new access token and its lifetime value.
 */
using Newtonsoft.Json;

namespace HabitTrack.Desktop.Models;

// Data de POST /auth/refresh (API_CONTRACT.md).
public class RefreshResponse
{
    [JsonProperty("access_token")] public string AccessToken { get; set; } = string.Empty;
    [JsonProperty("access_token_expires_in")] public int ExpiresIn { get; set; }
}
