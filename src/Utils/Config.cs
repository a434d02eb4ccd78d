/*
 * Gathers the app's settings in one place. The server base URL and the local database connection
 * string come from app.config, each with a built-in default. It also holds fixed client values and
 * builds the API and web page URLs from the base URL.
 */
using System.Configuration;

namespace HabitTrack.Desktop.Utils
{
    public static class Config
    {
        // base del servidor; configurable con la clave "ApiBaseUrl" del app.config
        public static string ApiBaseUrl { get; } =
            (ConfigurationManager.AppSettings["ApiBaseUrl"] ?? DefaultApiBaseUrl).TrimEnd('/');
        /// <summary>
        /// ApiBaseUrl is read once when the class initializes, and trailing slashes are trimmed. A
        /// configured base ending in '/' therefore still gives a single slash before /api/v1.
        /// Because this default is a const, that initializer can use it whatever the field order.
        /// </summary>
        private const string DefaultApiBaseUrl = "https://app.example";

        // BD local: dentro de %APPDATA%\HabitTrack; el |DataDirectory| del connection
        // string se reemplaza acá.
        public static string DataDirectory { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "HabitTrack");

        /// <summary>
        /// Computed on every read, so a change to DataDirectory takes effect here. The placeholder
        /// is replaced in both the configured string and the default.
        /// </summary>
        public static string ConnectionString =>
            (ConfigurationManager.ConnectionStrings["HabitTrack"]?.ConnectionString ?? DefaultConnectionString)
            .Replace("|DataDirectory|", DataDirectory);
        private const string DefaultConnectionString = "Data Source=|DataDirectory|\\habittrack.db;Version=3;";

        /// <summary>
        /// Sent as clientType in the login and register request bodies.
        /// </summary>
        public const string ClientType = "desktop_winforms";
        /// <summary>
        /// 900 seconds is 15 minutes.
        /// </summary>
        public const int AccessTokenLifetimeSeconds = 900;
        public static string ManualPath => Path.Combine(AppContext.BaseDirectory, "Manual", "manual.html");

        /// <summary>
        /// Each URL is rebuilt from ApiBaseUrl when read, and nested paths reuse their parent. For
        /// example, AssignTask("42") gives {base}/api/v1/tasks/42/assignee.
        /// </summary>
        public static class Endpoints
        {
            public static string Register => $"{ApiBaseUrl}/api/v1/auth/register";
            public static string AuthToken => $"{ApiBaseUrl}/api/v1/auth/token";
            public static string AuthRefresh => $"{ApiBaseUrl}/api/v1/auth/refresh";
            public static string Workspaces => $"{ApiBaseUrl}/api/v1/workspaces";
            public static string JoinWorkspace => $"{Workspaces}/join";
            public static string WorkspaceTasks(string workspaceId) => $"{ApiBaseUrl}/api/v1/workspaces/{workspaceId}/tasks";
            /// <summary>
            /// Adds type=task to the query. Task creation uses the same path without it.
            /// </summary>
            public static string WorkspaceTaskList(string workspaceId) => $"{WorkspaceTasks(workspaceId)}?type=task";
            public static string WorkspaceContainers(string workspaceId) => $"{ApiBaseUrl}/api/v1/workspaces/{workspaceId}/containers";
            public static string CreateHorizon(string workspaceId) => $"{WorkspaceContainers(workspaceId)}/objectives";
            public static string CreateRoute(string workspaceId) => $"{WorkspaceContainers(workspaceId)}/projects";
            public static string WorkspaceMembers(string workspaceId) => $"{ApiBaseUrl}/api/v1/workspaces/{workspaceId}/members";
            public static string Task(string taskId) => $"{ApiBaseUrl}/api/v1/tasks/{taskId}";
            public static string AssignTask(string taskId) => $"{Task(taskId)}/assignee";
            public static string CompleteTask(string taskId) => $"{ApiBaseUrl}/api/v1/tasks/{taskId}/complete";
        }

        public static class WebPages
        {
            public static string Terms => $"{ApiBaseUrl}/terminos";
            public static string Privacy => $"{ApiBaseUrl}/privacidad";
        }
    }
}
