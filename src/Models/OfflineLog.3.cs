namespace HabitTrack.Desktop.Models
{
    public class OfflineLog
    {
        public string Id { get; set; } = Guid.NewGuid().ToString();

        /// <summary>Workspace al que pertenece el cambio, para aplicarlo en la cuenta y espacio correctos.</summary>
        public string? WorkspaceId { get; set; }

        /// <summary>
        /// SyncService handles only these four actions; any other value is rejected with a 422.
        /// </summary>
        public string Action { get; set; } = string.Empty; // create, update, complete, delete
        /// <summary>
        /// This holds the local GUID until the create for it succeeds, and after that the server's
        /// numeric id.
        /// </summary>
        public string? EntityId { get; set; }
        public string? TaskData { get; set; } // JSON con los datos de la tarea

        public DateTime CreatedAtLocal { get; set; } = DateTime.Now;
        public DateTime? ServerTimestamp { get; set; }

        /// <summary>
        /// SyncService writes only "approved" or "rejected"; "sent" is never set by the code shown.
        /// </summary>
        public string SyncStatus { get; set; } = "pending"; // pending, sent, approved, rejected

        // Mensaje del servidor cuando rechaza el cambio de forma definitiva.
        public string? ErrorMessage { get; set; }
    }
}
