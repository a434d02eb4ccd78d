/*
 * Wraps the calls to the server's REST API behind one HttpClient whose default Authorization
 * header carries the current access token. Login stores the tokens and then loads the workspace
 * list. Other calls go through SendJsonAsync, which on a 401 tries the stored refresh token once
 * and repeats the request. Responses arrive in a {data,error} envelope, and Unwrap and ReadError
 * pull out either part without throwing when a body is not that envelope. Failures come back as
 * null or an ApiResult, and LastError and SessionExpired stay on the instance for the caller to
 * read.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using HabitTrack.Desktop.Models;
using HabitTrack.Desktop.Utils;
using LoginResponse = HabitTrack.Desktop.Models.LoginResponse;

namespace HabitTrack.Desktop.Services
{
    public class ApiClient
    {
        /// <summary>
        /// Shared by all requests of this instance. Its default headers hold the bearer token, so a
        /// token set during one call applies to every later call.
        /// </summary>
        private readonly HttpClient _httpClient;

        /// <summary>
        /// User-facing message from the last failed login. Only LoginAsync sets it, and a later
        /// successful login does not clear it.
        /// </summary>
        public string? LastError { get; private set; }

        // sesión vencida de verdad: access y refresh vencidos o revocados (no una red caída)
        public bool SessionExpired { get; private set; }

        /// <summary>
        /// Replaces the Authorization header for all later requests. It is called after login and
        /// after each successful refresh.
        /// </summary>
        public void SetAccessToken(string token)
        {
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        }

        // La API responde dentro de un sobre {data,error}: se desenvuelve con Unwrap.
        public async Task<LoginResponse?> LoginAsync(string email, string password)
        {
            // Any exception lands in the catch below and reads as a connection failure. That
            // includes the cancellation thrown when the 30-second timeout set in the constructor
            // runs out.
            try
            {
                var body = new { email, password, clientType = Config.ClientType };
                var response = await _httpClient.PostAsync(Config.Endpoints.AuthToken, JsonContent(body));
                var json = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    Logger.Error($"Login falló: {(int)response.StatusCode} - {json}");
                    // Maps the status to a message. 401 means bad credentials and 429 gets a wait
                    // message. Any code of 500 or above, such as 503, gets a server message that
                    // includes the code. Anything else, such as 400, uses the envelope's error
                    // text or else a generic rejection with the code.
                    LastError = response.StatusCode switch
                    {
                        HttpStatusCode.Unauthorized => "Correo o contraseña incorrectos.",
                        (HttpStatusCode)429 => "Demasiados intentos. Esperá 15 minutos e intentá de nuevo.",
                        var code when (int)code >= 500 => $"El servidor tuvo un problema ({(int)code}). Probá de nuevo en unos minutos.",
                        _ => ReadError(json) ?? $"El servidor rechazó el inicio de sesión ({(int)response.StatusCode}).",
                    };
                    return null;
                }

                var login = Unwrap<LoginResponse>(json);
                // A success status is still treated as a failed login when the body is not the
                // envelope or carries no access token.
                if (login == null || string.IsNullOrEmpty(login.AccessToken))
                {
                    Logger.Error("Respuesta de login inválida");
                    LastError = "Respuesta inválida del servidor.";
                    return null;
                }

                // The header and stored tokens are set before the workspace call because that call
                // goes through SendJsonAsync and needs the new token. They stay in place even if
                // the workspace load then fails and this method returns null.
                SetAccessToken(login.AccessToken);
                TokenStorage.SaveTokens(login.AccessToken, login.RefreshToken);
                SessionExpired = false;

                var workspaces = await GetWorkspacesAsync();
                if (workspaces == null)
                {
                    LastError = "Se inició sesión, pero no se pudieron cargar tus workspaces. Probá de nuevo.";
                    return null;
                }
                login.Workspaces = workspaces;
                return login;
            }
            catch (Exception ex)
            {
                Logger.Error("Error en solicitud de login", ex);
                LastError = "No se pudo conectar con el servidor.";
                return null;
            }
        }

        /// <summary>
        /// Refresh is turned off here, so a 401 from registration is returned as is and no token
        /// renewal is attempted.
        /// </summary>
        public Task<ApiResult> RegisterAsync(string name, string email, string password) =>
            SendJsonAsync(HttpMethod.Post, Config.Endpoints.Register,
                new { name, email, password, clientType = Config.ClientType }, allowTokenRefresh: false);

        /// <summary>
        /// Trades a refresh token for a new access token and stores that same refresh token again
        /// next to it. Only a 401 marks the session expired. Other statuses and exceptions just
        /// return null, so a dropped network does not force a new login.
        /// </summary>
        public async Task<RefreshResponse?> RefreshTokenAsync(string refreshToken)
        {
            try
            {
                var response = await _httpClient.PostAsync(Config.Endpoints.AuthRefresh, JsonContent(new { refreshToken }));
                if (!response.IsSuccessStatusCode)
                {
                    Logger.Error($"Renovación de token falló: {(int)response.StatusCode}");
                    if (response.StatusCode == HttpStatusCode.Unauthorized) SessionExpired = true;
                    return null;
                }
                var refresh = Unwrap<RefreshResponse>(await response.Content.ReadAsStringAsync());
                // When the body is not the envelope, refresh is null and the current header and
                // stored tokens are left unchanged.
                if (refresh != null)
                {
                    SetAccessToken(refresh.AccessToken);
                    TokenStorage.SaveTokens(refresh.AccessToken, refreshToken);
                }
                return refresh;
            }
            catch (Exception ex)
            {
                Logger.Error("Error en solicitud de renovación de token", ex);
                return null;
            }
        }

        // null = no se pudo traer (red caída o falló el refresco)
        public async Task<List<Workspace>?> GetWorkspacesAsync()
        {
            // Null covers any non-success result and any body that is not the envelope. An empty
            // list is still a successful answer.
            var result = await SendJsonAsync(HttpMethod.Get, Config.Endpoints.Workspaces);
            return result.IsSuccess ? Unwrap<List<Workspace>>(result.Body) : null;
        }

        // Solo tasks (type=task): el servidor filtra el resto.
        public async Task<List<RemoteTask>?> GetTasksAsync(string workspaceId)
        {
            var result = await SendJsonAsync(HttpMethod.Get, Config.Endpoints.WorkspaceTaskList(workspaceId));
            return result.IsSuccess ? Unwrap<List<RemoteTask>>(result.Body) : null;
        }

        public async Task<List<Container>?> GetContainersAsync(string workspaceId)
        {
            var result = await SendJsonAsync(HttpMethod.Get, Config.Endpoints.WorkspaceContainers(workspaceId));
            return result.IsSuccess ? Unwrap<List<Container>>(result.Body) : null;
        }

        public async Task<List<WorkspaceMember>?> GetMembersAsync(string workspaceId)
        {
            var result = await SendJsonAsync(HttpMethod.Get, Config.Endpoints.WorkspaceMembers(workspaceId));
            return result.IsSuccess ? Unwrap<List<WorkspaceMember>>(result.Body) : null;
        }

        public Task<ApiResult> CreateHorizonAsync(string workspaceId, string name) =>
            SendJsonAsync(HttpMethod.Post, Config.Endpoints.CreateHorizon(workspaceId), new { name });

        public Task<ApiResult> CreateRouteAsync(string workspaceId, string name, long? parentHorizonId) =>
            SendJsonAsync(HttpMethod.Post, Config.Endpoints.CreateRoute(workspaceId), new { name, parentHorizonId });

        // Si falla, el ApiResult trae el motivo.
        public Task<ApiResult> CreateTaskAsync(string workspaceId, object body) =>
            SendJsonAsync(HttpMethod.Post, Config.Endpoints.WorkspaceTasks(workspaceId), body);

        public Task<ApiResult> UpdateTaskAsync(string taskId, object body) =>
            SendJsonAsync(HttpMethod.Put, Config.Endpoints.Task(taskId), body);

        /// <summary>
        /// CompleteTaskAsync and ReopenTaskAsync share this URL. Only the method tells them apart:
        /// POST with an empty JSON object, or DELETE with no body.
        /// </summary>
        public Task<ApiResult> CompleteTaskAsync(string taskId) =>
            SendJsonAsync(HttpMethod.Post, Config.Endpoints.CompleteTask(taskId), new { });

        public Task<ApiResult> ReopenTaskAsync(string taskId) =>
            SendJsonAsync(HttpMethod.Delete, Config.Endpoints.CompleteTask(taskId));

        public Task<ApiResult> AssignTaskAsync(string taskId, object body) =>
            SendJsonAsync(HttpMethod.Put, Config.Endpoints.AssignTask(taskId), body);

        /// <summary>
        /// isTeam picks the kind string sent to the server: "team" or "personal".
        /// </summary>
        public Task<ApiResult> CreateWorkspaceAsync(string name, bool isTeam) =>
            SendJsonAsync(HttpMethod.Post, Config.Endpoints.Workspaces,
                new { name, kind = isTeam ? "team" : "personal" });

        public Task<ApiResult> JoinWorkspaceAsync(string code) =>
            SendJsonAsync(HttpMethod.Post, Config.Endpoints.JoinWorkspace, new { code });

        public Task<ApiResult> DeleteTaskAsync(string taskId) =>
            SendJsonAsync(HttpMethod.Delete, Config.Endpoints.Task(taskId));

        /// <summary>
        /// Builds and sends one request and reads the body as text whatever the status. On a 401
        /// with refresh allowed, it tries the stored refresh token. If that works, the request is
        /// rebuilt and sent once more with refresh turned off, so the retry cannot loop. With no
        /// stored refresh token, the session is marked expired. If the refresh call itself fails,
        /// RefreshTokenAsync decides whether it is. Either way the original 401 result is returned.
        /// </summary>
        private async Task<ApiResult> SendJsonAsync(HttpMethod method, string url, object? body = null, bool allowTokenRefresh = true)
        {
            try
            {
                // A new message is built for each attempt, because the retry calls this method
                // again and builds its own.
                using var request = new HttpRequestMessage(method, url);
                if (body != null) request.Content = JsonContent(body);
                var response = await _httpClient.SendAsync(request);
                var json = await response.Content.ReadAsStringAsync();

                if (response.StatusCode == HttpStatusCode.Unauthorized && allowTokenRefresh)
                {
                    var refreshToken = TokenStorage.LoadTokens()?.RefreshToken;
                    // sin refresh token no hay nada que renovar: el 401 es sesión vencida
                    var renewed = !string.IsNullOrEmpty(refreshToken)
                                  && await RefreshTokenAsync(refreshToken) != null;
                    if (renewed)
                    {
                        Logger.Info("Access token renovado automáticamente");
                        return await SendJsonAsync(method, url, body, allowTokenRefresh: false);
                    }
                    if (string.IsNullOrEmpty(refreshToken)) SessionExpired = true;
                }

                // Error text is read only from failed responses. A body that is not the envelope
                // leaves it null.
                string? error = null;
                if (!response.IsSuccessStatusCode)
                {
                    error = ReadError(json);
                    Logger.Error($"{method} {url} falló: {(int)response.StatusCode} - {json}");
                }
                return new ApiResult((int)response.StatusCode, json, error);
            }
            catch (Exception ex)
            {
                Logger.Error($"Error en solicitud {method} {url}", ex);
                // Status 0 with an empty body marks a request that got no response, whether from
                // no connection, a timeout or any other exception.
                return new ApiResult(0, "", "No se pudo conectar con el servidor");
            }
        }

        // Quita el sobre {data,error}; null si no hay sobre.
        public static T? Unwrap<T>(string json)
        {
            // Valid JSON with no data field also yields default. Parse and mapping failures from
            // Newtonsoft derive from JsonException and are caught here.
            try
            {
                var envelope = JsonConvert.DeserializeObject<ApiEnvelope<T>>(json);
                return envelope == null ? default : envelope.Data;
            }
            catch (JsonException)
            {
                return default; // no era el sobre (proxy, pantalla de error, ...)
            }
        }

        // El sobre de error se lee como stub: el tipo no aporta nada para el mensaje.
        private static string? ReadError(string json)
        {
            // Returns only the error field. The result is null when the body has no error field or
            // is not JSON.
            try
            {
                return JsonConvert.DeserializeObject<ApiEnvelope<object>>(json)?.Error;
            }
            catch (JsonException)
            {
                return null; // no era el sobre (proxy, pantalla de error, ...)
            }
        }

        /// <summary>
        /// Serializes any object, anonymous ones included, to UTF-8 JSON with the application/json
        /// content type.
        /// </summary>
        private static StringContent JsonContent(object body) =>
            new(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");

        public ApiClient()
        {
            // With cookies off, the Authorization header is the only credential sent. A request
            // that runs past 30 seconds throws, and the callers report that as a connection
            // failure.
            var handler = new HttpClientHandler { UseCookies = false }; // auth vía Authorization header
            _httpClient = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(30) };
        }
    }
}
