/*
 * Wraps one HttpClient that sends JSON to the task API and keeps the bearer token on its default
 * headers. LoginAsync and RefreshTokenAsync set that token and persist it through TokenStorage.
 * Every other call goes through SendJsonAsync, which on a 401 tries one refresh with the stored
 * refresh token and then repeats the request once. Replies come in a { success, data, error }
 * envelope that Unwrap and ReadError take apart. Exceptions are caught: read methods return null,
 * write methods return an ApiResult whose status is 0 when there is no connection, and LastError
 * and SessionExpired record state for the UI.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using HabitTrack.Desktop.Models;
using HabitTrack.Desktop.Utils;
using Newtonsoft.Json;

namespace HabitTrack.Desktop.Services
{
    public class ApiClient
    {
        /// <summary>
        /// All calls share this client, so the Authorization header set by SetAccessToken applies
        /// to every later request from this instance.
        /// </summary>
        private readonly HttpClient _httpClient;

        public ApiClient()
        {
            // UseCookies = false: evita compartir la cookie de sesión del navegador
            // con el cliente de escritorio.
            _httpClient = new HttpClient(new HttpClientHandler { UseCookies = false })
            {
                // A request that runs past 30 seconds is cancelled. The resulting exception lands
                // in each method's catch and is reported as no connection.
                Timeout = TimeSpan.FromSeconds(30)
            };
        }

        public void SetAccessToken(string token)
        {
            // This replaces the previous header value, so only the latest token is sent from then
            // on.
            _httpClient.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Bearer", token);
        }

        /// <summary>Mensaje describiendo por qué el último login falló (para mostrárselo al usuario).</summary>
        public string? LastError { get; private set; }

        /// <summary>True cuando la sesión ya no se puede renovar y hay que volver a iniciar sesión.</summary>
        public bool SessionExpired { get; private set; }

        /// <summary>
        /// Login runs in two steps: the token request, then a workspaces fetch that authenticates
        /// with the new token. A null result means either step failed, and LastError says which
        /// message to show.
        /// </summary>
        public async Task<LoginResponse?> LoginAsync(string email, string password)
        {
            try
            {
                var body = new { email, password, client_type = Config.ClientType };
                var response = await _httpClient.PostAsync(Config.Endpoints.AuthToken, JsonContent(body));
                var json = await response.Content.ReadAsStringAsync();

                if (!response.IsSuccessStatusCode)
                {
                    Logger.Error($"Login falló: {(int)response.StatusCode} - {json}");
                    // Maps the status code to a user message. For example, a 403 falls to the
                    // default arm, which uses the envelope's error text if there is one, and
                    // otherwise a generic message that includes 403.
                    LastError = (int)response.StatusCode switch
                    {
                        401 => "Correo o contraseña incorrectos.",
                        429 => "Demasiados intentos. Esperá 15 minutos e intentá de nuevo.",
                        >= 500 => $"El servidor tuvo un problema ({(int)response.StatusCode}). Probá de nuevo en unos minutos.",
                        _ => ReadError(json) ?? $"El servidor rechazó el inicio de sesión ({(int)response.StatusCode})."
                    };
                    return null;
                }

                // A 2xx reply without an envelope, or without an access token, still counts as a
                // failed login.
                var login = Unwrap<LoginResponse>(json);
                if (login == null || string.IsNullOrEmpty(login.AccessToken))
                {
                    Logger.Error("Respuesta de login inválida: " + json);
                    LastError = "Respuesta inválida del servidor.";
                    return null;
                }

                // The token must be set before GetWorkspacesAsync, which uses it. SessionExpired
                // is cleared so the UI treats the new session as live.
                SetAccessToken(login.AccessToken);
                TokenStorage.SaveTokens(login.AccessToken, login.RefreshToken);
                SessionExpired = false;

                // Los workspaces se piden aparte; sin ellos no hay nada que mostrar.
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

        public Task<ApiResult> RegisterAsync(string name, string email, string password)
        {
            var body = new { name, email, password, client_type = Config.ClientType };
            // allowTokenRefresh is false because registering happens without a session, so a 401
            // here must not start a token refresh.
            return SendJsonAsync(HttpMethod.Post, Config.Endpoints.Register, body, allowTokenRefresh: false);
        }

        public async Task<RefreshResponse?> RefreshTokenAsync(string refreshToken)
        {
            try
            {
                // This posts directly instead of going through SendJsonAsync, so a 401 from the
                // refresh endpoint cannot start another refresh.
                var response = await _httpClient.PostAsync(Config.Endpoints.AuthRefresh, JsonContent(new { refresh_token = refreshToken }));
                if (!response.IsSuccessStatusCode)
                {
                    Logger.Error($"Renovación de token falló: {(int)response.StatusCode}");
                    // Solo un 401 confirma que el refresh token ya no vale.
                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                        SessionExpired = true;
                    return null;
                }

                var refreshResponse = Unwrap<RefreshResponse>(await response.Content.ReadAsStringAsync());
                if (refreshResponse != null)
                {
                    SetAccessToken(refreshResponse.AccessToken);
                    // The reply carries no refresh token, so the one passed in is saved again
                    // beside the new access token.
                    TokenStorage.SaveTokens(refreshResponse.AccessToken, refreshToken);
                }
                // A 2xx reply whose body has no envelope gives null here. SendJsonAsync treats
                // that null as a failed renewal.
                return refreshResponse;
            }
            catch (Exception ex)
            {
                Logger.Error("Error en solicitud de renovación de token", ex);
                return null;
            }
        }

        public async Task<List<Workspace>?> GetWorkspacesAsync()
        {
            var result = await SendJsonAsync(HttpMethod.Get, Config.Endpoints.Workspaces);
            // A non-2xx status gives null, and so does a 2xx whose body is not an envelope.
            return result.IsSuccess ? Unwrap<List<Workspace>>(result.Body) : null;
        }

        public async Task<List<RemoteTask>?> GetTasksAsync(string workspaceId)
        {
            // Reading uses the filtered list URL, while CreateTaskAsync posts to the unfiltered
            // collection.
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

        /// <summary>
        /// Newtonsoft includes null members by default, so parent_horizon_id is sent as null when
        /// no parent is given.
        /// </summary>
        public Task<ApiResult> CreateRouteAsync(string workspaceId, string name, long? parentHorizonId) =>
            SendJsonAsync(HttpMethod.Post, Config.Endpoints.CreateRoute(workspaceId), new { name, parent_horizon_id = parentHorizonId });

        public Task<ApiResult> CreateTaskAsync(string workspaceId, object body) =>
            SendJsonAsync(HttpMethod.Post, Config.Endpoints.WorkspaceTasks(workspaceId), body);

        public Task<ApiResult> UpdateTaskAsync(string taskId, object body) =>
            SendJsonAsync(HttpMethod.Put, Config.Endpoints.Task(taskId), body);

        /// <summary>
        /// Sends an empty JSON object as the body, where DeleteTaskAsync sends no body at all.
        /// </summary>
        public Task<ApiResult> CompleteTaskAsync(string taskId) =>
            SendJsonAsync(HttpMethod.Post, Config.Endpoints.CompleteTask(taskId), new { });

        public Task<ApiResult> DeleteTaskAsync(string taskId) =>
            SendJsonAsync(HttpMethod.Delete, Config.Endpoints.Task(taskId));

        // ------------------------------------------------------------------
        // Transporte
        // ------------------------------------------------------------------

        private async Task<ApiResult> SendJsonAsync(HttpMethod method, string url, object? body = null, bool allowTokenRefresh = true)
        {
            try
            {
                // A new message is built on every attempt, because a request message cannot be
                // sent twice; the retry after a refresh builds its own.
                using var request = new HttpRequestMessage(method, url);
                if (body != null)
                    request.Content = JsonContent(body);

                var response = await _httpClient.SendAsync(request);
                // The body is read before the status checks so it can feed both error extraction
                // and the returned result.
                var content = await response.Content.ReadAsStringAsync();

                // The retry passes false, so each call makes at most one refresh and one repeat.
                if (response.StatusCode == HttpStatusCode.Unauthorized && allowTokenRefresh)
                {
                    var refreshToken = TokenStorage.LoadTokens()?.RefreshToken;
                    // Renewal needs both a stored refresh token and a non-null refresh result.
                    // RefreshTokenAsync has already set the new bearer header before the repeat is
                    // sent.
                    var renewed = !string.IsNullOrEmpty(refreshToken) && await RefreshTokenAsync(refreshToken) != null;
                    if (renewed)
                    {
                        Logger.Info("Access token renovado automáticamente");
                        // The repeated call's result replaces the original 401 response.
                        return await SendJsonAsync(method, url, body, allowTokenRefresh: false);
                    }

                    // Solo se declara la sesión agotada aquí cuando no queda refresh token que
                    // reintentar; el rechazo de un refresh token lo marca RefreshTokenAsync.
                    if (string.IsNullOrEmpty(refreshToken)) SessionExpired = true;
                }

                string? error = null;
                // If renewal failed, the original 401 falls through to here and is returned with
                // its error text.
                if (!response.IsSuccessStatusCode)
                {
                    error = ReadError(content);
                    Logger.Error($"{method} {url} falló: {(int)response.StatusCode} - {content}");
                }

                return new ApiResult((int)response.StatusCode, content, error);
            }
            catch (Exception ex)
            {
                Logger.Error($"Error en solicitud {method} {url}", ex);
                // Status 0 marks no connection. IsRetryable treats it as retryable, so sync leaves
                // the change pending.
                return new ApiResult(0, "", "No se pudo conectar con el servidor");
            }
        }

        /// <summary>Extrae el contenido de { success, data }; devuelve el valor por defecto si no hay envoltorio.</summary>
        public static T? Unwrap<T>(string json)
        {
            try
            {
                // For example, {"success":true,"data":[...]} yields the list, and a JSON body
                // without a data field yields null.
                var envelope = JsonConvert.DeserializeObject<ApiEnvelope<T>>(json);
                return envelope == null ? default : envelope.Data;
            }
            catch (JsonException)
            {
                return default;
            }
        }

        /// <summary>Captura el mensaje de error del envoltorio. Una respuesta no-JSON simplemente no trae error.</summary>
        private static string? ReadError(string json)
        {
            try
            {
                // A body that does not fit the envelope, such as a JSON array, fails to parse and
                // gives null, so callers fall back to their own message.
                return JsonConvert.DeserializeObject<ApiEnvelope<object>>(json)?.Error;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// Every body is serialized with Newtonsoft defaults and sent as UTF-8 application/json.
        /// </summary>
        private static StringContent JsonContent(object body) =>
            new(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
    }
}
