using Newtonsoft.Json;

namespace HabitTrack.Desktop.Models;

/// <summary>
/// Representa un usuario de la cuenta pro
/// </summary>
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
    /// Defaults to verified, so a payload without "email_verified" shows no verification notice.
    /// </summary>
    [JsonProperty("email_verified")]
    public bool EmailVerified { get; set; } = true;

    [JsonProperty("created_at")]
    public DateTime CreatedAt { get; set; }

    /// <summary>
    /// Plazo en que debe confirmarse el correo; null si ya está confirmado
    /// o la cuenta aún no recibe periodo de gracia.
    /// </summary>
    [JsonProperty("email_verification_deadline")]
    public DateTime? EmailVerificationDeadline { get; set; }

    /// <summary>
    /// Aviso para confirmar el correo, con el plazo si hay uno; null si no
    /// hay nada pendiente.
    /// </summary>
    public string? VerificationNotice
    {
        get
        {
            // No notice for verified accounts, even if a deadline is still set.
            if (EmailVerified) return null;
            // Without a deadline the message omits the deletion warning.
            if (EmailVerificationDeadline is not { } deadline)
                return $"Confirmá tu correo con el enlace que te enviamos a {Email}.";
            return $"Confirmá tu correo con el enlace que te enviamos a {Email}. " +
                   $"Si no lo confirmás antes del {deadline:dd/MM/yyyy}, la cuenta se elimina.";
        }
    }
}
