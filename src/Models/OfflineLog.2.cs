namespace HabitTrack.Desktop.Models;

/// <summary>
/// Operación pendiente de enviar al servidor, registrada mientras el
/// dispositivo estaba sin conexión.
/// </summary>
public class OfflineLog
{
    public string Id { get; set; } = string.Empty;
    public string WorkspaceId { get; set; } = string.Empty;
    public string Action { get; set; } = string.Empty;
    /// <summary>
    /// Stays "pending" until synced. GetPending returns only rows with this exact value.
    /// </summary>
    public string SyncStatus { get; set; } = "pending";
    /// <summary>
    /// Id of the affected task. It may be a local id that UpdatePendingEntityId later replaces.
    /// </summary>
    public string? EntityId { get; set; }
    public string? TaskData { get; set; }
    public DateTime CreatedAtLocal { get; set; }
    public DateTime? SyncedAt { get; set; }
    public string? ErrorMessage { get; set; }
}
