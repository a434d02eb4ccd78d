using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using HabitTrack.Desktop.Models;
using HabitTrack.Desktop.Services;
using HabitTrack.Desktop.Utils;

namespace HabitTrack.Desktop.Controllers
{
    /// <summary>
    /// Authentication and sign-up for the desktop client. It has no WinForms dependency, so
    /// it can be unit tested. After a successful login, the user can choose one of their
    /// workspaces, or create or join new ones.
    /// </summary>
    public class AuthController
    {
        public const int MinPasswordLength = 8;

        /// <summary>Symbols that count towards the password's symbol rule.</summary>
        public const string PasswordSymbols = "!@#$%^&*()_-+=[]{};:'\",.<>?/\\|`~";

        private readonly ApiClient _api;

        public AuthController(ApiClient api)
        {
            _api = api;
        }

        public User? CurrentUser { get; private set; }

        /// <summary>
        /// The workspaces of the signed-in user. They are set on login and refreshed after changes.
        /// </summary>
        public List<Workspace> Workspaces { get; private set; } = new List<Workspace>();

        /// <summary>The workspace opened last time, to reopen it instead of showing the picker.</summary>
        public string? LastWorkspaceId { get; private set; }

        public string ErrorMessage { get; private set; } = "";

        /// <summary>Whether a failed call ended a saved session (see <see cref="ApiClient"/>).</summary>
        public bool SessionExpired => _api.SessionExpired;

        /// <summary>
        /// Logs in with email and password. Returns false on failure, with the reason in
        /// <see cref="ErrorMessage"/>.
        /// </summary>
        public async Task<bool> LoginAsync(string email, string password)
        {
            if (string.IsNullOrWhiteSpace(email) || string.IsNullOrWhiteSpace(password))
            {
                ErrorMessage = "Ingresá tu correo y tu contraseña.";
                return false;
            }

            LoginResponse? response = await _api.LoginAsync(email.Trim(), password);
            if (response?.User == null)
            {
                ErrorMessage = _api.LastError ?? "No se pudo iniciar sesión.";
                return false;
            }

            CurrentUser = response.User;
            Workspaces = response.Workspaces;
            SessionCache.Snapshot? cached = SessionCache.Load();
            // The cached last workspace is reused only when it belongs to the same user id, so
            // signing in as another account on this device never reopens someone else's workspace.
            LastWorkspaceId = cached?.User.Id == CurrentUser.Id ? cached?.LastWorkspaceId : null;
            // Saving after LastWorkspaceId is set keeps the cache's last workspace instead of
            // overwriting it with null.
            SaveSession();
            Logger.Info("Inicio de sesión: " + CurrentUser.Email);
            return true;
        }

        /// <summary>
        /// Re-enters the account from stored tokens, so an app launch does not have to ask
        /// again. Returns false when there is no stored session.
        /// </summary>
        public bool TryResumeSession()
        {
            TokenStorage.TokenPair? tokens = TokenStorage.LoadTokens();
            SessionCache.Snapshot? cached = SessionCache.Load();
            // A session needs both stored tokens and a cached user with an id; if either is
            // missing, the user has to log in with a password.
            if (tokens == null || cached == null || string.IsNullOrEmpty(cached.User.Id)) return false;

            // No network call is made here, so resuming works offline; an expired token shows up
            // later through SessionExpired.
            _api.SetAccessToken(tokens.AccessToken);
            CurrentUser = cached.User;
            Workspaces = cached.Workspaces;
            LastWorkspaceId = cached.LastWorkspaceId;
            Logger.Info("Sesión retomada: " + CurrentUser.Email);
            return true;
        }

        /// <summary>
        /// Reloads the workspaces after a change made elsewhere, such as renaming a workspace.
        /// If the reload fails, the list on screen stays as it was.
        /// </summary>
        public async Task<bool> RefreshWorkspacesAsync()
        {
            List<Workspace>? workspaces = await _api.GetWorkspacesAsync();
            // A null list means the call failed, so the current Workspaces and the saved session
            // are kept unchanged.
            if (workspaces == null) return false;

            Workspaces = workspaces;
            SaveSession();
            return true;
        }

        /// <summary>
        /// Closes the session on this device. It forgets the tokens and the cached account, so
        /// the next launch asks for the password again.
        /// </summary>
        public void Logout()
        {
            // Tokens and cache are cleared before CurrentUser is reset, so the log line can still
            // name the account that signed out.
            TokenStorage.ClearTokens();
            SessionCache.Clear();
            Logger.Info("Sesión cerrada: " + CurrentUser?.Email);
            CurrentUser = null;
            Workspaces = new List<Workspace>();
            LastWorkspaceId = null;
        }

