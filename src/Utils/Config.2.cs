/*
 * Central settings: the API origin, read from App.config with a built-in default; endpoint and
 * page URLs built on that origin; the database connection string; and the data directory shared by
 * tokens, logs and the database. ApiBaseUrl is fixed when the class first loads, while the other
 * URLs and paths are rebuilt on every read.
 */
using System.Configuration;

namespace HabitTrack.Desktop.Utils
{
    public static class Config
    {
        /// <summary>
        /// Used only when App.config has no ApiBaseUrl setting.
        /// </summary>
        private const string DefaultApiBaseUrl = "https://api.habittrack.example";

        // El servidor descarta el access token después de 900 segundos (15 min).
        public const int AccessTokenLifetimeSeconds = 900;

        /// <summary>
        /// Sent as client_type in the login and register request bodies.
        /// </summary>
        public const string ClientType = "desktop_winforms";

        /// <summary>
        /// Origen de la API. Se puede sobreescribir para desarrollo local
        /// editando ApiBaseUrl en App.config (ej. "https://localhost:8001").
        /// </summary>
        public static string ApiBaseUrl { get; } =
            (ConfigurationManager.AppSettings["ApiBaseUrl"] ?? DefaultApiBaseUrl).TrimEnd('/');

        /// <summary>
        /// Every endpoint is an absolute URL. Because the trailing slash is trimmed from
        /// ApiBaseUrl, a base ending in '/' still gives a single slash before /api/v1.
        /// </summary>
        public static class Endpoints
        {
            public static string Register => $"{ApiBaseUrl}/api/v1/auth/register";
            public static string AuthToken => $"{ApiBaseUrl}/api/v1/auth/token";
            public static string AuthRefresh => $"{ApiBaseUrl}/api/v1/auth/refresh";

            public static string Workspaces => $"{ApiBaseUrl}/api/v1/workspaces";
            /// <summary>
            /// This is the unfiltered collection used to create tasks; WorkspaceTaskList adds the
            /// type filter for reading.
            /// </summary>
            public static string WorkspaceTasks(string workspaceId) =>
                $"{ApiBaseUrl}/api/v1/workspaces/{workspaceId}/tasks";

            // El cliente de escritorio solo lista tareas puntuales.
            public static string WorkspaceTaskList(string workspaceId) =>
                $"{WorkspaceTasks(workspaceId)}?type=task";

            public static string WorkspaceContainers(string workspaceId) =>
                $"{ApiBaseUrl}/api/v1/workspaces/{workspaceId}/containers";

            /// <summary>
            /// Objectives and projects are both created under the workspace's containers path.
            /// </summary>
            public static string CreateHorizon(string workspaceId) =>
                $"{WorkspaceContainers(workspaceId)}/objectives";

            public static string CreateRoute(string workspaceId) =>
                $"{WorkspaceContainers(workspaceId)}/projects";

            public static string WorkspaceMembers(string workspaceId) =>
                $"{ApiBaseUrl}/api/v1/workspaces/{workspaceId}/members";
            /// <summary>
            /// Task-level operations address the task id directly, without the workspace id.
            /// </summary>
            public static string Task(string taskId) =>
                $"{ApiBaseUrl}/api/v1/tasks/{taskId}";
            public static string CompleteTask(string taskId) =>
                $"{ApiBaseUrl}/api/v1/tasks/{taskId}/complete";
        }

        public static class WebPages
        {
            /// <summary>
            /// These pages are served from the same origin as the API.
            /// </summary>
            public static string Terms => $"{ApiBaseUrl}/terminos";
            public static string Privacy => $"{ApiBaseUrl}/privacidad";
        }

        /// <summary>
        /// |DataDirectory| is a placeholder that the ConnectionString getter replaces.
        /// </summary>
        private const string DefaultConnectionString = "Data Source=|DataDirectory|\\habittrack.db;Version=3;";
        public static string ConnectionString
        {
            get
            {
                // A connection string named HabitTrack in App.config takes precedence over the
                // default. The placeholder is replaced in either case, so a configured string may
                // use it too.
                var value = ConfigurationManager.ConnectionStrings["HabitTrack"]?.ConnectionString
                            ?? DefaultConnectionString;
                return value.Replace("|DataDirectory|", DataDirectory);
            }
        }

        /// <summary>
        /// This resolves next to the executable, not under the data directory.
        /// </summary>
        public static string ManualPath =>
            Path.Combine(AppContext.BaseDirectory, "Manual", "manual.html");

        /// <summary>
        /// Has a setter. Token, log and connection-string paths are built on each read, so they
        /// follow any new value.
        /// </summary>
        public static string DataDirectory { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "HabitTrack");
    }
}
