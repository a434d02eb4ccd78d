/*
 * Keeps a queue of actions done offline in the offline_logs table. Save adds an entry. GetPending
 * returns a workspace's pending entries, oldest first, for replay. UpdateStatus records the
 * outcome of each attempt. UpdatePendingEntityId rewrites the task Id held by entries that are
 * still queued. Timestamps are stored as round-trip "O" text and parsed back in MapLog.
 */
using System.Data;
using HabitTrack.Desktop.Models;

namespace HabitTrack.Desktop.Data.Repositories;

/// <summary>
/// Repositorio de logs de trabajo offline
/// </summary>
public class OfflineLogRepository
{
    private readonly DatabaseConnection _db;

    public OfflineLogRepository(DatabaseConnection? db = null)
    {
        _db = db ?? DatabaseConnection.Instance;
    }

    /// <summary>
    /// Agrega un log a la cola de pendientes
    /// </summary>
    public void Save(OfflineLog log)
    {
        // A plain INSERT, so saving an Id that already exists breaks the primary key and throws. A
        // null EntityId or TaskData is stored as an empty string, not NULL.
        _db.Execute(@"
                INSERT INTO offline_logs
                (id, workspace_id, action, entity_id, task_data, created_at_local, sync_status)
                VALUES (@id, @workspaceId, @action, @entityId, @taskData, @createdAt, @status)",
            new
            {
                id = log.Id,
                workspaceId = log.WorkspaceId,
                action = log.Action,
                entityId = log.EntityId ?? "",
                taskData = log.TaskData ?? "",
                createdAt = log.CreatedAtLocal.ToString("O"),
                status = log.SyncStatus
            });
    }

    /// <summary>
    /// Logs pendientes para un grupo, en orden cronológico
    /// </summary>
    public List<OfflineLog> GetPending(string workspaceId)
    {
        // Sorting is on text. Round-trip strings sort chronologically when all entries share the
        // same DateTimeKind.
        return _db.Query(@"
                SELECT * FROM offline_logs
                WHERE workspace_id = @workspaceId AND sync_status = 'pending'
                ORDER BY created_at_local ASC",
            MapLog, new { workspaceId });
    }

    public OfflineLog? GetById(string logId)
    {
        var logs = _db.Query("SELECT * FROM offline_logs WHERE id = @id", MapLog, new { id = logId });
        // id is the primary key, so the list holds at most one entry.
        return logs.Count > 0 ? logs[0] : null;
    }

    /// <summary>
    /// Actualiza el estado de un log
    /// </summary>
    public void UpdateStatus(string logId, string status, string? errorMessage = null)
    {
        // synced_at is stamped on every status change, failures included. A null errorMessage is
        // stored as an empty string.
        _db.Execute(@"
                UPDATE offline_logs
                SET sync_status = @status, synced_at = @syncedAt, error_message = @error
                WHERE id = @id",
            new
            {
                id = logId,
                status,
                syncedAt = DateTime.UtcNow.ToString("O"),
                error = errorMessage ?? ""
            });
    }

    /// <summary>
    /// Reapunta los logs pendientes de una tarea recién creada en el servidor
    /// desde su Id local al definitivo
    /// </summary>
    public void UpdatePendingEntityId(string oldEntityId, string newEntityId)
    {
        // Only pending entries are rewritten. Entries already synced keep the old local Id.
        _db.Execute(@"
                UPDATE offline_logs SET entity_id = @newId
                WHERE entity_id = @oldId AND sync_status = 'pending'",
            new { oldId = oldEntityId, newId = newEntityId });
    }

    /// <summary>
    /// A log saved with a null EntityId reads back as "" because Save stored an empty string. An
    /// empty or NULL synced_at maps to a null SyncedAt.
    /// </summary>
    private static OfflineLog MapLog(IDataRecord row) => new()
    {
        Id = row["id"].ToString() ?? "",
        WorkspaceId = row["workspace_id"].ToString() ?? "",
        Action = row["action"].ToString() ?? "",
        EntityId = row["entity_id"] as string,
        TaskData = row["task_data"] as string,
        CreatedAtLocal = DateTime.Parse(row["created_at_local"].ToString()!),
        SyncStatus = row["sync_status"].ToString() ?? "pending",
        SyncedAt = (row["synced_at"] as string) is { Length: > 0 } syncedAt ? DateTime.Parse(syncedAt) : null,
        ErrorMessage = row["error_message"] as string
    };
}