        /// <summary>
        /// Creates a workspace and adds it to the list. Returns an error, or null on success.
        /// The user stays signed in when it fails.
        /// </summary>
        public Task<string?> CreateWorkspaceAsync(string name, bool isTeam)
        {
            if (string.IsNullOrWhiteSpace(name)) return Task.FromResult<string?>("Escribí un nombre.");
            return AddWorkspaceAsync(() => _api.CreateWorkspaceAsync(name.Trim(), isTeam));
        }

        /// <summary>Joins a workspace with an invite code. Returns an error, or null on success.</summary>
        public Task<string?> JoinWorkspaceAsync(string code)
        {
            if (string.IsNullOrWhiteSpace(code)) return Task.FromResult<string?>("Escribí el código de invitación.");
            return AddWorkspaceAsync(() => _api.JoinWorkspaceAsync(code.Trim()));
        }

        private async Task<string?> AddWorkspaceAsync(Func<Task<ApiResult>> send)
        {
            ApiResult result = await send();
            if (!result.IsSuccess)
            {
                // SessionExpired is checked first, because an expired session needs a new login
                // rather than a retry.
                if (_api.SessionExpired) return "La sesión venció: volvé a iniciar sesión.";
                // Status code 0 means no response came back, so it is reported as a connection
                // problem and not as a server refusal.
                return result.StatusCode == 0
                    ? "Se necesita conexión a internet."
                    : result.Error ?? $"El servidor rechazó el pedido ({result.StatusCode}).";
            }

            Workspace? created = ApiClient.Unwrap<Workspace>(result.Body);
            // The full reload is preferred; the workspace returned by the server is added by hand
            // only when the reload fails, so it is not listed twice.
            if (!await RefreshWorkspacesAsync() && created != null) Workspaces.Add(created);
            // RememberWorkspace also saves the session, which stores whichever list was kept
            // above.
            if (created != null) RememberWorkspace(created);
            return null;
        }

        /// <summary>Remembers a workspace as the one to reopen on the next launch.</summary>
        public void RememberWorkspace(Workspace workspace)
        {
            LastWorkspaceId = workspace.Id;
            SaveSession();
        }

        /// <summary>Keeps the account for the next launch. Does nothing before a successful login.</summary>
        private void SaveSession()
        {
            // Before login there is no user to key the cache on, so nothing is written.
            if (CurrentUser == null) return;
            SessionCache.Save(new SessionCache.Snapshot
            {
                User = CurrentUser,
                Workspaces = Workspaces,
                LastWorkspaceId = LastWorkspaceId
            });
        }

        /// <summary>
        /// Creates an account and logs in with it. Returns false on failure.
        /// </summary>
        public async Task<bool> RegisterAsync(string name, string email, string password, string confirmation)
        {
            string? error = ValidateRegistration(name, email, password, confirmation);
            if (error != null)
            {
                ErrorMessage = error;
                return false;
            }

            ApiResult result = await _api.RegisterAsync(name.Trim(), email.Trim(), password);
            if (!result.IsSuccess)
            {
                // A 400 is taken to mean the email is already registered; any other unexpected
                // code falls back to the server's error text.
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
            // The untrimmed email is passed on, and LoginAsync trims it itself.
            if (await LoginAsync(email, password)) return true;

            // LoginAsync has already set ErrorMessage, so its reason is kept after the prefix.
            ErrorMessage = "La cuenta se creó, pero no se pudo iniciar sesión: " + ErrorMessage;
            return false;
        }

        /// <summary>
        /// Returns a validation error, or null when the registration data is valid. It is
        /// public so it can be unit tested without any network access.
        /// </summary>
        public static string? ValidateRegistration(string name, string email, string password, string confirmation)
        {
            if (string.IsNullOrWhiteSpace(name)) return "Ingresá tu nombre.";
            // The parsed address must equal the trimmed input, which rejects inputs that
            // MailAddress accepts but changes, such as a display name with angle brackets.
            if (!MailAddress.TryCreate(email.Trim(), out MailAddress? parsed) || parsed.Address != email.Trim()) return "El correo electrónico no es válido.";
            if (password.Length < MinPasswordLength) return $"La contraseña debe tener al menos {MinPasswordLength} caracteres.";
            // Only ASCII letters and digits count, so accented letters such as "Ñ" do not meet the
            // upper or lower case rule.
            if (!password.Any(char.IsAsciiLetterUpper) || !password.Any(char.IsAsciiLetterLower) || !password.Any(char.IsAsciiDigit)) return "La contraseña debe tener mayúsculas, minúsculas y números.";
            if (!password.Any(c => PasswordSymbols.Contains(c))) return "La contraseña debe tener al menos un símbolo, por ejemplo ! @ # $ % * - _ . ?";
            // The confirmation is compared last, so a weak password is reported before a mismatch.
            if (password != confirmation) return "Las contraseñas no coinciden.";
            return null;
        }
    }
}
