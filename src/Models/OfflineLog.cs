using System;

namespace HabitTrack.Desktop.Models;

// Cambio pendiente (offline-first).
// WorkspaceId indica en qué espacio se hizo el cambio.
public class OfflineLog
{
    public string Id { get; set; } = string.Empty;
    public string WorkspaceId { get; set; } = string.Empty;
    public string Action { get; set; } = string.Empty;
    /// <summary>
    /// Holds the local id until a create syncs, then the server id.
    /// </summary>
    public string? EntityId { get; set; }
    /// <summary>
    /// Serialized JSON payload; null for actions with no body.
    /// </summary>
    public string? TaskData { get; set; }
    public DateTime CreatedAtLocal { get; set; }
    public DateTime? SyncedAt { get; set; }
    /// <summary>
    /// Goes from "pending" to "approved" or "rejected".
    /// </summary>
    public string SyncStatus { get; set; } = "pending";
    public string? ErrorMessage { get; set; }
}
