/*
 * Models the authentication replies. ApiEnvelope<T> is the wrapper that every server reply is read
 * into. Its Data holds the payload, such as a LoginResponse or a RefreshResponse, and Success and
 * Error carry the outcome.
 */
using Newtonsoft.Json;

namespace HabitTrack.Desktop.Models
{
    // El servidor responde { success, data: {...}, error }; estas clases
    // modelan solo el contenido de data.

    public class ApiEnvelope<T>
    {
        [JsonProperty("success")]
        public bool Success { get; set; }

        /// <summary>
        /// Data is null, or default for value types, when the reply has no data field, and Unwrap
        /// passes that straight back to the caller.
        /// </summary>
        [JsonProperty("data")]
        public T? Data { get; set; }

        /// <summary>
        /// This is the text that ReadError extracts for failed responses and that becomes
        /// ApiResult.Error.
        /// </summary>
        [JsonProperty("error")]
        public string? Error { get; set; }
    }

    public class LoginResponse
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; } = string.Empty;

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; } = string.Empty;

        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }

        [JsonProperty("user")]
        public User? User { get; set; }

        /// <summary>
        /// LoginAsync overwrites this list with the result of a separate workspaces request, so
        /// whatever the token reply contains here is replaced.
        /// </summary>
        [JsonProperty("workspaces")]
        public List<Workspace>? Workspaces { get; set; }
    }

    /// <summary>
    /// A refresh returns only a new access token, so the caller saves the new access token together
    /// with the refresh token it already had.
    /// </summary>
    public class RefreshResponse
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; } = string.Empty;

        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }
    }

    public class User
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; } = string.Empty;

        [JsonProperty("email")]
        public string Email { get; set; } = string.Empty;

        [JsonProperty("personal_workspace_id")]
        public string? PersonalWorkspaceId { get; set; }
    }
}
