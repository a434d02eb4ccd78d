/*
 * Defines the two shapes of a task. TaskItem is the local row, with typed values for type, status,
 * priority and effort. RemoteTask is the server's JSON form, where those same fields are plain
 * strings mapped by Newtonsoft.Json property names.
 */
using Newtonsoft.Json;

namespace HabitTrack.Desktop.Models
{
    /// <summary>
    /// Fila de índice local para gestionar las tareas de un workspace.
    /// </summary>
    public class TaskItem
    {
        /// <summary>
        /// The id defaults to a new GUID string. A task created offline keeps this non-numeric id
        /// until sync replaces it, and sync refuses any action other than create on an id that does
        /// not parse as a number.
        /// </summary>
        public string Id { get; set; } = Guid.NewGuid().ToString();
        public string WorkspaceId { get; set; } = string.Empty;
        public long? ContainerId { get; set; }
        public int TaskNumber { get; set; }
        public string Title { get; set; } = string.Empty;
        public string? Description { get; set; }
        public TaskType Type { get; set; } = TaskType.Task;
        public TaskStatus Status { get; set; } = TaskStatus.Pending;
        /// <summary>
        /// Offline logs store the priority by its name. The sync step sends Baja as low, Alta as
        /// high, and any other name, including Media, as medium.
        /// </summary>
        public TaskPriority Priority { get; set; } = TaskPriority.Media;

        /// <summary>Frecuencia desde el nivel de manejo de recurrencia.</summary>
        public EffortLevel EffortLevel { get; set; } = EffortLevel.Level0;

        public DateTime CreatedAt { get; set; } = DateTime.Now;
        public string? LastSyncedAt { get; set; }
    }

    /// <summary>
    /// Tarea tal como la devuelve la API (GET /api/v1/workspaces/{id}/tasks).
    /// </summary>
    public class RemoteTask
    {
        /// <summary>
        /// Server ids are numeric. TaskItem.Id is a string that holds either a GUID or a server id.
        /// </summary>
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; } = string.Empty;

        [JsonProperty("description")]
        public string? Description { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; } = "task";

        [JsonProperty("status")]
        public string Status { get; set; } = "pending";

        [JsonProperty("priority")]
        public string Priority { get; set; } = "medium";

        /// <summary>
        /// The effort level arrives as a name such as Level0, not as a number.
        /// </summary>
        [JsonProperty("effort_level")]
        public string EffortLevel { get; set; } = "Level0";

        [JsonProperty("container_id")]
        public long? ContainerId { get; set; }
    }
}
