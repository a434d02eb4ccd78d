using Newtonsoft.Json;

namespace HabitTrack.Desktop.Models;

public class User
{
    [JsonProperty("id")]
    public string Id { get; set; } = string.Empty;

    [JsonProperty("email")]
    public string Email { get; set; } = string.Empty;

    [JsonProperty("name")]
    public string Name { get; set; } = string.Empty;

    [JsonProperty("avatar_url")]
    public string? Avatar { get; set; }

    /// <summary>
    /// Defaults to true, so a response without this field shows no verification notice.
    /// </summary>
    [JsonProperty("email_verified")]
    public bool EmailVerified { get; set; } = true;

    /// <summary>
    /// Read only when EmailVerified is false. Without it, the notice leaves out the deletion
    /// warning. It is shown as dd/MM/yyyy.
    /// </summary>
    [JsonProperty("email_verification_deadline")]
    public DateTime? EmailVerificationDeadline { get; set; }

    [JsonProperty("created_at")]
    public DateTime CreatedAt { get; set; }

    /// <summary>
    /// Aviso a mostrar en el acceso y en Configuración mientras el correo no
    /// esté confirmado; null cuando la cuenta ya está verificada.
    /// </summary>
    public string? VerificationNotice => EmailVerified
        ? null
        : EmailVerificationDeadline is { } deadline
            ? $"Confirmá tu correo con el enlace que te enviamos a {Email}. " +
              $"Si no lo confirmás antes del {deadline:dd/MM/yyyy}, la cuenta se elimina."
            : $"Confirmá tu correo con el enlace que te enviamos a {Email}.";
}
