using Newtonsoft.Json;

namespace HabitTrack.Desktop.Models
{
    public class Workspace
    {
        /// <summary>
        /// Workspace ids are strings, while task and container ids are numbers.
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; } = string.Empty;

        [JsonProperty("name")]
        public string Name { get; set; } = string.Empty;

        [JsonProperty("description")]
        public string? Description { get; set; }

        /// <summary>
        /// When the server leaves out "type", the workspace defaults to "personal".
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; } = "personal";

        [JsonProperty("owner_id")]
        public long OwnerId { get; set; }

        /// <summary>Rol del usuario autenticado. Indica si puede administrar las solicitudes de acceso.</summary>
        [JsonProperty("role")]
        public string? Role { get; set; }
    }

    /// <summary>
    /// Objetivo (ciclo). El servidor siempre lo crea sin fechas: objetivo pendiente.
    /// </summary>
    public class Container
    {
        /// <summary>
        /// Task payloads send this id as container_id.
        /// </summary>
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; } = string.Empty;

        /// <summary>Fecha límite "yyyy-MM-dd"; null = pendiente.</summary>
        [JsonProperty("end_date")]
        public string? EndDate { get; set; }
    }

    /// <summary>Lo entrega el subrecurso de proyectos, incluida su fecha y su objetivo (ciclo) padre.</summary>
    public class Project
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; } = string.Empty;

        /// <summary>Fecha límite del proyecto.</summary>
        [JsonProperty("planned_date")]
        public string? PlannedDate { get; set; }

        /// <summary>Objetivo (ciclo) al que pertenece el proyecto.</summary>
        [JsonProperty("container_id")]
        public long ContainerId { get; set; }
    }

    public class WorkspaceMember
    {
        [JsonProperty("name")]
        public string Name { get; set; } = string.Empty;

        [JsonProperty("email")]
        public string Email { get; set; } = string.Empty;

        [JsonProperty("role")]
        public string Role { get; set; } = string.Empty;

        [JsonProperty("joined_at")]
        public string? JoinedAt { get; set; }
    }
}
