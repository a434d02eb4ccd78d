using System.Net.Mail;
using HabitTrack.Desktop.Models;
using HabitTrack.Desktop.Services;
using HabitTrack.Desktop.Utils;

namespace HabitTrack.Desktop.Controllers;

/// <summary>
/// Controlador de autenticación. No abre formularios: expone el estado y la
/// lógica, y la pantalla reacciona leyéndolo.
/// </summary>
public class AuthController
{
    /// <summary>Longitud mínima de la contraseña.</summary>
    public const int MinPasswordLength = 8;

    /// <summary>Símbolos admitidos en la contraseña.</summary>
    public const string PasswordSymbols = "!@#$%^&*()_-+=[]{};:'\",.<>?/\\|`~";

    private readonly ApiClient _api;

    public User? CurrentUser { get; private set; }
    public List<Workspace> Workspaces { get; private set; } = [];
    /// <summary>Último error, ya en lenguaje humano, para mostrar bajo el botón.</summary>
    public string ErrorMessage { get; private set; } = "";

    public AuthController(ApiClient api)
    {
        _api = api;
    }

    public async Task<bool> LoginAsync(string email, string password)
    {
        if (string.IsNullOrWhiteSpace(email) || string.IsNullOrWhiteSpace(password))
        {
            ErrorMessage = "Ingresá tu correo y tu contraseña.";
            return false;
        }

        // The email is trimmed before sending, but the password is sent exactly as typed, since
        // spaces may belong to it.
        LoginResponse? result = await _api.LoginAsync(email.Trim(), password);
        // A null result or a response without a user both count as failure, and CurrentUser and
        // Workspaces then keep their previous values.
        if (result == null || result.User == null)
        {
            // ApiClient ya dejó armado un mensaje legible.
            ErrorMessage = _api.LastError ?? "No se pudo iniciar sesión.";
            return false;
        }

        CurrentUser = result.User;
        Workspaces = result.Workspaces;
        Logger.Info("Inicio de sesión: " + CurrentUser.Email);
        return true;
    }

    /// <summary>
    /// Vuelve a pedir los workspaces al servidor. False si no se pudieron
    /// obtener; en ese caso se conserva la lista anterior.
    /// </summary>
    public async Task<bool> RefreshWorkspacesAsync()
    {
        List<Workspace>? refreshed = await _api.GetWorkspacesAsync();
        if (refreshed == null)
        {
            return false;
        }

        Workspaces = refreshed;
        return true;
    }

    public async Task<bool> RegisterAsync(string name, string email, string password, string confirmation)
    {
        string? validationError = ValidateRegistration(name, email, password, confirmation);
        if (validationError != null)
        {
            ErrorMessage = validationError;
            return false;
        }

        ApiResult result = await _api.RegisterAsync(name.Trim(), email.Trim(), password);
        if (!result.IsSuccess)
        {
            // Status 0 stands for no response at all; 400 is read as an existing account, so any
            // other 400 cause shows the same message.
            ErrorMessage = result.StatusCode switch
            {
                0 => "No se pudo conectar con el servidor.",
                400 => "Ya existe una cuenta con ese correo.",
                429 => "Demasiados intentos. Esperá unos minutos e intentá de nuevo.",
                _ => result.Error ?? $"Error del servidor ({result.StatusCode}).",
            };
            return false;
        }

        Logger.Info("Cuenta creada: " + email.Trim());
        // Tras registrarse se inicia sesión con lo recién cargado.
        if (await LoginAsync(email, password))
        {
            return true;
        }

        // LoginAsync has already set ErrorMessage, so it is kept after this prefix to explain why
        // the automatic sign-in failed.
        ErrorMessage = "La cuenta se creó, pero no se pudo iniciar sesión: " + ErrorMessage;
        return false;
    }

    /// <summary>
    /// Reglas de registro (nombre obligatorio, correo válido, mínimo de
    /// caracteres, mayúsculas, minúsculas, números, un símbolo, y
    /// confirmación igual) para rechazar datos inválidos antes de llamar al
    /// servidor.
    /// </summary>
    public static string? ValidateRegistration(string name, string email, string password, string confirmation)
    {
        if (string.IsNullOrWhiteSpace(name))
        {
            return "Ingresá tu nombre.";
        }

        // The parsed address must equal the trimmed input, so display-name forms that MailAddress
        // accepts are rejected here.
        if (!MailAddress.TryCreate(email.Trim(), out MailAddress? parsed) || parsed.Address != email.Trim())
        {
            return "El correo electrónico no es válido.";
        }

        if (password.Length < MinPasswordLength)
        {
            return $"La contraseña debe tener al menos {MinPasswordLength} caracteres.";
        }

        // Only ASCII letters and digits count, so accented letters such as "Á" do not meet the
        // upper or lower case rule.
        bool hasUpper = password.Any(char.IsAsciiLetterUpper);
        bool hasLower = password.Any(char.IsAsciiLetterLower);
        bool hasDigit = password.Any(char.IsAsciiDigit);
        if (!hasUpper || !hasLower || !hasDigit)
        {
            return "La contraseña debe tener mayúsculas, minúsculas y números.";
        }

        // Every rule must pass, so "Abcdef12" is refused for lacking a symbol, while "Abcdef1!" is
        // accepted.
        bool hasSymbol = password.Any(c => PasswordSymbols.Contains(c));
        if (!hasSymbol)
        {
            return "La contraseña debe tener al menos un símbolo, por ejemplo ! @ # $ % * - _ . ?";
        }

        // Confirmation is checked last, so a weak password reports its strength problem before any
        // mismatch.
        if (password != confirmation)
        {
            return "Las contraseñas no coinciden.";
        }

        return null;
    }

    public void Logout()
    {
        // Tokens are cleared before CurrentUser is reset, so the log line can still show the
        // email.
        TokenStorage.ClearTokens();
        Logger.Info("Sesión cerrada: " + CurrentUser?.Email);
        CurrentUser = null;
        Workspaces = [];
    }
}
